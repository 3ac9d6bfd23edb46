using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using System;
using System.Data;
using System.Windows.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	/// <summary>
	/// Provides Management Studio UI integration
	/// </summary>
	public class Sage100ContractorUI : OperationsPlugInBaseUI
	{
		/// <summary>
		/// Prompts the user to edit the plugin configuration
		/// </summary>
		/// <param name="parent">Owner window for modal behavior</param>
		/// <returns>DialogResult.OK if the configuration was successfully edited, DialogResult.Cancel if the operation was canceled.</returns>
		public override DialogResult EditConfiguration(IWin32Window parent = null)
		{
			frmConfigure frm = new frmConfigure();
			// The dialog edits the plugin object directly, so settings are only pushed back to the
			// operations system when the user confirms with OK.
			DialogResult result = frm.ShowDialog(parent, this.zzSage100Contractor);

			// Update the settings that we loaded from the configuration file or connection string with the preferences we set in the property grid
			if (result == DialogResult.OK) this.OperationsSystem.UpdateSettings();

			return result;
		}

		/// <summary>
		/// Prompts the user for credentials
		/// </summary>
		/// <param name="parent">Owner window for modal behavior</param>
		public override DialogResult PromptForCredentials(IWin32Window parent, ref string userName, ref String password)
		{
			using (frmLogin frm = new frmLogin())
			{
				// The database identifier is passed so the login form can show which database the
				// credentials are for; userName and password return whatever the form leaves in
				// them.
				return frm.ShowDialog(parent, this.OperationsSystem.DatabaseIdentifier, ref userName, ref password);
			}
		}

		/// <summary>
		/// Prompt the user to select a company from a list of available companies.
		/// </summary>
		/// <param name="parent">Owner window for modal behavior.</param>
		/// <param name="companyId">The ID of the company selected by the user.</param>
		/// <param name="queryType">The type of query used to populate the list.</param>
		public override DialogResult SelectCompany(IWin32Window parent, ref string companyId, BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum queryType)
		{
			DataTable companies;
			string type;

			switch (queryType)
			{
				case BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum.Vendor:
					companies = this.zzSage100Contractor.QueryVendors();
					type = "Vendor";
					break;

				case BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum.Customer:
					companies = this.zzSage100Contractor.QueryCustomers();
					type = "Customer";
					break;

				// Any query type other than Vendor or Customer falls back to the full company
				// list, so a new enum value gets company results with the "Select Company" title.
				default:
					companies = this.zzSage100Contractor.QueryCompanies();
					type = "Company";
					break;
			}

			using (frmSelectCompany frm = new frmSelectCompany())
			{
				return frm.ShowDialog(parent, "Select " + type, companies, ref companyId);
			}
		}

		/// <summary>
		/// Prompt the user to select a job from a list of available jobs.
		/// </summary>
		/// <param name="parent">Owner window for modal behavior.</param>
		/// <param name="jobNumber">The job number selected by the user.</param>
		/// <param name="description">The job description selected by the user.</param>
		public override DialogResult SelectJob(IWin32Window parent, ref string jobNumber, ref string description)
		{
			try
			{
				// The job list is queried before the form is created, so a failed query never
				// opens the dialog.
				DataTable jobs = this.zzSage100Contractor.QueryJobList();

				frmSimpleList frm = new frmSimpleList();
				return frm.ShowDialog(parent, "Select Job", "job", jobs, ref jobNumber, ref description);
			}
			catch (Exception ex)
			{
				// The parameter values are logged alongside the exception so the job the user
				// started from shows in the log before the error goes back to the caller.
				Logging.LogException(ex, new object[] { "jobNumber", jobNumber, "description", description });
				throw ex;
			}
		}

		/// <summary>
		/// Prompt the user to select a tax group from a list of tax groups.
		/// </summary>
		/// <param name="parent">Owner window for modal behavior.</param>
		/// <param name="taxGroup">The tax group parent ID.</param>
		/// <param name="description">The tax group parent description.</param>
		public override DialogResult SelectTaxGroup(IWin32Window parent, ref string taxGroup, ref string description)
		{
			try
			{
				DataTable taxGroups = this.zzSage100Contractor.QueryTaxGroups();

				frmSimpleList frm = new frmSimpleList();
				return frm.ShowDialog(parent, "Select Tax Group", "tax group", taxGroups, ref taxGroup, ref description);
			}
			catch (Exception ex)
			{
				// The tax group and description the user started from are logged with the
				// exception before it goes back to the caller.
				Logging.LogException(ex, new object[] { "taxGroup", taxGroup, "description", description });
				throw ex;
			}
		}

		#region {Private Methods}

		private Sage100Contractor zzSage100Contractor
		{
			// Casting through object lets this compile whatever the declared type of
			// OperationsSystem is, so a wrong type only shows up at runtime as an
			// InvalidCastException when any query below runs.
			get { return (Sage100Contractor)(object)this.OperationsSystem; }
		}

		#endregion
	}
}
