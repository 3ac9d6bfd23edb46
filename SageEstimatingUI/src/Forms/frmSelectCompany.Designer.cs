namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	partial class frmSelectCompany
	{
		private System.Windows.Forms.DataGridView dgvCompanies;

		private void InitializeComponent()
		{
			this.dgvCompanies = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dgvCompanies)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvCompanies
			// 
			this.dgvCompanies.AllowUserToAddRows = false;
			this.dgvCompanies.AllowUserToDeleteRows = false;
			this.dgvCompanies.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.dgvCompanies.Location = new System.Drawing.Point(12, 12);
			this.dgvCompanies.MultiSelect = false;
			this.dgvCompanies.Name = "dgvCompanies";
			this.dgvCompanies.ReadOnly = true;
			this.dgvCompanies.RowHeadersVisible = false;
			this.dgvCompanies.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvCompanies.Size = new System.Drawing.Size(560, 300);
			this.dgvCompanies.TabIndex = 0;
			this.dgvCompanies.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCompanies_CellDoubleClick);
			// 
			// frmSelectCompany
			// 
			this.ClientSize = new System.Drawing.Size(584, 376);
			this.Controls.Add(this.dgvCompanies);
			this.Name = "frmSelectCompany";
			this.Text = "Select Company";
			((System.ComponentModel.ISupportInitialize)(this.dgvCompanies)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
