/*
 * Models one step of a navigation strip as a plain object rather than a control: it computes its
 * own bounds and a six-point arrow polygon, paints itself onto a caller-supplied Graphics, and
 * hit-tests points against that same polygon. InitLayout derives the height from the measured text
 * and rebuilds the main rectangle and polygon. Setting Location reruns it, while IsFirst, IsLast
 * and PlacementWidth only take effect at the next InitLayout. Draw paints the gradient fill, then
 * the 3D edge lines, then the text. Changes to Text or Enabled raise Dirty so the owner can
 * repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;
namespace BrineTia.Common.WindowsClient.CustomControls;

public class NavButton
{
    public event EventHandler Dirty;

    /// <summary>
    /// The first button gets a flat left edge instead of a notch, and the last gets a flat right
    /// edge instead of an arrow point.
    /// </summary>
    private bool mIsFirst = false, mIsLast = false, mIsEnabled = true, mMouseHover = false, mSelected = false;
    private Point mLocation;
    private string mText = "", mName = "", mDescription = "";
    /// <summary>
    /// mClientRectangle is the full bounds including the arrow point; mMainRect excludes the notch
    /// and point zones and is used to centre the text.
    /// </summary>
    private Rectangle mClientRectangle, mMainRect;

    private NavStepStyle mStyle;
    /// <summary>
    /// Holds six vertices, rebuilt by InitLayout; the same array is used for filling and for
    /// ContainsPoint.
    /// </summary>
    private PointF[] mPolygonPoints;

    internal NavButton(string name, string text, string description, NavStepStyle style)
    {
        mName = name;
        mText = text;
        mDescription = description;
        mStyle = style;
        // At this point mLocation is (0,0) and PlacementWidth reads the still-empty rectangle
        // width, 0.
        InitLayout();
    }

    internal void InitLayout()
    {
        var textSize = TextRenderer.MeasureText(mText, mStyle.ButtonFont);
        // The value held in halfDiagonalLength is the button height, twice the text height. With a
        // text height of 13, the height is 26 and diagonalLength = 26/2 - 1 + 0 = 12.
        var halfDiagonalLength = 2 * textSize.Height;
        var diagonalLength = (halfDiagonalLength / 2 - 1) + (halfDiagonalLength % 2);

        // Width is the current PlacementWidth plus one diagonal, so the arrow point reaches past
        // the placement width on every button except the last.
        var rectangle = new Rectangle(mLocation.X, mLocation.Y, PlacementWidth + (mIsLast ? 0 : diagonalLength), halfDiagonalLength);
        mClientRectangle = rectangle;
        // mClientRectangle must be assigned first because zzMainRect and zzPolygonPoints both read
        // it.
        mMainRect = zzMainRect();
        mPolygonPoints = zzPolygonPoints();
    }

    internal void Draw(Graphics graphicsBuffer)
    {
        // The fill goes first so the edge lines and text paint over it.
        zzDrawPolygon(graphicsBuffer);
        zzDraw3dLines(graphicsBuffer);
        zzDrawText(graphicsBuffer);
    }

    private NavColorGradient zzGetColors()
    {
        // Disabled takes precedence over Selected. Hover swaps the two colours, which flips the
        // gradient top to bottom.
        NavColorGradient colorGradient = mIsEnabled
            ? mSelected ? mStyle.SelectedColors : mStyle.EnabledColors
            : mStyle.DisabledColors;
        if (mMouseHover)
            colorGradient = new NavColorGradient(colorGradient.Color2, colorGradient.Color1);
        return colorGradient;
    }

    private void zzDrawPolygon(Graphics graphicsBuffer)
    {
        var bkColors = zzGetColors();
        // An angle of 90 runs the gradient vertically, from Color1 at the top to Color2 at the
        // bottom.
        using var gradientBrush = new LinearGradientBrush(mClientRectangle, bkColors.Color1, bkColors.Color2, 90);
        graphicsBuffer.FillPolygon(gradientBrush, mPolygonPoints);
    }

    private void zzDrawText(Graphics graphicsBuffer)
    {
        using var font = new Font(mStyle.ButtonFont, FontStyle.Bold);
        // The size is measured with the bold font that is actually drawn, so the centring matches
        // the rendered text.
        var textSize = (SizeF)TextRenderer.MeasureText(mText, font);
        // Centres the text in mMainRect, then raises it 2 pixels.
        var textPoint = new PointF(mMainRect.X + ((mMainRect.Width / 2) - (textSize.Width / 2)), mMainRect.Top + ((mMainRect.Height / 2) - (textSize.Height / 2)) - 2);
        // A gray copy offset one pixel right and down is drawn first, as a shadow under the
        // coloured text.
        graphicsBuffer.DrawString(mText, font, Brushes.Gray, new PointF(textPoint.X + 1, textPoint.Y + 1));
        using var textBrush = new SolidBrush(mStyle.ButtonFontColor);
        graphicsBuffer.DrawString(mText, font, textBrush, textPoint);
    }

    private void zzDraw3dLines(Graphics graphicsBuffer)
    {
        // Lighter pens go on the top and left edges and darker pens on the bottom and right,
        // giving a raised look. Right and bottom coordinates are reduced by 1 because
        // Rectangle.Right and Bottom lie just outside the area.
        int diagonalLength = zzDiagonalLength();
        using Pen light3dPen = new Pen(mStyle.Light3DColor),
            mediumDark3dPen = new Pen(mStyle.MediumDark3DColor),
            mediumLight3dPen = new Pen(mStyle.MediumLight3DColor),
            dark3dPen = new Pen(mStyle.Dark3DColor);

        /*
        left >
              _____________________
             /\
            /  \
           /    \
          /      \
         /________\
        */
        if (!mIsFirst)
            graphicsBuffer.DrawLine(mediumLight3dPen, new Point(mClientRectangle.Left, mClientRectangle.Top), new Point(mClientRectangle.Left + diagonalLength, mClientRectangle.Top + diagonalLength));
        /*
        right >      
        ____________________________
                                 /\
                                /  \
                               /    \
                              /      \
                             /________\
        */
        if (!mIsLast)
            graphicsBuffer.DrawLine(mediumDark3dPen, new Point(mClientRectangle.Right - diagonalLength - 1, mClientRectangle.Top), new Point(mClientRectangle.Right - 1, mClientRectangle.Top + diagonalLength));

        // The last button has a square right end, so its bottom and right edges are straight.
        // Other buttons stop the bottom line where the arrow begins and trace its lower diagonal
        // back up.
        if (mIsLast)
        {
            /*
            bottom
            ________________
            */
            graphicsBuffer.DrawLine(dark3dPen, new Point(mClientRectangle.Left, mClientRectangle.Bottom - 1), new Point(mClientRectangle.Right - 1, mClientRectangle.Bottom - 1));
            /*
            right >   | 
            __________|_
                     /|_|
                    / | |
                   /  | |
                  /   | |
                 /____|_|
            */
            graphicsBuffer.DrawLine(dark3dPen, new Point(mClientRectangle.Right - 1, mClientRectangle.Top), new Point(mClientRectangle.Right - 1, mClientRectangle.Bottom - 1));
        }
        else
        {
            /*
            bottom
             ________ __________
            |
            */
            graphicsBuffer.DrawLine(dark3dPen, new Point(mClientRectangle.Left, mClientRectangle.Bottom - 1), new Point(mClientRectangle.Right - diagonalLength - 1, mClientRectangle.Bottom - 1));
            /*
                         ___________\
            right >                  \
                                     /
                                    /
                                   /
            */
            graphicsBuffer.DrawLine(dark3dPen, new Point(mClientRectangle.Right - diagonalLength - 1, mClientRectangle.Bottom - 1), new Point(mClientRectangle.Right - 2, mClientRectangle.Bottom - diagonalLength));
        }

        // The top edge runs the full width only when there is no arrow point.
        if (mIsLast)
            graphicsBuffer.DrawLine(light3dPen, new Point(mClientRectangle.Left, mClientRectangle.Top), new Point(mClientRectangle.Right - 1, mClientRectangle.Top));
        else
            /*
            top
             _______ _________
             
            */
            graphicsBuffer.DrawLine(light3dPen, new Point(mClientRectangle.Left, mClientRectangle.Top), new Point(mClientRectangle.Right - diagonalLength - 1, mClientRectangle.Top));
        
        // The first button gets a vertical left edge. Others get the lower half of the notch,
        // running from the bottom-left corner toward the middle.
        if (mIsFirst)
            /*
            left
             |_______       
             | 
             | 
             | 
             |_______
             
            */
            graphicsBuffer.DrawLine(light3dPen, new Point(mClientRectangle.Left, mClientRectangle.Top), new Point(mClientRectangle.Left, mClientRectangle.Bottom - 1));
        else
            /*
            left
             _                 
             \ 
              \____________  
              /
             / 
             \_______________
            */
            graphicsBuffer.DrawLine(light3dPen, new Point(mClientRectangle.Left, mClientRectangle.Bottom - 1), new Point(mClientRectangle.Left + diagonalLength - 1, mClientRectangle.Bottom - diagonalLength));
    }

    private int zzDiagonalLength()
    {
        int height = mClientRectangle.Height;
        // Height 26 gives 13 - 1 + 0 = 12, and height 27 gives 13 - 1 + 1 = 13. InitLayout,
        // Diagonal and MinimumPlacementWidth use the same formula.
        return (height / 2 - 1) + (height % 2);
    }

    private Rectangle zzMainRect()
    {
        int diagonalLength = zzDiagonalLength();
        // Excludes the left notch unless first and the right point unless last. A middle button
        // 100 wide with diagonal 12 gets X + 12 and width 76.
        var rectangle = new Rectangle(mClientRectangle.Left + (mIsFirst ? 0 : diagonalLength),
                                      mClientRectangle.Top,
                                      mClientRectangle.Width - (mIsLast ? 0 : diagonalLength) - (mIsFirst ? 0 : diagonalLength),
                                      mClientRectangle.Height);
        return rectangle;
    }

    private PointF[] zzPolygonPoints()
    {
        // Integer division happens before the float conversion, so height 27 gives radius 13.
        // Points run clockwise: top-left, top where the point begins, right-middle tip, bottom
        // below it, bottom-left, and the left-middle notch.
        float radius = mClientRectangle.Height / 2;

        var points = new PointF[6];
        points[0] = new PointF(mClientRectangle.Left, mClientRectangle.Top);
        // For the last button, points 1, 2 and 3 share the right edge, so the right end is square.
        // Point 5 does the same on the left for the first button.
        if (mIsLast)
            points[1] = new PointF(mClientRectangle.Right, mClientRectangle.Top);
        else
            points[1] = new PointF(mClientRectangle.Right - radius, mClientRectangle.Top);
        points[2] = new PointF(mClientRectangle.Right, mClientRectangle.Top + radius);
        points[3] = new PointF(points[1].X, mClientRectangle.Bottom);
        points[4] = new PointF(points[0].X, points[3].Y);
        if (mIsFirst)
            points[5] = new PointF(mClientRectangle.Left, points[2].Y);
        else
            points[5] = new PointF(mClientRectangle.Left + radius, points[2].Y);
        return points;
    }

    public bool ContainsPoint(int X, int Y)
    {
        /*A point is in a polygon if a line from the point to infinity crosses the polygon an odd number of times.*/
        var result = false;
        var point = new Point(X, Y);

        var i = 0;
        // j starts at the last vertex, so the first edge tested is the closing edge back to vertex
        // 0.
        var j = mPolygonPoints.Count() - 1;
        for (i = 0; i < mPolygonPoints.Count(); i++)
        {
            // The first test requires the edge to straddle the point's Y. This also keeps the
            // divisor non-zero. The second test computes the edge's X at that Y and counts a
            // crossing when it lies left of the point. The half-open < and >= checks count a
            // vertex at exactly that Y only once.
            if ((((mPolygonPoints[i].Y < point.Y) && (mPolygonPoints[j].Y >= point.Y)) || ((mPolygonPoints[j].Y < point.Y) && (mPolygonPoints[i].Y >= point.Y))) &&
                (mPolygonPoints[i].X + (point.Y - mPolygonPoints[i].Y) / (mPolygonPoints[j].Y - mPolygonPoints[i].Y) * (mPolygonPoints[j].X - mPolygonPoints[i].X) < point.X))
            {
                result = !result;
            }

            j = i;
        }

        return result;
    }

    public string Name
    {
        get { return mName; }
        // Changing Name, Description, Selected or MouseHover raises no Dirty, so the owner must
        // repaint itself after these.
        internal set { this.mName = value; }
    }
    public string Text
    {
        get { return mText; }
        set
        {
            mText = value;
            // Raises Dirty but does not re-run InitLayout, so the bounds keep the old text
            // measurement.
            OnDirty();
        }
    }
    public string Description
    {
        get { return mDescription; }
        set { mDescription = value; }
    }
    public bool Enabled
    {
        get { return mIsEnabled; }
        set
        {
            mIsEnabled = value;
            OnDirty();
        }
    }
    public bool Selected
    {
        get { return mSelected; }
        internal set { mSelected = value; }
    }
    internal bool IsFirst
    {
        get { return mIsFirst; }
        set { mIsFirst = value; }
    }
    internal bool IsLast
    {
        get { return mIsLast; }
        set { mIsLast = value; }
    }
    internal bool MouseHover
    {
        get { return mMouseHover; }
        set { mMouseHover = value; }
    }
    internal Rectangle ClientRectangle
    {
        get { return mClientRectangle; }
    }
    internal Point Location
    {
        get { return mLocation; }
        set
        {
            mLocation = value;
            // Rebuilds the rectangle, main rectangle and polygon at the new position.
            InitLayout();
        }
    }
    internal int PlacementWidth
    {
        get { return mClientRectangle.Width; }
        // Writes the width straight into mClientRectangle. mMainRect and the polygon stay stale
        // until InitLayout, which then adds the diagonal on top of this width.
        set { mClientRectangle.Width = value; }
    }
    internal int Diagonal
    {
        get { return ((mClientRectangle.Height / 2 - 1) + (mClientRectangle.Height % 2)); }
    }
    internal int MinimumPlacementWidth
    {
        get
        {
            var textSize = TextRenderer.MeasureText(mText, mStyle.ButtonFont);

            // With text 60 wide, padding 5 and text height 13, the result is 70. A non-first
            // button adds the diagonal of 12 for its left notch, giving 82.
            var result = textSize.Width + (mStyle.ButtonTextPadding * 2);
            var halfDiagonalLength = 2 * textSize.Height;
            var diagonalLength = (halfDiagonalLength / 2 - 1) + (halfDiagonalLength % 2);

            if (!mIsFirst)
                result += diagonalLength;
            return result;
        }
    }

    public void OnDirty()
    {
        // Copying to a local keeps an unsubscribe between the null check and the call from nulling
        // the handler. If a handler throws, later handlers in the list do not run; the exception
        // is logged and not rethrown.
        EventHandler tempHandler = Dirty;
        try
        {
            tempHandler?.Invoke(this, new EventArgs());
        }
        catch (Exception ex)
        {
            Logging.LogEventException(ex, nameof(Dirty), tempHandler);
        }
    }
}
