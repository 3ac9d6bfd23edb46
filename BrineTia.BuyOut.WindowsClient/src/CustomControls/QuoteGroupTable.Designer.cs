namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    partial class QuoteGroupTable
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
            this.components = new System.ComponentModel.Container();
            this.quoteGroupGrid = new BrineTia.Common.WindowsClient.CustomControls.DoubleBufferedDataGridView();
            this.lblTitle = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.cmdShow = new System.Windows.Forms.Button();
            this.cmdHide = new System.Windows.Forms.Button();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmNewQuoteGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.cmDeleteQuoteGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmSendRFQs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmShowHideDetails = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.quoteGroupGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // quoteGroupGrid
            // 
            this.quoteGroupGrid.AllowUserToAddRows = false;
            this.quoteGroupGrid.AllowUserToDeleteRows = false;
            this.quoteGroupGrid.AllowUserToResizeRows = false;
            this.quoteGroupGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.quoteGroupGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.quoteGroupGrid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.quoteGroupGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.quoteGroupGrid.GridColor = System.Drawing.SystemColors.ControlLight;
            this.quoteGroupGrid.Location = new System.Drawing.Point(0, 30);
            this.quoteGroupGrid.MultiSelect = false;
            this.quoteGroupGrid.Name = "quoteGroupGrid";
            this.quoteGroupGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.quoteGroupGrid.Size = new System.Drawing.Size(397, 326);
            this.quoteGroupGrid.TabIndex = 0;
            this.quoteGroupGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.quoteGroupGrid_CellEnter);
            this.quoteGroupGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.quoteGroupGrid_CellValueChanged);
            this.quoteGroupGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.quoteGroupGrid_DataError);
            this.quoteGroupGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QuoteGroupTable_KeyDown);
            this.quoteGroupGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.quoteGroupGrid_MouseDown);
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Margin = new System.Windows.Forms.Padding(0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(288, 27);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Labor Quote Groups";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.cmdShow);
            this.splitContainer1.Panel1.Controls.Add(this.lblTitle);
            this.splitContainer1.Panel1.Controls.Add(this.quoteGroupGrid);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.cmdHide);
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid);
            this.splitContainer1.Size = new System.Drawing.Size(644, 359);
            this.splitContainer1.SplitterDistance = 400;
            this.splitContainer1.TabIndex = 2;
            // 
            // cmdShow
            // 
            this.cmdShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdShow.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.ShowDetail;
            this.cmdShow.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cmdShow.Location = new System.Drawing.Point(307, 2);
            this.cmdShow.Name = "cmdShow";
            this.cmdShow.Size = new System.Drawing.Size(90, 24);
            this.cmdShow.TabIndex = 2;
            this.cmdShow.Text = "Show Details";
            this.cmdShow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdShow.UseVisualStyleBackColor = true;
            this.cmdShow.Visible = false;
            this.cmdShow.Click += new System.EventHandler(this.cmdShow_Click);
            // 
            // cmdHide
            // 
            this.cmdHide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdHide.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.HideDetails;
            this.cmdHide.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cmdHide.Location = new System.Drawing.Point(147, 3);
            this.cmdHide.Name = "cmdHide";
            this.cmdHide.Size = new System.Drawing.Size(90, 24);
            this.cmdHide.TabIndex = 2;
            this.cmdHide.Text = "Hide Details";
            this.cmdHide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdHide.UseVisualStyleBackColor = true;
            this.cmdHide.Click += new System.EventHandler(this.cmdHide_Click);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.Location = new System.Drawing.Point(3, 3);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Size = new System.Drawing.Size(234, 353);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmNewQuoteGroup,
            this.cmDeleteQuoteGroup,
            this.toolStripSeparator1,
            this.cmSendRFQs,
            this.toolStripSeparator2,
            this.cmShowHideDetails});
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.Size = new System.Drawing.Size(212, 104);
            // 
            // cmNewQuoteGroup
            // 
            this.cmNewQuoteGroup.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.NewQuoteGroup_16x16;
            this.cmNewQuoteGroup.Name = "cmNewQuoteGroup";
            this.cmNewQuoteGroup.Size = new System.Drawing.Size(211, 22);
            this.cmNewQuoteGroup.Text = "New Quote Group";
            this.cmNewQuoteGroup.Click += new System.EventHandler(this.cmNewQuoteGroup_Click);
            // 
            // cmDeleteQuoteGroup
            // 
            this.cmDeleteQuoteGroup.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.Delete_16x16;
            this.cmDeleteQuoteGroup.Name = "cmDeleteQuoteGroup";
            this.cmDeleteQuoteGroup.Size = new System.Drawing.Size(211, 22);
            this.cmDeleteQuoteGroup.Text = "Delete Quote Group";
            this.cmDeleteQuoteGroup.Click += new System.EventHandler(this.cmDeleteQuoteGroup_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(208, 6);
            // 
            // cmSendRFQs
            // 
            this.cmSendRFQs.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.RFQ_16x16;
            this.cmSendRFQs.Name = "cmSendRFQs";
            this.cmSendRFQs.Size = new System.Drawing.Size(211, 22);
            this.cmSendRFQs.Text = "Send Requests For Quotes";
            this.cmSendRFQs.Click += new System.EventHandler(this.cmSendRFQs_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(208, 6);
            // 
            // cmShowHideDetails
            // 
            this.cmShowHideDetails.Name = "cmShowHideDetails";
            this.cmShowHideDetails.Size = new System.Drawing.Size(211, 22);
            this.cmShowHideDetails.Text = "Show Details";
            this.cmShowHideDetails.Click += new System.EventHandler(this.cmShowHideDetails_Click);
            // 
            // QuoteGroupTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "QuoteGroupTable";
            this.Size = new System.Drawing.Size(644, 359);
            ((System.ComponentModel.ISupportInitialize)(this.quoteGroupGrid)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private BrineTia.Common.WindowsClient.CustomControls.DoubleBufferedDataGridView quoteGroupGrid;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.Button cmdHide;
        private System.Windows.Forms.Button cmdShow;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem cmNewQuoteGroup;
        private System.Windows.Forms.ToolStripMenuItem cmDeleteQuoteGroup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cmShowHideDetails;
        private System.Windows.Forms.ToolStripMenuItem cmSendRFQs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

    }
}
