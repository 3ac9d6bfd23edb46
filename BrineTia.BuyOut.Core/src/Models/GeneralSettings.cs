/*
 * Holds application-wide defaults for the sender of quote requests, quote selection, due dates,
 * quantity rounding, which estimate item types to import, and quote group assignment per item
 * type. The starting values turn on material and subcontract imports and turn off labor, equipment
 * and other imports. The starting due date is 10 days at noon.
 */
using System;

using BrineTia.Common;

namespace BrineTia.BuyOut.Core.Models {
	public class GeneralSettings : ModelBase {
		[NullIfLongZero]
		public long? DefaultFromCompanyId { get; set; } = null;
		[NullIfLongZero]
		public long? DefaultFromContactId { get; set; } = null;
		/// <summary>
		/// Picks which of the company's address slots is used for the sender by default, starting
		/// with the street address.
		/// </summary>
		public CompanyAddressTypeEnum DefaultFromAddressType { get; set; } = CompanyAddressTypeEnum.StreetAddress;
		public bool AutoSelectLowestQuote { get; set; } = false;
		public bool CreateQuotesBasedOnStoredPricing { get; set; } = true;
		public bool KeepPreselectedVendors { get; set; } = true;
		public int DefaultDueDays { get; set; } = 10;
		/// <summary>
		/// TimeSpan(12, 0, 0) is 12 hours, 0 minutes, 0 seconds, so with DefaultDueDays 10 the
		/// default is noon ten days out.
		/// </summary>
		public TimeSpan DefaultDueTime { get; set; } = new TimeSpan(12, 0, 0);		
		public bool RoundEstimateQuantities { get; set; } = false;
		public bool RoundBuyOutQuantities { get; set; } = false;
		public bool ImportLaborDefault { get; set; } = false;
		public bool ImportMaterialDefault { get; set; } = true;
		public bool ImportSubcontractDefault { get; set; } = true;
		public bool ImportEquipmentDefault { get; set; } = false;
		public bool ImportOtherDefault { get; set; } = false;
		/// <summary>
		/// These five strings pair one for one with the five Import*Default flags above and each
		/// start empty.
		/// </summary>
		public string LaborQuoteGroupAssignment { get; set; } = "";
		public string MaterialQuoteGroupAssignment { get; set; } = "";
		public string SubcontractQuoteGroupAssignment { get; set; } = "";
		public string EquipmentQuoteGroupAssignment { get; set; } = "";
		public string OtherQuoteGroupAssignment { get; set; } = "";
		public bool AssignPreSelectedOnly { get; set; } = false;

	}
}
