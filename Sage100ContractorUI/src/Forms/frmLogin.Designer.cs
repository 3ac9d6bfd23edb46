namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	partial class frmLogin
	{
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.TextBox txtUserName;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;

		private void InitializeComponent()
		{
			this.lblCompany = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.txtUserName = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblCompany
			// 
			this.lblCompany.AutoEllipsis = true;
			this.lblCompany.Location = new System.Drawing.Point(18, 18);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(390, 40);
			this.lblCompany.TabIndex = 2;
			// 
			// lblUserName
			// 
			this.lblUserName.AutoSize = true;
			this.lblUserName.Location = new System.Drawing.Point(18, 78);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.TabIndex = 3;
			this.lblUserName.Text = "User name:";
			// 
			// txtUserName
			// 
			this.txtUserName.Location = new System.Drawing.Point(140, 75);
			this.txtUserName.Name = "txtUserName";
			this.txtUserName.Size = new System.Drawing.Size(268, 26);
			this.txtUserName.TabIndex = 4;
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new System.Drawing.Point(18, 128);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.TabIndex = 5;
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(140, 125);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(268, 26);
			this.txtPassword.TabIndex = 6;
			this.txtPassword.UseSystemPasswordChar = true;
			// 
			// frmLogin
			// 
			this.ClientSize = new System.Drawing.Size(426, 240);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.txtUserName);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmLogin";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sage 100 Contractor Login";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
