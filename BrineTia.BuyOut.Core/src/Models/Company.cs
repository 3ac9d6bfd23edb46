/*
 * Holds one company record and the company's lists of addresses and contacts. Text fields start as
 * empty strings and flags as false. The four address-slot ids start as null and are marked
 * NullIfLongZero. PrimaryContactId is also marked but starts at 0 rather than null. Addresses and
 * Contacts are created empty on first read, so a caller can add to them without a null check.
 */
using System.Collections.Generic;

using BrineTia.Common;

namespace BrineTia.BuyOut.Core.Models {
	public class Company : ModelBase {

		/// <summary>
		/// Stays null until the Addresses getter first runs, or is replaced through the internal
		/// setter.
		/// </summary>
		private List<CompanyAddress> mAddresses;
		private List<CompanyContact> mContacts;

		/// <summary>
		/// Zero is the starting value of the id before one is assigned.
		/// </summary>
		public long CompanyId { get; set; } = 0;
		public string Name { get; set; } = "";
		public string SortAs { get; set; } = "";
		public string Region { get; set; } = "";
		public string Location { get; set; } = "";
		public string PrimaryPhone { get; set; } = "";
		public string OtherPhone { get; set; } = "";
		public string PrimaryFax { get; set; } = "";
		[NullIfLongZero]
		public long? ShippingAddressId { get; set; } = null;
		[NullIfLongZero]
		public long? RemittanceAddressId { get; set; } = null;
		[NullIfLongZero]
		public long? StreetAddressId { get; set; } = null;
		[NullIfLongZero]
		public long? OtherAddressId { get; set; } = null;
		public string EmailAddress { get; set; } = "";
		public string WebAddress { get; set; } = "";
		public bool IsMinorityBusiness { get; set; } = false;
		public bool IsWomenBusiness { get; set; } = false;
		public bool IsSmallBusiness { get; set; } = false;
		public bool IsDisadvantagedBusiness { get; set; } = false;
		public bool IsVeteranBusiness { get; set; } = false;
		public bool IsInactive { get; set; } = false;
		public string EstimatingId { get; set; } = "";
		public string OperationsId { get; set; } = "";
		public string VendorNumber { get; set; } = "";
		[NullIfLongZero]
		public long? PrimaryContactId { get; set; } = 0;
		public string Notes { get; set; } = "";

		/// <summary>
		/// Never returns null: the first read creates an empty list and keeps it, so later reads
		/// return that same instance.
		/// </summary>
		public List<CompanyAddress> Addresses {
			get {
				if (mAddresses == null)
					mAddresses = new List<CompanyAddress>();
				return mAddresses;
			}
			// Only code in the same assembly can replace the list; assigning null just makes the
			// next read create a fresh empty list.
			internal set {
				mAddresses = value;
			}
		}

		/// <summary>
		/// Created lazily in the same way as Addresses, so every read after the first returns one
		/// shared list.
		/// </summary>
		public List<CompanyContact> Contacts {
			get {
				if (mContacts == null)
					mContacts = new List<CompanyContact>();
				return mContacts;
			}
			internal set {
				mContacts = value;
			}
		}

	}
}
