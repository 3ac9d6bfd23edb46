using System;

using BrineTia.BuyOut.Core.PlugIns;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A group of estimate items sent out for quotes together. Status, the counts, the amounts and
	/// VendorName come from the SecuredView.QuoteGroup view and are filled only by a full read.
	/// </summary>
	public class QuoteGroup : ModelBase {

		public enum QuoteGroupStatusEnum {
			New,
			Sent,
			Received,
			Selected,
			Committed
		}

		public long QuoteGroupId { get; set; } = 0;
		public long BuyOutPackageId { get; set; } = 0;
		public string Description { get; set; } = "";
		public EstimateItemTypeEnum ItemType { get; set; } = EstimateItemTypeEnum.Material;
		[NullIfLongZero]
		public long? SelectedQuoteId { get; set; } = null;
		public DateTime? DueDateTime { get; set; } = null;
		public string TaxGroup { get; set; } = "";
		public string Source { get; set; } = "";

		// view columns
		public string VendorName { get; set; } = "";
		public QuoteGroupStatusEnum Status { get; set; } = QuoteGroupStatusEnum.New;
		public long SentCount { get; set; } = 0;
		public long ReceivedCount { get; set; } = 0;
		public double EstimateAmount { get; set; } = 0;
		public double? BidAmount { get; set; } = null;
		public double? Variance { get; set; } = null;

		/// <summary>
		/// SelectedQuoteId as it was when the group was last read or created.
		/// </summary>
		public long? OldSelectedQuoteId { get; private set; } = null;

		public override bool IsNew {
			get {
				return base.IsNew;
			}
			set {
				base.IsNew = value;
				if (!value) OldSelectedQuoteId = SelectedQuoteId;
			}
		}

		/// <summary>
		/// Subcontract items are committed as subcontracts, every other type as purchase orders.
		/// </summary>
		public CommitmentTypeEnum CommitmentType {
			get {
				return ItemType == EstimateItemTypeEnum.Subcontract ? CommitmentTypeEnum.Subcontract : CommitmentTypeEnum.PurchaseOrder;
			}
		}

		public string DueDateTimeText {
			get {
				if (!DueDateTime.HasValue) return "";
				return DueDateTime.Value.ToShortDateString() + " " + DueDateTime.Value.ToShortTimeString();
			}
		}

		public override string ToString() {
			return Description;
		}

		// re-declare clone to avoid unnecessary casting...
		public new QuoteGroup Clone() {
			return base.Clone<QuoteGroup>();
		}
	}
}
