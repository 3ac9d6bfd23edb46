/*
 * Shows a Quote in a property grid and edits it there. Each property reads from, or writes to, the
 * wrapped Quote. Its attributes set the grid's label, help text, category, read-only state, editor
 * and converter. Setters write straight into the model, so a grid edit changes the Quote at once,
 * with no copy and no checks here. Read-only rows have no setter, so the grid can only show them.
 */
using System;
using System.ComponentModel;

using BrineTia.Common.WindowsClient.CustomControls.PropertyGridControls;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    public class QuoteUIWrapper
    {
        /// <summary>
        /// Every property reads through this field and nothing here checks it for null. A null
        /// quote in the constructor makes each getter throw NullReferenceException as soon as the
        /// grid reads a row. It is protected, so subclasses can reach the same Quote.
        /// </summary>
        protected Quote mQuote = null;

        /// <summary>
        /// Keeps the caller's reference, not a copy. Changes made through the setters show up on
        /// the same Quote object the caller holds.
        /// </summary>
        public QuoteUIWrapper(Quote quote)
        {
            mQuote = quote;
        }

        #region Contact

        /// <summary>
        /// The Contact rows pair ReadOnly(true) with a getter only. The grid shows them as fixed,
        /// and there is no setter through which they could change.
        /// </summary>
        [DisplayName("Vendor Name")]
        [Description("Name of the vendor/subcontractor")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String VendorName
        {
            get { return mQuote.VendorName; }
        }

        [DisplayName("Primary Phone")]
        [Description("Vendor/subcontractor's primary business phone")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String VendorPhone
        {
            get { return mQuote.VendorPhone; }
        }

        [DisplayName("Primary Email")]
        [Description("Vendor/subcontractor's primary email address")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String VendorEmail
        {
            get { return mQuote.VendorEmail; }
        }

        [DisplayName("Contact Name")]
        [Description("Name of the contact for this quote")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String ContactName
        {
            get { return mQuote.ContactName; }
        }

        [DisplayName("Contact Phone")]
        [Description("Business phone number of the contact")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String ContactPhone
        {
            get { return mQuote.ContactPhone; }
        }

        [DisplayName("Contact Email")]
        [Description("Email address for the contact")]
        [Category("Contact")]
        [ReadOnly(true)]
        public String ContactEmail
        {
            get { return mQuote.ContactEmail; }
        }

        #endregion

        #region Status

        // Not named as its category: Mono's PropertyGrid drops a category holding a row of its own name.
        [DisplayName("Quote Status")]
        [Description("Current status of the vendor/subcontractor quote.")]
        [Category("Status")]
        [ReadOnly(true)]
        public Quote.QuoteStatusEnum Status
        {
            get { return mQuote.Status; }
        }

        /// <summary>
        /// Unlike Status, this row is editable. DateTimeEditor replaces the default editor for
        /// picking the value. The nullable type lets the row hold no date, and the setter passes
        /// null to the Quote as is.
        /// </summary>
        [DisplayName("Date Request Sent")]
        [Description("Date and time request for quote was sent")]
        [Category("Status")]
        [Editor(typeof(DateTimeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DateTime? DateSent
        {
            get { return mQuote.DateSent; }
            set { mQuote.DateSent = value; }
        }

        /// <summary>
        /// This row uses the same editor and nullable pass-through as DateSent, so the two dates
        /// behave alike in the grid.
        /// </summary>
        [DisplayName("Date Quote Received")]
        [Description("Date and time quote was received")]
        [Category("Status")]
        [Editor(typeof(DateTimeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DateTime? DateReceived
        {
            get { return mQuote.DateReceived; }
            set { mQuote.DateReceived= value; }
        }

        #endregion

        #region Commitment

        /// <summary>
        /// There is no ReadOnly attribute, so text the user types is stored on the Quote as
        /// entered, including an empty string.
        /// </summary>
        [DisplayName("Commitment Number")]
        [Description("Number of the subcontract or purchase order made from this quote")]
        [Category("Commitment")]
        public String CommitmentNumber
        {
            get { return mQuote.CommitmentNumber; }
            set { mQuote.CommitmentNumber = value; }
        }

        /// <summary>
        /// Nothing here ties this date to CommitmentNumber. Either can be set or cleared on its
        /// own.
        /// </summary>
        [DisplayName("Commitment Date")]
        [Description("Date of the subcontract or purchase order")]
        [Category("Commitment")]
        [Editor(typeof(DateTimeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public DateTime? CommitmentDate
        {
            get { return mQuote.CommitmentDate; }
            set { mQuote.CommitmentDate = value; }
        }

        #endregion

        #region General

        /// <summary>
        /// This flag and UsePieceCount are stored as given. Any effect they have on the amounts
        /// below comes from Quote, not from this wrapper.
        /// </summary>
        [DisplayName("Is Lump Sum")]
        [Description("Indicates if the vendor has quoted a lump sum price for the items in the quote.")]
        [Category("General")]
        public Boolean IsLumpSum
        {
            get { return mQuote.IsLumpSum; }
            set { mQuote.IsLumpSum = value; }
        }

        [DisplayName("Use Piece Count")]
        [Description("Indicates if the peice count should be used.")]
        [Category("General")]
        public Boolean UsePieceCount
        {
            get { return mQuote.UsePieceCount; }
            set { mQuote.UsePieceCount = value; }
        }

        #endregion

        #region Amounts

        /// <summary>
        /// The three Amounts rows show their Double through Decimal2Converter instead of the
        /// default number converter. They are read-only, so that converter only formats values for
        /// display.
        /// </summary>
        [DisplayName("Estimated")]
        [Description("Amount estimated for the items in this quote.")]
        [Category("Amounts")]
        [TypeConverter(typeof(Decimal2Converter))]
        [ReadOnly(true)]
        public Double EstimateAmount
        {
            get { return mQuote.EstimateAmount; }
        }

        [DisplayName("Quoted")]
        [Description("Amount of this quote.")]
        [Category("Amounts")]
        [TypeConverter(typeof(Decimal2Converter))]
        [ReadOnly(true)]
        public Double BidAmount
        {
            get { return mQuote.BidAmount; }
        }

        /// <summary>
        /// The value is read from Quote.Variance, not computed here, so the grid always agrees with
        /// the model's own rule for the difference.
        /// </summary>
        [DisplayName("Variance")]
        [Description("Difference between the estimated amount and the quoted amount.")]
        [Category("Amounts")]
        [TypeConverter(typeof(Decimal2Converter))]
        [ReadOnly(true)]
        public Double Variance
        {
            get { return mQuote.Variance; }
        }

        #endregion

        #region User Auditing

        [DisplayName("Created By")]
        [Description("User that created this record.")]
        [Category("User Auditing")]
        [ReadOnly(true)]
        public String CreatedBy
        {
            get { return mQuote.CreatedBy; }
        }

        /// <summary>
        /// This is a plain DateTime, unlike the nullable status dates, so the row always shows a
        /// value and has no editor.
        /// </summary>
        [DisplayName("Created")]
        [Description("Date and time the record was created.")]
        [Category("User Auditing")]
        [ReadOnly(true)]
        public DateTime CreatedDateTime
        {
            get { return mQuote.CreatedDateTime; }
        }

        [DisplayName("Modified By")]
        [Description("User that last modified this record.")]
        [Category("User Auditing")]
        [ReadOnly(true)]
        public String LastModifiedBy
        {
            get { return mQuote.LastModifiedBy; }
        }

        /// <summary>
        /// The audit rows only mirror the Quote. Setting a value through this wrapper does not
        /// update LastModifiedBy or this time here.
        /// </summary>
        [DisplayName("Modified")]
        [Description("Date and time the record was last modified.")]
        [Category("User Auditing")]
        [ReadOnly(true)]
        public DateTime LastModifiedDateTime
        {
            get { return mQuote.LastModifiedDateTime; }
        }

        #endregion
    }
}
