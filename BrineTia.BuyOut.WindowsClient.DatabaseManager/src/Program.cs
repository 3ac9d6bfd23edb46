/*
 * Runs the main form inside a try block so that any exception escaping the message loop reaches
 * Messaging.HandleUnexpected. Before that, it hooks assembly resolution so that assemblies
 * requested from a Plugins\WindowsClient folder load from the parent Plugins folder.
 */
using System;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;
using System.Reflection;
using System.IO;

namespace BrineTia.BuyOut.WindowsClient.DatabaseManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // Subscribing before frmMain is constructed lets its dependencies resolve through
                // the handler.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new frmMain());
            }
            catch (Exception x)
            {
                Messaging.HandleUnexpected(x);
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.RequestingAssembly == null) return null;
            var folderPath = Path.GetDirectoryName(args.RequestingAssembly.Location);
            // Returning null for any other folder leaves the load failure to the runtime.
            if (!folderPath.EndsWith(Path.DirectorySeparatorChar + Path.Combine("Plugins", "WindowsClient"))) return null;

            // Only the simple name is kept, so "Foo, Version=..." becomes Foo.dll.
            var assemblyName = args.Name.Split(',');
            folderPath = Path.GetDirectoryName(folderPath);
            var assemblyPath = Path.Combine(folderPath, assemblyName[0] + ".dll");
            if (!File.Exists(assemblyPath)) return null;
            var assembly = Assembly.LoadFile(assemblyPath);
            return assembly;
        }
    }
}
