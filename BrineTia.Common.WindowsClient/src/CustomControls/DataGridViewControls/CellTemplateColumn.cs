/*
 * A grid column generic over its cell type. The constructor gives the base a new TCell as its
 * template, and the CellTemplate setter refuses any other cell type, so the column's cells, made
 * from that template, are TCells.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn whose cells are TCell (or a type derived from it).
    /// </summary>
    public class CellTemplateColumn<TCell> : DataGridViewColumn where TCell : DataGridViewCell, new()
    {
        public CellTemplateColumn()
            : base(new TCell())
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
                // Null passes and clears the template; a subclass of TCell also passes the is
                // test.
                if (value != null && !(value is TCell))
                {
                    throw new InvalidCastException("Must be a " + typeof(TCell).Name);
                }
                base.CellTemplate = value;
            }
        }
    }
}
