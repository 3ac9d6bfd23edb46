/*
 * Holds a saved item view with a name, a filter stored as XML, and three keyed collections of
 * group, sort and display columns. The string properties GroupColumns, DisplayColumns and
 * SortColumns turn these collections into XML and back. Each set parses the XML and replaces the
 * collection, and setting DisplayColumns adds the mandatory columns back afterwards. GetTablesUsed
 * returns each table named by the collections and by filter terms once, in the order first seen.
 */
using System;
using System.Linq;
using System.Xml;

using BrineTia.Common;
using BrineTia.Common.Filters;


namespace BrineTia.BuyOut.Core.Models {
	public class ItemView : ModelBase {

		public long ItemViewId { get; set; } = 0;
		public string Name { get; set; } = "";

		/// <summary>
		/// All three collections start empty, so the getters return a collection unless a caller
		/// assigns null through a setter.
		/// </summary>
		private SimpleCollection<ItemViewGroup> mGroups = new SimpleCollection<ItemViewGroup>();
		private SimpleCollection<ItemViewSort> mSorts = new SimpleCollection<ItemViewSort>();
		private SimpleCollection<ItemViewColumn> mColumns = new SimpleCollection<ItemViewColumn>();

		public string Filter { get; set; } = "";

		// do not remove - meant to be used only internally and to fetch back data... does not reflect current on-the-fly state
		public SimpleCollection<string> GetTablesUsed(FilterTables filterTables) {
			// The table name is used as its own key, so each Contains check stops duplicates. For
			// example, columns EstimatePhase.PhaseCode and EstimateItem.Units followed by sort
			// EstimateItem.Amount give EstimatePhase, EstimateItem.
			SimpleCollection<string> tables = new SimpleCollection<string>();

			// go through all the lists and add the tables used...
			zzAddTables(DisplayColumnCollection, tables);
			zzAddTables(GroupColumnsCollection, tables);
			zzAddTables(SortColumnCollection, tables);

			// An empty Filter skips parsing; a non-empty one must be well-formed XML or LoadXml
			// throws.
			if (Filter != "") {
				// also add all the filter columns being used...
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(Filter);
				FilterSet filter = new FilterSet();
				filter.Tables = filterTables;
				filter.LoadFromXML(doc);
				zzAddTablesForFilterGroup(filter.RootGroup, tables);
			}
			return tables;
		}

		/// <summary>
		/// Can be called repeatedly: columns already present are skipped, and missing ones are
		/// added at the end of the display collection.
		/// </summary>
		public void AddDefaultDisplayColumns() {
			// add the mandatory columns...
			zzAddDisplayColumn("EstimatePhase", "PhaseCode");
			zzAddDisplayColumn("EstimateItem", "ItemNumber");
			zzAddDisplayColumn("EstimateItem", "Description");
			// make sure these are included - in case someone deletes them
			zzAddDisplayColumn("EstimateItem", "ItemType");
			zzAddDisplayColumn("EstimateItem", "Units");
			zzAddDisplayColumn("EstimateItem", "UnitOfMeasure");
			zzAddDisplayColumn("EstimateItem", "UnitPrice");
			zzAddDisplayColumn("EstimateItem", "Amount");
			zzAddDisplayColumn("QuoteGroup", "Description");
		}

		private void zzAddDisplayColumn(string tableName, string columnName) {
			// Keys take the form "EstimateItem.Units", and the presence check and the Add both use
			// this key.
			string key = tableName + "." + columnName;

			if (DisplayColumnCollection.Contains(key)) return;
			// add it...
			ItemViewColumn column = new ItemViewColumn();
			column.TableName = tableName;
			column.ColumnName = columnName;
			DisplayColumnCollection.Add(column, key);

		}

