namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
    using System.Windows.Forms;
    using BrineTia.BuyOut.PlugIns.WindowsClient;
    using BrineTia.BuyOut.PlugIns;

    /// <summary>
    /// User interface for operations plug-ins.
    /// </summary>
    public class Sage100ContractorUI : OperationsPlugInBaseUI
    {
        /// <summary>
        /// Shows the configuration form.
        /// </summary>
        /// <param name="parent">Parent window for the configuration form.</param>
        /// <returns>Dialog result from the form.</returns>
        public override DialogResult EditConfiguration(IWin32Window parent)
        {
            // Defers to the base class so the default configuration form is still shown, and its
            // dialog result is passed through as is.
            return base.EditConfiguration(parent);
        }

        /// <summary>
        /// Presents a dialog for the user to enter the credentials required to access
        /// the operations system.
        /// </summary>
        /// <param name="parent">Parent window for the dialog.</param>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The password.</param>
        /// <returns>Dialog result from the form.</returns>
        /// <remarks>This dialog may be displayed when the plug-in is loaded or the first time information is requested from the operations system.</remarks>
        public override DialogResult PromptForCredentials(IWin32Window parent, ref string userName, ref string password)
        {
            // Returns OK without showing anything, so the ref userName and password come back
            // exactly as passed in. A caller that treats OK as "the user entered credentials" gets
            // its own input values back, which may be null or empty.
            return DialogResult.OK;
        }

        /// <summary>
        /// Presents a form to select a company from the operations system.
        /// </summary>
        /// <param name="parent">Parent window for the selection form.</param>
        /// <param name="companyId">Company ID.</param>
        /// <param name="queryType">How should the company be queried.</param>
        /// <returns>Dialog result from the form.</returns>
        public override DialogResult SelectCompany(IWin32Window parent, ref string companyId, CompanyQueryTypeEnum queryType)
        {
            // Returns OK without changing companyId, whatever the queryType. The caller keeps the
            // company ID it passed in, and on OK it cannot tell this apart from a real selection.
            return DialogResult.OK;
        }

        /// <summary>
        /// Presents a form to select a job from the operations system for the
        /// company specified.
        /// </summary>
        /// <param name="parent">Parent window for the selection form.</param>
        /// <param name="jobNumber">Job number.</param>
        /// <param name="description">Job description.</param>
        /// <returns>Dialog result from the form.</returns>
        public override DialogResult SelectJob(IWin32Window parent, ref string jobNumber, ref string description)
        {
            // Returns OK with jobNumber and description unchanged. There is no job list to pick
            // from, so the caller's values stand as the selection.
            return DialogResult.OK;
        }

        /// <summary>
        /// Presents a form to select a tax group from the operations system for the
        /// company specified.
        /// </summary>
        /// <param name="parent">Parent window for the selection form.</param>
        /// <param name="taxGroup">Tax group.</param>
        /// <param name="description">Tax group description.</param>
        /// <returns>Dialog result from the form.</returns>
        public override DialogResult SelectTaxGroup(IWin32Window parent, ref string taxGroup, ref string description)
        {
            // Returns OK with taxGroup and description unchanged, the same as the other selection
            // methods.
            return DialogResult.OK;
        }

        /// <summary>
        /// Casted NoOperationsSystem object.
        /// </summary>
        private NoOperationsSystem zzNoOperationsSystem => (NoOperationsSystem)OperationsSystem;
    }
}
