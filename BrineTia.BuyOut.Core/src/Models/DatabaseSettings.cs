namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// Which estimating and operations plug-ins a BuyOut database uses, with the database each one
	/// opens and its settings XML.
	/// </summary>
	public class DatabaseSettings : ModelBase {
		public string EstimatingPlugInTypeID { get; set; } = "";
		public string EstimatingDatabaseIdentifier { get; set; } = "";
		public string EstimatingSettings { get; set; } = "";
		public string OperationsPlugInTypeID { get; set; } = "";
		public string OperationsDatabaseIdentifier { get; set; } = "";
		public string OperationsSettings { get; set; } = "";
	}
}
