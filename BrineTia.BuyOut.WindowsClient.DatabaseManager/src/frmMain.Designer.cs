namespace BrineTia.BuyOut.WindowsClient.DatabaseManager
{
	partial class frmMain
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new BrineTia.Common.WindowsClient.CustomControls.ServerComboBox();
			this.lvwDatabases = new System.Windows.Forms.ListView();
			this.lblCurrentVersion = new System.Windows.Forms.Label();
			this.cmdCreate = new System.Windows.Forms.Button();
			this.cmdUpgrade = new System.Windows.Forms.Button();
			this.cmdDrop = new System.Windows.Forms.Button();
			this.cmdRefresh = new System.Windows.Forms.Button();
			this.tabDatabase = new System.Windows.Forms.TabControl();
			this.tabUsers = new System.Windows.Forms.TabPage();
			this.lstUsers = new System.Windows.Forms.ListBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.cmdAddUser = new System.Windows.Forms.Button();
			this.cmdRemoveUser = new System.Windows.Forms.Button();
			this.tabPlugIns = new System.Windows.Forms.TabPage();
			this.grpEstimating = new System.Windows.Forms.GroupBox();
			this.ddlEstimating = new System.Windows.Forms.ComboBox();
			this.cmdEstimatingSettings = new System.Windows.Forms.Button();
			this.pnlEstimatingDatabase = new System.Windows.Forms.Panel();
			this.grpOperations = new System.Windows.Forms.GroupBox();
			this.ddlOperations = new System.Windows.Forms.ComboBox();
			this.cmdOperationsSettings = new System.Windows.Forms.Button();
			this.pnlOperationsDatabase = new System.Windows.Forms.Panel();
			this.cmdSave = new System.Windows.Forms.Button();
			this.tabDatabase.SuspendLayout();
			this.tabUsers.SuspendLayout();
			this.tabPlugIns.SuspendLayout();
			this.grpEstimating.SuspendLayout();
			this.grpOperations.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.AutoSize = true;
			this.lblServer.Location = new System.Drawing.Point(12, 16);
			this.lblServer.Text = "SQL Server:";
			this.lblServer.Name = "lblServer";
			// 
			// txtServer
			// 
			this.txtServer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtServer.Location = new System.Drawing.Point(90, 10);
			this.txtServer.Size = new System.Drawing.Size(542, 26);
			this.txtServer.TabIndex = 0;
			this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
			this.txtServer.Name = "txtServer";
			// 
			// lvwDatabases
			// 
			this.lvwDatabases.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lvwDatabases.Location = new System.Drawing.Point(12, 45);
			this.lvwDatabases.Size = new System.Drawing.Size(620, 200);
			this.lvwDatabases.TabIndex = 1;
			this.lvwDatabases.View = System.Windows.Forms.View.Details;
			this.lvwDatabases.FullRowSelect = true;
			this.lvwDatabases.HideSelection = false;
			this.lvwDatabases.MultiSelect = false;
			this.lvwDatabases.Columns.Add("Database", 280);
			this.lvwDatabases.Columns.Add("Status", 170);
			this.lvwDatabases.Columns.Add("Version", 120);
			this.lvwDatabases.SelectedIndexChanged += new System.EventHandler(this.lvwDatabases_SelectedIndexChanged);
			this.lvwDatabases.Name = "lvwDatabases";
			// 
			// lblCurrentVersion
			// 
			this.lblCurrentVersion.AutoSize = true;
			this.lblCurrentVersion.Location = new System.Drawing.Point(12, 252);
			this.lblCurrentVersion.Name = "lblCurrentVersion";
			// 
			// cmdCreate
			// 
			this.cmdCreate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdCreate.Location = new System.Drawing.Point(644, 45);
			this.cmdCreate.Size = new System.Drawing.Size(104, 28);
			this.cmdCreate.TabIndex = 2;
			this.cmdCreate.Text = "Create...";
			this.cmdCreate.Click += new System.EventHandler(this.cmdCreate_Click);
			this.cmdCreate.Name = "cmdCreate";
			// 
			// cmdUpgrade
			// 
			this.cmdUpgrade.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdUpgrade.Location = new System.Drawing.Point(644, 79);
			this.cmdUpgrade.Size = new System.Drawing.Size(104, 28);
			this.cmdUpgrade.TabIndex = 3;
			this.cmdUpgrade.Text = "Upgrade";
			this.cmdUpgrade.Click += new System.EventHandler(this.cmdUpgrade_Click);
			this.cmdUpgrade.Name = "cmdUpgrade";
			// 
			// cmdDrop
			// 
			this.cmdDrop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdDrop.Location = new System.Drawing.Point(644, 113);
			this.cmdDrop.Size = new System.Drawing.Size(104, 28);
			this.cmdDrop.TabIndex = 4;
			this.cmdDrop.Text = "Drop...";
			this.cmdDrop.Click += new System.EventHandler(this.cmdDrop_Click);
			this.cmdDrop.Name = "cmdDrop";
			// 
			// cmdRefresh
			// 
			this.cmdRefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdRefresh.Location = new System.Drawing.Point(644, 147);
			this.cmdRefresh.Size = new System.Drawing.Size(104, 28);
			this.cmdRefresh.TabIndex = 5;
			this.cmdRefresh.Text = "Refresh";
			this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
			this.cmdRefresh.Name = "cmdRefresh";
			// 
			// tabDatabase
			// 
			this.tabDatabase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabDatabase.Location = new System.Drawing.Point(12, 276);
			this.tabDatabase.Size = new System.Drawing.Size(736, 336);
			this.tabDatabase.TabIndex = 6;
			this.tabDatabase.Name = "tabDatabase";
			this.tabDatabase.TabPages.Add(this.tabUsers);
			this.tabDatabase.TabPages.Add(this.tabPlugIns);
			// 
			// tabUsers
			// 
			this.tabUsers.Text = "Users";
			this.tabUsers.UseVisualStyleBackColor = true;
			this.tabUsers.Name = "tabUsers";
			this.tabUsers.Location = new System.Drawing.Point(4, 22);
			this.tabUsers.Size = new System.Drawing.Size(728, 310);
			this.tabUsers.Controls.Add(this.lstUsers);
			this.tabUsers.Controls.Add(this.lblUser);
			this.tabUsers.Controls.Add(this.txtUser);
			this.tabUsers.Controls.Add(this.cmdAddUser);
			this.tabUsers.Controls.Add(this.cmdRemoveUser);
			// 
			// lstUsers
			// 
			this.lstUsers.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lstUsers.Location = new System.Drawing.Point(8, 8);
			this.lstUsers.Size = new System.Drawing.Size(400, 290);
			this.lstUsers.TabIndex = 0;
			this.lstUsers.Name = "lstUsers";
			// 
			// lblUser
			// 
			this.lblUser.AutoSize = true;
			this.lblUser.Location = new System.Drawing.Point(420, 8);
			this.lblUser.Text = "Windows login (DOMAIN\\user):";
			this.lblUser.Name = "lblUser";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(420, 28);
			this.txtUser.Size = new System.Drawing.Size(280, 20);
			this.txtUser.TabIndex = 1;
			this.txtUser.Name = "txtUser";
			// 
			// cmdAddUser
			// 
			this.cmdAddUser.Location = new System.Drawing.Point(420, 58);
			this.cmdAddUser.Size = new System.Drawing.Size(96, 28);
			this.cmdAddUser.TabIndex = 2;
			this.cmdAddUser.Text = "Add";
			this.cmdAddUser.Click += new System.EventHandler(this.cmdAddUser_Click);
			this.cmdAddUser.Name = "cmdAddUser";
			// 
			// cmdRemoveUser
			// 
			this.cmdRemoveUser.Location = new System.Drawing.Point(420, 96);
			this.cmdRemoveUser.Size = new System.Drawing.Size(96, 28);
			this.cmdRemoveUser.TabIndex = 3;
			this.cmdRemoveUser.Text = "Remove";
			this.cmdRemoveUser.Click += new System.EventHandler(this.cmdRemoveUser_Click);
			this.cmdRemoveUser.Name = "cmdRemoveUser";
			// 
			// tabPlugIns
			// 
			this.tabPlugIns.Text = "Plug-ins";
			this.tabPlugIns.UseVisualStyleBackColor = true;
			this.tabPlugIns.Name = "tabPlugIns";
			this.tabPlugIns.Location = new System.Drawing.Point(4, 22);
			this.tabPlugIns.Size = new System.Drawing.Size(728, 310);
			this.tabPlugIns.Controls.Add(this.grpEstimating);
			this.tabPlugIns.Controls.Add(this.grpOperations);
			this.tabPlugIns.Controls.Add(this.cmdSave);
			// 
			// grpEstimating
			// 
			this.grpEstimating.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.grpEstimating.Location = new System.Drawing.Point(8, 4);
			this.grpEstimating.Size = new System.Drawing.Size(352, 262);
			this.grpEstimating.TabIndex = 0;
			this.grpEstimating.Text = "Estimating system";
			this.grpEstimating.Name = "grpEstimating";
			this.grpEstimating.Controls.Add(this.ddlEstimating);
			this.grpEstimating.Controls.Add(this.cmdEstimatingSettings);
			this.grpEstimating.Controls.Add(this.pnlEstimatingDatabase);
			// 
			// ddlEstimating
			// 
			this.ddlEstimating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlEstimating.Location = new System.Drawing.Point(10, 22);
			this.ddlEstimating.Size = new System.Drawing.Size(240, 21);
			this.ddlEstimating.TabIndex = 0;
			this.ddlEstimating.SelectedIndexChanged += new System.EventHandler(this.ddlEstimating_SelectedIndexChanged);
			this.ddlEstimating.Name = "ddlEstimating";
			// 
			// cmdEstimatingSettings
			// 
			this.cmdEstimatingSettings.Location = new System.Drawing.Point(256, 19);
			this.cmdEstimatingSettings.Size = new System.Drawing.Size(86, 26);
			this.cmdEstimatingSettings.TabIndex = 1;
			this.cmdEstimatingSettings.Text = "Settings...";
			this.cmdEstimatingSettings.Click += new System.EventHandler(this.cmdEstimatingSettings_Click);
			this.cmdEstimatingSettings.Name = "cmdEstimatingSettings";
			// 
			// pnlEstimatingDatabase
			// 
			this.pnlEstimatingDatabase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pnlEstimatingDatabase.AutoScroll = true;
			this.pnlEstimatingDatabase.Location = new System.Drawing.Point(10, 52);
			this.pnlEstimatingDatabase.Size = new System.Drawing.Size(332, 202);
			this.pnlEstimatingDatabase.TabIndex = 2;
			this.pnlEstimatingDatabase.Name = "pnlEstimatingDatabase";
			// 
			// grpOperations
			// 
			this.grpOperations.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.grpOperations.Location = new System.Drawing.Point(368, 4);
			this.grpOperations.Size = new System.Drawing.Size(352, 262);
			this.grpOperations.TabIndex = 1;
			this.grpOperations.Text = "Operations system";
			this.grpOperations.Name = "grpOperations";
			this.grpOperations.Controls.Add(this.ddlOperations);
			this.grpOperations.Controls.Add(this.cmdOperationsSettings);
			this.grpOperations.Controls.Add(this.pnlOperationsDatabase);
			// 
			// ddlOperations
			// 
			this.ddlOperations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlOperations.Location = new System.Drawing.Point(10, 22);
			this.ddlOperations.Size = new System.Drawing.Size(240, 21);
			this.ddlOperations.TabIndex = 0;
			this.ddlOperations.SelectedIndexChanged += new System.EventHandler(this.ddlOperations_SelectedIndexChanged);
			this.ddlOperations.Name = "ddlOperations";
			// 
			// cmdOperationsSettings
			// 
			this.cmdOperationsSettings.Location = new System.Drawing.Point(256, 19);
			this.cmdOperationsSettings.Size = new System.Drawing.Size(86, 26);
			this.cmdOperationsSettings.TabIndex = 1;
			this.cmdOperationsSettings.Text = "Settings...";
			this.cmdOperationsSettings.Click += new System.EventHandler(this.cmdOperationsSettings_Click);
			this.cmdOperationsSettings.Name = "cmdOperationsSettings";
			// 
			// pnlOperationsDatabase
			// 
			this.pnlOperationsDatabase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pnlOperationsDatabase.AutoScroll = true;
			this.pnlOperationsDatabase.Location = new System.Drawing.Point(10, 52);
			this.pnlOperationsDatabase.Size = new System.Drawing.Size(332, 202);
			this.pnlOperationsDatabase.TabIndex = 2;
			this.pnlOperationsDatabase.Name = "pnlOperationsDatabase";
			// 
			// cmdSave
			// 
			this.cmdSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cmdSave.Location = new System.Drawing.Point(620, 272);
			this.cmdSave.Size = new System.Drawing.Size(100, 28);
			this.cmdSave.TabIndex = 2;
			this.cmdSave.Text = "Save";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this.cmdSave.Name = "cmdSave";
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(760, 624);
			this.MinimumSize = new System.Drawing.Size(776, 520);
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.lvwDatabases);
			this.Controls.Add(this.lblCurrentVersion);
			this.Controls.Add(this.cmdCreate);
			this.Controls.Add(this.cmdUpgrade);
			this.Controls.Add(this.cmdDrop);
			this.Controls.Add(this.cmdRefresh);
			this.Controls.Add(this.tabDatabase);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BuyOut Database Manager";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.grpOperations.ResumeLayout(false);
			this.grpEstimating.ResumeLayout(false);
			this.tabPlugIns.ResumeLayout(false);
			this.tabUsers.ResumeLayout(false);
			this.tabDatabase.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lblServer;
		private BrineTia.Common.WindowsClient.CustomControls.ServerComboBox txtServer;
		private System.Windows.Forms.ListView lvwDatabases;
		private System.Windows.Forms.Label lblCurrentVersion;
		private System.Windows.Forms.Button cmdCreate;
		private System.Windows.Forms.Button cmdUpgrade;
		private System.Windows.Forms.Button cmdDrop;
		private System.Windows.Forms.Button cmdRefresh;
		private System.Windows.Forms.TabControl tabDatabase;
		private System.Windows.Forms.TabPage tabUsers;
		private System.Windows.Forms.ListBox lstUsers;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Button cmdAddUser;
		private System.Windows.Forms.Button cmdRemoveUser;
		private System.Windows.Forms.TabPage tabPlugIns;
		private System.Windows.Forms.GroupBox grpEstimating;
		private System.Windows.Forms.ComboBox ddlEstimating;
		private System.Windows.Forms.Button cmdEstimatingSettings;
		private System.Windows.Forms.Panel pnlEstimatingDatabase;
		private System.Windows.Forms.GroupBox grpOperations;
		private System.Windows.Forms.ComboBox ddlOperations;
		private System.Windows.Forms.Button cmdOperationsSettings;
		private System.Windows.Forms.Panel pnlOperationsDatabase;
		private System.Windows.Forms.Button cmdSave;
	}
}
