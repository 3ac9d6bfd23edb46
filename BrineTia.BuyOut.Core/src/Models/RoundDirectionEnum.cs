namespace BrineTia.BuyOut.Core.Models
{
	/// <summary>
	/// Represents the direction that numbers should be rounded.
	/// </summary>
	public enum RoundDirectionEnum
	{
		/// <summary>
		/// Perform no rounding.
		/// </summary>
		None,
		/// <summary>
		/// Always round upwards towards a larger number.
		/// </summary>
		RoundUp,
		/// <summary>
		/// Always round downwards towards a smaller number.
		/// </summary>
		RoundDown,
		/// <summary>
		/// Round towards the closest number.
		/// </summary>
		Closest
	}
}
