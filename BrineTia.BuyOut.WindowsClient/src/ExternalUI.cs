/*
 * Loads the user-interface half of the estimating and operations plug-ins on demand and routes
 * company selection to whichever one the caller names. Each property finds a UI assembly beside
 * the current database's plug-in assembly. It creates the first type in that assembly that derives
 * from the matching base UI class, binds it to that database's system and caches it in a static
 * field for later reads. SelectCompany goes through these properties, so its first call may
 * trigger the load.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using BrineTia.Common.WindowsClient;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.PlugIns.WindowsClient;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;

namespace BrineTia.BuyOut.WindowsClient
{
	public static class ExternalUI
	{
		/// <summary>
		/// Null until the first read of Estimating; after that the same instance is reused, still
		/// bound to the estimating system of the database that was current when it was loaded.
		/// </summary>
		private static EstimatingPlugInBaseUI mEstimatingUI = null;
		private static OperationsPlugInBaseUI mOperationsUI = null;

		public static EstimatingPlugInBaseUI Estimating
		{
			get
			{

				string assemblyName = "";
				string uiAssembly = "";

				try
				{
					if (mEstimatingUI == null)
					{
						assemblyName = Program.BuyOutApp.CurrentDatabase.EstimatingPlugIn.Assembly;
						// The UI assembly sits in a WindowsClient subfolder beside the plug-in,
						// with UI appended to the file name: a plug-in at C:\Plugins\Esti.dll
						// gives C:\Plugins\WindowsClient\EstiUI.dll.
						uiAssembly = Path.Combine(Path.GetDirectoryName(assemblyName), "WindowsClient", Path.GetFileNameWithoutExtension(assemblyName) + "UI.dll");
						if (!File.Exists(uiAssembly))
							throw new Exception("Estimating user interface assembly not found: " + uiAssembly);
						else
						{
							Assembly asm = Assembly.LoadFile(uiAssembly);
							EstimatingPlugInBaseUI esti = null;
							foreach (Type t in asm.GetTypes())
							{
								// IsSubclassOf is false for the base class itself, so only a
								// derived type is created, and the first one found wins;
								// CreateInstance needs it to have a public parameterless
								// constructor.
								if (t.IsSubclassOf(typeof(EstimatingPlugInBaseUI)))
								{
									esti = (EstimatingPlugInBaseUI)Activator.CreateInstance(t);
									break;
								}
							}
							if (esti == null)
								throw new Exception("Estimating user interface assembly is invalid.");
							mEstimatingUI = esti;
							mEstimatingUI.EstimatingSystem = Program.BuyOutApp.CurrentDatabase.EstimatingSystem;
						}
					}

					return mEstimatingUI;
				}
				catch (Exception exc)
				{
					// LogException returns the exception to throw, so any failure, including a
					// missing or invalid assembly, is logged with both paths and rethrown to the
					// caller.
					throw Logging.LogException(exc, "assemblyName", assemblyName, "uiAssembly", uiAssembly);
				}
			}
			// Assigning null clears the cache, so the next read loads the plug-in again.
			set { mEstimatingUI = value; }
		}

		public static OperationsPlugInBaseUI Operations
		{
			get
			{

				string assemblyName = "";
				string uiAssembly = "";

				try
				{
					if (mOperationsUI == null)
					{
						assemblyName = Program.BuyOutApp.CurrentDatabase.OperationsPlugIn.Assembly;
						uiAssembly = Path.Combine(Path.GetDirectoryName(assemblyName), "WindowsClient", Path.GetFileNameWithoutExtension(assemblyName) + "UI.dll");
						if (!File.Exists(uiAssembly))
							throw new Exception("Operations user interface assembly not found: " + uiAssembly);
						else
						{
							Assembly asm = Assembly.LoadFile(uiAssembly);
							OperationsPlugInBaseUI esti = null;
							foreach (Type t in asm.GetTypes())
							{
								if (t.IsSubclassOf(typeof(OperationsPlugInBaseUI)))
								{
									esti = (OperationsPlugInBaseUI)Activator.CreateInstance(t);
									break;
								}
							}
							if (esti == null)
								throw new Exception("Operations user interface assembly is invalid.");
							mOperationsUI = esti;
							mOperationsUI.OperationsSystem = Program.BuyOutApp.CurrentDatabase.OperationsSystem;
						}
					}

					return mOperationsUI;
				}
				catch (Exception exc)
				{
					throw Logging.LogException(exc, "assemblyName", assemblyName, "uiAssembly", uiAssembly);
				}
			}
			set { mOperationsUI = value; }
		}

		public static DialogResult SelectCompany(IWin32Window parent, SourceTypeEnum source, bool import, ref string sourceId, ref Company company, CompanyQueryTypeEnum queryType)
		{

			DialogResult form;

			if (source == SourceTypeEnum.Estimating)
				form = Estimating.SelectCompany(parent, ref sourceId, queryType);
			else
				form = Operations.SelectCompany(parent, ref sourceId, queryType);

			// Any result other than OK from the plug-in dialog is reported as Cancel, and company
			// is left as the caller passed it.
			if (form != DialogResult.OK)
				return DialogResult.Cancel;
			else
			{

				// sourceId now holds the plug-in dialog's selection; the import flag only decides
				// whether ImportCompany or ReadCompany is called with that source and id.
				if (import)
					company = Program.BuyOutApp.CurrentDatabase.BuyOutPackages.ImportCompany(source, sourceId);
				else
					company = Program.BuyOutApp.CurrentDatabase.BuyOutPackages.ReadCompany(source, sourceId);
				return DialogResult.OK;

			}
		}

	}

}
