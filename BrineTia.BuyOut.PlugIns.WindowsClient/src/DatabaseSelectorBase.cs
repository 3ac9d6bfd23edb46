using System.Windows.Forms;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    /// <summary>
    /// The control a plug-in's UI assembly offers for choosing the plug-in's own database. Its
    /// value is the plug-in's DatabaseIdentifier, in whatever form the plug-in gives it.
    /// </summary>
    public class DatabaseSelectorBase : UserControl
    {
        private string mDatabaseName = "";

        /// <summary>
        /// Fills the control's lists and selects the database named by databaseIdentifier.
        /// </summary>
        public virtual void Initialize(string databaseIdentifier)
        {
            DatabaseName = databaseIdentifier;
        }

        /// <summary>
        /// The chosen database, as the plug-in's DatabaseIdentifier.
        /// </summary>
        public virtual string DatabaseName
        {
            get { return mDatabaseName; }
            set { mDatabaseName = value ?? ""; }
        }
    }
}
