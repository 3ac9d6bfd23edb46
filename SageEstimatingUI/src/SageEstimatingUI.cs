using System.Data;
using System.Windows.Forms;
using BrineTia.BuyOut.PlugIns.WindowsClient.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
	/// <summary>
	/// Provides the client's dialogs for the Sage Estimating plug-in
	/// </summary>
	public class SageEstimatingUI : EstimatingPlugInBaseUI
	{
		/// <summary>
		/// Prompt the user to select a company from the Sage Estimating address book.
		/// </summary>
		/// <param name="parent">Owner window for modal behavior.</param>
		/// <param name="companyId">The ID (SourceId) of the company selected by the user.</param>
		/// <param name="queryType">The type of company asked for; it only names the dialog.</param>
		public override DialogResult SelectCompany(IWin32Window parent, ref string companyId, BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum queryType)
		{
			string type;

			switch (queryType)
			{
				case BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum.Vendor:
					type = "Vendor";
					break;

				case BrineTia.BuyOut.Core.PlugIns.CompanyQueryTypeEnum.Customer:
					type = "Customer";
					break;

				default:
					type = "Company";
					break;
			}

			// The address book keeps vendors and customers in one list of companies, so every
			// query type lists all active companies.
			DataTable companies = this.EstimatingSystem.QueryCompanies();

			using (frmSelectCompany frm = new frmSelectCompany())
			{
				return frm.ShowDialog(parent, "Select " + type, companies, ref companyId);
			}
		}
	}
}
