using System;
using System.Globalization;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// A custom cell that enables a datepicker to display when in edit mode.
    /// </summary>
    public class DatePickerCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// The format is read from the current culture when the cell is built, so cells made before
        /// a culture change keep the old short date pattern.
        /// </summary>
        public DatePickerCell()
        {
            //set the format such that a Date Only field is displayed
            this.Style.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
        }


        /// <summary>
        /// The base call must come first: it creates and attaches the editing control that is read
        /// back from DataGridView.EditingControl below.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            //run base classes' version first
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            //attempt to cast to DatePickerEditingControl
            DatePickerEditingControl editingControl = EditingControlHost.Attach<DatePickerEditingControl>(this.DataGridView);

            //if current cell has no value set control to bind to the return value of DefaultNewRowValue
            if (this.Value == null || this.Value == DBNull.Value)
            {
                // DefaultNewRowValue is null, so an empty cell leaves the picker with a null value
                // rather than today's date.
                editingControl.Value = (DateTime?)DefaultNewRowValue;
            }
            else
            {
                //bind to the cell's value property
                editingControl.Value = (DateTime?)this.Value;
            }
        }

        //overriden properties
        public override Type EditType
        {
            get
            {
                //return editing control type
                return typeof(DatePickerEditingControl);
            }
        }

        /// <summary>
        /// Nullable so that a cleared cell stores null instead of DateTime.MinValue; the casts in
        /// InitializeEditingControl depend on this type.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                //return Nullable<DateTime> so that null is default value
                return typeof(DateTime?);
            }
        }

        public override object DefaultNewRowValue
        {
            get { return null; }
        }

        /// <summary>
        /// The editor hands back "" for no date, so an empty cell stays empty and a cleared one
        /// becomes empty: DBNull, except in a bound object's DateTime? property, which takes null
        /// (a DataTable row would turn null into 01/01/0001).
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            if (!"".Equals(formattedValue))
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            object item = OwningRow?.DataBoundItem;
            return item == null || item is System.Data.DataRowView ? DBNull.Value : null;
        }
    }
}
