namespace BrineTia.BuyOut.Core.Schema.Secured
{
	/// <summary>
	/// Provides the names for the tables within the "Secured" database schema.
	/// </summary>
	public static class Tables
	{
		/// <summary>
		/// Provides the name of the "GeneralSettings" database table.
		/// </summary>
		public const string GeneralSettings = "GeneralSettings";
		/// <summary>
		/// Provides the name of the "BuyOutPackage" database table.
		/// </summary>
		public const string BuyOutPackage = "BuyOutPackage";
		/// <summary>
		/// Provides the name of the "BuyOutPackageFolder" database table.
		/// </summary>
		public const string BuyOutPackageFolder = "BuyOutPackageFolder";
		/// <summary>
		/// Provides the name of the "Company" database table.
		/// </summary>
		public const string Company = "Company";
		/// <summary>
		/// Provides the name of the "CompanyAddress" database table.
		/// </summary>
		public const string CompanyAddress = "CompanyAddress";
		/// <summary>
		/// Provides the name of the "CompanyContact" database table.
		/// </summary>
		public const string CompanyContact = "CompanyContact";
		/// <summary>
		/// Provides the name of the "Estimate" database table.
		/// </summary>
		public const string Estimate = "Estimate";
		/// <summary>
		/// Provides the name of the "EstimateItem" database table.
		/// </summary>
		public const string EstimateItem = "EstimateItem";
		/// <summary>
		/// Provides the name of the "StandardPhase" database table.
		/// </summary>
		public const string StandardPhase = "StandardPhase";
		/// <summary>
		/// Provides the name of the "StandardItem" database table.
		/// </summary>
		public const string StandardItem = "StandardItem";
		/// <summary>
		/// Provides the name of the "VendorItem" database table.
		/// </summary>
		public const string VendorItem = "VendorItem";
		/// <summary>
		/// Provides the name of the "EstimatePhase" database table.
		/// </summary>
		public const string EstimatePhase = "EstimatePhase";
		/// <summary>
		/// Provides the name of the "QuoteGroup" database table.
		/// </summary>
		public const string QuoteGroup = "QuoteGroup";
		/// <summary>
		/// Provides the name of the "Quote" database table.
		/// </summary>
		public const string Quote = "Quote";
		/// <summary>
		/// Provides the name of the "QuoteItem" database table.
		/// </summary>
		public const string QuoteItem = "QuoteItem";
		/// <summary>
		/// Provides the name of the "DatabaseSettings" database table.
		/// </summary>
		public const string DatabaseSettings = "DatabaseSettings";
		/// <summary>
		/// Provides the name of the "ItemView" database view.
		/// </summary>
		public const string ItemView = "ItemView";
		/// <summary>
		/// Provides the name of the "TaxGroup" database table.
		/// </summary>
		public const string TaxGroup = "TaxGroup";
	}
}
