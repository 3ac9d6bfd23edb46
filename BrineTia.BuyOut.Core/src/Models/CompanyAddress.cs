/*
 * Holds one postal address that belongs to a company through CompanyId, with up to four free-form
 * lines plus city, region, postal code and country. Every text field starts empty and both ids
 * start at 0.
 */
namespace BrineTia.BuyOut.Core.Models {
	public class CompanyAddress : ModelBase {

		public long AddressId { get; set; } = 0;
		public long CompanyId { get; set; } = 0;
		public string Address1 { get; set; } = "";
		public string Address2 { get; set; } = "";
		public string Address3 { get; set; } = "";
		public string Address4 { get; set; } = "";
		public string City { get; set; } = "";
		public string StateOrProvince { get; set; } = "";
		public string PostalCode { get; set; } = "";
		public string Country { get; set; } = "";
		public string EstimatingId { get; set; } = "";
		public string OperationsId { get; set; } = "";

	}
}
