namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// An item of the standard catalogue, under a standard phase.
	/// </summary>
	public class StandardItem : ModelBase {
		public long StandardItemId { get; set; } = 0;
		public long StandardPhaseId { get; set; } = 0;
		public EstimateItemTypeEnum ItemType { get; set; } = EstimateItemTypeEnum.Material;
		public string ItemNumber { get; set; } = "";
		public string Description { get; set; } = "";
		public string UnitOfMeasure { get; set; } = "";
		public string Notes { get; set; } = "";

		public override string ToString() {
			return ItemNumber + " - " + Description;
		}
	}
}
