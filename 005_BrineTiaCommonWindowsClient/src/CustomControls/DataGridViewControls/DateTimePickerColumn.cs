using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of DateTimePickerCells, which edit a date and time in place.
    /// </summary>
    public class DateTimePickerColumn : DataGridViewColumn
    {
        public DateTimePickerColumn()
            : base(new DateTimePickerCell())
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
                if (value != null && !(value is DateTimePickerCell))
                {
                    throw new InvalidCastException("Must be a DateTimePickerCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
