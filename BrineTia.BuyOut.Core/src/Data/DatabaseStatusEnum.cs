namespace BrineTia.BuyOut.Core.Data
{
	/// <summary>
	/// Thrown during open operation to convey the current state of the target database.
	/// </summary>
	public enum DatabaseStatusEnum
	{
		/// <summary>
		/// The current state of the database is not known.
		/// </summary>
		Unknown,

		/// <summary>
		/// The database is functional and has no problems detected.
		/// </summary>
		Good,

		/// <summary>
		/// The database does not exist.
		/// </summary>
		Missing,

		/// <summary>
		/// The database exists and is not valid.
		/// </summary>
		Invalid,

		/// <summary>
		/// The database exists but is not valid and requires an upgrade.
		/// </summary>
		UpgradeRequired,

		/// <summary>
		/// An undetermined problem with the database was detected.
		/// </summary>
		Open,

		/// <summary>
		/// The database is currently being upgraded to a new version.
		/// </summary>
		Upgrading,

		/// <summary>
		/// A database is being created.
		/// </summary>
		Creating
	}
}
