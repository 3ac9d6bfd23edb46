using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace BrineTia.BuyOut.Core.Reporting
{
	/// <summary>
	/// Base for printed reports. Each page prints the page header, then the document header on page
	/// 1 only, then the content header, then the content, and each step starts below the bottom of
	/// the area returned by the step before.
	/// </summary>
	public class ReportBase: PrintDocument
	{

        #region "constants"

        public enum XCoordinateEnum
		{
			Left,
			Center,
			Right
		}

		public enum YCoordinateEnum
		{
			Top,
			Center,
			Bottom
		}

        #endregion


        #region "properties"

        public Font TitleFont { get; set; }
        public Font ContentFont { get; set; }
		public Font ContentBoldFont { get; set; }
        public Font Heading1Font { get; set; }
        public int PageNumber { get; set; }
        public bool IsPreview { get; private set; }
        /// <summary>
        /// The margins come from DefaultPageSettings, so changing page settings after printing
        /// starts shifts every position worked out from them.
        /// </summary>
        public float MarginLeft
		{
			get
			{
				return this.DefaultPageSettings.Margins.Left;
			}
		}

		public float MarginRight
		{
			get
			{
				return this.DefaultPageSettings.Margins.Right;
			}
		}

		public float MarginTop
		{
			get
			{
				return this.DefaultPageSettings.Margins.Top;
			}
		}

		public float MarginBottom
		{
			get
			{
				return this.DefaultPageSettings.Margins.Bottom;
			}
        }

        public string DocumentTitle { get; set; } = "Report";

        /// <summary>
        /// Inner padding of a text box. It is applied on the side the text is aligned to and is
        /// taken off the width used to wrap the text.
        /// </summary>
        public float TextBoxPaddingLeft { get; set; } = 3;
		public float TextBoxPaddingRight { get; set; } = 3;
		public float TextBoxPaddingTop { get; set; } = 3;
		public float TextBoxPaddingBottom { get; set; } = 3;

        #endregion


        public ReportBase(string documentTitle)
		{
			this.DocumentTitle = documentTitle;
            TitleFont = new Font("Arial", 12, FontStyle.Bold);
            ContentFont = new Font("Arial", 8, FontStyle.Regular);
			ContentBoldFont = new Font("Arial", 8, FontStyle.Bold);
            Heading1Font = new Font("Arial", 10, FontStyle.Bold);
        }


        // Prepare for print preview or printing
        protected virtual void PrepareToPrint()
		{
			// This can be used by derived classes to do any prep work before print preview/printing
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// PageNumber is reset on each print or preview run. Without this, a second run after a
			// preview would go on counting from the last page.
			this.PageNumber = 0;
			this.IsPreview = (e.PrintAction == PrintAction.PrintToPreview);

			// Derived classes reset their row cursors here. This has to happen before the first
			// page is printed.
			this.PrepareToPrint();

			base.OnBeginPrint(e);
		}


		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			try
			{
				// Advance page number
				this.PageNumber += 1;

				// Print the page header
				RectangleF headerArea = this.PrintPageHeader(new PointF(this.MarginLeft, this.MarginTop), e);

				// Print document header if on first page
				if (this.PageNumber == 1)
					headerArea = this.PrintDocumentHeader(new PointF(this.MarginLeft, headerArea.Bottom + 12.5f), e);

				// Print content header
				headerArea = this.PrintContentHeader(new PointF(headerArea.Left, headerArea.Bottom), e);
		
				// Print the main page content
				this.PrintPageContent(new PointF(headerArea.Left, headerArea.Bottom), e);

				// See if page has more pages to be printed
				e.HasMorePages = this.HasMorePages();
			}
			catch (Exception ex)
			{
				// Any error cancels the whole print job rather than leaving a page half printed.
				Logging.LogException(ex);
				e.Cancel = true;
			}
		}


		protected virtual RectangleF PrintPageContent(PointF startingPoint, PrintPageEventArgs e)
		{
			// This area is used by derived classes to print the main content (other than header area).
			return new RectangleF(startingPoint, new SizeF(0, 0));
		}

		/// <summary>
		/// The default is a single page. Derived classes return true while content is left to
		/// print.
		/// </summary>
		protected virtual bool HasMorePages()
		{
			return false;
		}

        protected virtual RectangleF PrintPageHeader(PointF startingPoint, PrintPageEventArgs e)
        {
            try
            {
                // Print document title and page number
                PrintText(this.DocumentTitle, this.TitleFont, e.Graphics, e.PageBounds.Width / 2, startingPoint.Y, XCoordinateEnum.Center, YCoordinateEnum.Top);
                // The title is centred on the full page width, but the page number is
                // right-aligned to the right margin.
                var textArea = PrintText("Page " + this.PageNumber.ToString(), this.ContentFont, e.Graphics, e.PageBounds.Width - this.MarginRight, startingPoint.Y, XCoordinateEnum.Right, YCoordinateEnum.Top);

                // Print printed date
                textArea = PrintText(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), this.ContentFont, e.Graphics, e.PageBounds.Width - this.MarginRight, textArea.Bottom, XCoordinateEnum.Right, YCoordinateEnum.Top);

                // Draw line after header.
                float lineY = textArea.Bottom + textArea.Height / 2;
                // The gap above the rule is half a text line. The header area returned below adds
                // another half line plus 12, so content starts clear of the rule.
                e.Graphics.DrawLine(Pens.Black, this.MarginLeft, lineY, e.PageBounds.Width - this.MarginRight, lineY);

                // Return page header area
                return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width - this.MarginRight, lineY + textArea.Height / 2 + 12f - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		protected virtual RectangleF PrintDocumentHeader(PointF startingPoint, PrintPageEventArgs e)
		{
			// This area is used by derived classes to print a header on the 1st page of the report
			return new RectangleF(startingPoint, new SizeF(0, 0));
		}

		protected virtual RectangleF PrintContentHeader(PointF startingPoint, PrintPageEventArgs e)
		{
			// This area is used by derived classes to print a header preceding the main content on each page
			return new RectangleF(startingPoint, new SizeF(0, 0));
		}

		/// <summary>
		/// Draws text with the chosen reference point at (x, y) and returns the rectangle it
		/// covers. For example, with Right and a text width of 40 at x=500, the text is drawn from
		/// x=460.
		/// </summary>
		protected RectangleF PrintText(string text, Font font, Graphics g, float x, float y, XCoordinateEnum xCoord = XCoordinateEnum.Left, YCoordinateEnum yCoord = YCoordinateEnum.Top)
		{
			// Prints text at a given position, specifying X & Y coordinate reference
			try
			{
				// localize position so that it supports the different reference points (default is top/left)
				float locX = x;
				float locY = y;
				// The text is measured without a wrap width, so it is drawn on one line and the
				// rectangle returned fits that single line.
				var textSize = g.MeasureString(text, font);

				// Modify X position
				switch (xCoord)
				{
					case XCoordinateEnum.Right:
						locX -= textSize.Width;
						break;
					case XCoordinateEnum.Center:
						locX -= textSize.Width / 2;
						break;
				}

				// Modify Y position
				switch (yCoord)
				{
					case YCoordinateEnum.Bottom:
						locY -= textSize.Height;
						break;
					case YCoordinateEnum.Center:
						locY -= textSize.Height / 2;
						break;
				}

				// Print the text
				g.DrawString(text, font, Brushes.Black, locX, locY);
				return new RectangleF(locX, locY, textSize.Width, textSize.Height);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		/// <summary>
		/// Fills and outlines the box, then wraps the text to the box width minus the left and
		/// right padding. The text is not clipped to the box height, so callers size the box from
		/// GetTextHeight.
		/// </summary>
		protected RectangleF PrintTextWithBox(PointF startingPoint, string text, float boxWidth, float boxHeight, PrintPageEventArgs e, bool fillBox = false, bool outlineBox = true, ContentAlignment contentAlignment = ContentAlignment.MiddleLeft, bool boldText = false)
		{
			// Prints a rectangle with the text placed inside of it
			try
			{
				// Fill the background, if requested
				if (fillBox)
					e.Graphics.FillRectangle(Brushes.LightGray, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);

				// Outline the rectangle
				if (outlineBox)
				{
					var p = new Pen(Color.Black);
					p.Width = 0.25f;
					e.Graphics.DrawRectangle(p, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
				}
                if (text == "Sample Materials Co.")
                    System.Diagnostics.Debug.Print(text);
                // Measure text
                var textSize = e.Graphics.MeasureString(text, boldText ? ContentBoldFont : ContentFont, SafeCast.ToInt32((boxWidth - this.TextBoxPaddingLeft - this.TextBoxPaddingRight), 0));

                // Determine text placement
                var textPlacement = zzCalcTextPlacement(startingPoint, contentAlignment, textSize, boxWidth, boxHeight);

				// Draw text
				// The text is laid out in the width it was measured in; a rectangle only as wide as the measured text
				// wraps its last letter out of sight under Mono.
				var textArea = new RectangleF(textPlacement, new SizeF(boxWidth - this.TextBoxPaddingLeft - this.TextBoxPaddingRight, textSize.Height));
				e.Graphics.DrawString(text, boldText ? ContentBoldFont : ContentFont, Brushes.Black, textArea);

				// Return bounds of the box
				return new RectangleF(startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}
		
		/// <summary>
		/// Left and right alignment apply the padding, but centre alignment splits the free space
		/// evenly and adds no padding. Top and bottom apply the padding, while middle centres
		/// vertically.
		/// </summary>
		private PointF zzCalcTextPlacement(PointF startingPoint, ContentAlignment contentAlignment, SizeF textSize, float width, float height)
		{
			float x = startingPoint.X;
			float y = startingPoint.Y;

			// Setup X position
			switch (contentAlignment)
			{
				
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x += (width - textSize.Width) / 2;
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					x += this.TextBoxPaddingLeft;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x += width - textSize.Width - this.TextBoxPaddingRight;
					break;
			}

			// Setup Y position
			switch (contentAlignment)
			{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y += height - textSize.Height - this.TextBoxPaddingBottom;
					break;
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					y += (height - textSize.Height) / 2;
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					y += this.TextBoxPaddingTop;
					break;
			}
			return new PointF(x, y);
		}

		protected float GetTextHeight(string text, PrintPageEventArgs e, int maxWidth = 0, Font textFont = null)
		{
			// Used to determine the bounds of the text in a certain area
            if (textFont == null)
                textFont = ContentFont;
			// An empty string is measured as "X" so that a blank cell still gets one line of
			// height. A maxWidth of 0 means the full page width.
			return e.Graphics.MeasureString(text == "" ? "X" : text, textFont, SafeCast.ToInt32((maxWidth == 0 ? e.PageBounds.Width : maxWidth), 0)).Height;
		}


	}
}
