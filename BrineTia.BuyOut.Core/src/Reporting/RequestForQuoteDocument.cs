/*
 * Prints a request-for-quote form on top of QuoteDocumentBase: a page header with the quote group
 * and an optional due date, a first-page block with From, To and Project addresses, a heading row,
 * one boxed row per item and a total line. The Description column takes whatever printable width
 * the four fixed columns leave, as worked out by zzDescWidth. The item and total methods measure
 * before they draw and return an empty rectangle when too little page height remains.
 * OnQuotePrinted stamps a send date on the quote and saves it through mDb.
 */
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace BrineTia.BuyOut.Core.Reporting
{
    public class RequestForQuoteDocument : QuoteDocumentBase
    {
        /// <summary>
        /// The document title is fixed as "Request For Quote" and is not taken from the caller.
        /// </summary>
        public RequestForQuoteDocument(Database db, List<Quote> quotes)
            : base(db, "Request For Quote", quotes)
        {
        }

        #region "constants"

        /// <summary>
        /// Page-unit widths of the four fixed columns. zzDescWidth and zzPrintTotalLine use these
        /// constants, while the heading and item methods repeat the same numbers as literals, so a
        /// width change has to be made in both places to keep the grid aligned.
        /// </summary>
        private const float COLWIDTH_UNITS = 75f;
        private const float COLWIDTH_UOM = 50f;
        private const float COLWIDTH_PRICE = 100f;
        private const float COLWIDTH_AMOUNT = 125f;

        #endregion


        /// <summary>
        /// Sets mQuote.DateSent to the current time and saves it with mDb.Quotes.Update before the
        /// base handler runs. Any exception is logged and swallowed, so a failed save or base call
        /// does not reach the caller.
        /// </summary>
        public override void OnQuotePrinted(Quote quote)
        {
            try
            {
                // Set date sent to now since the user has opted to print the output, meaning they want to get the info to the vendor
                mQuote.DateSent = System.DateTime.Now;
                mDb.Quotes.Update(mQuote, true);
                base.OnQuotePrinted(quote);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Adds quote-group lines under whatever the base header draws. Each label is drawn in
        /// bold, and its value is drawn in the normal font starting at the label's right edge on
        /// the same top line.
        /// </summary>
        protected override RectangleF zzPrintPageHeader(PointF startingPoint, PrintPageEventArgs e, string documentTitle)
        {
            try
            {
                // Handle base class event
                var headerArea = base.zzPrintPageHeader(startingPoint, e, documentTitle);
                // Starting at headerArea.Bottom + headerArea.Height leaves a blank band as tall as
                // the base header before the "Quote Group" line.
                headerArea = this.zzPrintText("Quote Group:  ", this.mBoldFont, e.Graphics, this.MarginLeft, headerArea.Bottom + headerArea.Height, XCoordinateEnum.Left, YCoordinateEnum.Top, 0);
                this.zzPrintText(this.zzQuoteGroup().Description, this.mNormalFont, e.Graphics, headerArea.Right, headerArea.Top, XCoordinateEnum.Left, YCoordinateEnum.Top, 0);
                // The due-date line is only drawn when DueDateTime has a value; otherwise the
                // header ends after the quote group line.
                if (this.zzQuoteGroup().DueDateTime.HasValue)
                {
                    headerArea = this.zzPrintText("Quotes must be received by:  ", this.mBoldFont, e.Graphics, this.MarginLeft, headerArea.Bottom, XCoordinateEnum.Left, YCoordinateEnum.Top, 0);
                    this.zzPrintText(this.zzQuoteGroup().DueDateTime.Value.ToShortDateString() + " " + this.zzQuoteGroup().DueDateTime.Value.ToShortTimeString(), this.mNormalFont, e.Graphics, headerArea.Right, headerArea.Top, XCoordinateEnum.Left, YCoordinateEnum.Top, 0);
                }
                // The height runs from the start point to the bottom of the last label drawn, so
                // the next block starts below the due-date line when there is one.
                return new RectangleF(startingPoint.X, startingPoint.Y, headerArea.Width, headerArea.Bottom - startingPoint.Y);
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
                // Splits the printable width into two equal columns with a 12.5 gap. For example,
                // a page width of 850 with margins of 100 gives (850 - 100 - 100 - 12.5) / 2 =
                // 318.75, so the To block starts 331.25 to the right of the From block.
                float contentWidth = (e.PageBounds.Width - base.MarginLeft - base.MarginRight - 12.5f) / 2f;
                var fromBoundary = this.zzPrintNameAddressBlock(startingPoint, contentWidth, "From:", this.zzPackage().FromCompanyId, this.zzPackage().FromContactId, this.zzPackage().FromAddressType, e);
                var toBoundary = this.zzPrintNameAddressBlock(new PointF(startingPoint.X + contentWidth + 12.5f, startingPoint.Y), contentWidth, "To:", this.zzQuote().VendorCompanyId, this.zzQuote().VendorContactId, CompanyAddressTypeEnum.StreetAddress, e);
                // The project block has to start below whichever of the From and To blocks is
                // taller, otherwise it would overlap the longer address.
                float num = Math.Max(fromBoundary.Bottom, toBoundary.Bottom);
                // The package description is shown in the company-name slot and the site address
                // fills the address lines, so the project prints through the same name/address
                // layout as From and To.
                var projectName = new QuoteDocumentBase.NameAddress
                {
                    CompanyName = this.zzPackage().Description,
                    Address1 = this.zzPackage().SiteAddressLine1,
                    Address2 = this.zzPackage().SiteAddressLine2,
                    Address3 = this.zzPackage().SiteAddressLine3,
                    Address4 = this.zzPackage().SiteAddressLine4,
                    City = this.zzPackage().SiteAddressCity,
                    State = this.zzPackage().SiteAddressState,
                    Zip = this.zzPackage().SiteAddressPostalCode,
                    Country = this.zzPackage().SiteAddressCountry
                };
                var projectBoundary = this.zzPrintNameAddressBlock(new PointF(startingPoint.X, num + 12.5f), contentWidth, "Project:", projectName, e);
                // Reports the full printable width and a height down to the bottom of the project
                // block.
                return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width - base.MarginLeft - base.MarginRight, projectBoundary.Bottom - startingPoint.Y);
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
                // The row height is one line of the normal font plus 6, so every heading cell has
                // the same height.
                float rowHeight = e.Graphics.MeasureString("X", mNormalFont).Height + 6f;
                // Each heading cell starts at the previous cell's right edge, so the five gray
                // bold cells form one continuous row.
                var area = this.zzPrintTextBox(startingPoint, "Description", this.zzDescWidth(e.PageBounds.Width), rowHeight, e, true, true, ContentAlignment.MiddleLeft, true);
                area = this.zzPrintTextBox(new PointF(area.Right, area.Top), "Quantity", 75f, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
                area = this.zzPrintTextBox(new PointF(area.Right, area.Top), "Unit", 50f, rowHeight, e, true, true, ContentAlignment.MiddleLeft, true);
                area = this.zzPrintTextBox(new PointF(area.Right, area.Top), "Unit Price", 100f, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
                area = this.zzPrintTextBox(new PointF(area.Right, area.Top), "Amount", 125f, rowHeight, e, true, true, ContentAlignment.MiddleCenter, true);
                return new RectangleF(startingPoint.X, startingPoint.Y, (float)e.PageBounds.Width, area.Height);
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
                // Prints only the row at mCurrentItemIndex; this method does not change that
                // index.
                var row = this.mItems.Rows[this.mCurrentItemIndex];
                string description = SafeCast.ToString(row["Description"], "");
                var descSize = e.Graphics.MeasureString(description, this.mNormalFont, SafeCast.ToInt32(this.zzDescWidth(e.PageBounds.Width), 0));
                // The description is measured wrapped to the Description column width. If that
                // height plus 12.5 would pass the bottom margin, nothing is drawn and an empty
                // rectangle is returned.
                if (startingPoint.Y + descSize.Height + 12.5f > e.PageBounds.Height - this.MarginBottom)
                    return new RectangleF();

                // The 12.5 added to the wrapped height is the cell height, and the other four
                // cells reuse boundary.Height so the row stays level.
                var boundary = this.zzPrintTextBox(startingPoint, description, this.zzDescWidth(e.PageBounds.Width), descSize.Height + 12.5f, e, false, true, ContentAlignment.TopLeft, false);
                // Units is formatted with three decimals and group separators. For example, 1234.5
                // prints as "1,234.500" and a missing value prints as "0.000".
                boundary = this.zzPrintTextBox(new PointF(boundary.Right, boundary.Top), SafeCast.ToDouble(row["Units"], 0).ToString("###,##0.000"), 75f, boundary.Height, e, false, true, ContentAlignment.TopRight, false);
                boundary = this.zzPrintTextBox(new PointF(boundary.Right, boundary.Top), SafeCast.ToString(row["UnitOfMeasure"], ""), 50f, boundary.Height, e, false, true, ContentAlignment.TopLeft, false);
                // The Unit Price and Amount cells are drawn as outlined boxes with no text.
                boundary = this.zzPrintTextBox(new PointF(boundary.Right, boundary.Top), "", 100f, boundary.Height, e, false, true, ContentAlignment.MiddleLeft, false);
                boundary = this.zzPrintTextBox(new PointF(boundary.Right, boundary.Top), "", 125f, boundary.Height, e, false, true, ContentAlignment.MiddleLeft, false);
                return new RectangleF(startingPoint.X, startingPoint.Y, boundary.Right - startingPoint.X, boundary.Bottom - startingPoint.Y);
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
                var totalSize = e.Graphics.MeasureString("Total", this.mNormalFont);
                // The total line needs a 25 gap above it plus one text line and 12 of padding. If
                // that does not fit above the bottom margin, nothing is drawn and an empty
                // rectangle is returned.
                if (startingPoint.Y + 25f + totalSize.Height + 12f > e.PageBounds.Height - this.MarginBottom)
                    return new RectangleF();
                // The x position counts back from the right margin by the Amount and Unit Price
                // widths. This puts the unoutlined "Total" label under Unit Price and the outlined
                // empty box under Amount when the rows start at the left margin.
                var boundary = zzPrintTextBox(new PointF(e.PageBounds.Width - MarginRight - COLWIDTH_AMOUNT - COLWIDTH_PRICE, startingPoint.Y + 25), "Total", COLWIDTH_PRICE, totalSize.Height + 12f, e, false, false, ContentAlignment.MiddleRight, true);
                boundary = this.zzPrintTextBox(new PointF(boundary.Right, boundary.Top), "", 125f, totalSize.Height + 12f, e, false, true, ContentAlignment.MiddleLeft, false);
                return new RectangleF(startingPoint.X, startingPoint.Y, boundary.Right - startingPoint.X, boundary.Bottom - startingPoint.Y);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }
        /// <summary>
        /// For example, a page width of 850 with margins of 100 gives 850 - 200 - 75 - 50 - 100 -
        /// 125 = 300 for Description. A narrower page can make the result zero or negative.
        /// </summary>
        private float zzDescWidth(float pageWidth)
        {
            return pageWidth - MarginLeft - MarginRight - COLWIDTH_UNITS - COLWIDTH_UOM - COLWIDTH_PRICE - COLWIDTH_AMOUNT;
        }


    }
}
