/*
 * Holds one person at a company, linked by CompanyId. It has an optional AddressId, several phone
 * and web fields, and two external id strings. ToString shows only the contact's name, so a list
 * or combo box bound to these objects displays names.
 */
namespace BrineTia.BuyOut.Core.Models {
	public class CompanyContact : ModelBase {

		public long ContactId { get; set; } = 0;
		public long CompanyId { get; set; } = 0;
		public string Name { get; set; } = "";
		public string SortAs { get; set; } = "";
		[NullIfLongZero]
		public long? AddressId { get; set; } = 0;
		public string JobTitle { get; set; } = "";
		public string Department { get; set; } = "";
		public string BusinessPhone { get; set; } = "";
		public string BusinessFax { get; set; } = "";
		public string BusinessPhoneExtension { get; set; } = "";
		public string MobilePhone { get; set; } = "";
		public string OtherPhone1 { get; set; } = "";
		public string OtherPhone2 { get; set; } = "";
		public string OtherPhone3 { get; set; } = "";
		public string EmailAddress { get; set; } = "";
		public string WebAddress { get; set; } = "";
		public bool IsInactive { get; set; } = false;
		public string EstimatingId { get; set; } = "";
		public string OperationsId { get; set; } = "";
		public string Notes { get; set; } = "";

		/// <summary>
		/// Returns Name unchanged, so a contact with no name shows as an empty string.
		/// </summary>
		public override string ToString() {
			return Name;
		}
	}
}
