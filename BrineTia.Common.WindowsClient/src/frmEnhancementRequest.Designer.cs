namespace BrineTia.Common.WindowsClient
{
	partial class frmEnhancementRequest
	{
		private System.Windows.Forms.TabPage tabEnhancement;
		private System.Windows.Forms.Label lblEnhancementDescription;
		private System.Windows.Forms.TextBox txtEnhancementDescription;
		private System.Windows.Forms.Label lblImpactDescription;
		private System.Windows.Forms.TextBox txtImpactDescription;
		private System.Windows.Forms.Label lblImpactSeverity;
		private System.Windows.Forms.ComboBox ddlImpactSeverity;

		private void InitializeComponent()
		{
			this.tabEnhancement = new System.Windows.Forms.TabPage();
			this.lblEnhancementDescription = new System.Windows.Forms.Label();
			this.txtEnhancementDescription = new System.Windows.Forms.TextBox();
			this.lblImpactDescription = new System.Windows.Forms.Label();
			this.txtImpactDescription = new System.Windows.Forms.TextBox();
			this.lblImpactSeverity = new System.Windows.Forms.Label();
			this.ddlImpactSeverity = new System.Windows.Forms.ComboBox();
			this.tabEnhancement.SuspendLayout();
			this.tabReport.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblEnhancementDescription
			// 
			this.lblEnhancementDescription.AutoSize = true;
			this.lblEnhancementDescription.Location = new System.Drawing.Point(20, 23);
			this.lblEnhancementDescription.Name = "lblEnhancementDescription";
			this.lblEnhancementDescription.TabIndex = 0;
			this.lblEnhancementDescription.Text = "Description";
			// 
			// txtEnhancementDescription
			// 
			this.txtEnhancementDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtEnhancementDescription.Multiline = true;
			this.txtEnhancementDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtEnhancementDescription.Location = new System.Drawing.Point(250, 20);
			this.txtEnhancementDescription.Name = "txtEnhancementDescription";
			this.txtEnhancementDescription.Size = new System.Drawing.Size(470, 170);
			this.txtEnhancementDescription.TabIndex = 1;
			// 
			// lblImpactDescription
			// 
			this.lblImpactDescription.AutoSize = true;
			this.lblImpactDescription.Location = new System.Drawing.Point(20, 207);
			this.lblImpactDescription.Name = "lblImpactDescription";
			this.lblImpactDescription.TabIndex = 2;
			this.lblImpactDescription.Text = "Benefit to Your Work";
			// 
			// txtImpactDescription
			// 
			this.txtImpactDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtImpactDescription.Multiline = true;
			this.txtImpactDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtImpactDescription.Location = new System.Drawing.Point(250, 204);
			this.txtImpactDescription.Name = "txtImpactDescription";
			this.txtImpactDescription.Size = new System.Drawing.Size(470, 130);
			this.txtImpactDescription.TabIndex = 3;
			// 
			// lblImpactSeverity
			// 
			this.lblImpactSeverity.AutoSize = true;
			this.lblImpactSeverity.Location = new System.Drawing.Point(20, 351);
			this.lblImpactSeverity.Name = "lblImpactSeverity";
			this.lblImpactSeverity.TabIndex = 4;
			this.lblImpactSeverity.Text = "Importance";
			// 
			// ddlImpactSeverity
			// 
			this.ddlImpactSeverity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.ddlImpactSeverity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlImpactSeverity.FormattingEnabled = true;
			this.ddlImpactSeverity.Location = new System.Drawing.Point(250, 348);
			this.ddlImpactSeverity.Name = "ddlImpactSeverity";
			this.ddlImpactSeverity.Size = new System.Drawing.Size(470, 26);
			this.ddlImpactSeverity.TabIndex = 5;
			// 
			// tabEnhancement
			// 
			this.tabEnhancement.Controls.Add(this.lblEnhancementDescription);
			this.tabEnhancement.Controls.Add(this.txtEnhancementDescription);
			this.tabEnhancement.Controls.Add(this.lblImpactDescription);
			this.tabEnhancement.Controls.Add(this.txtImpactDescription);
			this.tabEnhancement.Controls.Add(this.lblImpactSeverity);
			this.tabEnhancement.Controls.Add(this.ddlImpactSeverity);
			this.tabEnhancement.Location = new System.Drawing.Point(4, 29);
			this.tabEnhancement.Name = "tabEnhancement";
			this.tabEnhancement.Padding = new System.Windows.Forms.Padding(3);
			this.tabEnhancement.Size = new System.Drawing.Size(748, 517);
			this.tabEnhancement.TabIndex = 1;
			this.tabEnhancement.Text = "Enhancement";
			this.tabEnhancement.UseVisualStyleBackColor = true;
			// 
			// tabReport
			// 
			this.tabReport.TabPages.Insert(1, this.tabEnhancement);
			// 
			// frmEnhancementRequest
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.Name = "frmEnhancementRequest";
			this.Text = "Enhancement Request";
			this.tabEnhancement.ResumeLayout(false);
			this.tabEnhancement.PerformLayout();
			this.tabReport.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
