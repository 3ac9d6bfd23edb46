/*
 * Prints a paginated recap of message strings, one message per block, under a page header, with
 * the package name added on the first page only. OnBeginPrint resets the page and line counters
 * and creates the fonts that every drawing helper reads, so a print run has to pass through it
 * before any page is drawn. Each OnPrintPage call draws the header, and then zzPrintLines draws
 * messages from mCurrentLine onward until the next one would cross the bottom margin. The counter
 * it leaves behind is where the following page resumes, and pages continue while messages remain.
 * Every layout helper returns the rectangle it covered so the caller can stack the next block
 * below it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.Reporting
{
	public class CreateCommitmentsRecap : PrintDocument
	{
		//Class constructor
		public CreateCommitmentsRecap(string buyoutPackageName, List<string> informationMessages)
		{
			// The caller's list is stored by reference, so anything the caller adds to it before
			// printing is printed too.
			mBuyoutPackageName = buyoutPackageName;
			mMessages = informationMessages;
		}

		/// <summary>
		/// Incremented at the start of each page, so the first page is 1; it feeds the Page label
		/// and selects the first-page-only document header.
		/// </summary>
		protected int mPageNumber = 0;
		protected bool mPreviewing = false;
		/// <summary>
		/// Index of the next message to print; it persists across OnPrintPage calls so each page
		/// resumes where the previous one stopped.
		/// </summary>
		protected int mCurrentLine = 0;
		/// <summary>
		/// These fonts stay null until OnBeginPrint runs.
		/// </summary>
		protected Font mDocumentTitleFont;
		protected Font mNormalFont;
		protected Font mBoldFont;
		private string mBuyoutPackageName;
		private List<string> mMessages;

		/// <summary>
		/// Margins are read from DefaultPageSettings on each access, in hundredths of an inch, the
		/// same units as PageBounds.
		/// </summary>
		public float MarginLeft { get { return DefaultPageSettings.Margins.Left; } }
		public float MarginRight { get { return DefaultPageSettings.Margins.Right; } }
		public float MarginTop { get { return DefaultPageSettings.Margins.Top; } }
		public float MarginBottom { get { return DefaultPageSettings.Margins.Bottom; } }

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			// Resetting here lets the same document be printed or previewed again from its first
			// message.
			mCurrentLine = 0;
			mPageNumber = 0;

			mPreviewing = (e.PrintAction == PrintAction.PrintToPreview);

			mDocumentTitleFont = new Font("Arial", 12, FontStyle.Bold);
			mNormalFont = new Font("Arial", 8, FontStyle.Regular);
			mBoldFont = new Font("Arial", 8, FontStyle.Bold);

			base.OnBeginPrint(e);
		}

		/// <summary>
		/// Draws the package name at the starting point in the title font and returns a
		/// full-page-width block as tall as that text plus a 10-unit gap.
		/// </summary>
		protected virtual RectangleF zzPrintDocumentHeader(PointF startingPoint, PrintPageEventArgs e)
		{
			float quoteTypeTextHeight = zzGetTextHeight(mBuyoutPackageName, e, mDocumentTitleFont);
			RectangleF quoteTypeTextBounds = new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width, quoteTypeTextHeight);
			zzPrintText(mBuyoutPackageName, mDocumentTitleFont, e.Graphics, startingPoint.X, startingPoint.Y,
				XCoordinateEnum.Left, YCoordinateEnum.Top);
			return new RectangleF(quoteTypeTextBounds.X, quoteTypeTextBounds.Y, quoteTypeTextBounds.Width, quoteTypeTextBounds.Height + 10);
		}

		/// <summary>
		/// Returns a zero-size rectangle at the starting point, so this layout has no heading row
		/// unless a derived class overrides it.
		/// </summary>
		protected virtual RectangleF zzPrintColumnHeadings(PointF startingPoint, PrintPageEventArgs e)
		{
			return new RectangleF(startingPoint, new SizeF(0, 0));
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			try
			{
				e.HasMorePages = true;

				mPageNumber++;

				// The returned Bottom is the header's rule line.
				RectangleF headerBounds = zzPrintPageHeader(new PointF(MarginLeft, MarginTop), e, "Create Commitments Journal");

				// The package name goes 12.5 units under the rule, and headerBounds is replaced so
				// the messages start beneath it.
				if (mPageNumber == 1)
					headerBounds = zzPrintDocumentHeader(new PointF(MarginLeft, headerBounds.Bottom + 12.5f), e);

				zzPrintLines(new PointF(headerBounds.Left, headerBounds.Bottom), e);

				// More pages are requested only while messages remain; for example, with 40
				// messages of which 32 fit on page 1, mCurrentLine is 32 < 40, so page 2 follows.
				e.HasMorePages = (mCurrentLine < mMessages.Count);
			}
			catch (Exception ex)
			{
				// A failure is logged and the print job is cancelled rather than the exception
				// propagating.
				Logging.LogException(ex);
				e.Cancel = true;
			}
		}

		private RectangleF zzPrintLines(PointF startingPoint, PrintPageEventArgs e)
		{
			RectangleF priorBounds = new RectangleF(startingPoint, new SizeF(0, 0));

			while (mCurrentLine < mMessages.Count)
			{
				string description = mMessages[mCurrentLine];

				// Passing null makes zzGetTextHeight measure with mNormalFont.
				float descriptionHeight = zzGetTextHeight(description, e, null);

				RectangleF descBlockBounds = new RectangleF(priorBounds.X, priorBounds.Y, e.PageBounds.Width, descriptionHeight);

				// A message that would cross the bottom margin is not drawn and mCurrentLine is
				// not advanced, so it becomes the first message on the next page.
				if (descBlockBounds.Bottom > ((e.PageBounds.Bottom - MarginBottom)))
				{
					break;
				}

				// No fill and no outline; the box is exactly as tall as the message's wrapped
				// text.
				zzPrintTextBox(descBlockBounds.Location, description, descBlockBounds.Width, descBlockBounds.Height,
					e,
					false, false, ContentAlignment.MiddleLeft);

				mCurrentLine++;

				// The next message starts at this one's bottom edge, with no extra spacing.
				priorBounds = new RectangleF(descBlockBounds.X, descBlockBounds.Bottom, 0, 0);
			}

			return new RectangleF(startingPoint.X, startingPoint.Y,
				priorBounds.Right - startingPoint.X, priorBounds.Bottom - startingPoint.Y);
		}

		private float zzGetTextHeight(string text, PrintPageEventArgs e, Font textFont = null)
		{
			if (textFont == null) textFont = mNormalFont;

			// An empty message is measured as "X" so it still reserves one line; the width limit
			// makes long text wrap and measure as several lines.
			return e.Graphics.MeasureString(text == "" ? "X" : text, textFont, SafeCast.ToInt32(e.PageBounds.Width)).Height;
		}

		protected virtual RectangleF zzPrintPageHeader(PointF startingPoint, PrintPageEventArgs e, string documentTitle)
		{
			try
			{
				// The title is centred on the full page width, not on the area between the
				// margins.
				zzPrintText(documentTitle, mDocumentTitleFont, e.Graphics, e.PageBounds.Width / 2, startingPoint.Y, XCoordinateEnum.Center, YCoordinateEnum.Top);
				RectangleF blockBounds = zzPrintText("Page " + mPageNumber.ToString(), mNormalFont, e.Graphics, e.PageBounds.Width - MarginRight, startingPoint.Y, XCoordinateEnum.Right, YCoordinateEnum.Top);
				// The date and time go directly under the page number, right-aligned to the same
				// edge, using the clock at the moment each page is drawn.
				blockBounds = zzPrintText(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), mNormalFont, e.Graphics, e.PageBounds.Width - MarginRight, blockBounds.Bottom, XCoordinateEnum.Right, YCoordinateEnum.Top);

				// The rule sits half a date-line below the date; a date line spanning 140 to 153
				// puts it at 159.5.
				float headerBottom = blockBounds.Bottom + blockBounds.Height / 2;
				e.Graphics.DrawLine(Pens.Black, MarginLeft, headerBottom, e.PageBounds.Width - MarginRight, headerBottom);

				// The returned height extends down to the rule, including the half-line gap below
				// the date line.
				return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width - MarginRight, headerBottom - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		protected RectangleF zzPrintTextBox(PointF startingPoint, string text, float boxWidth, float boxHeight,
			PrintPageEventArgs e,
			bool fillBox = false, bool outlineBox = true, ContentAlignment contentAlignment = ContentAlignment.MiddleLeft,
			bool boldText = false)
		{
			try
			{
				// The fill is painted first so the outline and text are drawn over it.
				if (fillBox) e.Graphics.FillRectangle(Brushes.LightGray, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
				if (outlineBox)
				{
					Pen outlinePen = new Pen(Color.Black);
					outlinePen.Width = .25f;

					e.Graphics.DrawRectangle(outlinePen, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
				}

				// Placement uses the size measured in the bold font even when the text is drawn in
				// the normal font.
				SizeF textSize = e.Graphics.MeasureString(text, mBoldFont);

				PointF textPlacement = zzCalcTextPlacement(startingPoint, contentAlignment, textSize, boxWidth, boxHeight);
				zzPrintText(text, (boldText ? mBoldFont : mNormalFont), e.Graphics, textPlacement.X, textPlacement.Y, XCoordinateEnum.Left, YCoordinateEnum.Top);

				return new RectangleF(startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		/// <summary>
		/// Returns the top-left point for text inside a box: horizontally centred, or 3 units in
		/// from the left or right edge; vertically centred, or 6 units from the top or bottom.
		/// </summary>
		private PointF zzCalcTextPlacement(PointF startingPoint, ContentAlignment contentAlignment, SizeF textSize, float width, float height)
		{

			float x = startingPoint.X;
			float y = startingPoint.Y;

			switch (contentAlignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					// Example: a box 100 wide holding text 40 wide gives x + 30.
					x += (width - textSize.Width) / 2;
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					x += 3;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x += (width - textSize.Width) - 3;
					break;
			}

			switch (contentAlignment)
			{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y += height - textSize.Height - 6;
					break;
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					// Example: a box 20 high holding text 14 high gives y + 3.
					y += ((height - textSize.Height) / 2);
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					y += 6;
					break;
			}
			return new PointF(x, y);
		}

		/// <summary>
		/// The point (x, y) is an anchor, and xCoord and yCoord say which edge or centre of the
		/// measured text sits on it.
		/// </summary>
		protected RectangleF zzPrintText(string text, Font font, Graphics g, float x, float y, XCoordinateEnum xCoord = XCoordinateEnum.Left, YCoordinateEnum yCoord = YCoordinateEnum.Top)
		{
			try
			{
				float bufx = x;
				float bufy = y;

				//uses these to determine whether to set up DrawString for left allignment, right alignment etc
				SizeF size = g.MeasureString(text, font);

				switch (xCoord)
				{
					case XCoordinateEnum.Right:
						// Example: a Right anchor at x = 750 with text 60 wide draws from 690, so
						// the text ends at 750.
						bufx = bufx - size.Width;
						break;
					case XCoordinateEnum.Center:
						bufx = bufx - (size.Width / 2);
						break;
				}

				switch (yCoord)
				{
					case YCoordinateEnum.Bottom:
						bufy = bufy - size.Height;
						break;
					case YCoordinateEnum.Center:
						bufy = bufy - (size.Height / 2);
						break;
				}

				g.DrawString(text, font, Brushes.Black, bufx, bufy);
				// The result is the rectangle actually drawn after anchoring, so callers can place
				// the next item at its Right or Bottom.
				return new RectangleF(bufx, bufy, size.Width, size.Height);
			}
			catch (Exception ex)
			{
				// The exception is logged and whatever LogException returns is thrown.
				throw Logging.LogException(ex);
			}
		}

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
	}
}
