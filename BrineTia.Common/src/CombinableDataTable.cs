/*
 * Merges the rows of a detail DataTable into a "Combined" table: rows that agree on every Distinct
 * column become one row, Sum columns are added up and Null columns are cleared. Each column's mode
 * comes from its "CombinedState" extended property, so SetCombinedState must run before combining.
 * Setting Combined to true builds the combined table, numbers its rows in _COMBINE_KEY, writes
 * that number into each detail row, and relates the two tables on that key. After that, edits to a
 * combined row are pushed down to its detail rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BrineTia.Common
{
	public class CombinableDataTable
	{
		public enum CombinedStateEnum
		{
			Distinct = 0,
			Sum = 1,
			Null = 2,
		}

		private bool mCombined = false;
		public bool Combined
		{
			get { return mCombined; }
			// The table is built only when switching from false to true with no "Combined" table
			// present, so turning Combined off and on again reuses the first result rather than
			// rebuilding.
			set
			{
				if (mCombined == false)
				{
					if (value == true && mData.Tables.Contains("Combined") == false)
					{
						zzCombineData();
					}
				}
				mCombined = value;
			}
		}

		private DataSet mData;

		public DataTable DetailTable
		{
			get { return mData.Tables[0]; }
			// Replacing the DataSet discards any earlier combined table and relation, so a new
			// detail table starts uncombined.
			set
			{
				mData = new DataSet();
				mData.Tables.Add(value);
				if (value.Columns.Contains("_COMBINE_KEY") == false)
				{
					value.Columns.Add("_COMBINE_KEY", typeof(System.Int64));
				}
			}
		}

		private void Value_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			foreach (DataRow combinedDataRow in e.Row.GetChildRows((DataRelation)mData.Relations[0]))
			{
				combinedDataRow[e.Column.ColumnName] = e.Row[e.Column.ColumnName];
			}
		}

		public DataTable CurrentData
		{
			get
			{
				if (mCombined)
				{
					return (DataTable)mData.Tables["Combined"];
				}
				else
				{
					return (DataTable)mData.Tables[0];
				}
			}
		}


		/// <summary>
		/// Concatenates the text of each Distinct column, each followed by a tab, and hashes it.
		/// For example, Distinct values "x" and "y" give the input "x\ty\t", so detail rows with
		/// equal Distinct values share a combined row.
		/// </summary>
		private string zzGetRowHash(DataRow row)
		{
			StringBuilder hashString = new StringBuilder();
			foreach (DataColumn col in row.Table.Columns)
			{
				if (GetCombinedState(col) == CombinedStateEnum.Distinct && col.ColumnName != "_COMBINE_KEY")
				{
					hashString.Append(row[col.ColumnName].ToString() + "\t");
				}
			}
			return Encryption.GetSha1HashCode(hashString.ToString());
		}

		/// <summary>
		/// Row numbers are 1-based: the count is read after the Add, so the first new row gets key
		/// 1.
		/// </summary>
		private DataRow zzGetCombinedRow(DataTable combinedTable, Dictionary<string, DataRow> combinedRowList, string hashKey)
		{
			DataRow row;
			if (combinedRowList.ContainsKey(hashKey))
			{
				row = (DataRow)combinedRowList[hashKey];
			}
			else
			{
				row = combinedTable.NewRow();
				combinedTable.Rows.Add(row);
				combinedRowList.Add(hashKey, row);
				zzSetCombinedRowIndex(row, combinedTable.Rows.Count);
			}
			return row;
		}

		private void zzSetCombinedRowIndex(DataRow row, long index)
		{
			row.BeginEdit();
			row["_COMBINE_KEY"] = index;
			row.EndEdit();
		}

		private void zzCombineData()
		{
			DataTable detailData = DetailTable;

			DataTable combinedData = detailData.Clone();
			combinedData.TableName = "Combined";

			mData.Tables.Add(combinedData);

			Dictionary<string, DataRow> combinedRowList = new Dictionary<string, DataRow>();

			foreach (DataRow detailDataRow in detailData.Rows)
			{
				string rowHash = zzGetRowHash(detailDataRow);
				DataRow combinedDataRow = zzGetCombinedRow(combinedData, combinedRowList, rowHash);

				// Writing the combined row's key into the detail row is what lets the relation
				// built below find that detail row as a child.
				zzSetCombinedRowIndex(detailDataRow, (long)combinedDataRow["_COMBINE_KEY"]);

				combinedDataRow.BeginEdit();

				foreach (DataColumn col in detailData.Columns)
				{
					switch (GetCombinedState(col))
					{
						case CombinedStateEnum.Distinct:
							combinedDataRow[col.ColumnName] = detailDataRow[col.ColumnName];
							break;
						case CombinedStateEnum.Null:
							combinedDataRow[col.ColumnName] = null;
							break;
						case CombinedStateEnum.Sum:
							// On a freshly created combined row the Sum column is still DBNull,
							// which zzGenericAdd treats as the type's default value.
							combinedDataRow[col.ColumnName] = zzGenericAdd(combinedDataRow[col.ColumnName], detailDataRow[col.ColumnName], col.DataType);
							break;
					}
				}

				combinedDataRow.EndEdit();
			}

			// The relation and handler are added only after filling, so building the table does
			// not trigger the push-down logic.
			mData.Relations.Add("Relationship", combinedData.Columns["_COMBINE_KEY"], detailData.Columns["_COMBINE_KEY"]);
			combinedData.ColumnChanged += new DataColumnChangeEventHandler(Combined_ColumnChanged);
		}

		private T zzGetColumnProperty<T>(DataColumn col, string propName, T defaultValue)
		{
			if (col.ExtendedProperties.ContainsKey(propName))
			{
				return (T) col.ExtendedProperties[propName];
			}
			else
			{
				return defaultValue;
			}
		}

		private void Combined_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// Relations[0] is the "Relationship" added in zzCombineData, so these are the detail
			// rows sharing this row's key.
			DataRow[] combinedDataRows = e.Row.GetChildRows((DataRelation)mData.Relations[0]);

			CombinedStateEnum combinedState = GetCombinedState(e.Column);

			switch (combinedState)
			{
				case CombinedStateEnum.Distinct:
					foreach (DataRow combinedDataRow in combinedDataRows)
					{
						combinedDataRow.BeginEdit();
						combinedDataRow[e.Column.ColumnName] = e.Row[e.Column.ColumnName];
						combinedDataRow.EndEdit();
					}
					break;
				case CombinedStateEnum.Sum:
					double sum = 0;
					int decimals = zzGetColumnProperty<int>(e.Column, "Decimals", 4);
					// With no ProrateColumn property, each child's own current value of the edited
					// column is its weight. Example: children at 30 and 10 get 75 and 25 when the
					// combined value is set to 100.
					string prorateColumn = zzGetColumnProperty<string>(e.Column, "ProrateColumn", e.Column.ColumnName);
					foreach (DataRow combinedDataRow in combinedDataRows)
					{
						sum += (double)combinedDataRow[prorateColumn];
					}
					double combinedValue = (double)e.Row[e.Column.ColumnName];
					double total = 0;
					foreach (DataRow combinedDataRow in combinedDataRows)
					{
						combinedDataRow.BeginEdit();
						combinedDataRow[e.Column.ColumnName] = System.Math.Round(combinedValue * ((double)combinedDataRow[prorateColumn] / sum), decimals);
						total += (double)combinedDataRow[e.Column.ColumnName];
						combinedDataRow.EndEdit();
					}
					// Rounding can leave a remainder. Example: three equal children, a new value
					// of 1 and 2 decimals give 0.33 each, a total of 0.99, so the first child gets
					// 0.34.
					if (total != combinedValue)
					{
						combinedDataRows[0].BeginEdit();
						combinedDataRows[0][e.Column.ColumnName] = (double)combinedDataRows[0][e.Column.ColumnName] + (combinedValue - total);
						combinedDataRows[0].EndEdit();
					}
					break;
			}
		}

		private object zzGenericAdd(object number1, object number2, System.Type dataType)
		{
			// DBNull or null becomes the type's default instance (zero for numeric types); the
			// dynamic add then resolves the operator at runtime.
			object e = ((number1 is System.DBNull ? null : number1) ?? System.Activator.CreateInstance(dataType));
			object o = ((number2 is System.DBNull ? null : number2) ?? System.Activator.CreateInstance(dataType));

			return ((dynamic)e + (dynamic)o);
		}

		public void SetCombinedState(DataColumn col, CombinedStateEnum state)
		{
			if (!col.ExtendedProperties.ContainsKey("CombinedState"))
			{
				col.ExtendedProperties.Add("CombinedState", state);
				return;
			}
			col.ExtendedProperties["CombinedState"] = state;
		}

		public CombinedStateEnum GetCombinedState(DataColumn col)
		{
			// A missing property, or one that is not a CombinedStateEnum, makes the cast throw, so
			// columns without a state count as Distinct.
			try
			{
				return (CombinedStateEnum)col.ExtendedProperties["CombinedState"];
			}
			catch
			{
				return CombinedStateEnum.Distinct;
			}
		}
	}
}
