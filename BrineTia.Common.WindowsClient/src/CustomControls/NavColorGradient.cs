using System.Drawing;
using System.Drawing.Drawing2D;

namespace BrineTia.Common.WindowsClient.CustomControls
{
    /// <summary>
    /// The NavColorGradient class defines colors to be used in drawing gradients in the NavStepControl.
    /// </summary>
    public class NavColorGradient
    {
        /// <summary>
        /// The first color of the gradient.
        /// </summary>
        public Color Color1 { get; set; }

        /// <summary>
        /// The second color of the gradient.
        /// </summary>
        public Color Color2 { get; set; }

        /// <summary>
        /// The color gradient constructor takes two colors.
        /// </summary>
        /// <param name="color1"></param>
        /// <param name="color2"></param>
        public NavColorGradient(Color color1, Color color2)
        {
            // Colors are stored as given, with no check; a transparent or empty Color is kept.
            Color1 = color1;
            Color2 = color2;
        }

        /// <summary>
        /// Creates a new color gradient that is the reverse of this one.
        /// </summary>
        /// <returns></returns>
        public NavColorGradient Invert()
        {
            // Swaps the two ends, so new NavColorGradient(A, B).Invert() gives (B, A). The
            // original is left as it was.
            return new NavColorGradient(Color2, Color1);
        }

        /// <summary>
        /// Creates a new color gradient that is identical to this one.
        /// </summary>
        /// <returns></returns>
        public NavColorGradient Clone()
        {
            // Copying by value gives a separate object, so setting Color1 or Color2 on the copy
            // leaves this one unchanged.
            return new NavColorGradient(Color1, Color2);
        }
    }
}
