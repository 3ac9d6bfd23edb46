namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
    partial class frmConfigure
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbSystemIds = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.ctlGeneralOptions = new System.Windows.Forms.TabPage();
            this.txtOutputTemplate = new BrineTia.Common.WindowsClient.CustomControls.EllipsesBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtOutputFolder = new BrineTia.Common.WindowsClient.CustomControls.EllipsesBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ctlSubcontractOptions = new BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ctlPurchaseOrderOptions = new BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.tabControl1.SuspendLayout();
            this.ctlGeneralOptions.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbSystemIds
            // 
            this.cbSystemIds.AutoSize = true;
            this.cbSystemIds.Location = new System.Drawing.Point(16, 15);
            this.cbSystemIds.Name = "cbSystemIds";
            this.cbSystemIds.Size = new System.Drawing.Size(205, 17);
            this.cbSystemIds.TabIndex = 0;
            this.cbSystemIds.Text = "Use System Assigned Commitment Ids";
            this.cbSystemIds.UseVisualStyleBackColor = true;
            this.cbSystemIds.CheckedChanged += new System.EventHandler(this.cbSystemIds_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.ctlGeneralOptions);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(18, 18);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(307, 314);
            this.tabControl1.TabIndex = 1;
            // 
            // ctlGeneralOptions
            // 
            this.ctlGeneralOptions.Controls.Add(this.txtOutputTemplate);
            this.ctlGeneralOptions.Controls.Add(this.label2);
            this.ctlGeneralOptions.Controls.Add(this.txtOutputFolder);
            this.ctlGeneralOptions.Controls.Add(this.label1);
            this.ctlGeneralOptions.Controls.Add(this.cbSystemIds);
            this.ctlGeneralOptions.Location = new System.Drawing.Point(4, 22);
            this.ctlGeneralOptions.Name = "ctlGeneralOptions";
            this.ctlGeneralOptions.Padding = new System.Windows.Forms.Padding(3);
            this.ctlGeneralOptions.Size = new System.Drawing.Size(299, 288);
            this.ctlGeneralOptions.TabIndex = 2;
            this.ctlGeneralOptions.Text = "General";
            this.ctlGeneralOptions.UseVisualStyleBackColor = true;
            // 
            // txtOutputTemplate
            // 
            this.txtOutputTemplate.ButtonEnabled = true;
            this.txtOutputTemplate.ButtonVisible = true;
            this.txtOutputTemplate.Location = new System.Drawing.Point(16, 108);
            this.txtOutputTemplate.MaximumSize = new System.Drawing.Size(10000, 20);
            this.txtOutputTemplate.MinimumSize = new System.Drawing.Size(100, 20);
            this.txtOutputTemplate.Name = "txtOutputTemplate";
            this.txtOutputTemplate.ReadOnly = false;
            this.txtOutputTemplate.SelectionLength = 0;
            this.txtOutputTemplate.SelectionStart = 0;
            this.txtOutputTemplate.Size = new System.Drawing.Size(265, 20);
            this.txtOutputTemplate.TabIndex = 4;
            this.txtOutputTemplate.ButtonClick += new System.EventHandler(this.txtOutputTemplate_ButtonClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Output File Template";
            // 
            // txtOutputFolder
            // 
            this.txtOutputFolder.ButtonEnabled = true;
            this.txtOutputFolder.ButtonVisible = true;
            this.txtOutputFolder.Location = new System.Drawing.Point(16, 60);
            this.txtOutputFolder.MaximumSize = new System.Drawing.Size(10000, 20);
            this.txtOutputFolder.MinimumSize = new System.Drawing.Size(100, 20);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.ReadOnly = false;
            this.txtOutputFolder.SelectionLength = 0;
            this.txtOutputFolder.SelectionStart = 0;
            this.txtOutputFolder.Size = new System.Drawing.Size(265, 20);
            this.txtOutputFolder.TabIndex = 2;
            this.txtOutputFolder.ButtonClick += new System.EventHandler(this.txtOutputFolder_ButtonClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Output Folder";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ctlSubcontractOptions);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(299, 288);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Subcontracts";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ctlSubcontractOptions
            // 
            this.ctlSubcontractOptions.AssignedByPurchasing = true;
            this.ctlSubcontractOptions.AutoCommit = true;
            this.ctlSubcontractOptions.CombineItems = true;
            this.ctlSubcontractOptions.Digits = 4;
            this.ctlSubcontractOptions.Location = new System.Drawing.Point(6, 6);
            this.ctlSubcontractOptions.MaximumSize = new System.Drawing.Size(285, 274);
            this.ctlSubcontractOptions.MinimumSize = new System.Drawing.Size(274, 274);
            this.ctlSubcontractOptions.Name = "ctlSubcontractOptions";
            this.ctlSubcontractOptions.NextNumber = 1L;
            this.ctlSubcontractOptions.Prefix = "";
            this.ctlSubcontractOptions.Size = new System.Drawing.Size(285, 274);
            this.ctlSubcontractOptions.SystemGeneratedId = false;
            this.ctlSubcontractOptions.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ctlPurchaseOrderOptions);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(299, 288);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Purchase Orders";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ctlPurchaseOrderOptions
            // 
            this.ctlPurchaseOrderOptions.AssignedByPurchasing = true;
            this.ctlPurchaseOrderOptions.AutoCommit = true;
            this.ctlPurchaseOrderOptions.CombineItems = true;
            this.ctlPurchaseOrderOptions.Digits = 4;
            this.ctlPurchaseOrderOptions.Location = new System.Drawing.Point(6, 6);
            this.ctlPurchaseOrderOptions.MaximumSize = new System.Drawing.Size(285, 274);
            this.ctlPurchaseOrderOptions.MinimumSize = new System.Drawing.Size(274, 274);
            this.ctlPurchaseOrderOptions.Name = "ctlPurchaseOrderOptions";
            this.ctlPurchaseOrderOptions.NextNumber = 1L;
            this.ctlPurchaseOrderOptions.Prefix = "";
            this.ctlPurchaseOrderOptions.Size = new System.Drawing.Size(285, 274);
            this.ctlPurchaseOrderOptions.SystemGeneratedId = false;
            this.ctlPurchaseOrderOptions.TabIndex = 1;
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(117, 346);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(100, 30);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(223, 346);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 30);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.Description = "Select Outupt Folder";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "xsl";
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Filter = "Output Template (xsl)|*.xsl";
            this.openFileDialog1.Title = "Output Template";
            // 
            // frmConfigure
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(341, 394);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfigure";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.PersistLocation = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Operations System Settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfigure_FormClosing);
            this.tabControl1.ResumeLayout(false);
            this.ctlGeneralOptions.ResumeLayout(false);
            this.ctlGeneralOptions.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox cbSystemIds;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctlSubcontractOptions;
        private BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctlPurchaseOrderOptions;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.TabPage ctlGeneralOptions;
        private BrineTia.Common.WindowsClient.CustomControls.EllipsesBox txtOutputTemplate;
        private System.Windows.Forms.Label label2;
        private BrineTia.Common.WindowsClient.CustomControls.EllipsesBox txtOutputFolder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
