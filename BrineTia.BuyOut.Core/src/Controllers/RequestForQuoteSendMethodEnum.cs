namespace BrineTia.BuyOut.Core.Controllers
{
	/// <summary>
	/// Represents the delivery methods for a request for quote.
	/// </summary>
	public enum RequestForQuoteSendMethodEnum
	{
		/// <summary>
		/// Send the document via fax or as a printed document to the vendor.
		/// </summary>
		SendViaPrintOrFax = 0,

		/// <summary>
		/// Send the document to the vendor via email.
		/// </summary>
		SendViaEmail = 1,

		/// <summary>
		/// Send the document to the vendor via email as an attached Excel file.
		/// </summary>
		SendViaEmailAsExcel = 2
	}
}