		private void zzAddTablesForFilterGroup(FilterGroup group, SimpleCollection<string> tables) {
			foreach (IFilterMember member in group.Members) {
				// Only an exact FilterTerm counts as a term. Any other member is treated as a
				// subgroup and cast, and the cast throws if the member is neither.
				if (member.GetType() == typeof(FilterTerm)) {
					FilterColumn column = ((FilterTerm)member).Column;
					string table = column.TableName;
					if (!tables.Contains(table))
						tables.Add(table, table);
				}
				else {
					// recurse into sub group
					zzAddTablesForFilterGroup((FilterGroup)member, tables);
				}
			}
		}

		private void zzAddTables<T>(SimpleCollection<T> columns, SimpleCollection<string> tables) where T : ItemViewMember {
			// Only the table name is read from each member, so groups, sorts and display columns
			// add to the set in the same way.
			foreach (ItemViewMember column in columns) {
				string table = column.TableName;
				if (!tables.Contains(table))
					tables.Add(table, table);
			}
		}

		public string GroupColumns {
			get {
				// Serializes anew on every read, so the string always reflects the current
				// collection.
				return zzColListToXML(mGroups);
			}
			set {
				mGroups = zzXMLToColList<ItemViewGroup>(value);
			}
		}

		public string DisplayColumns {
			get {
				return zzColListToXML(mColumns);
			}
			set {
				// Throws on malformed XML. A root with the wrong name yields an empty list, and
				// the mandatory columns are then added to it.
				mColumns = zzXMLToColList<ItemViewColumn>(value);
				// cannot remove the mandatory ones - so need to ensure that they stay...
				AddDefaultDisplayColumns();
			}
		}

		public string SortColumns {
			get {
				return zzColListToXML(mSorts);
			}
			set {
				mSorts = zzXMLToColList<ItemViewSort>(value);
			}
		}

		public SimpleCollection<ItemViewGroup> GroupColumnsCollection {
			get {
				return mGroups;
			}
			set {
				mGroups = value;
			}
		}

		public SimpleCollection<ItemViewSort> SortColumnCollection {
			get {
				return mSorts;
			}
			set {
				mSorts = value;
			}
		}

		public SimpleCollection<ItemViewColumn> DisplayColumnCollection {
			get {
				return mColumns;
			}
			set {
				mColumns = value;
			}
		}

		public override string ToString() {
			return Name;
		}

		private SimpleCollection<T> zzXMLToColList<T>(string xml) where T : ItemViewMember, new() {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			SimpleCollection<T> columns = new SimpleCollection<T>();
			// The root must be the member type name plus "s", for example ItemViewColumns for
			// ItemViewColumn; any other root returns an empty collection.
			if (doc.DocumentElement.Name != typeof(T).Name + "s")
				return columns;
			// go through...	
			for (int i = 0; i < doc.DocumentElement.ChildNodes.Count; i++) {
				// Each child is cast to XmlElement, so a comment or text node under the root would
				// make the cast throw.
				XmlElement node = (XmlElement)doc.DocumentElement.ChildNodes[i];				
				T col = new T();				
				col.FromXML(node);
				// Sequence follows document order: the first child gets 0, the second 1, and so
				// on.
				col.Sequence = i;
				columns.Add(col, col.Key);

			}
			return columns;
		}

		private string zzColListToXML<T>(SimpleCollection<T> columns) where T: ItemViewMember {
			// top node is the plural of the member type name...
			XmlDocument doc = new XmlDocument();
			// Builds an empty root such as <ItemViewSorts></ItemViewSorts>, the same name
			// zzXMLToColList checks for, so the output can be read back.
			doc.LoadXml("<" + typeof(T).Name + @"s></" + typeof(T).Name + "s>");
			
			for (int i=0; i<columns.Count; i++)
				columns[i].ToXML(doc.DocumentElement);
			return doc.OuterXml;
		}

		public override bool Equals(object obj) {			
			// The type test is exact, so an instance of a subclass never equals an ItemView. Two
			// views compare equal when their ItemViewId values match, which includes two unsaved
			// views that both have 0.
			if (obj == null || obj.GetType() != typeof(ItemView))
				return false;
			return ItemViewId == ((ItemView)obj).ItemViewId;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
