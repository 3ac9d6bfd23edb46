/*
 * Shows a spinning ring of 12 dots. Each tick advances the rotation offset mIndex, and each paint
 * redraws the ring, with the dots growing and darkening toward the leading dot.
 */
using System;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls
{
    public partial class WaitIcon : UserControl
    {
        private int mIndex = 0;

        public WaitIcon()
        {
            InitializeComponent();
        }
        
        private void WaitIcon_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // With integer division, a width of 60 gives a dot width of 10 and a radius of 25,
            // which keeps the dots inside the control.
            float circleWidth = this.Width / 6;
            float angle = Convert.ToSingle(Math.PI / 6);
            float startAngle = mIndex * angle;
            float radius = (this.Width - circleWidth) / 2;
            float centerX = this.Width / 2;
            float centerY = this.Height / 2;

            for (int i = 11; i >= 0; i--)
            {
                float x = -Convert.ToSingle(radius * Math.Sin(startAngle));
                float y = Convert.ToSingle(radius * Math.Cos(startAngle));
                // The dot for i = 11 is 0.45 of full size, and the dot for i = 0 is full size.
                float circleDrawWidth = circleWidth - i * (circleWidth / 20);
                
                // i = 11 is white, and i = 0 is (46, 134, 200). The largest, darkest dot is drawn
                // last, so it lies on top.
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255 - ((11 - i) * 19), 255 - ((11 - i) * 11), 255 - ((11 - i) * 5))))
                    e.Graphics.FillEllipse(brush, centerX + x - (circleDrawWidth / 2), centerY + y - (circleDrawWidth / 2), circleDrawWidth, circleDrawWidth);

                startAngle += angle;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            mIndex++;
            // Wraps at 12 so the offset stays within one turn of 12 steps of 30 degrees.
            if (mIndex >= 12)
                mIndex = 0;
            this.Refresh();
        }
    }
}
