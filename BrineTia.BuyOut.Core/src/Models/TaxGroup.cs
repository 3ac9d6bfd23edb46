namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A sales tax group copied from the operations system. Percent is a whole-number rate.
	/// </summary>
	public class TaxGroup : ModelBase {
		public long TaxGroupId { get; set; } = 0;
		public string TaxGroupCode { get; set; } = "";
		public string Description { get; set; } = "";
		public double Percent { get; set; } = 0;

		public override string ToString() {
			return TaxGroupCode;
		}
	}
}
