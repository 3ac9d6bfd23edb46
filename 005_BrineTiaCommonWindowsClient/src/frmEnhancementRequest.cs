using System;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// Lets the user fill in an EnhancementRequest: contact details, the enhancement and its
	/// importance, the service provider to copy, and files to attach. The request is written only
	/// on OK.
	/// </summary>
	public partial class frmEnhancementRequest : DialogBase
	{
		private EnhancementRequest mReport;

		public frmEnhancementRequest()
		{
			InitializeComponent();
			foreach (EnhancementRequest.ContactMethodEnum method in Enum.GetValues(typeof(EnhancementRequest.ContactMethodEnum)))
				ddlBestContactMethod.Items.Add(new KeyedTextItem<EnhancementRequest.ContactMethodEnum>(method, Str.TitleCaseify(method.ToString())));
			foreach (EnhancementRequest.ImportanceEnum importance in Enum.GetValues(typeof(EnhancementRequest.ImportanceEnum)))
				ddlImpactSeverity.Items.Add(new KeyedTextItem<EnhancementRequest.ImportanceEnum>(importance, Str.TitleCaseify(importance.ToString())));
		}

		public DialogResult ShowDialog(IWin32Window parent, EnhancementRequest report)
		{
			mReport = report;
			return ShowDialog(parent);
		}

		protected override void zzCopyDataToUI()
		{
			txtCompanyName.Text = mReport.CompanyName ?? "";
			txtContactName.Text = mReport.ContactName ?? "";
			txtPhoneNumber.Text = mReport.PhoneNumber ?? "";
			txtEmailAddress.Text = mReport.EmailAddress ?? "";
			ddlBestContactMethod.SelectedIndex = (int)mReport.BestContactMethod;
			txtEnhancementDescription.Text = mReport.EnhancementDescription ?? "";
			txtImpactDescription.Text = mReport.ImpactDescription ?? "";
			ddlImpactSeverity.SelectedIndex = (int)mReport.ImpactSeverity;
			cbCopyServiceProvider.Checked = mReport.CopyServiceProvider;
			txtServiceProviderCompany.Text = mReport.ServiceProviderCompany ?? "";
			txtServiceProviderRepresentative.Text = mReport.ServiceProviderRepresentative ?? "";
			txtServiceProviderPhone.Text = mReport.ServiceProviderPhone ?? "";
			txtServiceProviderEmail.Text = mReport.ServiceProviderEmail ?? "";
			txtServiceProviderRelationship.Text = mReport.ServiceProviderRelationship ?? "";
			lstFiles.Items.Clear();
			foreach (string file in mReport.FilesToAttach)
				lstFiles.Items.Add(file);
		}

		protected override void zzCopyUIToData()
		{
			mReport.CompanyName = txtCompanyName.Text.Trim();
			mReport.ContactName = txtContactName.Text.Trim();
			mReport.PhoneNumber = txtPhoneNumber.Text.Trim();
			mReport.EmailAddress = txtEmailAddress.Text.Trim();
			mReport.BestContactMethod = ((KeyedTextItem<EnhancementRequest.ContactMethodEnum>)ddlBestContactMethod.SelectedItem).Key;
			mReport.EnhancementDescription = txtEnhancementDescription.Text.Trim();
			mReport.ImpactDescription = txtImpactDescription.Text.Trim();
			mReport.ImpactSeverity = ((KeyedTextItem<EnhancementRequest.ImportanceEnum>)ddlImpactSeverity.SelectedItem).Key;
			mReport.CopyServiceProvider = cbCopyServiceProvider.Checked;
			mReport.ServiceProviderCompany = txtServiceProviderCompany.Text.Trim();
			mReport.ServiceProviderRepresentative = txtServiceProviderRepresentative.Text.Trim();
			mReport.ServiceProviderPhone = txtServiceProviderPhone.Text.Trim();
			mReport.ServiceProviderEmail = txtServiceProviderEmail.Text.Trim();
			mReport.ServiceProviderRelationship = txtServiceProviderRelationship.Text.Trim();
			mReport.FilesToAttach.Clear();
			foreach (string file in lstFiles.Items)
				mReport.FilesToAttach.Add(file);
		}

		/// <summary>
		/// Development needs a name and an e-mail address to answer, and a description of the
		/// enhancement.
		/// </summary>
		protected override bool zzIsValid()
		{
			if (Utility.IsBlank(txtContactName.Text))
				return zzRefuse(tabContact, txtContactName, "Please enter your name.");
			if (!Email.IsValidEmail(txtEmailAddress.Text))
				return zzRefuse(tabContact, txtEmailAddress, "Please enter a valid e-mail address.");
			if (Utility.IsBlank(txtEnhancementDescription.Text))
				return zzRefuse(tabEnhancement, txtEnhancementDescription, "Please describe the enhancement.");
			if (cbCopyServiceProvider.Checked && !Utility.IsBlank(txtServiceProviderEmail.Text) && !Email.IsValidEmail(txtServiceProviderEmail.Text))
				return zzRefuse(tabServiceProvider, txtServiceProviderEmail, "Please enter a valid e-mail address for your service provider.");
			return true;
		}

		private bool zzRefuse(TabPage page, Control control, string message)
		{
			tabReport.SelectedTab = page;
			control.Focus();
			Messaging.Alert(this, message, this.Text);
			return false;
		}

		private void cmdAddFile_Click(object sender, EventArgs e)
		{
			try
			{
				if (dlgOpenFile.ShowDialog(this) != DialogResult.OK)
					return;
				foreach (string file in dlgOpenFile.FileNames)
					if (!lstFiles.Items.Contains(file))
						lstFiles.Items.Add(file);
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
		}

		private void cmdRemoveFile_Click(object sender, EventArgs e)
		{
			for (int i = lstFiles.SelectedIndices.Count - 1; i >= 0; i--)
				lstFiles.Items.RemoveAt(lstFiles.SelectedIndices[i]);
		}
	}
}
