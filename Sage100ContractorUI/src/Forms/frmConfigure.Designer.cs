namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	partial class frmConfigure
	{
		private System.Windows.Forms.CheckBox chkSystemIds;
		private System.Windows.Forms.TabControl tabOptions;
		private System.Windows.Forms.TabPage tabSubcontracts;
		private System.Windows.Forms.TabPage tabPurchaseOrders;
		private BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctlSubcontractOptions;
		private BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctlPurchaseOrderOptions;

		private void InitializeComponent()
		{
			this.chkSystemIds = new System.Windows.Forms.CheckBox();
			this.tabOptions = new System.Windows.Forms.TabControl();
			this.tabSubcontracts = new System.Windows.Forms.TabPage();
			this.tabPurchaseOrders = new System.Windows.Forms.TabPage();
			this.ctlSubcontractOptions = new BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions();
			this.ctlPurchaseOrderOptions = new BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions();
			this.tabOptions.SuspendLayout();
			this.tabSubcontracts.SuspendLayout();
			this.tabPurchaseOrders.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkSystemIds
			// 
			this.chkSystemIds.AutoSize = true;
			this.chkSystemIds.Location = new System.Drawing.Point(16, 15);
			this.chkSystemIds.Name = "chkSystemIds";
			this.chkSystemIds.TabIndex = 2;
			this.chkSystemIds.Text = "Use system assigned commitment ids";
			this.chkSystemIds.CheckedChanged += new System.EventHandler(this.chkSystemIds_CheckedChanged);
			// 
			// tabOptions
			// 
			this.tabOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tabOptions.Controls.Add(this.tabSubcontracts);
			this.tabOptions.Controls.Add(this.tabPurchaseOrders);
			this.tabOptions.Location = new System.Drawing.Point(12, 48);
			this.tabOptions.Name = "tabOptions";
			this.tabOptions.SelectedIndex = 0;
			this.tabOptions.Size = new System.Drawing.Size(420, 300);
			this.tabOptions.TabIndex = 3;
			// 
			// tabSubcontracts
			// 
			this.tabSubcontracts.Controls.Add(this.ctlSubcontractOptions);
			this.tabSubcontracts.Name = "tabSubcontracts";
			this.tabSubcontracts.Text = "Subcontracts";
			// 
			// tabPurchaseOrders
			// 
			this.tabPurchaseOrders.Controls.Add(this.ctlPurchaseOrderOptions);
			this.tabPurchaseOrders.Name = "tabPurchaseOrders";
			this.tabPurchaseOrders.Text = "Purchase Orders";
			// 
			// ctlSubcontractOptions
			// 
			this.ctlSubcontractOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctlSubcontractOptions.Name = "ctlSubcontractOptions";
			// 
			// ctlPurchaseOrderOptions
			// 
			this.ctlPurchaseOrderOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ctlPurchaseOrderOptions.Name = "ctlPurchaseOrderOptions";
			// 
			// frmConfigure
			// 
			this.ClientSize = new System.Drawing.Size(444, 420);
			this.Controls.Add(this.chkSystemIds);
			this.Controls.Add(this.tabOptions);
			this.Name = "frmConfigure";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sage 100 Contractor Settings";
			this.tabOptions.ResumeLayout(false);
			this.tabSubcontracts.ResumeLayout(false);
			this.tabPurchaseOrders.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
