/*
 * Holds one line item of an estimate, linked to its estimate and phase by id. The numeric fields
 * cover quantity, price, lump-sum, takeoff and rounding, and forty Wbs text slots hold breakdown
 * codes. Fields exposes schema field names as constants. ID and Clone tie the item into
 * ModelBase's shared identity and copying.
 */
namespace BrineTia.BuyOut.Core.Models {
	public class EstimateItem : ModelBase {

		/// <summary>
		/// These are const strings copied from Schema.Secured.EstimateItem at compile time, so a
		/// change to the schema names takes effect only when this code is rebuilt.
		/// </summary>
		public static class Fields {
			public const string Units = Schema.Secured.EstimateItem.Units;
			public const string UnitPrice = Schema.Secured.EstimateItem.UnitPrice;
			public const string Amount = Schema.Secured.EstimateItem.Amount;
			public const string EstimateId = Schema.Secured.EstimateItem.EstimateId;
			public const string ItemId = Schema.Secured.EstimateItem.ItemId;
		}

		/// <summary>
		/// Starts false; the flag lives only on this object and nothing here removes the item.
		/// </summary>
		public bool IsDeleted { get; set; } = false;

		public long ItemId { get; set; } = 0;
		public long EstimateId { get; set; } = 0;
		public long PhaseId { get; set; } = 0;
		public string ItemNumber { get; set; } = "";
		/// <summary>
		/// New items start as Material unless the type is set explicitly.
		/// </summary>
		public EstimateItemTypeEnum ItemType { get; set; } = EstimateItemTypeEnum.Material;
		[NullIfLongZero]
		public long? QuoteGroupId { get; set; } = null;
		public string Description { get; set; } = "";
		public string OrderDescription { get; set; } = "";
		public double Units { get; set; } = 0;
		public string UnitOfMeasure { get; set; } = "";
		public double UnitPrice { get; set; } = 0;
		/// <summary>
		/// Amount is stored on its own and is not computed from Units and UnitPrice anywhere in
		/// this class.
		/// </summary>
		public double Amount { get; set; } = 0;

		public bool IsLumpSum { get; set; } = false;
		public string PriceUpdateCode { get; set; } = "";
		public double LumpSumAmount { get; set; } = 0;
		public string BomClass { get; set; } = "";
		public int BomPosition { get; set; } = 0;
		public string BomDescription { get; set; } = "";
		public string TakeoffUnitName { get; set; } = "";
		public double TakeoffQuantity { get; set; } = 0;
		public double ConversionFactor { get; set; } = 0;
		public string JobCostJob { get; set; } = "";
		public string JobCostExtra { get; set; } = "";
		public string JobCostCode { get; set; } = "";
		public string JobCostCategory { get; set; } = "";
		public bool ApplySalesTax { get; set; } = false;
		public string TaxGroup { get; set; } = "";
		public bool OneTimeItem { get; set; } = false;
		public string Subcategory { get; set; } = "";
		public string ModelName { get; set; } = "";
		public string AssemblyName { get; set; } = "";
		public string AlternateName { get; set; } = "";
		public string Location { get; set; } = "";
		/// <summary>
		/// Wbs01 through Wbs40 are forty independent text slots, each starting empty, with no
		/// validation or link between them.
		/// </summary>
		public string Wbs01 { get; set; } = "";
		public string Wbs02 { get; set; } = "";
		public string Wbs03 { get; set; } = "";
		public string Wbs04 { get; set; } = "";
		public string Wbs05 { get; set; } = "";
		public string Wbs06 { get; set; } = "";
		public string Wbs07 { get; set; } = "";
		public string Wbs08 { get; set; } = "";
		public string Wbs09 { get; set; } = "";
		public string Wbs10 { get; set; } = "";
		public string Wbs11 { get; set; } = "";
		public string Wbs12 { get; set; } = "";
		public string Wbs13 { get; set; } = "";
		public string Wbs14 { get; set; } = "";
		public string Wbs15 { get; set; } = "";
		public string Wbs16 { get; set; } = "";
		public string Wbs17 { get; set; } = "";
		public string Wbs18 { get; set; } = "";
		public string Wbs19 { get; set; } = "";
		public string Wbs20 { get; set; } = "";
		public string Wbs21 { get; set; } = "";
		public string Wbs22 { get; set; } = "";
		public string Wbs23 { get; set; } = "";
		public string Wbs24 { get; set; } = "";
		public string Wbs25 { get; set; } = "";
		public string Wbs26 { get; set; } = "";
		public string Wbs27 { get; set; } = "";
		public string Wbs28 { get; set; } = "";
		public string Wbs29 { get; set; } = "";
		public string Wbs30 { get; set; } = "";
		public string Wbs31 { get; set; } = "";
		public string Wbs32 { get; set; } = "";
		public string Wbs33 { get; set; } = "";
		public string Wbs34 { get; set; } = "";
		public string Wbs35 { get; set; } = "";
		public string Wbs36 { get; set; } = "";
		public string Wbs37 { get; set; } = "";
		public string Wbs38 { get; set; } = "";
		public string Wbs39 { get; set; } = "";
		public string Wbs40 { get; set; } = "";
		/// <summary>
		/// With direction None and RoundUnit 0 as starting values, a new item carries no rounding
		/// setting.
		/// </summary>
		public RoundDirectionEnum RoundDirection { get; set; } = RoundDirectionEnum.None;
		public decimal RoundUnit { get; set; } = 0;
		[NullIfLongZero]
		public long? CompanyId { get; set; } = null;
		public string EstimatingId { get; set; } = "";
		public string Notes { get; set; } = "";

		/// <summary>
		/// Makes ModelBase's ID report ItemId, so any base logic that works with ID uses the item's
		/// own key.
		/// </summary>
		public override long ID {
			get {
				return ItemId;
			}
		}

		// re-declare clone to avoid unnecessary casting...
		public new EstimateItem Clone() {
			// The cast is unchecked in practice because base.Clone is called with EstimateItem as
			// its type argument.
			return (EstimateItem)base.Clone<EstimateItem>();
		}

	}
}
