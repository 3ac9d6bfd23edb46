/*
 * Draws a one-pixel-high black line across the control's full width; the constructor forces the
 * height to 1 after designer setup.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl;

public partial class FilterConnectorControl : UserControl
{
    public FilterConnectorControl()
    {
        InitializeComponent();
        this.Height = 1;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.DrawLine(Pens.Black, new Point(0, 0), new Point(this.Width, 0));
    }
}
