using System;
using System.Globalization;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// A custom cell that enables a datetimepicker to display when in edit mode.
    /// </summary>
    public class DateTimePickerCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Combines the culture's short date and short time patterns with one space between them,
        /// so seconds are never shown.
        /// </summary>
        public DateTimePickerCell()
        {
            //set the format to display Date + Time
            this.Style.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
        }


        /// <summary>
        /// The base call must come first because it sets up the editing control that is fetched
        /// next; an empty cell gets the null default value.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            //run base classes' version first
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            //attempt to cast to DateTimePickerEditingControl
            DateTimePickerEditingControl editingControl = EditingControlHost.Attach<DateTimePickerEditingControl>(this.DataGridView);

            //if current cell has no value set control to bind to the return value of DefaultNewRowValue
            if (this.Value == null || this.Value == DBNull.Value)
            {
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
                return typeof(DateTimePickerEditingControl);
            }
        }

        /// <summary>
        /// Nullable so that an empty cell holds null; InitializeEditingControl casts the value to
        /// DateTime? and expects this type.
        /// </summary>
        public override Type ValueType
        {
            get
            {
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
