using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A vendor's price for one estimate item on a quote. The Estimate* values come from the
	/// SecuredView.QuoteItem view. The text columns start null so the view shows the estimate's own
	/// description and unit of measure until the vendor gives others.
	/// </summary>
	public class QuoteItem : ModelBase {

		public static class Fields {
			public const string QuoteId = Schema.Secured.QuoteItem.QuoteId;
			public const string ItemId = Schema.Secured.QuoteItem.ItemId;
		}

		private List<QuoteItem> mDetailItems;

		public long QuoteItemId { get; set; } = 0;
		public long QuoteId { get; set; } = 0;
		public long ItemId { get; set; } = 0;
		public double? Units {
			get {
				return mUnits;
			}
			set {
				mUnits = value;
				zzCalcAmount(false);
			}
		}
		private double? mUnits = null;
		public string UnitOfMeasure { get; set; } = null;
		public double? UnitPrice {
			get {
				return mUnitPrice;
			}
			set {
				mUnitPrice = value;
				zzCalcAmount(true);
			}
		}
		private double? mUnitPrice = null;
		public double? Amount { get; set; } = null;
		public bool IsLumpSum { get; set; } = false;
		public bool IsProrated { get; set; } = false;
		public bool IsIncluded { get; set; } = false;
		public string VendorPartNumber { get; set; } = null;
		public string VendorDescription { get; set; } = null;

		// view columns
		public string EstimatePhaseCode { get; set; } = "";
		public string EstimateItemNumber { get; set; } = "";
		public string EstimateDescription { get; set; } = "";
		public double? EstimateUnits { get; set; } = null;
		public string EstimateUnitOfMeasure { get; set; } = "";
		public double EstimateUnitPrice { get; set; } = 0;
		public double EstimateAmount { get; set; } = 0;

		/// <summary>
		/// The stored items a combined (unsaved) item stands for.
		/// </summary>
		public List<QuoteItem> DetailItems {
			get {
				if (mDetailItems == null)
					mDetailItems = new List<QuoteItem>();
				return mDetailItems;
			}
		}

		/// <summary>
		/// A line is worth its units (the estimate's while it has none) times its unit price. A new
		/// unit price always sets the amount; new units set it only on a line not lump sum, as a
		/// lump-sum line keeps the amount it is given. Reads set Amount after Units and UnitPrice,
		/// so the stored amount is what a read gives.
		/// </summary>
		private void zzCalcAmount(bool unitPriceChanged) {
			double? units = mUnits ?? EstimateUnits;
			if ((unitPriceChanged || !IsLumpSum) && mUnitPrice.HasValue && units.HasValue)
				Amount = units * mUnitPrice;
		}

		// re-declare clone to avoid unnecessary casting...
		public new QuoteItem Clone() {
			return base.Clone<QuoteItem>();
		}
	}
}
