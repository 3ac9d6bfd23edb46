using System;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// One vendor's quote within a quote group. The columns after the table's own come from the
	/// SecuredView.Quote view and are filled only by a full read; the Email values are not stored.
	/// </summary>
	public class Quote : ModelBase {

		public enum QuoteStatusEnum {
			New,
			Sent,
			Received,
			Selected,
			Committed
		}

		private QuoteStatusEnum mStatus = QuoteStatusEnum.New;

		public long QuoteId { get; set; } = 0;
		public long QuoteGroupId { get; set; } = 0;
		public long VendorCompanyId { get; set; } = 0;
		[NullIfLongZero]
		public long? VendorContactId { get; set; } = null;
		public bool IsLumpSum { get; set; } = false;
		public DateTime? DateSent { get; set; } = null;
		public DateTime? DateReceived { get; set; } = null;
		public string CommitmentNumber { get; set; } = null;
		public DateTime? CommitmentDate { get; set; } = null;
		public bool IsCommitted { get; set; } = false;
		public bool UsePieceCount { get; set; } = false;
		public string Notes { get; set; } = "";

		// view columns
		public string QuoteGroupDescription { get; set; } = "";
		public EstimateItemTypeEnum ItemTypeId { get; set; } = EstimateItemTypeEnum.Material;
		public string VendorNumber { get; set; } = "";
		public string VendorName { get; set; } = "";
		public string VendorPhone { get; set; } = "";
		public string VendorEmail { get; set; } = "";
		public string ContactName { get; set; } = "";
		public string ContactPhone { get; set; } = "";
		public string ContactEmail { get; set; } = "";
		public double EstimateAmount { get; set; } = 0;
		public double BidAmount { get; set; } = 0;
		public double Tax { get; set; } = 0;
		public double Variance { get; set; } = 0;

		/// <summary>
		/// The view's status; a committed quote is Committed however it was read.
		/// </summary>
		public QuoteStatusEnum Status {
			get {
				return IsCommitted ? QuoteStatusEnum.Committed : mStatus;
			}
			set {
				mStatus = value;
			}
		}

		// e-mail sending state, shown while quotes are sent
		public string EmailSubject { get; set; } = "";
		public string EmailSender { get; set; } = "";
		public string EmailRecipient { get; set; } = "";
		public string EmailCc { get; set; } = "";
		public string EmailBcc { get; set; } = "";
		public string EmailStatus { get; set; } = "";

		/// <summary>
		/// Compares the stored terms of the quote. Notes, e-mail state, the view columns and
		/// IsLumpSum (which the view derives from the lines) are left out, so a committed quote can
		/// still take notes.
		/// </summary>
		public override bool Equals(object obj) {
			Quote other = obj as Quote;
			if (other == null) return false;
			return QuoteId == other.QuoteId
				&& QuoteGroupId == other.QuoteGroupId
				&& VendorCompanyId == other.VendorCompanyId
				&& (VendorContactId ?? 0) == (other.VendorContactId ?? 0)
				&& DateSent == other.DateSent
				&& DateReceived == other.DateReceived
				&& (CommitmentNumber ?? "") == (other.CommitmentNumber ?? "")
				&& CommitmentDate == other.CommitmentDate
				&& IsCommitted == other.IsCommitted
				&& UsePieceCount == other.UsePieceCount;
		}

		public override int GetHashCode() {
			return QuoteId.GetHashCode();
		}

		public override string ToString() {
			return VendorName;
		}

		// re-declare clone to avoid unnecessary casting...
		public new Quote Clone() {
			return base.Clone<Quote>();
		}
	}
}
