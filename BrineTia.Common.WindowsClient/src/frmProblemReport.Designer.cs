namespace BrineTia.Common.WindowsClient
{
	partial class frmProblemReport
	{
		private System.Windows.Forms.TabPage tabProblem;
		private System.Windows.Forms.Label lblProblemType;
		private System.Windows.Forms.TextBox txtProblemType;
		private System.Windows.Forms.Label lblProblemDescription;
		private System.Windows.Forms.TextBox txtProblemDescription;
		private System.Windows.Forms.Label lblProblemBegan;
		private System.Windows.Forms.TextBox txtProblemBegan;
		private System.Windows.Forms.Label lblProblemEnvironmentChanges;
		private System.Windows.Forms.TextBox txtProblemEnvironmentChanges;
		private System.Windows.Forms.Label lblProblemForOtherUsers;
		private System.Windows.Forms.TextBox txtProblemForOtherUsers;
		private System.Windows.Forms.Label lblImpactDescription;
		private System.Windows.Forms.TextBox txtImpactDescription;
		private System.Windows.Forms.Label lblImpactSeverity;
		private System.Windows.Forms.ComboBox ddlImpactSeverity;

		private void InitializeComponent()
		{
			this.tabProblem = new System.Windows.Forms.TabPage();
			this.lblProblemType = new System.Windows.Forms.Label();
			this.txtProblemType = new System.Windows.Forms.TextBox();
			this.lblProblemDescription = new System.Windows.Forms.Label();
			this.txtProblemDescription = new System.Windows.Forms.TextBox();
			this.lblProblemBegan = new System.Windows.Forms.Label();
			this.txtProblemBegan = new System.Windows.Forms.TextBox();
			this.lblProblemEnvironmentChanges = new System.Windows.Forms.Label();
			this.txtProblemEnvironmentChanges = new System.Windows.Forms.TextBox();
			this.lblProblemForOtherUsers = new System.Windows.Forms.Label();
			this.txtProblemForOtherUsers = new System.Windows.Forms.TextBox();
			this.lblImpactDescription = new System.Windows.Forms.Label();
			this.txtImpactDescription = new System.Windows.Forms.TextBox();
			this.lblImpactSeverity = new System.Windows.Forms.Label();
			this.ddlImpactSeverity = new System.Windows.Forms.ComboBox();
			this.tabProblem.SuspendLayout();
			this.tabReport.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblProblemType
			// 
			this.lblProblemType.AutoSize = true;
			this.lblProblemType.Location = new System.Drawing.Point(20, 23);
			this.lblProblemType.Name = "lblProblemType";
			this.lblProblemType.TabIndex = 0;
			this.lblProblemType.Text = "Type of Problem";
			// 
			// txtProblemType
			// 
			this.txtProblemType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProblemType.Location = new System.Drawing.Point(250, 20);
			this.txtProblemType.Name = "txtProblemType";
			this.txtProblemType.Size = new System.Drawing.Size(470, 26);
			this.txtProblemType.TabIndex = 1;
			// 
			// lblProblemDescription
			// 
			this.lblProblemDescription.AutoSize = true;
			this.lblProblemDescription.Location = new System.Drawing.Point(20, 63);
			this.lblProblemDescription.Name = "lblProblemDescription";
			this.lblProblemDescription.TabIndex = 2;
			this.lblProblemDescription.Text = "Description";
			// 
			// txtProblemDescription
			// 
			this.txtProblemDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProblemDescription.Multiline = true;
			this.txtProblemDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtProblemDescription.Location = new System.Drawing.Point(250, 60);
			this.txtProblemDescription.Name = "txtProblemDescription";
			this.txtProblemDescription.Size = new System.Drawing.Size(470, 110);
			this.txtProblemDescription.TabIndex = 3;
			// 
			// lblProblemBegan
			// 
			this.lblProblemBegan.AutoSize = true;
			this.lblProblemBegan.Location = new System.Drawing.Point(20, 187);
			this.lblProblemBegan.Name = "lblProblemBegan";
			this.lblProblemBegan.TabIndex = 4;
			this.lblProblemBegan.Text = "When It Began";
			// 
			// txtProblemBegan
			// 
			this.txtProblemBegan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProblemBegan.Location = new System.Drawing.Point(250, 184);
			this.txtProblemBegan.Name = "txtProblemBegan";
			this.txtProblemBegan.Size = new System.Drawing.Size(470, 26);
			this.txtProblemBegan.TabIndex = 5;
			// 
			// lblProblemEnvironmentChanges
			// 
			this.lblProblemEnvironmentChanges.AutoSize = true;
			this.lblProblemEnvironmentChanges.Location = new System.Drawing.Point(20, 227);
			this.lblProblemEnvironmentChanges.Name = "lblProblemEnvironmentChanges";
			this.lblProblemEnvironmentChanges.TabIndex = 6;
			this.lblProblemEnvironmentChanges.Text = "Recent Changes";
			// 
			// txtProblemEnvironmentChanges
			// 
			this.txtProblemEnvironmentChanges.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProblemEnvironmentChanges.Location = new System.Drawing.Point(250, 224);
			this.txtProblemEnvironmentChanges.Name = "txtProblemEnvironmentChanges";
			this.txtProblemEnvironmentChanges.Size = new System.Drawing.Size(470, 26);
			this.txtProblemEnvironmentChanges.TabIndex = 7;
			// 
			// lblProblemForOtherUsers
			// 
			this.lblProblemForOtherUsers.AutoSize = true;
			this.lblProblemForOtherUsers.Location = new System.Drawing.Point(20, 267);
			this.lblProblemForOtherUsers.Name = "lblProblemForOtherUsers";
			this.lblProblemForOtherUsers.TabIndex = 8;
			this.lblProblemForOtherUsers.Text = "Other Users Affected";
			// 
			// txtProblemForOtherUsers
			// 
			this.txtProblemForOtherUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtProblemForOtherUsers.Location = new System.Drawing.Point(250, 264);
			this.txtProblemForOtherUsers.Name = "txtProblemForOtherUsers";
			this.txtProblemForOtherUsers.Size = new System.Drawing.Size(470, 26);
			this.txtProblemForOtherUsers.TabIndex = 9;
			// 
			// lblImpactDescription
			// 
			this.lblImpactDescription.AutoSize = true;
			this.lblImpactDescription.Location = new System.Drawing.Point(20, 307);
			this.lblImpactDescription.Name = "lblImpactDescription";
			this.lblImpactDescription.TabIndex = 10;
			this.lblImpactDescription.Text = "Impact on Your Work";
			// 
			// txtImpactDescription
			// 
			this.txtImpactDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtImpactDescription.Multiline = true;
			this.txtImpactDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtImpactDescription.Location = new System.Drawing.Point(250, 304);
			this.txtImpactDescription.Name = "txtImpactDescription";
			this.txtImpactDescription.Size = new System.Drawing.Size(470, 90);
			this.txtImpactDescription.TabIndex = 11;
			// 
			// lblImpactSeverity
			// 
			this.lblImpactSeverity.AutoSize = true;
			this.lblImpactSeverity.Location = new System.Drawing.Point(20, 411);
			this.lblImpactSeverity.Name = "lblImpactSeverity";
			this.lblImpactSeverity.TabIndex = 12;
			this.lblImpactSeverity.Text = "Severity";
			// 
			// ddlImpactSeverity
			// 
			this.ddlImpactSeverity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ddlImpactSeverity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlImpactSeverity.FormattingEnabled = true;
			this.ddlImpactSeverity.Location = new System.Drawing.Point(250, 408);
			this.ddlImpactSeverity.Name = "ddlImpactSeverity";
			this.ddlImpactSeverity.Size = new System.Drawing.Size(470, 26);
			this.ddlImpactSeverity.TabIndex = 13;
			// 
			// tabProblem
			// 
			this.tabProblem.Controls.Add(this.lblProblemType);
			this.tabProblem.Controls.Add(this.txtProblemType);
			this.tabProblem.Controls.Add(this.lblProblemDescription);
			this.tabProblem.Controls.Add(this.txtProblemDescription);
			this.tabProblem.Controls.Add(this.lblProblemBegan);
			this.tabProblem.Controls.Add(this.txtProblemBegan);
			this.tabProblem.Controls.Add(this.lblProblemEnvironmentChanges);
			this.tabProblem.Controls.Add(this.txtProblemEnvironmentChanges);
			this.tabProblem.Controls.Add(this.lblProblemForOtherUsers);
			this.tabProblem.Controls.Add(this.txtProblemForOtherUsers);
			this.tabProblem.Controls.Add(this.lblImpactDescription);
			this.tabProblem.Controls.Add(this.txtImpactDescription);
			this.tabProblem.Controls.Add(this.lblImpactSeverity);
			this.tabProblem.Controls.Add(this.ddlImpactSeverity);
			this.tabProblem.Location = new System.Drawing.Point(4, 29);
			this.tabProblem.Name = "tabProblem";
			this.tabProblem.Padding = new System.Windows.Forms.Padding(3);
			this.tabProblem.Size = new System.Drawing.Size(748, 517);
			this.tabProblem.TabIndex = 1;
			this.tabProblem.Text = "Problem";
			this.tabProblem.UseVisualStyleBackColor = true;
			// 
			// tabReport
			// 
			this.tabReport.TabPages.Insert(1, this.tabProblem);
			// 
			// frmProblemReport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.Name = "frmProblemReport";
			this.Text = "Problem Report";
			this.tabProblem.ResumeLayout(false);
			this.tabProblem.PerformLayout();
			this.tabReport.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
