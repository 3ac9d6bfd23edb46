using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;
using BrineTia.Common.WindowsClient.Properties;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	/// <summary>
	/// 	Provides a editor for attaching values to a column.
	/// </summary>
	public partial class FilterValuesControl : UserControl {

		//Variables
		//**********************************
		private bool mDroppedDown = false;
		private IButtonControl mFocusedCtl = null;
		private FilterColumn mCurrentColumn = null;  //Column the values are being edited for.
		private FilterColumn mLastColumn = null;  //Did we need to refresh the values in the drop down?
		
		
		//Events
		//**********************************
		/// <summary>
		/// 	Event is fired when a value is needed that is not 
		/// 	already attached to a column. Depending how the
		/// 	implementor will control the amount of values
		/// 	that should be available. A good rule is that
		/// 	that if the column is only add as a value
		/// 	to one item then you need to provide a value
		/// 	that is unique for this item.    
		/// </summary>
		public event EventHandler<FilterColumnEventArgs> ValueDropDown;
		public List<object> OnValueDropDown(FilterColumn col) {
			EventHandler<FilterColumnEventArgs> lDelegate = ValueDropDown;
			try {
				// Handler exceptions are logged, not thrown; callers get null.
				if(lDelegate == null) return null;
				FilterColumnEventArgs lArgs = new FilterColumnEventArgs(col);
				lDelegate(this, lArgs);
				return lArgs.Column.Values;
			} catch(Exception ex) {
				Logging.LogEventException<FilterColumnEventArgs>(ex, "ValueDropDown", lDelegate);
				return null;
			}
		}
		
		
		//Methods and Properties
		//**********************************
		public FilterValuesControl() {
			InitializeComponent();
		}

		/// <summary>
		/// 	Values that the control will use to 
		/// 	suggest if the user would like to edit a value.
		/// </summary>
		public ComboBox.ObjectCollection Items {
			get {
				return txtValue.Items;
			}
		}
		
		/// <summary>
		/// 	List of current values the control has for the column.
		/// </summary>
		public ListView.ListViewItemCollection Values {
			get {
				return lvValues.Items;
			}
		}
		
		/// <summary>
		/// 	Current column to use for value types and options.
		/// </summary>
		public FilterColumn Column {
			get { return mCurrentColumn; }
			set { mCurrentColumn = value; }
		}
		
		/// <summary>
		/// 	Value in the value type box.
		/// </summary>
		public string Value {
			get { return txtValue.Text; }
			set { txtValue.Text = value; }
		}

		//Control Events
		//**********************************
		private void txtValue_Enter(object sender, EventArgs e) {
			// While the box has focus, Enter presses Add instead of the form's own accept button.
			// Leave puts the saved button back. ParentForm must be set.
			mFocusedCtl = ParentForm.AcceptButton;
			ParentForm.AcceptButton = cmdAdd;
		}
		
		private void txtValue_Leave(object sender, EventArgs e) {
			ParentForm.AcceptButton = mFocusedCtl;
		}
		
		/// <summary>
		/// mDroppedDown is set only when the list opens, so picking an item from the open list adds
		/// it at once. The flag is cleared after the add, so only the first selection after each
		/// opening adds a value.
		/// </summary>
		private void txtValue_SelectedIndexChanged(object sender, EventArgs e) {		
			//This is done to fix problem with entering a return and
			//pressing add when the user is selecting a selection
			//from the drop down using keyboard.
			if(mDroppedDown) {
				zzAddValue();
				mDroppedDown = false;
			}
		}
		
		private void txtValue_DropDown(object sender, EventArgs e) {
			zzPopulateDropDownValues();
			mDroppedDown = true;
		}
		
		private void txtValue_Validating(object sender, CancelEventArgs e) {
			//Allow ValidateError/ValidatingChanged event to propagate up
			OnValidating(e);
		}
		
		private void cmdAdd_Click(object sender, EventArgs e) {
			zzAddValue();
		}
		
		private void cmdDelete_Click(object sender, EventArgs e) {
			zzDeleteValue();
		}
		
		private void lvValues_Resize(object sender, EventArgs e) {
			// The single column fills the list minus the scroll bar, border and 4 pixels, so no
			// horizontal scroll bar appears.
			colHeader.Width = lvValues.Width - SystemInformation.VerticalScrollBarWidth - 
				SystemInformation.BorderSize.Width - 4;
		}
		
		
		//Methods
		//**********************************
		private void zzAddValue() {
			//Ensure the value does not all ready exist.
			string lName = txtValue.Text;
			//Ensure value not already exist.
			foreach(ListViewItem lLvi in lvValues.Items) {
				// Matching is on exact, case-sensitive text. A duplicate is ignored and left in
				// the box.
				if(lLvi.Text == lName) return;
			}
			lvValues.Items.Add(lName);
			txtValue.Text = "";
		}
		
		private void zzDeleteValue() {
			if(lvValues.SelectedItems.Count == 0) return;
			// The index is read before removal so the item now at that position is selected, or
			// the previous one if the last was removed. Example: with 3 items, deleting index 2
			// selects index 1.
			int lIndex = lvValues.SelectedItems[0].Index;
			lvValues.SelectedItems[0].Remove();
			//Was it the only one in the list?
			if(lvValues.Items.Count == 0) return;
			if(lIndex < lvValues.Items.Count) 
				lvValues.Items[lIndex].Selected = true;
			else 
				lvValues.Items[lIndex - 1].Selected = true;
		}
		
		private void zzPopulateDropDownValues() {
			try {
				// Clearing mLastColumn makes the next non-null column rebuild its suggestions.
				if(mCurrentColumn == null) {
					mLastColumn = null;
					txtValue.Items.Clear();
					return;
				}
	
				// The suggestions are rebuilt only when the column changes. Opening the list again
				// for the same column reuses the earlier items, even if the column's Values have
				// changed since.
				if(mCurrentColumn == mLastColumn) return;
				mLastColumn = mCurrentColumn;
				txtValue.Items.Clear();
				// Handlers are asked only when the column has no values yet. Their result is
				// stored on the column, so later openings skip the event.
				if(mCurrentColumn.Values == null) 
					mCurrentColumn.Values = OnValueDropDown(mCurrentColumn);
				// A null result means no handler was attached or a handler threw.
				if(mCurrentColumn.Values == null) return;
				foreach(object lValue in mCurrentColumn.Values) {
					txtValue.Items.Add(lValue.ToString());
				}
			} catch(Exception ex) {
				Logging.LogException(ex);
			}
		}
		
		/// <summary>
		/// 	Populates the UI with a list of values.
		/// </summary>
		/// <param name="values">Is a FilterValueCollection.</param>
		public void SetValues(object values) {
			lvValues.Items.Clear();
			// values must be a non-null FilterValueCollection, or the cast or the loop throws.
			FilterValueCollection lValues = (FilterValueCollection)values;
			foreach(object lItem in lValues) {
				lvValues.Items.Add(lItem.ToString());
			}
		}
		
		/// <summary>
		/// 	Gets a FilterValueCollection from the UI.
		/// </summary>
		/// <returns>FilterValueCollection.</returns>
		public FilterValueCollection GetValues() {
			FilterValueCollection lValues = new FilterValueCollection();
			foreach(ListViewItem lLvi in lvValues.Items) {
				lValues.Add(zzValue(lLvi.Text));
			}
			return lValues;
		}

		/// <summary>
		/// Column must be set. The list holds text only; this turns each entry back into the
		/// column's data type, and unlisted types stay strings.
		/// </summary>
		private object zzValue(string text) {
			switch(mCurrentColumn.DataType) {
				case FilterColumnDataTypeEnum.Boolean:
					return SafeCast.ToBoolean(text, false);
				case FilterColumnDataTypeEnum.Date:
				case FilterColumnDataTypeEnum.DateTime:
					return SafeCast.ToDate(text, default(DateTime));
				case FilterColumnDataTypeEnum.Decimal:
					return SafeCast.ToDecimal(text, 0);
				case FilterColumnDataTypeEnum.Double:
					return SafeCast.ToDouble(text, 0);
				case FilterColumnDataTypeEnum.Float:
					return SafeCast.ToSingle(text, 0);
				case FilterColumnDataTypeEnum.Int8:
					return SafeCast.ToSByte(text, 0);
				case FilterColumnDataTypeEnum.Int32:
					return SafeCast.ToInt32(text, 0);
				case FilterColumnDataTypeEnum.Int64:
					return SafeCast.ToInt64(text, 0);
				case FilterColumnDataTypeEnum.Int16:
					return SafeCast.ToInt16(text, 0);
				case FilterColumnDataTypeEnum.UInt8:
					return SafeCast.ToByte(text, 0);
				case FilterColumnDataTypeEnum.UInt32:
					return SafeCast.ToUInt32(text, 0);
				case FilterColumnDataTypeEnum.UInt64:
					return SafeCast.ToUInt64(text, 0);
				case FilterColumnDataTypeEnum.UInt16:
					return SafeCast.ToUInt16(text, 0);
				default:
					return text;
			}
		}
	}
}
