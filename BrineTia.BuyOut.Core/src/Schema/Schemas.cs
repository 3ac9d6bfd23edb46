namespace BrineTia.BuyOut.Core.Schema
{
	/// <summary>
	/// Provides the names for various database schemas.
	/// </summary>
	public static class Schemas
	{
		/// <summary>
		/// Provides the name of the "Secured" schema for writable tables and views.
		/// </summary>
		public const string Secured = "Secured";

		/// <summary>
		/// Provides the name of the "SecuredView" schema.
		/// </summary>
		public const string SecuredView = "SecuredView";

		/// <summary>
		/// Provides the name of the "dbo" schema for read-only tables.
		/// </summary>
		public const string Dbo = "dbo";
	}
}
