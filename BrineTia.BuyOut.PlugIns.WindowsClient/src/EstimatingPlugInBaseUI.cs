using System.Windows.Forms;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
    /// <summary>
    /// The dialogs of an estimating plug-in. A plug-in's UI assembly holds one subclass with a
    /// public parameterless constructor; the host creates it and sets EstimatingSystem to the
    /// plug-in instance it works on.
    /// </summary>
    public abstract class EstimatingPlugInBaseUI
    {
        public EstimatingPlugInBase EstimatingSystem { get; set; }

        /// <summary>
        /// Edits the plug-in's settings. A plug-in with no settings of its own says so and returns
        /// Cancel.
        /// </summary>
        public virtual DialogResult EditConfiguration(IWin32Window parent)
        {
            Messaging.Alert(parent, EstimatingSystem.Name + " has no settings to configure.", "Estimating System Settings");
            return DialogResult.Cancel;
        }

        public abstract DialogResult SelectCompany(IWin32Window parent, ref string companyId, CompanyQueryTypeEnum queryType);
    }
}
