/*
 * A DataGridView subclass that turns on double buffering, builds and appends typed columns, draws
 * a light gray border and makes Return on the last row act like Tab. Each Add helper binds the
 * column to the data property of the same name, sets its caption, styles, read-only and frozen
 * flags, and returns it so callers can adjust it further. The Move methods shift the current cell
 * by one step and stop at the grid's edges.
 */
using BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls
{
	public class DoubleBufferedDataGridView : DataGridView
	{

		public DoubleBufferedDataGridView() : base()
		{
			// DoubleBuffered is protected on Control, so it can only be set from a subclass like
			// this one; it paints through an off-screen buffer to cut flicker.
			DoubleBuffered = true;
		}

		public EllipsesBoxColumn AddEllipsesBoxColumn(string name, string caption, DataGridViewCellStyle cellStyle, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			EllipsesBoxColumn col = new EllipsesBoxColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.DefaultCellStyle = cellStyle;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			// A width of 0 or less keeps the column's default width.
			if (width > 0) col.Width = width;
			this.Columns.Add(col);
			return col;
		}

		/// <summary>
		/// Takes no cell style, so check box cells keep the grid's default style.
		/// </summary>
		public DataGridViewCheckBoxColumn AddCheckBoxColumn(string name, string caption, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			DataGridViewCheckBoxColumn col = new DataGridViewCheckBoxColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			if (width > 0) col.Width = width;
			this.Columns.Add(col);
			return col;
		}

		public NumericTextBoxColumn AddNumericColumn(string name, string caption, DataGridViewCellStyle cellStyle, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			NumericTextBoxColumn col = new NumericTextBoxColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.DefaultCellStyle = cellStyle;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			if (width > 0) col.Width = width;
			this.Columns.Add(col);
			return col;
		}

		public DataGridViewTextBoxColumn AddColumn(string name, string caption, DataGridViewCellStyle cellStyle, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.DefaultCellStyle = cellStyle;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			if (width > 0) col.Width = width;
			this.Columns.Add(col);
			// The DataTable sync runs only when DataSource is exactly a DataTable, not a DataView
			// or a BindingSource; in that case name must match a table column, since Columns[name]
			// is null otherwise.
			if (this.DataSource != null)
			{
				if (this.DataSource.GetType() == typeof(DataTable))
				{
					((DataTable)this.DataSource).Columns[name].ReadOnly = readOnly;
					// MaxLength is -1 when unlimited, so only a real limit is copied; a string
					// column with MaxLength 50 caps typing at 50 characters.
					if (((DataTable)this.DataSource).Columns[name].MaxLength > 0) col.MaxInputLength = ((DataTable)this.DataSource).Columns[name].MaxLength;
				}
			}

			return col;
		}

		public DateTimePickerColumn AddDateTimeColumn(string name, string caption, DataGridViewCellStyle cellStyle, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			DateTimePickerColumn col = new DateTimePickerColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.DefaultCellStyle = cellStyle;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			if (width > 0) col.Width = width;
			this.Columns.Add(col);

			return col;
		}

		public DatePickerColumn AddDateColumn(string name, string caption, DataGridViewCellStyle cellStyle, DataGridViewCellStyle headerStyle, bool readOnly = true, bool frozen = false, int width = 0)
		{
			DatePickerColumn col = new DatePickerColumn();
			col.DataPropertyName = name;
			col.Name = name;
			col.HeaderText = caption;
			col.DefaultCellStyle = cellStyle;
			col.HeaderCell.Style = headerStyle;
			col.ReadOnly = readOnly;
			col.Frozen = frozen;
			if (width > 0) col.Width = width;
			this.Columns.Add(col);

			return col;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Drawn after the base paint so the border sits on top; DrawRectangle covers width+1
			// pixels, so a 200-wide grid needs 199 to keep the right edge visible.
			e.Graphics.DrawRectangle(Pens.LightGray, 0, 0, this.Width - 1, this.Height - 1);
		}

		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			// On the last row Return moves on as Tab would, then the base handling still runs;
			// ProcessDialogKey repeats this check so Return is caught on either key path.
			if (e.KeyCode == Keys.Return && this.CurrentRow != null && this.CurrentRow.Index == this.Rows.Count - 1)
				ProcessTabKey(e.KeyData);

			return base.ProcessDataGridViewKey(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Masking drops Shift, Ctrl and Alt, so Shift+Return also matches.
			Keys key = (keyData & Keys.KeyCode);
			if (key == Keys.Return && this.CurrentRow != null && this.CurrentRow.Index == this.Rows.Count - 1)
				ProcessTabKey(keyData);

			return base.ProcessDialogKey(keyData);
		}


		public void MoveDown()
		{
			// CurrentCell must be set; with 5 rows, row index 4 returns without moving.
			if (CurrentCell.RowIndex == Rows.Count - 1) return;
			CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
		}

		public void MoveUp()
		{
			if (CurrentCell.RowIndex == 0) return;
			CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex - 1];
		}

		public void MoveRight()
		{
			if (CurrentCell.ColumnIndex == Columns.Count - 1) return;
			// Moves by column index, not display order, so reordered columns may not move visually
			// right.
			CurrentCell = this[CurrentCell.ColumnIndex + 1, CurrentCell.RowIndex];
		}

		public void MoveLeft()
		{
			if (CurrentCell.ColumnIndex == 0) return;
			CurrentCell = this[CurrentCell.ColumnIndex - 1, CurrentCell.RowIndex];
		}
	}
}
