namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	partial class FilterGroupControl {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.tlp = new System.Windows.Forms.TableLayoutPanel();
			this.LogicalOperatorCtl = new FilterLogicalControl();
			this.tlp.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlp
			// 
			this.tlp.AutoSize = true;
			this.tlp.BackColor = System.Drawing.SystemColors.Window;
			this.tlp.ColumnCount = 3;
			this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlp.Controls.Add(this.LogicalOperatorCtl, 0, 0);
			this.tlp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlp.Location = new System.Drawing.Point(0, 0);
			this.tlp.Name = "tlp";
			this.tlp.RowCount = 1;
			this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tlp.Size = new System.Drawing.Size(105, 35);
			this.tlp.TabIndex = 0;
			// 
			// LogicalOperatorCtl
			// 
			this.LogicalOperatorCtl.AutoSize = true;
			this.LogicalOperatorCtl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.LogicalOperatorCtl.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			this.LogicalOperatorCtl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.LogicalOperatorCtl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LogicalOperatorCtl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogicalOperatorCtl.Location = new System.Drawing.Point(0, 3);
			this.LogicalOperatorCtl.LogicalOperator = BrineTia.Common.Filters.FilterLogicalOperatorEnum.And;
			this.LogicalOperatorCtl.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.LogicalOperatorCtl.Name = "filterLogicalOperator1";
			this.LogicalOperatorCtl.Selected = false;
			this.LogicalOperatorCtl.Size = new System.Drawing.Size(80, 29);
			this.LogicalOperatorCtl.TabIndex = 0;
			this.LogicalOperatorCtl.Visible = false;
			// 
			// FilterGroupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.tlp);
			this.DoubleBuffered = true;
			this.MinimumSize = new System.Drawing.Size(50, 35);
			this.Name = "FilterGroup";
			this.Size = new System.Drawing.Size(105, 35);
			this.tlp.ResumeLayout(false);
			this.tlp.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TableLayoutPanel tlp;
		private FilterLogicalControl LogicalOperatorCtl;
	}
}
