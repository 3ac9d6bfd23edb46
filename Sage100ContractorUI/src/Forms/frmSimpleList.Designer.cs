namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	partial class frmSimpleList
	{
		private System.Windows.Forms.ListView lvwItems;
		private System.Windows.Forms.ColumnHeader colId;
		private System.Windows.Forms.ColumnHeader colDescription;

		private void InitializeComponent()
		{
			this.lvwItems = new System.Windows.Forms.ListView();
			this.colId = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvwItems
			// 
			this.lvwItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lvwItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colId, this.colDescription });
			this.lvwItems.FullRowSelect = true;
			this.lvwItems.HideSelection = false;
			this.lvwItems.Location = new System.Drawing.Point(12, 12);
			this.lvwItems.MultiSelect = false;
			this.lvwItems.Name = "lvwItems";
			this.lvwItems.Size = new System.Drawing.Size(460, 300);
			this.lvwItems.TabIndex = 2;
			this.lvwItems.View = System.Windows.Forms.View.Details;
			this.lvwItems.DoubleClick += new System.EventHandler(this.lvwItems_DoubleClick);
			this.colId.Width = 120;
			this.colDescription.Width = 320;
			// 
			// frmSimpleList
			// 
			this.ClientSize = new System.Drawing.Size(484, 376);
			this.Controls.Add(this.lvwItems);
			this.Name = "frmSimpleList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select";
			this.ResumeLayout(false);
		}
	}
}
