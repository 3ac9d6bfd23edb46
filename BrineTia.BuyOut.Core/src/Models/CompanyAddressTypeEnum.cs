namespace BrineTia.BuyOut.Core.Models
{
	/// <summary>
	/// Represents the types of addresses a company may have.
	/// </summary>
	public enum CompanyAddressTypeEnum
	{
		/// <summary>
		/// The physical address of the company.
		/// </summary>
		StreetAddress = 0,

		/// <summary>
		/// An address for the delivery of merchandise.
		/// </summary>
		ShippingAddress,

		/// <summary>
		/// An address for remittance of payment.
		/// </summary>
		RemittanceAddress,

		/// <summary>
		/// An inconclusive address that the company may go by.
		/// </summary>
		OtherAddress
	}
}
