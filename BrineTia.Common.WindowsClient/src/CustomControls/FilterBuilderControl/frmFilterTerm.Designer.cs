using BrineTia.Common.Filters;
namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl
{
    partial class frmFilterTerm 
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.grpComparison = new System.Windows.Forms.GroupBox();
            this.rbGreaterThan = new System.Windows.Forms.RadioButton();
            this.rbNotEqualTo = new System.Windows.Forms.RadioButton();
            this.rbEqualTo = new System.Windows.Forms.RadioButton();
            this.rbNotOneOf = new System.Windows.Forms.RadioButton();
            this.rbOneOf = new System.Windows.Forms.RadioButton();
            this.rbNotLike = new System.Windows.Forms.RadioButton();
            this.rbLike = new System.Windows.Forms.RadioButton();
            this.rbLessOrEqual = new System.Windows.Forms.RadioButton();
            this.rbLessThan = new System.Windows.Forms.RadioButton();
            this.rbGreaterOrEqual = new System.Windows.Forms.RadioButton();
            this.grpColumn = new System.Windows.Forms.GroupBox();
            this.lvColumn = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ddlTable = new System.Windows.Forms.ComboBox();
            this.lblTable = new System.Windows.Forms.Label();
            this.grpValue = new System.Windows.Forms.GroupBox();
            this.ctlValues = new BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl.FilterValuesControl();
            this.monthCalendar = new System.Windows.Forms.MonthCalendar();
            this.cbValue = new System.Windows.Forms.CheckBox();
            this.txtValue = new System.Windows.Forms.ComboBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.grpComparison.SuspendLayout();
            this.grpColumn.SuspendLayout();
            this.grpValue.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50.00001F));
            this.tableLayoutPanel1.Controls.Add(this.grpComparison, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpColumn, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.grpValue, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(666, 316);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // grpComparison
            // 
            this.grpComparison.Controls.Add(this.rbGreaterThan);
            this.grpComparison.Controls.Add(this.rbNotEqualTo);
            this.grpComparison.Controls.Add(this.rbEqualTo);
            this.grpComparison.Controls.Add(this.rbNotOneOf);
            this.grpComparison.Controls.Add(this.rbOneOf);
            this.grpComparison.Controls.Add(this.rbNotLike);
            this.grpComparison.Controls.Add(this.rbLike);
            this.grpComparison.Controls.Add(this.rbLessOrEqual);
            this.grpComparison.Controls.Add(this.rbLessThan);
            this.grpComparison.Controls.Add(this.rbGreaterOrEqual);
            this.grpComparison.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpComparison.Location = new System.Drawing.Point(265, 3);
            this.grpComparison.Name = "grpComparison";
            this.grpComparison.Size = new System.Drawing.Size(134, 310);
            this.grpComparison.TabIndex = 0;
            this.grpComparison.TabStop = false;
            this.grpComparison.Text = "Comparison";
            // 
            // rbGreaterThan
            // 
            this.rbGreaterThan.AutoSize = true;
            this.rbGreaterThan.Location = new System.Drawing.Point(12, 80);
            this.rbGreaterThan.Name = "rbGreaterThan";
            this.rbGreaterThan.Padding = new System.Windows.Forms.Padding(2);
            this.rbGreaterThan.Size = new System.Drawing.Size(88, 21);
            this.rbGreaterThan.TabIndex = 2;
            this.rbGreaterThan.Text = "Greater than";
            this.rbGreaterThan.UseVisualStyleBackColor = true;
            this.rbGreaterThan.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbNotEqualTo
            // 
            this.rbNotEqualTo.AutoSize = true;
            this.rbNotEqualTo.Location = new System.Drawing.Point(12, 53);
            this.rbNotEqualTo.Name = "rbNotEqualTo";
            this.rbNotEqualTo.Padding = new System.Windows.Forms.Padding(2);
            this.rbNotEqualTo.Size = new System.Drawing.Size(87, 21);
            this.rbNotEqualTo.TabIndex = 1;
            this.rbNotEqualTo.Text = "Not equal to";
            this.rbNotEqualTo.UseVisualStyleBackColor = true;
            this.rbNotEqualTo.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbEqualTo
            // 
            this.rbEqualTo.AutoSize = true;
            this.rbEqualTo.Checked = true;
            this.rbEqualTo.Location = new System.Drawing.Point(12, 26);
            this.rbEqualTo.Name = "rbEqualTo";
            this.rbEqualTo.Padding = new System.Windows.Forms.Padding(2);
            this.rbEqualTo.Size = new System.Drawing.Size(68, 21);
            this.rbEqualTo.TabIndex = 0;
            this.rbEqualTo.TabStop = true;
            this.rbEqualTo.Text = "Equal to";
            this.rbEqualTo.UseVisualStyleBackColor = true;
            this.rbEqualTo.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbNotOneOf
            // 
            this.rbNotOneOf.AutoSize = true;
            this.rbNotOneOf.Location = new System.Drawing.Point(12, 269);
            this.rbNotOneOf.Name = "rbNotOneOf";
            this.rbNotOneOf.Padding = new System.Windows.Forms.Padding(2);
            this.rbNotOneOf.Size = new System.Drawing.Size(79, 21);
            this.rbNotOneOf.TabIndex = 9;
            this.rbNotOneOf.Text = "Not one of";
            this.rbNotOneOf.UseVisualStyleBackColor = true;
            this.rbNotOneOf.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbOneOf
            // 
            this.rbOneOf.AutoSize = true;
            this.rbOneOf.Location = new System.Drawing.Point(12, 242);
            this.rbOneOf.Name = "rbOneOf";
            this.rbOneOf.Padding = new System.Windows.Forms.Padding(2);
            this.rbOneOf.Size = new System.Drawing.Size(61, 21);
            this.rbOneOf.TabIndex = 8;
            this.rbOneOf.Text = "One of";
            this.rbOneOf.UseVisualStyleBackColor = true;
            this.rbOneOf.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbNotLike
            // 
            this.rbNotLike.AutoSize = true;
            this.rbNotLike.Location = new System.Drawing.Point(12, 215);
            this.rbNotLike.Name = "rbNotLike";
            this.rbNotLike.Padding = new System.Windows.Forms.Padding(2);
            this.rbNotLike.Size = new System.Drawing.Size(65, 21);
            this.rbNotLike.TabIndex = 7;
            this.rbNotLike.Text = "Not like";
            this.rbNotLike.UseVisualStyleBackColor = true;
            this.rbNotLike.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbLike
            // 
            this.rbLike.AutoSize = true;
            this.rbLike.Location = new System.Drawing.Point(12, 188);
            this.rbLike.Name = "rbLike";
            this.rbLike.Padding = new System.Windows.Forms.Padding(2);
            this.rbLike.Size = new System.Drawing.Size(49, 21);
            this.rbLike.TabIndex = 6;
            this.rbLike.Text = "Like";
            this.rbLike.UseVisualStyleBackColor = true;
            this.rbLike.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbLessOrEqual
            // 
            this.rbLessOrEqual.AutoSize = true;
            this.rbLessOrEqual.Location = new System.Drawing.Point(12, 161);
            this.rbLessOrEqual.Name = "rbLessOrEqual";
            this.rbLessOrEqual.Padding = new System.Windows.Forms.Padding(2);
            this.rbLessOrEqual.Size = new System.Drawing.Size(104, 21);
            this.rbLessOrEqual.TabIndex = 5;
            this.rbLessOrEqual.Text = "Less or equal to";
            this.rbLessOrEqual.UseVisualStyleBackColor = true;
            this.rbLessOrEqual.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbLessThan
            // 
            this.rbLessThan.AutoSize = true;
            this.rbLessThan.Location = new System.Drawing.Point(12, 134);
            this.rbLessThan.Name = "rbLessThan";
            this.rbLessThan.Padding = new System.Windows.Forms.Padding(2);
            this.rbLessThan.Size = new System.Drawing.Size(75, 21);
            this.rbLessThan.TabIndex = 4;
            this.rbLessThan.Text = "Less than";
            this.rbLessThan.UseVisualStyleBackColor = true;
            this.rbLessThan.Click += new System.EventHandler(this.Operator_Click);
            // 
            // rbGreaterOrEqual
            // 
            this.rbGreaterOrEqual.AutoSize = true;
            this.rbGreaterOrEqual.Location = new System.Drawing.Point(12, 107);
            this.rbGreaterOrEqual.Name = "rbGreaterOrEqual";
            this.rbGreaterOrEqual.Padding = new System.Windows.Forms.Padding(2);
            this.rbGreaterOrEqual.Size = new System.Drawing.Size(117, 21);
            this.rbGreaterOrEqual.TabIndex = 3;
            this.rbGreaterOrEqual.Text = "Greater or equal to";
            this.rbGreaterOrEqual.UseVisualStyleBackColor = true;
            this.rbGreaterOrEqual.Click += new System.EventHandler(this.Operator_Click);
            // 
            // grpColumn
            // 
            this.grpColumn.Controls.Add(this.lvColumn);
            this.grpColumn.Controls.Add(this.ddlTable);
            this.grpColumn.Controls.Add(this.lblTable);
            this.grpColumn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpColumn.Location = new System.Drawing.Point(3, 3);
            this.grpColumn.Name = "grpColumn";
            this.grpColumn.Size = new System.Drawing.Size(256, 310);
            this.grpColumn.TabIndex = 2;
            this.grpColumn.TabStop = false;
            this.grpColumn.Text = "Column";
            // 
            // lvColumn
            // 
            this.lvColumn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvColumn.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvColumn.FullRowSelect = true;
            this.lvColumn.HideSelection = false;
            this.lvColumn.Location = new System.Drawing.Point(9, 55);
            this.lvColumn.MultiSelect = false;
            this.lvColumn.Name = "lvColumn";
            this.lvColumn.Size = new System.Drawing.Size(240, 240);
            this.lvColumn.TabIndex = 2;
            this.lvColumn.UseCompatibleStateImageBehavior = false;
            this.lvColumn.View = System.Windows.Forms.View.Details;
            this.lvColumn.SelectedIndexChanged += new System.EventHandler(this.lvColumn_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Column Name";
            this.columnHeader1.Width = 218;
            // 
            // ddlTable
            // 
            this.ddlTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlTable.FormattingEnabled = true;
            this.ddlTable.Location = new System.Drawing.Point(46, 23);
            this.ddlTable.Name = "ddlTable";
            this.ddlTable.Size = new System.Drawing.Size(204, 21);
            this.ddlTable.TabIndex = 1;
            this.ddlTable.SelectedIndexChanged += new System.EventHandler(this.ddlTable_SelectedIndexChanged);
            // 
            // lblTable
            // 
            this.lblTable.AutoSize = true;
            this.lblTable.Location = new System.Drawing.Point(6, 26);
            this.lblTable.Name = "lblTable";
            this.lblTable.Size = new System.Drawing.Size(34, 13);
            this.lblTable.TabIndex = 0;
            this.lblTable.Text = "Table";
            // 
            // grpValue
            // 
            this.grpValue.Controls.Add(this.ctlValues);
            this.grpValue.Controls.Add(this.monthCalendar);
            this.grpValue.Controls.Add(this.cbValue);
            this.grpValue.Controls.Add(this.txtValue);
            this.grpValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpValue.Location = new System.Drawing.Point(405, 3);
            this.grpValue.Name = "grpValue";
            this.grpValue.Size = new System.Drawing.Size(258, 310);
            this.grpValue.TabIndex = 1;
            this.grpValue.TabStop = false;
            this.grpValue.Text = "Value";
            // 
            // ctlValues
            // 
            this.ctlValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlValues.Column = null;
            this.ctlValues.Location = new System.Drawing.Point(6, 23);
            this.ctlValues.Name = "ctlValues";
            this.ctlValues.Size = new System.Drawing.Size(246, 272);
            this.ctlValues.TabIndex = 3;
            this.ctlValues.Value = "";
            this.ctlValues.Validating += new System.ComponentModel.CancelEventHandler(this.ctlValues_Validating);
            // 
            // monthCalendar
            // 
            this.monthCalendar.Location = new System.Drawing.Point(6, 54);
            this.monthCalendar.Name = "monthCalendar";
            this.monthCalendar.TabIndex = 2;
            this.monthCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar_DateChanged);
            // 
            // cbValue
            // 
            this.cbValue.AutoSize = true;
            this.cbValue.Location = new System.Drawing.Point(102, 25);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new System.Drawing.Size(53, 17);
            this.cbValue.TabIndex = 1;
            this.cbValue.Text = "Value";
            this.cbValue.UseVisualStyleBackColor = true;
            // 
            // txtValue
            // 
            this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValue.FormattingEnabled = true;
            this.txtValue.Location = new System.Drawing.Point(6, 23);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(246, 21);
            this.txtValue.TabIndex = 0;
            this.txtValue.DropDown += new System.EventHandler(this.cboValue_DropDown);
            this.txtValue.Validating += new System.ComponentModel.CancelEventHandler(this.txtValue_Validating);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(502, 334);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(85, 30);
            this.cmdOK.TabIndex = 0;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.CausesValidation = false;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(593, 334);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(85, 30);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmFilterTerm
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(690, 376);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 415);
            this.Name = "frmFilterTerm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Filter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmFilterTerm_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.grpComparison.ResumeLayout(false);
            this.grpComparison.PerformLayout();
            this.grpColumn.ResumeLayout(false);
            this.grpColumn.PerformLayout();
            this.grpValue.ResumeLayout(false);
            this.grpValue.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
