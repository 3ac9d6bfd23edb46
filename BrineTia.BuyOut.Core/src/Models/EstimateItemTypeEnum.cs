namespace BrineTia.BuyOut.Core.Models
{
	/// <summary>
	/// Represents the types of estimate items that are supported.
	/// </summary>
	/// <remarks>
	/// Do not renumber this enumeration as saved values in the EstimateItem.ItemType
	/// database field correspond to these values.
	/// </remarks>
	public enum EstimateItemTypeEnum : byte
	{
		/// <summary>
		/// The estimate item represents labor used to complete the estimate.
		/// </summary>
		Labor,
		/// <summary>
		/// The estimate item represents material used to complete the estimate.
		/// </summary>
		Material,
		/// <summary>
		/// The estimate item represents a service contracted to be provided externally from
		/// the estimating company to the project.
		/// </summary>
		Subcontract,
		/// <summary>
		/// The estimate item represents equipment provided to the project.
		/// </summary>
		Equipment,
		/// <summary>
		/// The estimate item is a generic other category in order to hold a cost.
		/// </summary>
		Other,
		/// <summary>
		/// The estimate item type is undefined.
		/// </summary>
		Undefined = 0xFF
	}
}
