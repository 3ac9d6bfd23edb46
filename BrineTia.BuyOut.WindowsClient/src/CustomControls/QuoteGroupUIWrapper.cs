/*
 * Presents a quote group model in a property grid. Each public property reads straight from the
 * wrapped model with no caching, and the three General properties also write straight back to it,
 * so the grid always reflects the model's current values. The DisplayName, Category and
 * Description attributes set how each row is labeled and grouped. ReadOnly(true), together with
 * the lack of setters, keeps the Status, User Auditing and Amounts rows from being edited. The
 * Editor and TypeConverter attributes hand due date editing and amount display to the shared
 * property grid controls.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using BrineTia.Common.WindowsClient.CustomControls.PropertyGridControls;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
	public class QuoteGroupUIWrapper
	{
		/// <summary>
		/// Every accessor goes through this model, so an edit made in the grid changes the same
		/// object the caller passed in.
		/// </summary>
		private Core.Models.QuoteGroup mQuoteGroup = null;

		/// <summary>
		/// The quote group must not be null, because no accessor checks it before use.
		/// </summary>
		public QuoteGroupUIWrapper(Core.Models.QuoteGroup quoteGroup)
		{
			mQuoteGroup = quoteGroup;
		}

		/// <summary>
		/// Shown as "Name" in the grid, although it maps to the model's Description.
		/// </summary>
		[DisplayName("Name"), Description("Name of the quote group"), Category("General")]
		public string Description
		{
			get
			{
				return mQuoteGroup.Description;
			}
			set
			{
				mQuoteGroup.Description = value;
			}
		}

		/// <summary>
		/// Nullable, so the grid can show an unset due date; DateTimeEditor supplies the editing UI
		/// for this row.
		/// </summary>
		[DisplayName("Due Date/Time"), Description("Date and time quotes are due back"), Category("General")]
		[Editor(typeof(BrineTia.Common.WindowsClient.CustomControls.PropertyGridControls.DateTimeEditor), typeof(UITypeEditor))]
		public DateTime? DueDateTime
		{
			get
			{
				return mQuoteGroup.DueDateTime;
			}
			set
			{
				mQuoteGroup.DueDateTime = value;
			}
		}

		[DisplayName("Tax Group"), Description("Identifies the tax rate to be applied to taxable items"), Category("General")]
		public string TaxGroup
		{
			get
			{
				return mQuoteGroup.TaxGroup;
			}
			set
			{
				mQuoteGroup.TaxGroup = value;
			}
		}

		[DisplayName("Status"), Description("Current status of the quote group"), Category("Status"), ReadOnly(true)]
		public Core.Models.QuoteGroup.QuoteGroupStatusEnum Status
		{
			get
			{
				return mQuoteGroup.Status;
			}
		}

		/// <summary>
		/// Exposes the model's SentCount under a shorter property name.
		/// </summary>
		[DisplayName("Requests Sent"), Description("Number of request for pricing sent so far"), Category("Status"), ReadOnly(true)]
		public long Sent
		{
			get
			{
				return mQuoteGroup.SentCount;
			}
		}

		[DisplayName("Quotes Received"), Description("Number of quotes received back so far"), Category("Status"), ReadOnly(true)]
		public long Received
		{
			get
			{
				return mQuoteGroup.ReceivedCount;
			}
		}

		[DisplayName("Selected Vendor"), Description("Name of the vendor for the selected quote."), Category("Status"), ReadOnly(true)]
		public string SelectedVendor
		{
			get
			{
				return mQuoteGroup.VendorName;
			}
		}

		[DisplayName("Created By"), Description("User that created this record."), Category("User Auditing"), ReadOnly(true)]
		public string CreatedBy
		{
			get
			{
				return mQuoteGroup.CreatedBy;
			}
		}

		[DisplayName("Created"), Description("Date and time the record was created."), Category("User Auditing"), ReadOnly(true)]
		public DateTime CreatedDateTime
		{
			get
			{
				return mQuoteGroup.CreatedDateTime;
			}
		}

		[DisplayName("Modified By"), Description("User that last modified this record."), Category("User Auditing"), ReadOnly(true)]
		public string LastModifiedBy
		{
			get
			{
				return mQuoteGroup.LastModifiedBy;
			}
		}

		[DisplayName("Modified"), Description("Date and time the record was last modified."), Category("User Auditing"), ReadOnly(true)]
		public DateTime LastModifiedDateTime
		{
			get
			{
				return mQuoteGroup.LastModifiedDateTime;
			}
		}

		/// <summary>
		/// The estimate is read as a non-nullable double, unlike the quoted and variance amounts,
		/// so it needs no fallback.
		/// </summary>
		[DisplayName("Estimated"), Description("Amount estimated for the items in this quote group."), Category("Amounts")]
		[TypeConverter(typeof(Decimal2Converter))]
		[ReadOnly(true)]
		public double EstimateAmount
		{
			get
			{
				return mQuoteGroup.EstimateAmount;
			}
		}

		[DisplayName("Quoted"), Description("Amount of the quote selected for this quote group."), Category("Amounts")]
		[TypeConverter(typeof(Decimal2Converter))]
		[ReadOnly(true)]
		public double BidAmount
		{
			get
			{
				// A null bid amount on the model is shown as 0.0, so this double property always
				// has a value.
				return mQuoteGroup.BidAmount ?? 0.0;
			}
		}

		[DisplayName("Variance"), Description("Difference between the estimated amount and the quoted amount."), Category("Amounts")]
		[TypeConverter(typeof(Decimal2Converter))]
		[ReadOnly(true)]
		public double Variance
		{
			get
			{
				// The variance is read ready-made from the model rather than computed here, and a
				// null value likewise becomes 0.0.
				return mQuoteGroup.Variance ?? 0.0;
			}
		}
	}
}
