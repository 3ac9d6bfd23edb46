namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    partial class QuoteGroupAssignmentSelector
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddlLevel1 = new System.Windows.Forms.ComboBox();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.pnlInterior = new System.Windows.Forms.Panel();
            this.cmdScrollRight = new System.Windows.Forms.Button();
            this.cmdScrollLeft = new System.Windows.Forms.Button();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.pnlContainer.SuspendLayout();
            this.pnlInterior.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // ddlLevel1
            // 
            this.ddlLevel1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlLevel1.DropDownWidth = 175;
            this.ddlLevel1.FormattingEnabled = true;
            this.ddlLevel1.Location = new System.Drawing.Point(0, 0);
            this.ddlLevel1.Name = "ddlLevel1";
            this.ddlLevel1.Size = new System.Drawing.Size(100, 21);
            this.ddlLevel1.TabIndex = 0;
            this.ddlLevel1.SelectedIndexChanged += new System.EventHandler(this.ddlLevel_SelectedIndexChanged);
            this.ddlLevel1.Enter += new System.EventHandler(this.ddlLevel_Enter);
            // 
            // pnlContainer
            // 
            this.pnlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlContainer.Controls.Add(this.pnlInterior);
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(814, 21);
            this.pnlContainer.TabIndex = 4;
            // 
            // pnlInterior
            // 
            this.pnlInterior.Controls.Add(this.ddlLevel1);
            this.pnlInterior.Location = new System.Drawing.Point(0, 0);
            this.pnlInterior.Name = "pnlInterior";
            this.pnlInterior.Size = new System.Drawing.Size(100, 21);
            this.pnlInterior.TabIndex = 0;
            // 
            // cmdScrollRight
            // 
            this.cmdScrollRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdScrollRight.Location = new System.Drawing.Point(22, 0);
            this.cmdScrollRight.Name = "cmdScrollRight";
            this.cmdScrollRight.Size = new System.Drawing.Size(21, 21);
            this.cmdScrollRight.TabIndex = 6;
            this.cmdScrollRight.Text = ">";
            this.cmdScrollRight.UseVisualStyleBackColor = true;
            this.cmdScrollRight.Click += new System.EventHandler(this.cmdScrollRight_Click);
            // 
            // cmdScrollLeft
            // 
            this.cmdScrollLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdScrollLeft.Location = new System.Drawing.Point(1, 0);
            this.cmdScrollLeft.Name = "cmdScrollLeft";
            this.cmdScrollLeft.Size = new System.Drawing.Size(21, 21);
            this.cmdScrollLeft.TabIndex = 5;
            this.cmdScrollLeft.Text = "<";
            this.cmdScrollLeft.UseVisualStyleBackColor = true;
            this.cmdScrollLeft.Click += new System.EventHandler(this.cmdScrollLeft_Click);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlButtons.Controls.Add(this.cmdScrollRight);
            this.pnlButtons.Controls.Add(this.cmdScrollLeft);
            this.pnlButtons.Location = new System.Drawing.Point(772, 0);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(46, 21);
            this.pnlButtons.TabIndex = 7;
            this.pnlButtons.Visible = false;
            // 
            // QuoteGroupAssignmentSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlContainer);
            this.MaximumSize = new System.Drawing.Size(2000, 21);
            this.MinimumSize = new System.Drawing.Size(100, 21);
            this.Name = "QuoteGroupAssignmentSelector";
            this.Size = new System.Drawing.Size(814, 21);
            this.Resize += new System.EventHandler(this.QuoteGroupAssignmentSelector_Resize);
            this.pnlContainer.ResumeLayout(false);
            this.pnlInterior.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox ddlLevel1;
        private System.Windows.Forms.Panel pnlContainer;
        private System.Windows.Forms.Button cmdScrollRight;
        private System.Windows.Forms.Button cmdScrollLeft;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlInterior;
    }
}
