using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.PlugIns.WindowsClient;
using BrineTia.Common.SQLServer;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// A Sage 100 Contractor company made by the stand-in's script (under names of its own) and a
    /// new BuyOut database whose operations system is the Sage100Contractor plug-in from Plugins/,
    /// opened with the company's SQL login; both dropped when the test class is done.
    /// </summary>
    public class Sage100Fixture : IDisposable
    {
        public const string Sage100ContractorTypeID = "ECAC75AC-939E-4C17-A0D0-2EF6270A9662";
        public const string Password = "Contractor100!";

        public string Company { get; } = "Sage100Test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        public string Login { get; } = "s100_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // The client's application, whose ExternalUI the tests go through.
        public BuyOutApplication App { get; } = BrineTia.BuyOut.WindowsClient.Program.BuyOutApp;
        public Database Db { get; }

        public Sage100Fixture()
        {
            // The stand-in for Sage's program folder, copied beside the tests.
            Environment.SetEnvironmentVariable("SAGE100CONTRACTOR_FOLDER", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sage100Contractor"));
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sage100Company.sql"))
                .Replace("[Sage100Demo]", "[" + Company + "]").Replace("[sage100]", "[" + Login + "]");
            zzRun("master", Regex.Split(script, @"^GO\s*$", RegexOptions.Multiline));
            // The estimating system the client opens first: the Sage Estimating stand-in, loaded afresh.
            SageFixture.LoadStandIn();

            Db = new Database(App, "localhost", "S100Test_" + Guid.NewGuid().ToString("N").Substring(0, 10), true);
            Db.CreateDatabase();
            DatabaseSettings settings = Db.DatabaseSettings.SafeRead() ?? new DatabaseSettings();
            settings.EstimatingPlugInTypeID = App.EstimatingPlugIns.First().TypeGUID;
            settings.EstimatingDatabaseIdentifier = "localhost;SageEstimates;SageAddressBook;SageStandardItems";
            settings.OperationsPlugInTypeID = Sage100ContractorTypeID;
            settings.OperationsDatabaseIdentifier = "localhost;" + Company;
            Db.DatabaseSettings.CreateOrUpdate(settings);
            App.CurrentDatabase = Db;

            OperationsPlugInBase ops = Db.OperationsSystem;
            ops.UserName = Login;
            ops.Password = Password;
            bool cancel = false;
            ops.OpenDatabase(ref cancel);
            Db.EstimatingSystem.OpenDatabase();
        }

        /// <summary>
        /// As the client's ExternalUI does: the first UI class in WindowsClient/&lt;plug-in&gt;UI.dll,
        /// working on the plug-in instance given.
        /// </summary>
        public OperationsPlugInBaseUI LoadUI(OperationsPlugInBase ops)
        {
            string plugIn = Db.OperationsPlugIn.Assembly;
            string file = Path.Combine(Path.GetDirectoryName(plugIn), "WindowsClient", Path.GetFileNameWithoutExtension(plugIn) + "UI.dll");
            Type type = Assembly.LoadFile(file).GetTypes().First(t => t.IsSubclassOf(typeof(OperationsPlugInBaseUI)));
            OperationsPlugInBaseUI ui = (OperationsPlugInBaseUI)Activator.CreateInstance(type);
            ui.OperationsSystem = ops;
            return ui;
        }

        /// <summary>
        /// Rows of the company database.
        /// </summary>
        public DataTable Query(string sql)
        {
            using (SqlConnection connection = SQLHelper.OpenConnection("localhost", Company))
            using (SqlDataReader reader = new SqlCommand(sql, connection).ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        private static void zzRun(string database, params string[] batches)
        {
            using (SqlConnection connection = SQLHelper.OpenConnection("localhost", database))
                foreach (string batch in batches.Where(b => b.Trim() != ""))
                    new SqlCommand(batch, connection).ExecuteNonQuery();
        }

        public void Dispose()
        {
            Db.OperationsSystem.CloseDatabase();
            Db.CloseDatabase();
            Db.DropDatabase();
            SqlConnection.ClearAllPools();
            zzRun("master", "DROP DATABASE [" + Company + "]", "DROP LOGIN [" + Login + "]");
        }
    }
}
