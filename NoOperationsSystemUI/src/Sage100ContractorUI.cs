using System.Linq;
using BrineTia.BuyOut.Core.PlugIns;
using System.Windows.Forms;
using BrineTia.BuyOut.PlugIns.WindowsClient.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
    /// <summary>
    /// This UI casts OperationsSystem to NoOperationsSystem, so it only works when paired with that
    /// system. Any other type makes the cast throw InvalidCastException.
    /// </summary>
    public class Sage100ContractorUI : OperationsPlugInBaseUI
    {
        #region Public methods

        /// <summary>
        /// Used to display a dialog that allows modification of the operations system configuration.
        /// Only called if the plug-in indicates that it supports editing of the configuration.
        /// </summary>
        /// <param name="parent">Parent window for dialog</param>
        /// <returns>Dialog result</returns>
        public override DialogResult EditConfiguration(IWin32Window parent)
        {
            frmConfigure dlgConfig = new frmConfigure();

            // The dialog changes zzNoOpsSystem in place and only on OK, so Cancel leaves every
            // setting as it was.
            DialogResult result = dlgConfig.ShowDialog(parent, zzNoOpsSystem);

            if (result == DialogResult.OK)
            {
                // Runs only after the dialog has copied validated values into the system object.
                OperationsSystem.UpdateSettings();
            }

            return result;
        }

        /// <summary>
        /// Used to prompt the user for credentials for the operations system connection.
        /// </summary>
        /// <param name="parent">Parent window for dialogs</param>
        /// <param name="userName">Variable passed by reference that contains the login name</param>
        /// <param name="password">Variable passed by reference that contains the password</param>
        /// <returns>Dialog result</returns>
        public override DialogResult PromptForCredentials(IWin32Window parent, ref string userName, ref string password)
        {

            // There is nothing to log in to. OK is returned without prompting, and userName and
            // password come back unchanged.
            return DialogResult.OK;

        }

        /// <summary>
        /// Returns OK without prompting, and companyId comes back unchanged.
        /// </summary>
        public override DialogResult SelectCompany(IWin32Window parent, ref string companyId, CompanyQueryTypeEnum queryType)
        {
            return DialogResult.OK;
        }

        /// <summary>
        /// Used to prompt the user to select a job number from the job list in the operations system.
        /// </summary>
        /// <param name="parent">Parent window for dialog</param>
        /// <param name="jobNumber">Variable passed by reference that contains the job number</param>
        /// <param name="description">Variable passed by reference that contains the job description</param>
        /// <returns>Dialog result</returns>
        public override DialogResult SelectJob(IWin32Window parent, ref string jobNumber, ref string description)
        {
            // Returns OK without prompting, and jobNumber and description come back unchanged.
            return DialogResult.OK;
        }

        /// <summary>
        /// Used to prompt the user to select a tax group from the tax groups in the operations system.
        /// </summary>
        /// <param name="parent">Parent window for dialog</param>
        /// <param name="taxGroup">Variable passed by reference that contains the tax group</param>
        /// <param name="description">Variable passed by reference that contains the tax group description</param>
        /// <returns>Dialog result</returns>
        public override DialogResult SelectTaxGroup(IWin32Window parent, ref string taxGroup, ref string description)
        {
            // Returns OK without prompting, and taxGroup and description come back unchanged.
            return DialogResult.OK;
        }

        #endregion

        #region Private helpers

        private NoOperationsSystem zzNoOperationsSystem
        {
            get
            {
                return ((NoOperationsSystem)OperationsSystem);
            }
        }
        private NoOperationsSystem zzNoOpsSystem
        {
            get
            {
                return ((NoOperationsSystem)OperationsSystem);
            }
        }
        #endregion
    }

}
