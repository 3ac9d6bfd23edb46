/*
 * Prints a list of quotes as one print job, and each quote starts on a new page with its own page
 * count. OnBeginPrint resets progress and creates the fonts. Each OnPrintPage call loads the
 * current quote and its item table through zzQuote. It then prints the page header, the document
 * header on a quote's first page, column headings, as many items as fit and, after the last item,
 * the total line. The drawing hooks are virtual and draw nothing here, so subclasses supply the
 * layout; every helper returns the rectangle it used, and the next element starts at its bottom.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Drawing;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Data;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.Reporting
{
	public class QuoteDocumentBase : PrintDocument
    {
		public QuoteDocumentBase() {}

		protected Database mDb;
		/// <summary>
		/// Page number within the current quote, not within the whole job.
		/// </summary>
		protected int mPageNumber = 0;
		protected bool mPreviewing = false;
		protected string mDocumentTitle = "";
		protected Font mDocumentTitleFont;
		protected Font mNormalFont;
		protected Font mBoldFont;
		/// <summary>
		/// Index into mQuotes of the quote being printed; it advances only when that quote's total
		/// line fits.
		/// </summary>
		protected int mCurrentQuoteIndex = 0;
		/// <summary>
		/// Row in mItems of the next item to print. It is -1 until zzQuote loads a quote and sets
		/// it to 0, and it equals the row count once every item is printed.
		/// </summary>
		protected int mCurrentItemIndex = -1;
		protected List<Quote> mQuotes;
		/// <summary>
		/// These three are loaded lazily for the current quote and cleared together by zzNextQuote.
		/// mItems is replaced only when the next quote loads.
		/// </summary>
		protected BuyOutPackage mPackage = null;
		protected QuoteGroup mQuoteGroup = null;
		protected Quote mQuote = null;
		protected DataTable mItems = null;

		/// <summary>
		/// Margins come from DefaultPageSettings in hundredths of an inch and are used directly as
		/// drawing coordinates.
		/// </summary>
		public float MarginLeft { get { return DefaultPageSettings.Margins.Left; } }
		public float MarginRight { get { return DefaultPageSettings.Margins.Right; } }
		public float MarginTop { get { return DefaultPageSettings.Margins.Top; } }
		public float MarginBottom { get { return DefaultPageSettings.Margins.Bottom; } }

		public List<Quote> Quotes { get { return mQuotes; } set { mQuotes = value; } }

		/// <summary>
		/// An empty quotes list makes the first page's zzQuote call throw, which OnPrintPage logs
		/// before cancelling the job.
		/// </summary>
		public QuoteDocumentBase(Database db, string documentTitle, List<Quote> quotes)
        {
			mDb = db;
			mQuotes = quotes;
			mDocumentTitle = documentTitle;
		}

		/// <summary>
		/// Runs at the start of every print or preview job, so progress left over from an earlier
		/// run is cleared before the first page.
		/// </summary>
		protected override void OnBeginPrint(PrintEventArgs e)
		{
			mCurrentQuoteIndex = 0;
			mCurrentItemIndex = -1;
			mQuote = null;
			mPageNumber = 0;
			// Mono leaves PrintAction at its default on every run, so the controller also tells a preview.
			mPreviewing = (e.PrintAction == PrintAction.PrintToPreview) || PrintController.IsPreview;
			mDocumentTitleFont = new Font("Arial", 12, FontStyle.Bold);
			mNormalFont = new Font("Arial", 8, FontStyle.Regular);
			mBoldFont = new Font("Arial", 8, FontStyle.Bold);
			base.OnBeginPrint(e);
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			try
			{
				// HasMorePages stays true unless the last quote's total has just printed, so
				// overflowing items or totals continue on the next page. Example: with 50 items
				// and 30 fitting per page, page 1 prints rows 0 to 29. Page 2 prints rows 30 to 49
				// and the total. The next quote then starts on page 3, headed Page 1.
				e.HasMorePages = true;
				mPageNumber++;
				// The quote loads before the page header prints the page number.
				zzQuote();
				RectangleF r = zzPrintPageHeader(new PointF(MarginLeft, MarginTop), e, mDocumentTitle);

				// zzQuote sets mPageNumber to 1 when a new quote loads. Page numbering therefore
				// restarts for each quote, and the document header prints only on a quote's first
				// page.
				if (mPageNumber == 1)
					r = zzPrintDocumentHeader(new PointF(MarginLeft, r.Bottom + 12.5F), e);
				r = zzPrintColumnHeadings(new PointF(MarginLeft, r.Bottom + 12.5F), e);
				r = zzPrintQuoteItems(new PointF(r.Left, r.Bottom), e);
				// For an empty item table this already holds on a quote's first page, so only the
				// total is attempted.
				if (mCurrentItemIndex >= mItems.Rows.Count)
				{
					// An override must return a nonzero height once the total is drawn; a zero
					// height, as the base returns, keeps the same quote and asks for another page.
					r = zzPrintTotalLine(new PointF(r.Left, r.Bottom), e);
					// If there is not enough room for the total on this page, it is printed on the next page
					if (r.Height > 0F)
					{
						// OnQuotePrinted runs only for real printing, not preview, and only after
						// the total fits on the page.
						if (mPreviewing == false)
							OnQuotePrinted(mQuote);
						zzNextQuote();
						// After the last quote the index equals the count and the job ends.
						e.HasMorePages = (mCurrentQuoteIndex < mQuotes.Count);
					}
				}
			}
			catch (Exception x)
			{
				// Any failure while drawing is logged and cancels the rest of the job.
				Logging.LogException(x);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Hook called once per quote after its total prints, outside preview; the base does
		/// nothing.
		/// </summary>
		public virtual void OnQuotePrinted(Quote quote)
		{
		}

		#region "Protected Functions"

		#region "zzPrint..."

		/// <summary>
		/// The base hooks draw nothing and return a zero-size rectangle at startingPoint, so the
		/// next element starts where this one would have been.
		/// </summary>
		protected virtual RectangleF zzPrintDocumentHeader(PointF startingPoint, PrintPageEventArgs e)
		{
			return new RectangleF(startingPoint, new SizeF(0F, 0F));
		}

		protected virtual RectangleF zzPrintColumnHeadings(PointF startingPoint, PrintPageEventArgs e)
		{
			return new RectangleF(startingPoint, new SizeF(0F, 0F));
		}

		/// <summary>
		/// Draws rows from mCurrentItemIndex onward, each at the bottom of the row before. A
		/// zero-height result from zzPrintQuoteItem means that row did not fit. The loop then stops
		/// without advancing the index, so the row is retried on the next page. The result spans
		/// from startingPoint to the last drawn row's bottom and takes that row's width.
		/// </summary>
		protected virtual RectangleF zzPrintQuoteItems(PointF startingPoint, PrintPageEventArgs e)
		{
			try
			{
				RectangleF r = new RectangleF(startingPoint.X, startingPoint.Y, 0F, 0F);

				while (mCurrentItemIndex < mItems.Rows.Count)
				{
					RectangleF nextRow = zzPrintQuoteItem(new PointF(r.Left, r.Bottom), e);
					if (nextRow.Height == 0F)
						return new RectangleF(startingPoint.X, startingPoint.Y, r.Right - startingPoint.X, r.Bottom - startingPoint.Y);

					r = nextRow;
					mCurrentItemIndex++;
				}
				return new RectangleF(startingPoint.X, startingPoint.Y, r.Right - startingPoint.X, r.Bottom - startingPoint.Y);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// An override draws row mCurrentItemIndex and must return zero height only when the row
		/// does not fit; the base always returns zero, so it prints no rows.
		/// </summary>
		protected virtual RectangleF zzPrintQuoteItem(PointF startingPoint, PrintPageEventArgs e)
		{
			return new RectangleF(startingPoint, new SizeF(0F, 0F));
		}

		protected virtual RectangleF zzPrintTotalLine(PointF startingPoint, PrintPageEventArgs e)
		{
			return new RectangleF(startingPoint, new SizeF(0F, 0F));
		}

		/// <summary>
		/// Draws an optional light gray fill and a 0.25-wide black outline, then places the text by
		/// contentAlignment and wraps it at the box width. The text is always measured in the bold
		/// font, whatever boldText says. The box itself is returned, not the text's extent.
		/// </summary>
		protected RectangleF zzPrintTextBox(PointF startingPoint, string text, float boxWidth, float boxHeight, PrintPageEventArgs e,
			bool fillBox = false, bool outlineBox = true, ContentAlignment contentAlignment = ContentAlignment.MiddleLeft, bool boldText = false)
		{
			try
			{
				// Fill the box
				if (fillBox)
					e.Graphics.FillRectangle(Brushes.LightGray, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);

				// Outline the box
				if (outlineBox)
				{
					Pen p = new Pen(Color.Black);
					p.Width = 0.25f;
					e.Graphics.DrawRectangle(p, startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
				}

				// Measure text
				SizeF s = e.Graphics.MeasureString(text, mBoldFont);

				// Calc text placement
				PointF p2 = zzCalcTextPlacement(startingPoint, contentAlignment, s, boxWidth, boxHeight);

				// Print text
				zzPrintText(text, boldText ? mBoldFont : mNormalFont, e.Graphics, p2.X, p2.Y, XCoordinateEnum.Left, YCoordinateEnum.Top, SafeCast.ToInt32(boxWidth, 0));

				return new RectangleF(startingPoint.X, startingPoint.Y, boxWidth, boxHeight);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// Turns an alignment into the text's top-left corner, keeping a 3-unit inset at the sides
		/// and 6 at the top or bottom. Example: for a box at x 100 with width 200 and text width
		/// 40, centre gives 100 + 80 = 180, left gives 103, and right gives 100 + 160 - 3 = 257.
		/// </summary>
		private PointF zzCalcTextPlacement(PointF startingPoint, ContentAlignment contentAlignment, SizeF textSize, float width, float height)
		{
			float x = startingPoint.X;
			float y = startingPoint.Y;

			#region "Horizontal location"

			switch (contentAlignment)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x = x + (width - textSize.Width) / 2;
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					x = x + 3;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x = x + (width - textSize.Width) - 3;
					break;
			}

			#endregion

			#region "Vertical location"

			// Example: at y 0 with height 30 and text height 14, bottom gives 30 - 14 - 6 = 10,
			// middle gives 8 and top gives 6.
			switch (contentAlignment)
			{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y = y + height - textSize.Height - 6;
					break;
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					y = y + ((height - textSize.Height) / 2);
					break;
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					y = y + 6;
					break;
			}

			#endregion

			return new PointF(x, y);
		}

		/// <summary>
		/// Draws text anchored at (x, y), where xCoord and yCoord say which edge or centre of the
		/// measured text sits on that point. For example, Right at x 800 with text 50 wide draws
		/// from 750. A nonzero maxWidth measures and draws the text wrapped to that width. Returns
		/// the drawn rectangle, so callers stack lines at its Bottom.
		/// </summary>
		protected RectangleF zzPrintText(string text, Font font, Graphics g, float x, float y,
			XCoordinateEnum xCoord = XCoordinateEnum.Left, YCoordinateEnum yCoord = YCoordinateEnum.Top, int maxWidth = 0)
		{
			try
			{
				float newX = x;
				float newY = y;
				SizeF s;
				if (maxWidth == 0)
					s = g.MeasureString(text, font);
				else
					s = g.MeasureString(text, font, maxWidth);

				switch (xCoord)
				{
					case XCoordinateEnum.Right:
						newX = newX - s.Width;
						break;
					case XCoordinateEnum.Center:
						newX = newX - (s.Width / 2F);
						break;
				}
				switch (yCoord)
				{
					case YCoordinateEnum.Bottom:
						newY = newY - s.Height;
						break;
					case YCoordinateEnum.Center:
						newY = newY - (s.Height / 2F);
						break;
				}

				if (maxWidth == 0)
					g.DrawString(text, font, Brushes.Black, newX, newY);
				else
					g.DrawString(text, font, Brushes.Black, new RectangleF(newX, newY, s.Width, s.Height));

				return new RectangleF(newX, newY, s.Width, s.Height);
			}
			catch (Exception x2)
			{
				throw Logging.LogException(x2);
			}
		}

		/// <summary>
		/// Loads the quote at mCurrentQuoteIndex on the first call after zzNextQuote and returns
		/// the cached quote after that. This is the only place mItems is set, and it also resets
		/// the item cursor to 0.
		/// </summary>
		protected Quote zzQuote()
		{
			try
			{
				if (mQuote == null)
				{
					mQuote = mQuotes[mCurrentQuoteIndex];
					mItems = mDb.Quotes.QueryItemData(mQuote.QuoteId, true, 0L).Tables["Items"];
					mCurrentItemIndex = 0;
					mPageNumber = 1;
				}
				return mQuote;
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// zzPackage reads the group through zzQuoteGroup, which reads the quote through zzQuote,
		/// so either lookup can be called first on a page; each stays cached until zzNextQuote.
		/// </summary>
		protected QuoteGroup zzQuoteGroup()
		{
			try
			{
				if (mQuoteGroup == null)
					mQuoteGroup = mDb.QuoteGroups.SafeRead(zzQuote().QuoteGroupId);
				return mQuoteGroup;
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		protected BuyOutPackage zzPackage()
		{
			try
			{
				if (mPackage == null)
					mPackage = mDb.BuyOutPackages.SafeRead(zzQuoteGroup().BuyOutPackageId);
				return mPackage;
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// Clearing mQuote makes the next zzQuote call load the quote at the new index; clearing
		/// the group and package keeps a new quote from reusing the previous quote's lookups.
		/// </summary>
		private void zzNextQuote()
		{
			mCurrentQuoteIndex++;
			mQuote = null;
			mQuoteGroup = null;
			mPackage = null;
		}

		/// <summary>
		/// Returns false with a null out value when the id is null or the read finds nothing, so
		/// callers need only one check.
		/// </summary>
		protected bool zzReadCompany(long? companyId, out Company company)
		{
			try
			{
				company = null;
				if (companyId.HasValue)
					company = mDb.Companies.SafeRead(companyId.Value);
				return (company != null);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		protected bool zzReadCompanyAddress(long? addressId, out CompanyAddress addr)
		{
			try
			{
				addr = null;
				if (addressId.HasValue)
					addr = mDb.CompanyAddresses.SafeRead(addressId);
				return (addr != null);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		protected bool zzReadCompanyContact(long? contactId, out CompanyContact contact)
		{
			try
			{
				contact = null;
				if (contactId.HasValue)
					contact = mDb.CompanyContacts.SafeRead(contactId.Value);
				return (contact != null);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		private void InitializeComponent()
		{
		}

		#endregion

		#region "Functions used to print tables on pages"

		/// <summary>
		/// Say which side or centre of the measured text the point passed to zzPrintText marks.
		/// </summary>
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

		/// <summary>
		/// Holds the lines printed by zzPrintNameAddress; the overload taking ids fills it from a
		/// contact, a company and an address.
		/// </summary>
		public struct NameAddress
		{
			public string ContactName;
			public string Phone;
			public string Fax;
			public string Email;

			public string CompanyName;
			public string Address1;
			public string Address2;
			public string Address3;
			public string Address4;
			public string City;
			public string State;
			public string Zip;
			public string Country;
		}

		/// <summary>
		/// Draws the title centred on the page width and right-aligns the page number and current
		/// date and time at the right margin. A rule is drawn half a line below the date. The
		/// returned height ends at the date line, not the rule, and OnPrintPage adds 12.5 units of
		/// gap below it.
		/// </summary>
		protected virtual RectangleF zzPrintPageHeader(PointF startingPoint, PrintPageEventArgs e, string documentTitle)
		{
			// Print main title
			try
			{
				zzPrintText(documentTitle, mDocumentTitleFont, e.Graphics, (e.PageBounds.Width / 2), startingPoint.Y, XCoordinateEnum.Center, YCoordinateEnum.Top);

				// Print page number
				RectangleF r2 = zzPrintText("Page " + mPageNumber.ToString(), mNormalFont, e.Graphics, e.PageBounds.Width - MarginRight, startingPoint.Y, XCoordinateEnum.Right);

				// Print date
				RectangleF r3 = zzPrintText(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), mNormalFont, e.Graphics,
					e.PageBounds.Width - MarginRight, r2.Bottom, XCoordinateEnum.Right);

				// Print line under header
				float y = r3.Bottom + r3.Height / 2F;
				e.Graphics.DrawLine(Pens.Black, MarginLeft, y, e.PageBounds.Width - MarginRight, y);

				return new RectangleF(startingPoint.X, startingPoint.Y, e.PageBounds.Width - MarginRight, r3.Bottom - startingPoint.Y);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// Draws a light gray title bar without outline, as tall as the bold title plus 6. The
		/// details follow 75 units in and 12.5 below the bar. The returned height runs from the
		/// bar's top to the last detail line.
		/// </summary>
		protected RectangleF zzPrintNameAddressBlock(PointF startingPoint, float width, string title, NameAddress nameAddress, PrintPageEventArgs e)
		{
			try
			{
				float height = e.Graphics.MeasureString(title, mBoldFont).Height + 6;
				RectangleF r = zzPrintTextBox(startingPoint, title, width, height, e, fillBox: true, outlineBox: false, contentAlignment: ContentAlignment.MiddleLeft, boldText: true);
				r = zzPrintNameAddress(new PointF(r.Left + 75, r.Bottom + 12.5F), nameAddress, e);
				return new RectangleF(startingPoint.X, startingPoint.Y, width, r.Bottom - startingPoint.Y);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		/// <summary>
		/// Fills the lines from the contact, then from the company and the address that addressType
		/// picks, using the street address for any other type. The job title and phone extension
		/// are appended only when not empty, so a name with title Buyer becomes "Name, Buyer".
		/// Phone, fax and email fall back to the company's values where the contact gives none.
		/// With no company found, the address lines stay unset.
		/// </summary>
		protected RectangleF zzPrintNameAddressBlock(PointF startingPoint, float width, string title, long? companyId, long? contactId, CompanyAddressTypeEnum addressType, PrintPageEventArgs e)
		{
			try
			{
				NameAddress nameAddress = new NameAddress();
				CompanyContact contact;
				if (zzReadCompanyContact(contactId, out contact))
				{
					nameAddress.ContactName = contact.Name + (contact.JobTitle != "" ? ", " + contact.JobTitle : "");
					nameAddress.Phone = contact.BusinessPhone + (contact.BusinessPhoneExtension != "" ? " x" + contact.BusinessPhoneExtension : "");
					nameAddress.Fax = contact.BusinessFax;
					nameAddress.Email = contact.EmailAddress;
				}
				Company company;
				if (zzReadCompany(companyId, out company))
				{
					nameAddress.CompanyName = company.Name;
					long? addressId = null;
					switch (addressType)
					{
						case CompanyAddressTypeEnum.ShippingAddress:
							addressId = company.ShippingAddressId;
							break;
						case CompanyAddressTypeEnum.RemittanceAddress:
							addressId = company.RemittanceAddressId;
							break;
						case CompanyAddressTypeEnum.OtherAddress:
							addressId = company.OtherAddressId;
							break;
						default:
							addressId = company.StreetAddressId;
							break;
					}
					CompanyAddress address;
					if (zzReadCompanyAddress(addressId, out address))
					{
						nameAddress.Address1 = address.Address1;
						nameAddress.Address2 = address.Address2;
						nameAddress.Address3 = address.Address3;
						nameAddress.Address4 = address.Address4;
						nameAddress.City = address.City;
						nameAddress.State = address.StateOrProvince;
						nameAddress.Zip = address.PostalCode;
						nameAddress.Country = address.Country;
					}
					// Fall back to company info where the contact doesn't specify it
					if (string.IsNullOrEmpty(nameAddress.Phone))
						nameAddress.Phone = company.PrimaryPhone;
					if (string.IsNullOrEmpty(nameAddress.Fax))
						nameAddress.Fax = company.PrimaryFax;
					if (string.IsNullOrEmpty(nameAddress.Email))
						nameAddress.Email = company.EmailAddress;
				}
				return zzPrintNameAddressBlock(startingPoint, width, title, nameAddress, e);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}

		protected RectangleF zzPrintNameAddress(PointF startingPoint, NameAddress nameAddress, PrintPageEventArgs e)
		{
			try
			{
				RectangleF r = new RectangleF(startingPoint.X, startingPoint.Y, 0F, 0F);

				if (nameAddress.ContactName != "")
					r = zzPrintText(nameAddress.ContactName, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);
				if (nameAddress.CompanyName != "")
					r = zzPrintText(nameAddress.CompanyName, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);
				// Each nonempty line is drawn at the previous line's bottom, so a missing part
				// leaves no blank gap.
				foreach (string a in new string[] { nameAddress.Address1, nameAddress.Address2, nameAddress.Address3, nameAddress.Address4 })
					if (a != "")
						r = zzPrintText(a, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);
				// City, state, zip and country share one line, joined with the separators given
				// here.
				string cityEtc = nameAddress.City;
				Str.AppendText(ref cityEtc, nameAddress.State, ", ");
				Str.AppendText(ref cityEtc, nameAddress.Zip, "  ");
				Str.AppendText(ref cityEtc, nameAddress.Country, " ");
				if (cityEtc != "")
					r = zzPrintText(cityEtc, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);
				string phoneEtc = nameAddress.Phone;
				// The fax gets a "Fax " prefix and shares the phone's line after " / ".
				Str.AppendText(ref phoneEtc, SafeCast.ToString(nameAddress.Fax,"")!="" ? "Fax "+ nameAddress.Fax : "", " / ");
				if (phoneEtc != "")
					r = zzPrintText(phoneEtc, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);
				if (nameAddress.Email != "")
					r = zzPrintText(nameAddress.Email, mNormalFont, e.Graphics, startingPoint.X, r.Bottom);

				// The width is that of the last line drawn, not the widest line.
				return new RectangleF(startingPoint.X, startingPoint.Y, r.Width, r.Bottom - startingPoint.Y);
			}
			catch (Exception x)
			{
				throw Logging.LogException(x);
			}
		}
		#endregion
		#endregion
	}
}
