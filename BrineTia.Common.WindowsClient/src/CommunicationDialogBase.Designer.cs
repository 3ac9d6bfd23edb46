namespace BrineTia.Common.WindowsClient
{
	partial class CommunicationDialogBase
	{
		protected System.Windows.Forms.TabControl tabReport;
		protected System.Windows.Forms.TabPage tabContact;
		private System.Windows.Forms.Label lblCompanyName;
		private System.Windows.Forms.TextBox txtCompanyName;
		private System.Windows.Forms.Label lblContactName;
		private System.Windows.Forms.TextBox txtContactName;
		private System.Windows.Forms.Label lblPhoneNumber;
		private System.Windows.Forms.TextBox txtPhoneNumber;
		private System.Windows.Forms.Label lblEmailAddress;
		private System.Windows.Forms.TextBox txtEmailAddress;
		private System.Windows.Forms.Label lblBestContactMethod;
		private System.Windows.Forms.ComboBox ddlBestContactMethod;
		protected System.Windows.Forms.TabPage tabServiceProvider;
		private System.Windows.Forms.CheckBox cbCopyServiceProvider;
		private System.Windows.Forms.Label lblServiceProviderCompany;
		private System.Windows.Forms.TextBox txtServiceProviderCompany;
		private System.Windows.Forms.Label lblServiceProviderRepresentative;
		private System.Windows.Forms.TextBox txtServiceProviderRepresentative;
		private System.Windows.Forms.Label lblServiceProviderPhone;
		private System.Windows.Forms.TextBox txtServiceProviderPhone;
		private System.Windows.Forms.Label lblServiceProviderEmail;
		private System.Windows.Forms.TextBox txtServiceProviderEmail;
		private System.Windows.Forms.Label lblServiceProviderRelationship;
		private System.Windows.Forms.TextBox txtServiceProviderRelationship;
		private System.Windows.Forms.TabPage tabAttachments;
		private System.Windows.Forms.ListBox lstFiles;
		private System.Windows.Forms.Button cmdAddFile;
		private System.Windows.Forms.Button cmdRemoveFile;
		private System.Windows.Forms.OpenFileDialog dlgOpenFile;

		private void InitializeComponent()
		{
			this.tabReport = new System.Windows.Forms.TabControl();
			this.tabContact = new System.Windows.Forms.TabPage();
			this.lblCompanyName = new System.Windows.Forms.Label();
			this.txtCompanyName = new System.Windows.Forms.TextBox();
			this.lblContactName = new System.Windows.Forms.Label();
			this.txtContactName = new System.Windows.Forms.TextBox();
			this.lblPhoneNumber = new System.Windows.Forms.Label();
			this.txtPhoneNumber = new System.Windows.Forms.TextBox();
			this.lblEmailAddress = new System.Windows.Forms.Label();
			this.txtEmailAddress = new System.Windows.Forms.TextBox();
			this.lblBestContactMethod = new System.Windows.Forms.Label();
			this.ddlBestContactMethod = new System.Windows.Forms.ComboBox();
			this.tabServiceProvider = new System.Windows.Forms.TabPage();
			this.cbCopyServiceProvider = new System.Windows.Forms.CheckBox();
			this.lblServiceProviderCompany = new System.Windows.Forms.Label();
			this.txtServiceProviderCompany = new System.Windows.Forms.TextBox();
			this.lblServiceProviderRepresentative = new System.Windows.Forms.Label();
			this.txtServiceProviderRepresentative = new System.Windows.Forms.TextBox();
			this.lblServiceProviderPhone = new System.Windows.Forms.Label();
			this.txtServiceProviderPhone = new System.Windows.Forms.TextBox();
			this.lblServiceProviderEmail = new System.Windows.Forms.Label();
			this.txtServiceProviderEmail = new System.Windows.Forms.TextBox();
			this.lblServiceProviderRelationship = new System.Windows.Forms.Label();
			this.txtServiceProviderRelationship = new System.Windows.Forms.TextBox();
			this.tabAttachments = new System.Windows.Forms.TabPage();
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.cmdAddFile = new System.Windows.Forms.Button();
			this.cmdRemoveFile = new System.Windows.Forms.Button();
			this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.tabContact.SuspendLayout();
			this.tabServiceProvider.SuspendLayout();
			this.tabAttachments.SuspendLayout();
			this.tabReport.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabReport
			// 
			this.tabReport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tabReport.Controls.Add(this.tabContact);
			this.tabReport.Controls.Add(this.tabServiceProvider);
			this.tabReport.Controls.Add(this.tabAttachments);
			this.tabReport.Location = new System.Drawing.Point(12, 12);
			this.tabReport.Name = "tabReport";
			this.tabReport.SelectedIndex = 0;
			this.tabReport.Size = new System.Drawing.Size(756, 550);
			this.tabReport.TabIndex = 2;
			// 
			// lblCompanyName
			// 
			this.lblCompanyName.AutoSize = true;
			this.lblCompanyName.Location = new System.Drawing.Point(20, 23);
			this.lblCompanyName.Name = "lblCompanyName";
			this.lblCompanyName.TabIndex = 0;
			this.lblCompanyName.Text = "Company Name";
			// 
			// txtCompanyName
			// 
			this.txtCompanyName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtCompanyName.Location = new System.Drawing.Point(250, 20);
			this.txtCompanyName.Name = "txtCompanyName";
			this.txtCompanyName.Size = new System.Drawing.Size(470, 26);
			this.txtCompanyName.TabIndex = 1;
			// 
			// lblContactName
			// 
			this.lblContactName.AutoSize = true;
			this.lblContactName.Location = new System.Drawing.Point(20, 63);
			this.lblContactName.Name = "lblContactName";
			this.lblContactName.TabIndex = 2;
			this.lblContactName.Text = "Contact Name";
			// 
			// txtContactName
			// 
			this.txtContactName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtContactName.Location = new System.Drawing.Point(250, 60);
			this.txtContactName.Name = "txtContactName";
			this.txtContactName.Size = new System.Drawing.Size(470, 26);
			this.txtContactName.TabIndex = 3;
			// 
			// lblPhoneNumber
			// 
			this.lblPhoneNumber.AutoSize = true;
			this.lblPhoneNumber.Location = new System.Drawing.Point(20, 103);
			this.lblPhoneNumber.Name = "lblPhoneNumber";
			this.lblPhoneNumber.TabIndex = 4;
			this.lblPhoneNumber.Text = "Phone Number";
			// 
			// txtPhoneNumber
			// 
			this.txtPhoneNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPhoneNumber.Location = new System.Drawing.Point(250, 100);
			this.txtPhoneNumber.Name = "txtPhoneNumber";
			this.txtPhoneNumber.Size = new System.Drawing.Size(470, 26);
			this.txtPhoneNumber.TabIndex = 5;
			// 
			// lblEmailAddress
			// 
			this.lblEmailAddress.AutoSize = true;
			this.lblEmailAddress.Location = new System.Drawing.Point(20, 143);
			this.lblEmailAddress.Name = "lblEmailAddress";
			this.lblEmailAddress.TabIndex = 6;
			this.lblEmailAddress.Text = "E-mail Address";
			// 
			// txtEmailAddress
			// 
			this.txtEmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtEmailAddress.Location = new System.Drawing.Point(250, 140);
			this.txtEmailAddress.Name = "txtEmailAddress";
			this.txtEmailAddress.Size = new System.Drawing.Size(470, 26);
			this.txtEmailAddress.TabIndex = 7;
			// 
			// lblBestContactMethod
			// 
			this.lblBestContactMethod.AutoSize = true;
			this.lblBestContactMethod.Location = new System.Drawing.Point(20, 183);
			this.lblBestContactMethod.Name = "lblBestContactMethod";
			this.lblBestContactMethod.TabIndex = 8;
			this.lblBestContactMethod.Text = "Best Contact Method";
			// 
			// ddlBestContactMethod
			// 
			this.ddlBestContactMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ddlBestContactMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlBestContactMethod.FormattingEnabled = true;
			this.ddlBestContactMethod.Location = new System.Drawing.Point(250, 180);
			this.ddlBestContactMethod.Name = "ddlBestContactMethod";
			this.ddlBestContactMethod.Size = new System.Drawing.Size(470, 26);
			this.ddlBestContactMethod.TabIndex = 9;
			// 
			// tabContact
			// 
			this.tabContact.Controls.Add(this.lblCompanyName);
			this.tabContact.Controls.Add(this.txtCompanyName);
			this.tabContact.Controls.Add(this.lblContactName);
			this.tabContact.Controls.Add(this.txtContactName);
			this.tabContact.Controls.Add(this.lblPhoneNumber);
			this.tabContact.Controls.Add(this.txtPhoneNumber);
			this.tabContact.Controls.Add(this.lblEmailAddress);
			this.tabContact.Controls.Add(this.txtEmailAddress);
			this.tabContact.Controls.Add(this.lblBestContactMethod);
			this.tabContact.Controls.Add(this.ddlBestContactMethod);
			this.tabContact.Location = new System.Drawing.Point(4, 29);
			this.tabContact.Name = "tabContact";
			this.tabContact.Padding = new System.Windows.Forms.Padding(3);
			this.tabContact.Size = new System.Drawing.Size(748, 517);
			this.tabContact.TabIndex = 0;
			this.tabContact.Text = "Contact";
			this.tabContact.UseVisualStyleBackColor = true;
			// 
			// cbCopyServiceProvider
			// 
			this.cbCopyServiceProvider.AutoSize = true;
			this.cbCopyServiceProvider.Location = new System.Drawing.Point(20, 20);
			this.cbCopyServiceProvider.Name = "cbCopyServiceProvider";
			this.cbCopyServiceProvider.TabIndex = 0;
			this.cbCopyServiceProvider.Text = "Send a copy to my service provider";
			this.cbCopyServiceProvider.UseVisualStyleBackColor = true;
			// 
			// lblServiceProviderCompany
			// 
			this.lblServiceProviderCompany.AutoSize = true;
			this.lblServiceProviderCompany.Location = new System.Drawing.Point(20, 63);
			this.lblServiceProviderCompany.Name = "lblServiceProviderCompany";
			this.lblServiceProviderCompany.TabIndex = 1;
			this.lblServiceProviderCompany.Text = "Company Name";
			// 
			// txtServiceProviderCompany
			// 
			this.txtServiceProviderCompany.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceProviderCompany.Location = new System.Drawing.Point(250, 60);
			this.txtServiceProviderCompany.Name = "txtServiceProviderCompany";
			this.txtServiceProviderCompany.Size = new System.Drawing.Size(470, 26);
			this.txtServiceProviderCompany.TabIndex = 2;
			// 
			// lblServiceProviderRepresentative
			// 
			this.lblServiceProviderRepresentative.AutoSize = true;
			this.lblServiceProviderRepresentative.Location = new System.Drawing.Point(20, 103);
			this.lblServiceProviderRepresentative.Name = "lblServiceProviderRepresentative";
			this.lblServiceProviderRepresentative.TabIndex = 3;
			this.lblServiceProviderRepresentative.Text = "Representative";
			// 
			// txtServiceProviderRepresentative
			// 
			this.txtServiceProviderRepresentative.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceProviderRepresentative.Location = new System.Drawing.Point(250, 100);
			this.txtServiceProviderRepresentative.Name = "txtServiceProviderRepresentative";
			this.txtServiceProviderRepresentative.Size = new System.Drawing.Size(470, 26);
			this.txtServiceProviderRepresentative.TabIndex = 4;
			// 
			// lblServiceProviderPhone
			// 
			this.lblServiceProviderPhone.AutoSize = true;
			this.lblServiceProviderPhone.Location = new System.Drawing.Point(20, 143);
			this.lblServiceProviderPhone.Name = "lblServiceProviderPhone";
			this.lblServiceProviderPhone.TabIndex = 5;
			this.lblServiceProviderPhone.Text = "Phone Number";
			// 
			// txtServiceProviderPhone
			// 
			this.txtServiceProviderPhone.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceProviderPhone.Location = new System.Drawing.Point(250, 140);
			this.txtServiceProviderPhone.Name = "txtServiceProviderPhone";
			this.txtServiceProviderPhone.Size = new System.Drawing.Size(470, 26);
			this.txtServiceProviderPhone.TabIndex = 6;
			// 
			// lblServiceProviderEmail
			// 
			this.lblServiceProviderEmail.AutoSize = true;
			this.lblServiceProviderEmail.Location = new System.Drawing.Point(20, 183);
			this.lblServiceProviderEmail.Name = "lblServiceProviderEmail";
			this.lblServiceProviderEmail.TabIndex = 7;
			this.lblServiceProviderEmail.Text = "E-mail Address";
			// 
			// txtServiceProviderEmail
			// 
			this.txtServiceProviderEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceProviderEmail.Location = new System.Drawing.Point(250, 180);
			this.txtServiceProviderEmail.Name = "txtServiceProviderEmail";
			this.txtServiceProviderEmail.Size = new System.Drawing.Size(470, 26);
			this.txtServiceProviderEmail.TabIndex = 8;
			// 
			// lblServiceProviderRelationship
			// 
			this.lblServiceProviderRelationship.AutoSize = true;
			this.lblServiceProviderRelationship.Location = new System.Drawing.Point(20, 223);
			this.lblServiceProviderRelationship.Name = "lblServiceProviderRelationship";
			this.lblServiceProviderRelationship.TabIndex = 9;
			this.lblServiceProviderRelationship.Text = "Relationship";
			// 
			// txtServiceProviderRelationship
			// 
			this.txtServiceProviderRelationship.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceProviderRelationship.Location = new System.Drawing.Point(250, 220);
			this.txtServiceProviderRelationship.Name = "txtServiceProviderRelationship";
			this.txtServiceProviderRelationship.Size = new System.Drawing.Size(470, 26);
			this.txtServiceProviderRelationship.TabIndex = 10;
			// 
			// tabServiceProvider
			// 
			this.tabServiceProvider.Controls.Add(this.cbCopyServiceProvider);
			this.tabServiceProvider.Controls.Add(this.lblServiceProviderCompany);
			this.tabServiceProvider.Controls.Add(this.txtServiceProviderCompany);
			this.tabServiceProvider.Controls.Add(this.lblServiceProviderRepresentative);
			this.tabServiceProvider.Controls.Add(this.txtServiceProviderRepresentative);
			this.tabServiceProvider.Controls.Add(this.lblServiceProviderPhone);
			this.tabServiceProvider.Controls.Add(this.txtServiceProviderPhone);
			this.tabServiceProvider.Controls.Add(this.lblServiceProviderEmail);
			this.tabServiceProvider.Controls.Add(this.txtServiceProviderEmail);
			this.tabServiceProvider.Controls.Add(this.lblServiceProviderRelationship);
			this.tabServiceProvider.Controls.Add(this.txtServiceProviderRelationship);
			this.tabServiceProvider.Location = new System.Drawing.Point(4, 29);
			this.tabServiceProvider.Name = "tabServiceProvider";
			this.tabServiceProvider.Padding = new System.Windows.Forms.Padding(3);
			this.tabServiceProvider.Size = new System.Drawing.Size(748, 517);
			this.tabServiceProvider.TabIndex = 2;
			this.tabServiceProvider.Text = "Service Provider";
			this.tabServiceProvider.UseVisualStyleBackColor = true;
			// 
			// lstFiles
			// 
			this.lstFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lstFiles.FormattingEnabled = true;
			this.lstFiles.HorizontalScrollbar = true;
			this.lstFiles.IntegralHeight = false;
			this.lstFiles.Location = new System.Drawing.Point(20, 20);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstFiles.Size = new System.Drawing.Size(560, 440);
			this.lstFiles.TabIndex = 0;
			// 
			// cmdAddFile
			// 
			this.cmdAddFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdAddFile.Location = new System.Drawing.Point(596, 20);
			this.cmdAddFile.Name = "cmdAddFile";
			this.cmdAddFile.Size = new System.Drawing.Size(128, 46);
			this.cmdAddFile.TabIndex = 1;
			this.cmdAddFile.Text = "Add...";
			this.cmdAddFile.UseVisualStyleBackColor = true;
			this.cmdAddFile.Click += new System.EventHandler(this.cmdAddFile_Click);
			// 
			// cmdRemoveFile
			// 
			this.cmdRemoveFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRemoveFile.Location = new System.Drawing.Point(596, 74);
			this.cmdRemoveFile.Name = "cmdRemoveFile";
			this.cmdRemoveFile.Size = new System.Drawing.Size(128, 46);
			this.cmdRemoveFile.TabIndex = 2;
			this.cmdRemoveFile.Text = "Remove";
			this.cmdRemoveFile.UseVisualStyleBackColor = true;
			this.cmdRemoveFile.Click += new System.EventHandler(this.cmdRemoveFile_Click);
			// 
			// dlgOpenFile
			// 
			this.dlgOpenFile.Multiselect = true;
			this.dlgOpenFile.Title = "Attach Files";
			// 
			// tabAttachments
			// 
			this.tabAttachments.Controls.Add(this.lstFiles);
			this.tabAttachments.Controls.Add(this.cmdAddFile);
			this.tabAttachments.Controls.Add(this.cmdRemoveFile);
			this.tabAttachments.Location = new System.Drawing.Point(4, 29);
			this.tabAttachments.Name = "tabAttachments";
			this.tabAttachments.Padding = new System.Windows.Forms.Padding(3);
			this.tabAttachments.Size = new System.Drawing.Size(748, 517);
			this.tabAttachments.TabIndex = 3;
			this.tabAttachments.Text = "Attachments";
			this.tabAttachments.UseVisualStyleBackColor = true;
			// 
			// CommunicationDialogBase
			// 
			this.ClientSize = new System.Drawing.Size(780, 640);
			this.Controls.Add(this.tabReport);
			this.MinimumSize = new System.Drawing.Size(600, 500);
			this.Name = "CommunicationDialogBase";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CommunicationDialogBase";
			this.Controls.SetChildIndex(this.tabReport, 0);
			this.tabContact.ResumeLayout(false);
			this.tabContact.PerformLayout();
			this.tabServiceProvider.ResumeLayout(false);
			this.tabServiceProvider.PerformLayout();
			this.tabAttachments.ResumeLayout(false);
			this.tabAttachments.PerformLayout();
			this.tabReport.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
