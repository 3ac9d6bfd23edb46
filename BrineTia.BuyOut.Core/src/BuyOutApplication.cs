using Microsoft.Win32;

using BrineTia.Common;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.PlugIns;

namespace BrineTia.BuyOut.Core
{
    /// <summary>
    /// The running program: the plug-ins found beside it, the database it works on and the user's
    /// preferences.
    /// </summary>
    public class BuyOutApplication
    {
        private EstimatingPlugInCollection mEstimatingPlugIns = null;
        private OperationsPlugInCollection mAccountingPlugIns = null;

        /// <summary>
        /// The estimating plug-ins, looked up on first use.
        /// </summary>
        public EstimatingPlugInCollection EstimatingPlugIns
        {
            get
            {
                if (mEstimatingPlugIns == null) mEstimatingPlugIns = new EstimatingPlugInCollection();
                return mEstimatingPlugIns;
            }
        }

        /// <summary>
        /// The operations (accounting) plug-ins, looked up on first use.
        /// </summary>
        public OperationsPlugInCollection AccountingPlugIns
        {
            get
            {
                if (mAccountingPlugIns == null) mAccountingPlugIns = new OperationsPlugInCollection();
                return mAccountingPlugIns;
            }
        }

        /// <summary>
        /// The database the user has open.
        /// </summary>
        public Database CurrentDatabase { get; set; }

        public static T GetUserPreference<T>(string name, T defaultValue = default, string subKey = "")
        {
            return RegistryHelper.GetUserPreference(name, defaultValue, subKey);
        }

        public static void SetUserPreference(string name, object value, string subKey = "", RegistryValueKind kind = RegistryValueKind.String)
        {
            RegistryHelper.SetUserPreference(name, value, subKey, kind);
        }
    }
}
