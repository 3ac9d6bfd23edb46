using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of DatePickerCells, which edit a date in place.
    /// </summary>
    public class DatePickerColumn : DataGridViewColumn
    {
        public DatePickerColumn()
            : base(new DatePickerCell())
        { }

        [
            Category("Behavior"),
            Description("The template cell that is used for other cells in the column."),
            Browsable(false)
        ]
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is DatePickerCell))
                {
                    throw new InvalidCastException("Must be a DatePickerCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
