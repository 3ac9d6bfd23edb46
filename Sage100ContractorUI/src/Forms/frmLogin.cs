using System;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	/// <summary>
	/// Asks for the SQL Server login of a Sage 100 Contractor company. A blank user name logs in
	/// with the Windows account.
	/// </summary>
	public partial class frmLogin : DialogBase
	{
		private string mUserName = "";
		private string mPassword = "";

		public frmLogin()
		{
			InitializeComponent();
		}

		/// <summary>
		/// databaseIdentifier is the plug-in's "server;database"; userName and password come back
		/// changed only with OK.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window parent, string databaseIdentifier, ref string userName, ref string password)
		{
			string[] tokens = (databaseIdentifier ?? "").Split(';');
			lblCompany.Text = "Company " + (tokens.Length > 1 ? tokens[1] : "") + " on " + tokens[0];
			mUserName = userName ?? "";
			mPassword = password ?? "";

			DialogResult result = ShowDialog(parent);
			if (result == DialogResult.OK)
			{
				userName = mUserName;
				password = mPassword;
			}
			return result;
		}

		protected override void zzCopyDataToUI()
		{
			txtUserName.Text = mUserName;
			txtPassword.Text = mPassword;
		}

		protected override void zzCopyUIToData()
		{
			mUserName = txtUserName.Text.Trim();
			mPassword = txtPassword.Text;
		}

		protected override bool zzIsValid()
		{
			return true;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// A name already given leaves the password to type.
			(txtUserName.Text == "" ? txtUserName : txtPassword).Focus();
		}
	}
}
