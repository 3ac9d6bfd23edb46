using System;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A vendor's stored price for a standard item and unit of measure, valid from FromDate to
	/// ToDate (either end may be open).
	/// </summary>
	public class VendorItem : ModelBase {
		public long VendorItemId { get; set; } = 0;
		public long VendorId { get; set; } = 0;
		public long StandardItemId { get; set; } = 0;
		public string VendorDescription { get; set; } = "";
		public string VendorUnitOfMeasure { get; set; } = "";
		public string VendorPartNumber { get; set; } = "";
		public DateTime? FromDate { get; set; } = null;
		public DateTime? ToDate { get; set; } = null;
		public double UnitPrice { get; set; } = 0;
		public string Notes { get; set; } = "";
	}
}
