using System;
using System.Data;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	/// <summary>
	/// Lists the companies of a plug-in's address book and returns the id of the one chosen. The
	/// first column of the list is the company id; it is not shown.
	/// </summary>
	public partial class frmSelectCompany : DialogBase
	{
		private DataTable mCompanies;
		private string mCompanyId = "";

		public frmSelectCompany()
		{
			InitializeComponent();
		}

		public DialogResult ShowDialog(IWin32Window parent, string title, DataTable companies, ref string companyId)
		{
			Text = title;
			mCompanies = companies;
			mCompanyId = companyId ?? "";

			DialogResult result = ShowDialog(parent);
			// companyId is left as it was unless the user chose a company.
			if (result == DialogResult.OK) companyId = mCompanyId;
			return result;
		}

		protected override void zzCopyDataToUI()
		{
			dgvCompanies.DataSource = mCompanies;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// The grid has its columns and rows once the form is shown.
			dgvCompanies.Columns[0].Visible = false;
			dgvCompanies.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

			// The company passed in is selected when it is in the list.
			dgvCompanies.ClearSelection();
			foreach (DataGridViewRow row in dgvCompanies.Rows)
			{
				if (string.Equals(row.Cells[0].Value?.ToString(), mCompanyId, StringComparison.OrdinalIgnoreCase))
				{
					dgvCompanies.CurrentCell = row.Cells[1];
					row.Selected = true;
					break;
				}
			}
		}

		protected override void zzCopyUIToData()
		{
			mCompanyId = dgvCompanies.SelectedRows[0].Cells[0].Value.ToString();
		}

		protected override bool zzIsValid()
		{
			if (dgvCompanies.SelectedRows.Count == 1) return true;

			Messaging.Alert(this, "Select a company from the list.", Text);
			return false;
		}

		private void dgvCompanies_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) return;
			DialogResult = DialogResult.OK;
		}
	}
}
