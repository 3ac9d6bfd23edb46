using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    public static class Program
    {
        /// <summary>
        /// The application; its CurrentDatabase is the database opened at the start.
        /// </summary>
        public static BuyOutApplication BuyOutApp { get; } = new BuyOutApplication();

        /// <summary>
        /// The main entry point: BrineTia.BuyOut.WindowsClient.exe server database.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Registered before any plug-in UI is loaded (ExternalUI loads them from Plugins/WindowsClient).
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                Application.EnableVisualStyles();
                if (!zzOpenDatabase(args))
                    return;
                Application.Run(new frmMain());
            }
            catch (Exception x)
            {
                Messaging.HandleUnexpected(x);
            }
        }

        /// <summary>
        /// Opens the database named on the command line as CurrentDatabase. A missing argument, an
        /// unreachable server or a database that is not a usable BuyOut database is told to the
        /// user, and false returned.
        /// </summary>
        private static bool zzOpenDatabase(string[] args)
        {
            if (args.Length < 2)
            {
                Messaging.Alert(null, "Name the server and the database to open: BrineTia.BuyOut.WindowsClient.exe <server> <database>", "Open Database");
                return false;
            }
            try
            {
                Database db = new Database(BuyOutApp, args[0], args[1]);
                if (db.Status != DatabaseStatusEnum.Good)
                {
                    Messaging.Alert(null, "Database " + args[1] + " on " + args[0] + " cannot be opened: " + Database.StatusEnumToString(db.Status) + ".", "Open Database");
                    return false;
                }
                // The operations UI that asks for credentials works on the current database.
                BuyOutApp.CurrentDatabase = db;
                if (db.IsConfigured()) db.OperationsSystem.Authenticating += OperationsSystem_Authenticating;
                bool cancel = false;
                db.OpenDatabase(ref cancel);
                if (cancel)
                {
                    db.CloseDatabase();
                    return false;
                }
                return true;
            }
            catch (Exception x)
            {
                Messaging.Alert(null, "Database " + args[1] + " on " + args[0] + " cannot be opened: " + x.Message, "Open Database");
                return false;
            }
        }

        /// <summary>
        /// The operations system needs credentials: its UI asks the user for them.
        /// </summary>
        private static void OperationsSystem_Authenticating(object sender, CancelEventArgs e)
        {
            var operations = (OperationsPlugInBase)sender;
            string userName = operations.UserName, password = operations.Password;
            e.Cancel = ExternalUI.Operations.PromptForCredentials(null, ref userName, ref password) != DialogResult.OK;
            operations.UserName = userName;
            operations.Password = password;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Only assemblies loaded from a folder ending in Plugins\WindowsClient are handled;
            // returning null leaves the request unresolved for any other handler or the default
            // failure.
            if (args.RequestingAssembly == null) return null;
            var folderPath = Path.GetDirectoryName(args.RequestingAssembly.Location);
            if (!folderPath.EndsWith(Path.DirectorySeparatorChar + Path.Combine("Plugins", "WindowsClient"))) return null;

            // The dependency of a plugin in ...\Plugins\WindowsClient comes from ...\Plugins; one
            // not there (a satellite resource assembly) is left to the default probing.
            var assemblyPath = Path.Combine(Path.GetDirectoryName(folderPath), args.Name.Split(',')[0] + ".dll");
            return File.Exists(assemblyPath) ? Assembly.LoadFile(assemblyPath) : null;
        }
    }
}
