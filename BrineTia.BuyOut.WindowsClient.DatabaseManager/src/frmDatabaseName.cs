/*
 * Asks for a new database name on one server and exposes it trimmed through DatabaseName. The
 * zzIsValid override gives the only validation: a blank name, or one that SQLHelper.DatabaseExists
 * reports on mServerName, gets an alert and focus back on the text box.
 */
using System.Windows.Forms;
using BrineTia.Common.SQLServer;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient.DatabaseManager
{
	/// <summary>
	/// Asks for the name of a new database; OK is refused for a blank name or one the server
	/// already has.
	/// </summary>
	public class frmDatabaseName : DialogBase
	{
		private readonly string mServerName;
		private Label lblName;
		private TextBox txtName;

		public frmDatabaseName(string serverName)
		{
			mServerName = serverName;
			InitializeComponent();
		}

		public string DatabaseName
		{
			get { return txtName.Text.Trim(); }
		}

		protected override bool zzIsValid()
		{
			string message = "";
			// Because DatabaseName trims, a name of only spaces counts as blank, and the server is
			// queried only for a non-blank name.
			if (DatabaseName == "")
				message = "Please enter a name for the new database.";
			else if (SQLHelper.DatabaseExists(mServerName, DatabaseName))
				message = "A database named " + DatabaseName + " already exists on " + mServerName + ".";
			if (message == "")
				return true;

			Messaging.Alert(this, message, "Create Database");
			txtName.Focus();
			return false;
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(12, 14);
			this.lblName.Name = "lblName";
			this.lblName.Text = "Name of the new database:";
			// 
			// txtName
			// 
			this.txtName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtName.Location = new System.Drawing.Point(12, 34);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(300, 20);
			this.txtName.TabIndex = 0;
			// 
			// frmDatabaseName
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(324, 130);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmDatabaseName";
			this.PersistSize = false;
			this.PersistLocation = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create Database";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
