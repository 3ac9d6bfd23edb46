using System.Windows.Forms;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
    /// <summary>
    /// The dialogs of an operations plug-in. A plug-in's UI assembly holds one subclass with a
    /// public parameterless constructor; the host creates it and sets OperationsSystem to the
    /// plug-in instance it works on.
    /// </summary>
    public abstract class OperationsPlugInBaseUI
    {
        public OperationsPlugInBase OperationsSystem { get; set; }

        /// <summary>
        /// Edits the plug-in's settings. A plug-in with no settings of its own says so and returns
        /// Cancel.
        /// </summary>
        public virtual DialogResult EditConfiguration(IWin32Window parent)
        {
            Messaging.Alert(parent, OperationsSystem.Name + " has no settings to configure.", "Operations System Settings");
            return DialogResult.Cancel;
        }

        public abstract DialogResult PromptForCredentials(IWin32Window parent, ref string userName, ref string password);

        public abstract DialogResult SelectCompany(IWin32Window parent, ref string companyId, CompanyQueryTypeEnum queryType);

        public abstract DialogResult SelectJob(IWin32Window parent, ref string jobNumber, ref string description);

        public abstract DialogResult SelectTaxGroup(IWin32Window parent, ref string taxGroup, ref string description);
    }
}
