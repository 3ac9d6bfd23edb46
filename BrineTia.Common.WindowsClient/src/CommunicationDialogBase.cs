using System;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// What frmProblemReport and frmEnhancementRequest share: the contact details, the service
	/// provider to copy and the files to attach. ProblemReport and EnhancementRequest hold these
	/// under the same property names, so they are copied here for both; a derived dialog adds its
	/// own tab after Contact.
	/// </summary>
	public partial class CommunicationDialogBase : DialogBase
	{
		public CommunicationDialogBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Lists the values of an enum, title-cased, so that an item's index is the value.
		/// </summary>
		protected static void zzFillList(ComboBox list, Type enumType)
		{
			list.Items.Clear();
			foreach (object value in Enum.GetValues(enumType))
				list.Items.Add(Str.TitleCaseify(value.ToString()));
		}

		protected void zzCopyContactToUI(dynamic data)
		{
			zzFillList(ddlBestContactMethod, data.BestContactMethod.GetType());
			txtCompanyName.Text = data.CompanyName ?? "";
			txtContactName.Text = data.ContactName ?? "";
			txtPhoneNumber.Text = data.PhoneNumber ?? "";
			txtEmailAddress.Text = data.EmailAddress ?? "";
			ddlBestContactMethod.SelectedIndex = (int)data.BestContactMethod;
			cbCopyServiceProvider.Checked = data.CopyServiceProvider;
			txtServiceProviderCompany.Text = data.ServiceProviderCompany ?? "";
			txtServiceProviderRepresentative.Text = data.ServiceProviderRepresentative ?? "";
			txtServiceProviderPhone.Text = data.ServiceProviderPhone ?? "";
			txtServiceProviderEmail.Text = data.ServiceProviderEmail ?? "";
			txtServiceProviderRelationship.Text = data.ServiceProviderRelationship ?? "";
			lstFiles.Items.Clear();
			foreach (string file in data.FilesToAttach)
				lstFiles.Items.Add(file);
		}

		protected void zzCopyContactToData(dynamic data)
		{
			data.CompanyName = txtCompanyName.Text.Trim();
			data.ContactName = txtContactName.Text.Trim();
			data.PhoneNumber = txtPhoneNumber.Text.Trim();
			data.EmailAddress = txtEmailAddress.Text.Trim();
			data.BestContactMethod = (dynamic)Enum.ToObject(data.BestContactMethod.GetType(), ddlBestContactMethod.SelectedIndex);
			data.CopyServiceProvider = cbCopyServiceProvider.Checked;
			data.ServiceProviderCompany = txtServiceProviderCompany.Text.Trim();
			data.ServiceProviderRepresentative = txtServiceProviderRepresentative.Text.Trim();
			data.ServiceProviderPhone = txtServiceProviderPhone.Text.Trim();
			data.ServiceProviderEmail = txtServiceProviderEmail.Text.Trim();
			data.ServiceProviderRelationship = txtServiceProviderRelationship.Text.Trim();
			data.FilesToAttach.Clear();
			foreach (string file in lstFiles.Items)
				data.FilesToAttach.Add(file);
		}

		/// <summary>
		/// The reply needs a name and an e-mail address, and a copy a valid provider address.
		/// </summary>
		protected override bool zzIsValid()
		{
			if (Utility.IsBlank(txtContactName.Text))
				return zzRefuse(tabContact, txtContactName, "Please enter your name.");
			if (!Email.IsValidEmail(txtEmailAddress.Text))
				return zzRefuse(tabContact, txtEmailAddress, "Please enter a valid e-mail address.");
			if (cbCopyServiceProvider.Checked && !Utility.IsBlank(txtServiceProviderEmail.Text) && !Email.IsValidEmail(txtServiceProviderEmail.Text))
				return zzRefuse(tabServiceProvider, txtServiceProviderEmail, "Please enter a valid e-mail address for your service provider.");
			return true;
		}

		/// <summary>
		/// Shows the tab and the control at fault, tells the user why, and keeps the dialog open.
		/// </summary>
		protected bool zzRefuse(TabPage page, Control control, string message)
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
