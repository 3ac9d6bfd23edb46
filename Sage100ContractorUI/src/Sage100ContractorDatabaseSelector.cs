/*
 * Picks a server and a Sage 100 Contractor company database on it, reported as "server;database".
 * Initialize splits an identifier, sets the server text while mInit holds back the TextChanged
 * handler, then refreshes the company list for that server with the given company; later server
 * edits refresh it again, keeping the current company text.
 */
using System;
using System.Windows.Forms;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
	/// <summary>
	/// Chooses the Sage 100 Contractor company: a server and one of its company databases. The
	/// identifier is "server;database", as the plug-in reads it.
	/// </summary>
	public class Sage100ContractorDatabaseSelector : DatabaseSelectorBase
	{
		private Label lblServer;
		private ServerComboBox txtServer;
		private Label lblCompany;
		private DatabaseComboBox ddlCompany;
		/// <summary>
		/// Suppresses the server TextChanged refresh while code sets the server itself.
		/// </summary>
		private bool mInit = true;

		public Sage100ContractorDatabaseSelector()
		{
			InitializeComponent();
			txtServer.TextChanged += TxtServer_TextChanged;
		}

		public override void Initialize(string databaseIdentifier)
		{
			try
			{
				// Set first so that setting txtServer.Text does not start a second refresh;
				// finally clears it even if the refresh throws.
				mInit = true;
				// Null gives one empty token: blank server, no company; "srv;Co" gives server
				// "srv" and company "Co".
				string[] tokens = (databaseIdentifier ?? "").Split(';');
				txtServer.Text = tokens[0];
				ddlCompany.RefreshListAync(tokens[0], tokens.Length > 1 ? tokens[1] : "", Sage100Contractor.IsSage100ContractorDatabase);
			}
			catch (Exception ex)
			{
				BrineTia.Common.Diagnostics.Logging.LogException(ex);
			}
			finally
			{
				mInit = false;
			}
		}

		public override string DatabaseName
		{
			// "" until both are chosen, so the settings' check asks for the operations database.
			get { return txtServer.Text == "" || ddlCompany.Text == "" ? "" : txtServer.Text + ";" + ddlCompany.Text; }
			set { Initialize(value); }
		}

		private void TxtServer_TextChanged(object sender, EventArgs e)
		{
			if (mInit) return;
			ddlCompany.RefreshListAync(txtServer.Text, ddlCompany.Text, Sage100Contractor.IsSage100ContractorDatabase);
		}

		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new BrineTia.Common.WindowsClient.CustomControls.ServerComboBox();
			this.lblCompany = new System.Windows.Forms.Label();
			this.ddlCompany = new BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.AutoSize = true;
			this.lblServer.Location = new System.Drawing.Point(3, 6);
			this.lblServer.Name = "lblServer";
			this.lblServer.Text = "Server:";
			// 
			// txtServer
			// 
			this.txtServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtServer.Location = new System.Drawing.Point(90, 3);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(207, 21);
			this.txtServer.TabIndex = 0;
			// 
			// lblCompany
			// 
			this.lblCompany.AutoSize = true;
			this.lblCompany.Location = new System.Drawing.Point(3, 36);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Text = "Company:";
			// 
			// ddlCompany
			// 
			this.ddlCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ddlCompany.Location = new System.Drawing.Point(90, 33);
			this.ddlCompany.Name = "ddlCompany";
			this.ddlCompany.Size = new System.Drawing.Size(207, 21);
			this.ddlCompany.TabIndex = 1;
			// 
			// Sage100ContractorDatabaseSelector
			// 
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.ddlCompany);
			this.Name = "Sage100ContractorDatabaseSelector";
			this.Size = new System.Drawing.Size(300, 60);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
