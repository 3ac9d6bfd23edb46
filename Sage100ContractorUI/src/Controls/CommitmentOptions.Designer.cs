namespace BrineTia.BuyOut.PlugIns.WindowsClient.Controls
{
	partial class CommitmentOptions
	{
		private System.Windows.Forms.CheckBox chkSageAssignedIds;
		private System.Windows.Forms.CheckBox chkCombineItems;
		private System.Windows.Forms.GroupBox grpNumbering;
		private System.Windows.Forms.CheckBox chkIncludeJobNumber;
		private System.Windows.Forms.Label lblPrefix;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.Label lblSeparator;
		private System.Windows.Forms.TextBox txtSeparator;
		private System.Windows.Forms.Label lblDigits;
		private System.Windows.Forms.NumericUpDown numDigits;

		private void InitializeComponent()
		{
			this.chkSageAssignedIds = new System.Windows.Forms.CheckBox();
			this.chkCombineItems = new System.Windows.Forms.CheckBox();
			this.grpNumbering = new System.Windows.Forms.GroupBox();
			this.chkIncludeJobNumber = new System.Windows.Forms.CheckBox();
			this.lblPrefix = new System.Windows.Forms.Label();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.lblSeparator = new System.Windows.Forms.Label();
			this.txtSeparator = new System.Windows.Forms.TextBox();
			this.lblDigits = new System.Windows.Forms.Label();
			this.numDigits = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numDigits)).BeginInit();
			this.grpNumbering.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkSageAssignedIds
			// 
			this.chkSageAssignedIds.AutoSize = true;
			this.chkSageAssignedIds.Location = new System.Drawing.Point(8, 8);
			this.chkSageAssignedIds.Name = "chkSageAssignedIds";
			this.chkSageAssignedIds.TabIndex = 0;
			this.chkSageAssignedIds.Text = "Sage 100 Contractor assigns the number";
			this.chkSageAssignedIds.CheckedChanged += new System.EventHandler(this.chkSageAssignedIds_CheckedChanged);
			// 
			// chkCombineItems
			// 
			this.chkCombineItems.AutoSize = true;
			this.chkCombineItems.Location = new System.Drawing.Point(8, 38);
			this.chkCombineItems.Name = "chkCombineItems";
			this.chkCombineItems.TabIndex = 1;
			this.chkCombineItems.Text = "Combine items";
			// 
			// grpNumbering
			// 
			this.grpNumbering.Controls.Add(this.chkIncludeJobNumber);
			this.grpNumbering.Controls.Add(this.lblPrefix);
			this.grpNumbering.Controls.Add(this.txtPrefix);
			this.grpNumbering.Controls.Add(this.lblSeparator);
			this.grpNumbering.Controls.Add(this.txtSeparator);
			this.grpNumbering.Controls.Add(this.lblDigits);
			this.grpNumbering.Controls.Add(this.numDigits);
			this.grpNumbering.Location = new System.Drawing.Point(8, 70);
			this.grpNumbering.Name = "grpNumbering";
			this.grpNumbering.Size = new System.Drawing.Size(380, 170);
			this.grpNumbering.TabIndex = 2;
			this.grpNumbering.TabStop = false;
			this.grpNumbering.Text = "Number: prefix, job number, separator, sequence";
			// 
			// chkIncludeJobNumber
			// 
			this.chkIncludeJobNumber.AutoSize = true;
			this.chkIncludeJobNumber.Location = new System.Drawing.Point(12, 28);
			this.chkIncludeJobNumber.Name = "chkIncludeJobNumber";
			this.chkIncludeJobNumber.TabIndex = 0;
			this.chkIncludeJobNumber.Text = "Include the job number";
			// 
			// lblPrefix
			// 
			this.lblPrefix.AutoSize = true;
			this.lblPrefix.Location = new System.Drawing.Point(12, 64);
			this.lblPrefix.Name = "lblPrefix";
			this.lblPrefix.TabIndex = 1;
			this.lblPrefix.Text = "Prefix:";
			// 
			// txtPrefix
			// 
			this.txtPrefix.Location = new System.Drawing.Point(200, 61);
			this.txtPrefix.MaxLength = 10;
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(120, 26);
			this.txtPrefix.TabIndex = 2;
			// 
			// lblSeparator
			// 
			this.lblSeparator.AutoSize = true;
			this.lblSeparator.Location = new System.Drawing.Point(12, 98);
			this.lblSeparator.Name = "lblSeparator";
			this.lblSeparator.TabIndex = 3;
			this.lblSeparator.Text = "Separator:";
			// 
			// txtSeparator
			// 
			this.txtSeparator.Location = new System.Drawing.Point(200, 95);
			this.txtSeparator.MaxLength = 1;
			this.txtSeparator.Name = "txtSeparator";
			this.txtSeparator.Size = new System.Drawing.Size(40, 26);
			this.txtSeparator.TabIndex = 4;
			// 
			// lblDigits
			// 
			this.lblDigits.AutoSize = true;
			this.lblDigits.Location = new System.Drawing.Point(12, 132);
			this.lblDigits.Name = "lblDigits";
			this.lblDigits.TabIndex = 5;
			this.lblDigits.Text = "Digits in sequence:";
			// 
			// numDigits
			// 
			this.numDigits.Location = new System.Drawing.Point(200, 129);
			this.numDigits.Maximum = new decimal(new int[] { 9, 0, 0, 0 });
			this.numDigits.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numDigits.Name = "numDigits";
			this.numDigits.Size = new System.Drawing.Size(60, 26);
			this.numDigits.TabIndex = 6;
			this.numDigits.Value = new decimal(new int[] { 4, 0, 0, 0 });
			// 
			// CommitmentOptions
			// 
			this.Controls.Add(this.chkSageAssignedIds);
			this.Controls.Add(this.chkCombineItems);
			this.Controls.Add(this.grpNumbering);
			this.Name = "CommitmentOptions";
			this.Size = new System.Drawing.Size(396, 250);
			((System.ComponentModel.ISupportInitialize)(this.numDigits)).EndInit();
			this.grpNumbering.ResumeLayout(false);
			this.grpNumbering.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
