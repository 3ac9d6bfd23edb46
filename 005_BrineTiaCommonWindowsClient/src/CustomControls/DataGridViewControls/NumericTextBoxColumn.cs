using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of NumericTextBoxCells, which edit a number in place.
    /// </summary>
    public class NumericTextBoxColumn : DataGridViewColumn
    {
        public NumericTextBoxColumn()
            : base(new NumericTextBoxCell())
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
                if (value != null && !(value is NumericTextBoxCell))
                {
                    throw new InvalidCastException("Must be a NumericTextBoxCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
