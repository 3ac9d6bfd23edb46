using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Xml;

using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// An operations (accounting) system: jobs, vendors, customers and tax groups come from it and
    /// commitments are created in it. Its settings are an XML document the host stores in the
    /// database settings whenever SettingsUpdated is raised.
    /// </summary>
    public abstract class OperationsPlugInBase : PlugInBase
    {
        private XmlDocument mSettings;

        /// <summary>
        /// Raised when the plug-in needs credentials; a handler fills UserName and Password or sets
        /// Cancel.
        /// </summary>
        public event EventHandler<CancelEventArgs> Authenticating;

        /// <summary>
        /// Raised by UpdateSettings after the settings were changed.
        /// </summary>
        public event EventHandler SettingsUpdated;

        protected OperationsPlugInBase()
        {
            // Assemblies the plug-in needs from its host program are resolved by the plug-in.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => AssemblyResolve(args);
        }

        public string UserName { get; set; } = "";

        public string Password { get; set; } = "";

        /// <summary>
        /// Always has a root element, so plug-ins can read and write under DocumentElement.
        /// </summary>
        public XmlDocument Settings
        {
            get
            {
                if (mSettings == null)
                {
                    mSettings = new XmlDocument();
                    mSettings.LoadXml("<Settings></Settings>");
                }
                return mSettings;
            }
        }

        public void UpdateSettings()
        {
            EventHandler ev = SettingsUpdated;
            try
            {
                if (ev != null) ev(this, EventArgs.Empty);
            }
            catch (Exception e_)
            {
                Logging.LogEventException(e_, "SettingsUpdated", ev);
            }
        }

        protected void OnAuthenticating(ref bool cancel)
        {
            EventHandler<CancelEventArgs> ev = Authenticating;
            if (ev == null) return;

            CancelEventArgs args = new CancelEventArgs(cancel);
            ev(this, args);
            cancel = args.Cancel;
        }

        public virtual Assembly AssemblyResolve(ResolveEventArgs args)
        {
            return null;
        }

        public abstract void OpenDatabase(ref bool cancel);

        /// <summary>
        /// All companies: the vendors followed by the customers.
        /// </summary>
        public override DataTable QueryCompanies()
        {
            DataTable companies = QueryVendors();
            companies.Merge(QueryCustomers());
            return companies;
        }

        public abstract DataTable QueryVendors();

        public abstract DataSet QueryVendor(string companyId);

        public abstract DataTable QueryCustomers();

        public abstract bool JobExists(string jobNumber);

        public abstract string QueryJobName(string jobNumber);

        public abstract DataSet QueryJob(string jobNumber);

        public abstract bool IsValidTaxGroup(string taxGroup);

        /// <summary>
        /// One row with the columns Description and Rate.
        /// </summary>
        public abstract DataTable QueryTaxGroup(string taxGroup);

        public abstract DataTable QueryTaxGroups();

        public abstract string QueryTaxGroupName(string taxGroup);

        public abstract string RetrieveTaxGroup(string job, string extra, string costCode, string category, string vendorCompanyId);

        public virtual string DefaultTaxGroup
        {
            get
            {
                return "";
            }
        }

        public virtual bool SystemAssignedCommitmentIds { get; set; }

        public abstract bool CommitmentExists(string commitmentId, CommitmentTypeEnum commitmentType);

        /// <summary>
        /// Throws DataValidationException when the id cannot be used.
        /// </summary>
        public abstract void ValidateCommitmentId(string commitmentId, CommitmentTypeEnum commitmentType);

        /// <summary>
        /// Creates one commitment per Commitment row (with its CommitmentItem rows) and writes back
        /// _SuccessfullyCreated, CommitmentID, Date and _ErrorMessage.
        /// </summary>
        public abstract void CreateCommitments(DataSet commitmentData, out List<string> informationMessages);

        public virtual bool CanUnCommit(string commitmentId, CommitmentTypeEnum commitmentType, ref string message)
        {
            return true;
        }

        public virtual string AddressBookCaption
        {
            get
            {
                return Name + " Address Book";
            }
        }
    }
}
