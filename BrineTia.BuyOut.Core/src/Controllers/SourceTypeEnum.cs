namespace BrineTia.BuyOut.Core.Controllers
{
	/// <summary>
	/// Represents the origination source of package or quote.
	/// </summary>
	public enum SourceTypeEnum
	{
		/// <summary>
		/// The source originated from estimating or quote-generation.
		/// </summary>
		Estimating,

		/// <summary>
		/// The source originated from the actual operation of  the business.
		/// </summary>
		Operations
	}
}
