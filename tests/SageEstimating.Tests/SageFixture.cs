using System;
using System.IO;
using System.Text.RegularExpressions;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.SQLServer;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// The Sage Estimating stand-in (stubs/SageEstimating) loaded afresh on the SQL Server stand-in,
    /// and a new BuyOut database whose estimating system is the Sage Estimating plug-in on those
    /// databases (the operations system is NoOperationsSystem), opened as the client opens it. The
    /// BuyOut database is dropped when the test class is done.
    /// </summary>
    public class SageFixture : IDisposable
    {
        public const string SageEstimatingTypeID = "09EE86F7-8E31-41A9-8D6E-A772B87C0671";
        public const string Identifier = "localhost;SageEstimates;SageAddressBook;SageStandardItems";

        public BuyOutApplication App { get; } = new BuyOutApplication();
        public Database Db { get; }

        public SageFixture()
        {
            LoadStandIn();

            Db = new Database(App, "localhost", "SageEstTest_" + Guid.NewGuid().ToString("N").Substring(0, 10), true);
            Db.CreateDatabase();
            // The Database Manager's choice of plug-ins and databases.
            Db.DatabaseSettings.CreateOrUpdate(new DatabaseSettings
            {
                EstimatingPlugInTypeID = SageEstimatingTypeID,
                EstimatingDatabaseIdentifier = Identifier,
                OperationsPlugInTypeID = "B0C21D3F-515A-4D27-9461-D2C03D2D0B98"
            });
            // Material and subcontract items are grouped for quotes by their phase.
            GeneralSettings general = Db.GeneralSettings.Read();
            general.MaterialQuoteGroupAssignment = "PhaseCode";
            general.SubcontractQuoteGroupAssignment = "PhaseCode";
            Db.GeneralSettings.CreateOrUpdate(general);

            bool cancel = false;
            Db.OpenDatabase(ref cancel);
        }

        /// <summary>
        /// Runs the stand-in's script batch by batch, as its README says, after dropping the
        /// databases of an earlier run.
        /// </summary>
        public static void LoadStandIn()
        {
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageEstimating.sql"));
            using (var db = SQLHelper.OpenConnection("localhost", "master"))
            {
                foreach (string name in Identifier.Split(';'))
                    if (name != "localhost" && SQLHelper.DatabaseExists(db, name)) SQLHelper.ExecuteNonQuerySQL(db, "DROP DATABASE [" + name + "]");
                foreach (string batch in Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline))
                    if (batch.Trim() != "") SQLHelper.ExecuteNonQuerySQL(db, batch);
            }
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            Db.DropDatabase();
        }
    }
}
