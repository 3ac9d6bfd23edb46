namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	partial class FilterValuesControl {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.txtValue = new System.Windows.Forms.ComboBox();
			this.cmdDelete = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.lvValues = new System.Windows.Forms.ListView();
			this.colHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// txtValue
			// 
			this.txtValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtValue.FormattingEnabled = true;
			this.txtValue.Items.AddRange(new object[] {
				"Apple",
				"Bannana",
				"Orange"});
			this.txtValue.Location = new System.Drawing.Point(0, 2);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(304, 21);
			this.txtValue.Sorted = true;
			this.txtValue.TabIndex = 3;
			this.txtValue.DropDown += new System.EventHandler(this.txtValue_DropDown);
			this.txtValue.SelectedIndexChanged += new System.EventHandler(this.txtValue_SelectedIndexChanged);
			this.txtValue.Enter += new System.EventHandler(this.txtValue_Enter);
			this.txtValue.Leave += new System.EventHandler(this.txtValue_Leave);
			this.txtValue.Validating += new System.ComponentModel.CancelEventHandler(this.txtValue_Validating);
			// 
			// cmdDelete
			// 
			this.cmdDelete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdDelete.FlatAppearance.BorderSize = 0;
			this.cmdDelete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdDelete.Image = global::BrineTia.Common.WindowsClient.Properties.Resources.Delete_16x16;
			this.cmdDelete.Location = new System.Drawing.Point(334, 0);
			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Size = new System.Drawing.Size(25, 25);
			this.cmdDelete.TabIndex = 4;
			this.cmdDelete.UseVisualStyleBackColor = true;
			this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
			// 
			// cmdAdd
			// 
			this.cmdAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmdAdd.FlatAppearance.BorderSize = 0;
			this.cmdAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdAdd.Image = global::BrineTia.Common.WindowsClient.Properties.Resources.Plus_16x16;
			this.cmdAdd.Location = new System.Drawing.Point(308, 0);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(25, 25);
			this.cmdAdd.TabIndex = 5;
			this.cmdAdd.UseVisualStyleBackColor = true;
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			// 
			// lvValues
			// 
			this.lvValues.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lvValues.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colHeader});
			this.lvValues.FullRowSelect = true;
			this.lvValues.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvValues.HideSelection = false;
			this.lvValues.Location = new System.Drawing.Point(0, 33);
			this.lvValues.MultiSelect = false;
			this.lvValues.Name = "lvValues";
			this.lvValues.Size = new System.Drawing.Size(360, 237);
			this.lvValues.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvValues.TabIndex = 6;
			this.lvValues.UseCompatibleStateImageBehavior = false;
			this.lvValues.View = System.Windows.Forms.View.Details;
			this.lvValues.Resize += new System.EventHandler(this.lvValues_Resize);
			// 
			// colHeader
			// 
			this.colHeader.Width = 324;
			// 
			// FilterValuesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lvValues);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdDelete);
			this.Controls.Add(this.txtValue);
			this.Name = "FilterValuesControl";
			this.Size = new System.Drawing.Size(360, 270);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ComboBox txtValue;
		private System.Windows.Forms.Button cmdDelete;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.ListView lvValues;
		private System.Windows.Forms.ColumnHeader colHeader;
	}
}
