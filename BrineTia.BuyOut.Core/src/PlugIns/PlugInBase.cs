using System.Data;

namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// What every plug-in offers: its identity, the database it works on and its companies.
    /// </summary>
    public abstract class PlugInBase
    {
        /// <summary>
        /// The plug-in's fixed identifier, stored in the database settings (36 characters).
        /// </summary>
        public abstract string TypeGUID { get; }

        public abstract string Name { get; }

        /// <summary>
        /// Names the plug-in's own database; its form is up to the plug-in.
        /// </summary>
        public string DatabaseIdentifier { get; set; } = "";

        public virtual bool RequiresDatabase
        {
            get
            {
                return true;
            }
        }

        public abstract void CloseDatabase();

        public abstract DataSet QueryCompany(string companyId);

        public abstract DataTable QueryCompanies();

        public override string ToString()
        {
            return Name;
        }
    }
}
