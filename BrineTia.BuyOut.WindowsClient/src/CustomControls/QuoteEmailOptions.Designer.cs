namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    partial class QuoteEmailOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpEmailOptions = new System.Windows.Forms.GroupBox();
            this.txtBccEmail = new System.Windows.Forms.TextBox();
            this.txtCcEmail = new System.Windows.Forms.TextBox();
            this.txtFromEmail = new System.Windows.Forms.TextBox();
            this.lblBccEmail = new System.Windows.Forms.Label();
            this.lblCcEmail = new System.Windows.Forms.Label();
            this.lblFromEmail = new System.Windows.Forms.Label();
            this.lvAttachments = new System.Windows.Forms.ListView();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.cmRemoveAttachment = new System.Windows.Forms.ToolStripButton();
            this.cmAddAttachment = new System.Windows.Forms.ToolStripButton();
            this.cbSendAsExcel = new System.Windows.Forms.CheckBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.grpEmailOptions.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpEmailOptions
            // 
            this.grpEmailOptions.Controls.Add( this.txtBccEmail );
            this.grpEmailOptions.Controls.Add( this.txtCcEmail );
            this.grpEmailOptions.Controls.Add( this.txtFromEmail );
            this.grpEmailOptions.Controls.Add( this.lblBccEmail );
            this.grpEmailOptions.Controls.Add( this.lblCcEmail );
            this.grpEmailOptions.Controls.Add( this.lblFromEmail );
            this.grpEmailOptions.Controls.Add( this.lvAttachments );
            this.grpEmailOptions.Controls.Add( this.toolStrip2 );
            this.grpEmailOptions.Controls.Add( this.cbSendAsExcel );
            this.grpEmailOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpEmailOptions.Location = new System.Drawing.Point(0,0);
            this.grpEmailOptions.Name = "grpEmailOptions";
            this.grpEmailOptions.Size = new System.Drawing.Size(602,424);
            this.grpEmailOptions.TabIndex = 11;
            this.grpEmailOptions.TabStop = false;
            this.grpEmailOptions.Text = "Email Options";
            // 
            // txtBccEmail
            // 
            this.txtBccEmail.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtBccEmail.Location = new System.Drawing.Point(49,76);
            this.txtBccEmail.Name = "txtBccEmail";
            this.txtBccEmail.Size = new System.Drawing.Size(541,20);
            this.txtBccEmail.TabIndex = 8;
            // 
            // txtCcEmail
            // 
            this.txtCcEmail.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtCcEmail.Location = new System.Drawing.Point(49,50);
            this.txtCcEmail.Name = "txtCcEmail";
            this.txtCcEmail.Size = new System.Drawing.Size(541,20);
            this.txtCcEmail.TabIndex = 7;
            // 
            // txtFromEmail
            // 
            this.txtFromEmail.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtFromEmail.Location = new System.Drawing.Point(49,24);
            this.txtFromEmail.Name = "txtFromEmail";
            this.txtFromEmail.Size = new System.Drawing.Size(541,20);
            this.txtFromEmail.TabIndex = 6;
            // 
            // lblBccEmail
            // 
            this.lblBccEmail.AutoSize = true;
            this.lblBccEmail.Location = new System.Drawing.Point(17,80);
            this.lblBccEmail.Name = "lblBccEmail";
            this.lblBccEmail.Size = new System.Drawing.Size(26,13);
            this.lblBccEmail.TabIndex = 5;
            this.lblBccEmail.Text = "Bcc";
            // 
            // lblCcEmail
            // 
            this.lblCcEmail.AutoSize = true;
            this.lblCcEmail.Location = new System.Drawing.Point(23,52);
            this.lblCcEmail.Name = "lblCcEmail";
            this.lblCcEmail.Size = new System.Drawing.Size(20,13);
            this.lblCcEmail.TabIndex = 4;
            this.lblCcEmail.Text = "Cc";
            // 
            // lblFromEmail
            // 
            this.lblFromEmail.AutoSize = true;
            this.lblFromEmail.Location = new System.Drawing.Point(13,28);
            this.lblFromEmail.Name = "lblFromEmail";
            this.lblFromEmail.Size = new System.Drawing.Size(30,13);
            this.lblFromEmail.TabIndex = 3;
            this.lblFromEmail.Text = "From";
            // 
            // lvAttachments
            // 
            this.lvAttachments.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lvAttachments.HideSelection = false;
            this.lvAttachments.Location = new System.Drawing.Point(16,174);
            this.lvAttachments.Name = "lvAttachments";
            this.lvAttachments.Size = new System.Drawing.Size(574,234);
            this.lvAttachments.TabIndex = 2;
            this.lvAttachments.UseCompatibleStateImageBehavior = false;
            this.lvAttachments.View = System.Windows.Forms.View.SmallIcon;
            this.lvAttachments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvAttachments_KeyDown);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.toolStrip2.AutoSize = false;
            this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.cmRemoveAttachment,
            this.cmAddAttachment} );
            this.toolStrip2.Location = new System.Drawing.Point(16,145);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(574,26);
            this.toolStrip2.TabIndex = 1;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(75,23);
            this.toolStripLabel2.Text = "Attachments";
            // 
            // cmRemoveAttachment
            // 
            this.cmRemoveAttachment.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cmRemoveAttachment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmRemoveAttachment.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.Delete_16x16;
            this.cmRemoveAttachment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmRemoveAttachment.Name = "cmRemoveAttachment";
            this.cmRemoveAttachment.Size = new System.Drawing.Size(23,23);
            this.cmRemoveAttachment.Text = "toolStripButton2";
            this.cmRemoveAttachment.ToolTipText = "Remove File Attachment";
            this.cmRemoveAttachment.Click += new System.EventHandler(this.cmRemoveAttachment_Click);
            // 
            // cmAddAttachment
            // 
            this.cmAddAttachment.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cmAddAttachment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmAddAttachment.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.Plus_16x16;
            this.cmAddAttachment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmAddAttachment.Name = "cmAddAttachment";
            this.cmAddAttachment.Size = new System.Drawing.Size(23,23);
            this.cmAddAttachment.Text = "toolStripButton1";
            this.cmAddAttachment.ToolTipText = "Add File Attachment";
            this.cmAddAttachment.Click += new System.EventHandler(this.cmAddAttachment_Click);
            // 
            // cbSendAsExcel
            // 
            this.cbSendAsExcel.AutoSize = true;
            this.cbSendAsExcel.Location = new System.Drawing.Point(16,111);
            this.cbSendAsExcel.Name = "cbSendAsExcel";
            this.cbSendAsExcel.Size = new System.Drawing.Size(242,17);
            this.cbSendAsExcel.TabIndex = 0;
            this.cbSendAsExcel.Text = "Send request as an attached Excel workbook";
            this.cbSendAsExcel.UseVisualStyleBackColor = true;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "All Files (*.*)|*.*";
            this.openFileDialog1.Title = "Add Attachment";
            // 
            // QuoteEmailOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F,13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.grpEmailOptions );
            this.Name = "QuoteEmailOptions";
            this.Size = new System.Drawing.Size(602,424);
            this.grpEmailOptions.ResumeLayout( false );
            this.grpEmailOptions.PerformLayout();
            this.toolStrip2.ResumeLayout( false );
            this.toolStrip2.PerformLayout();
            this.ResumeLayout( false );

        }

        #endregion

        private System.Windows.Forms.GroupBox grpEmailOptions;
        private System.Windows.Forms.TextBox txtBccEmail;
        private System.Windows.Forms.TextBox txtCcEmail;
        private System.Windows.Forms.TextBox txtFromEmail;
        private System.Windows.Forms.Label lblBccEmail;
        private System.Windows.Forms.Label lblCcEmail;
        private System.Windows.Forms.Label lblFromEmail;
        private System.Windows.Forms.ListView lvAttachments;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripButton cmRemoveAttachment;
        private System.Windows.Forms.ToolStripButton cmAddAttachment;
        private System.Windows.Forms.CheckBox cbSendAsExcel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
