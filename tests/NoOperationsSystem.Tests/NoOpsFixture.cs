using System;
using System.IO;
using System.Linq;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// A new BuyOut database on the SQL Server stand-in whose operations system is the
    /// NoOperationsSystem plug-in (found in Plugins/ beside the tests), with an output folder;
    /// dropped when the test class is done.
    /// </summary>
    public class NoOpsFixture : IDisposable
    {
        public const string NoOperationsSystemTypeID = "B0C21D3F-515A-4D27-9461-D2C03D2D0B98";

        public BuyOutApplication App { get; } = new BuyOutApplication();
        public Database Db { get; }
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "NoOpsTest_" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public NoOpsFixture()
        {
            Directory.CreateDirectory(Folder);
            Db = new Database(App, "localhost", "NoOpsTest_" + Guid.NewGuid().ToString("N").Substring(0, 10), true);
            Db.CreateDatabase();

            // The database manager's choice: an estimating plug-in (its database is not opened
            // here) and this operations plug-in, which needs no database.
            Db.DatabaseSettings.Create(new DatabaseSettings
            {
                EstimatingPlugInTypeID = App.EstimatingPlugIns.First().TypeGUID,
                EstimatingDatabaseIdentifier = "localhost;Estimates;AddressBook;StandardItems",
                OperationsPlugInTypeID = NoOperationsSystemTypeID
            });
        }

        /// <summary>
        /// The operations settings as saved in the database.
        /// </summary>
        public string SavedOperationsSettings()
        {
            return Db.DatabaseSettings.Read().OperationsSettings;
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            Db.DropDatabase();
            Directory.Delete(Folder, true);
        }
    }
}
