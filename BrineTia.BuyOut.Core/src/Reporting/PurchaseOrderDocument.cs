/*
 * Lays out a purchase order page for a quote: a header with the commitment number, From and To
 * address blocks side by side with a Project block below them, a row of grey column headings, one
 * bordered row per item, and a block of subtotal, tax and total. Five columns have fixed widths,
 * and the description column takes the rest of the printable width, so headings and item rows line
 * up. The item row and total block check the remaining page height first. When they do not fit,
 * they return an empty rectangle instead of drawing. Values come from the quote returned by
 * zzQuote(), the package returned by zzPackage(), and the mItems row at mCurrentItemIndex.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Data;

namespace BrineTia.BuyOut.Core.Reporting
{
	public class PurchaseOrderDocument : QuoteDocumentBase
	{
		/// <summary>
		/// Widths are in page units (hundredths of an inch) and add up to 400; zzDescWidth gives
		/// the description column whatever printable width is left.
		/// </summary>
		private const float COLWIDTH_ITEM = 50;
		private const float COLWIDTH_UNITS = 75;
		private const float COLWIDTH_UOM = 50;
		private const float COLWIDTH_PRICE = 100;
		private const float COLWIDTH_AMOUNT = 125;

		public PurchaseOrderDocument(Database db, List<Quote> quotes)
			: base(db, "Purchase Order", quotes)
		{
		}

		public override void OnQuotePrinted(Quote quote)
		{
			base.OnQuotePrinted(quote);
		}

		protected override RectangleF zzPrintPageHeader(PointF startingPoint, PrintPageEventArgs e, string documentTitle)
		{
			try
			{
				RectangleF blockBounds = base.zzPrintPageHeader(startingPoint, e, documentTitle);

				// The bold Number label goes at the left margin, below the base header's bounds by
				// a gap equal to that header's own height (its Bottom plus its Height).
				blockBounds = zzPrintText("Number:  ", mBoldFont, e.Graphics, MarginLeft, blockBounds.Bottom + blockBounds.Height, XCoordinateEnum.Left, YCoordinateEnum.Top);
				// The commitment number starts at the label's right edge, on the same top line.
				zzPrintText(zzQuote().CommitmentNumber, mNormalFont, e.Graphics, blockBounds.Right, blockBounds.Top, XCoordinateEnum.Left, YCoordinateEnum.Top);

				// The returned height reaches the bottom of the Number label, so content placed
				// below this header clears it.
				return new RectangleF(startingPoint.X, startingPoint.Y, blockBounds.Width, blockBounds.Bottom - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex, "documentTitle", documentTitle);
			}
		}



		protected override RectangleF zzPrintDocumentHeader(PointF startingPoint, PrintPageEventArgs e)
		{
			try
			{
				// Each address column is half the printable width less a 12.5 gutter; for example,
				// (850 − 100 − 100 − 12.5) / 2 = 318.75.
				float width = (e.PageBounds.Width - MarginLeft - MarginRight - 12.5f) / 2;
				RectangleF fromBlockBounds = zzPrintNameAddressBlock(startingPoint, width, "From:", zzPackage().FromCompanyId, zzPackage().FromContactId, zzPackage().FromAddressType, e);
				// The To block starts one column plus the gutter to the right, at the same top;
				// vendor addresses always use the street address type, while From uses the
				// package's own address type.
				RectangleF toBlockBounds = zzPrintNameAddressBlock(new PointF(startingPoint.X + width + 12.5f, startingPoint.Y), width, "To:", zzQuote().VendorCompanyId, zzQuote().VendorContactId, CompanyAddressTypeEnum.StreetAddress, e);

				// The Project block is placed under whichever of the From and To blocks is taller,
				// so it overlaps neither.
				float maxBounds = Math.Max(fromBlockBounds.Bottom, toBlockBounds.Bottom);

				// The project address is built from the package's site fields, with the package
				// Description in the company-name slot, for the overload that takes a NameAddress.
				NameAddress na = new NameAddress()
				{
					CompanyName = zzPackage().Description,
					Address1 = zzPackage().SiteAddressLine1,
					Address2 = zzPackage().SiteAddressLine2,
					Address3 = zzPackage().SiteAddressLine3,
					Address4 = zzPackage().SiteAddressLine4,
					City = zzPackage().SiteAddressCity,
					State = zzPackage().SiteAddressState,
					Zip = zzPackage().SiteAddressPostalCode,
					Country = zzPackage().SiteAddressCountry
				};

				RectangleF orderForBlockBounds = zzPrintNameAddressBlock(new PointF(startingPoint.X, maxBounds + 12.5f), width, "Project:", na, e);

				// The result spans the printable width and runs down to the bottom of the Project
				// block.
				return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width - MarginLeft - MarginRight, orderForBlockBounds.Bottom - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		protected override RectangleF zzPrintColumnHeadings(PointF startingPoint, PrintPageEventArgs e)
		{
			try
			{
				// Heading rows are one normal-font line plus 6 units tall.
				float rowHeight = e.Graphics.MeasureString("X", mNormalFont).Height + 6;

				// Each heading box starts at the previous box's Right and is filled, outlined and
				// bold; it uses the same widths as the item rows so the columns align.
				RectangleF bounds = zzPrintTextBox(startingPoint, "Item", COLWIDTH_ITEM, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Quantity", COLWIDTH_UNITS, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Unit", COLWIDTH_UOM, rowHeight, e, true, true, ContentAlignment.MiddleLeft, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Description", zzDescWidth(e.PageBounds.Width), rowHeight, e, true, true, ContentAlignment.MiddleLeft, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Unit Price", COLWIDTH_PRICE, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Amount", COLWIDTH_AMOUNT, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);

				return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width, bounds.Height);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		protected override RectangleF zzPrintQuoteItem(PointF startingPoint, PrintPageEventArgs e)
		{
			try
			{
				DataRow scopeRow = mItems.Rows[mCurrentItemIndex];
				string desc = SafeCast.ToString(scopeRow["Description"]);

				// The description is wrapped to its column width, so a multi-line description
				// makes the whole row taller.
				SizeF descSize = e.Graphics.MeasureString(desc, mNormalFont, SafeCast.ToInt32(zzDescWidth(e.PageBounds.Width)));

				float rowHeight = descSize.Height + 12.5f;

				// If the row would cross the bottom margin, nothing is drawn and an empty
				// rectangle is returned; for example, a row starting at 1000 with a 30-high
				// description needs 1042.5 ≤ page height − bottom margin.
				if (startingPoint.Y + descSize.Height + 12.5f > e.PageBounds.Height - MarginBottom) return new RectangleF();

				// Item numbers are the 1-based row index.
				RectangleF bounds = zzPrintTextBox(startingPoint, (mCurrentItemIndex + 1).ToString(), COLWIDTH_ITEM, rowHeight, e, false, true, ContentAlignment.TopCenter, false);
				// Quantities show three decimals with thousands separators, and a missing value
				// prints as 0.000; for example, 1234.5 shows as 1,234.500.
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), SafeCast.ToDouble(scopeRow["Units"], 0d).ToString("###,##0.000"), COLWIDTH_UNITS, rowHeight, e, false, true, ContentAlignment.TopRight, false);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), SafeCast.ToString(scopeRow["UnitOfMeasure"]), COLWIDTH_UOM, rowHeight, e, false, true, ContentAlignment.TopLeft, false);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), desc, zzDescWidth(e.PageBounds.Width), rowHeight, e, false, true, ContentAlignment.TopLeft, false);

				bool included = SafeCast.ToBoolean(scopeRow["IsIncluded"], false);
				// Included items leave the price blank and print "Included" in the amount column.
				if (included)
				{
					bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "", COLWIDTH_PRICE, rowHeight, e, false, true, ContentAlignment.TopRight, false);
					bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Included", COLWIDTH_AMOUNT, rowHeight, e, false, true, ContentAlignment.TopRight, false);
				}
				else
				{
					// When the whole quote is lump sum, both the price and amount cells are left
					// blank.
					if (zzQuote().IsLumpSum)
					{
						bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "", COLWIDTH_PRICE, rowHeight, e, false, true, ContentAlignment.TopRight, false);
						bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "", COLWIDTH_AMOUNT, rowHeight, e, false, true, ContentAlignment.TopRight, false);
					}
					else
					{
						// A lump-sum row prints "Lump Sum" as its price but still shows its
						// amount; other rows show the unit price with three decimals and the
						// amount with two.
						if (SafeCast.ToBoolean(scopeRow["IsLumpSum"], false))
							bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), "Lump Sum", COLWIDTH_PRICE, rowHeight, e, false, true, ContentAlignment.TopRight, false);
						else
							bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), SafeCast.ToDouble(scopeRow["UnitPrice"], 0d).ToString("###,###,##0.000"), COLWIDTH_PRICE, rowHeight, e, false, true, ContentAlignment.TopRight, false);
						bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), SafeCast.ToDouble(scopeRow["Amount"], 0d).ToString("###,###,##0.00"), COLWIDTH_AMOUNT, rowHeight, e, false, true, ContentAlignment.TopRight, false);
					}
				}


				return new RectangleF(startingPoint.X, startingPoint.Y, bounds.Right - startingPoint.X, bounds.Bottom - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		protected override RectangleF zzPrintTotalLine(PointF startingPoint, PrintPageEventArgs e)
		{
			try
			{
				SizeF textSize = e.Graphics.MeasureString("Total", mNormalFont);

				// The block needs a 25-unit gap plus three rows of text height + 12; with text
				// height 13 that is 100 units below the start.
				if (startingPoint.Y + 25 + 3 * (textSize.Height + 12) > e.PageBounds.Height - MarginBottom) return new RectangleF();

				// Labels sit in a price-width box with no outline and value cells are outlined, so
				// the amount column's right edge lands on the right margin.
				RectangleF bounds = zzPrintTextBox(new PointF(e.PageBounds.Width - MarginRight - COLWIDTH_AMOUNT - COLWIDTH_PRICE, startingPoint.Y + 25),
					"Subtotal", COLWIDTH_PRICE, textSize.Height + 12, e, false, false, ContentAlignment.MiddleRight, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), zzQuote().BidAmount.ToString("###,##0.00"),
					COLWIDTH_AMOUNT, textSize.Height + 12, e, false, true, ContentAlignment.MiddleRight, false);

				bounds = zzPrintTextBox(new PointF(e.PageBounds.Width - MarginRight - COLWIDTH_AMOUNT - COLWIDTH_PRICE, bounds.Bottom),
					"Tax", COLWIDTH_PRICE, textSize.Height + 12, e, false, false, ContentAlignment.MiddleRight, true);
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), zzQuote().Tax.ToString("###,##0.00"),
					COLWIDTH_AMOUNT, textSize.Height + 12, e, false, true, ContentAlignment.MiddleRight, false);

				bounds = zzPrintTextBox(new PointF(e.PageBounds.Width - MarginRight - COLWIDTH_AMOUNT - COLWIDTH_PRICE, bounds.Bottom),
					"Total", COLWIDTH_PRICE, textSize.Height + 12, e, false, false, ContentAlignment.MiddleRight, true);
				// The total is computed here as BidAmount plus Tax; Subtotal shows BidAmount
				// alone.
				bounds = zzPrintTextBox(new PointF(bounds.Right, bounds.Top), (zzQuote().BidAmount + zzQuote().Tax).ToString("###,##0.00"),
					COLWIDTH_AMOUNT, textSize.Height + 12, e, false, true, ContentAlignment.MiddleRight, false);

				return new RectangleF(startingPoint.X, startingPoint.Y, bounds.Right - startingPoint.X, bounds.Bottom - startingPoint.Y);
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex);
			}
		}

		/// <summary>
		/// Example: a page 850 wide with margins of 100 each leaves 850 − 200 − 400 = 250 for the
		/// description.
		/// </summary>
		private float zzDescWidth(float pageWidth)
		{
			return pageWidth - MarginLeft - MarginRight - COLWIDTH_UNITS - COLWIDTH_ITEM
				- COLWIDTH_PRICE - COLWIDTH_AMOUNT - COLWIDTH_UOM;
		}
	}
}
