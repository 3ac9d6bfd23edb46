namespace BrineTia.BuyOut.PlugIns.WindowsClient.Controls
{
    partial class Sage300CREDataFolderSelector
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
            this.lstDataFolders = new System.Windows.Forms.ListView();
            this.colName = (new System.Windows.Forms.ColumnHeader());
            this.colFolder = (new System.Windows.Forms.ColumnHeader());
            this.bgwFolderList = new System.ComponentModel.BackgroundWorker();
            this.waitIcon1 = new BrineTia.Common.WindowsClient.CustomControls.WaitIcon();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lstDataFolders
            // 
            this.lstDataFolders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstDataFolders.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colFolder});
            this.lstDataFolders.FullRowSelect = true;
            this.lstDataFolders.HideSelection = false;
            this.lstDataFolders.Location = new System.Drawing.Point(0, 16);
            this.lstDataFolders.Name = "lstDataFolders";
            this.lstDataFolders.Size = new System.Drawing.Size(730, 339);
            this.lstDataFolders.TabIndex = 0;
            this.lstDataFolders.UseCompatibleStateImageBehavior = false;
            this.lstDataFolders.View = System.Windows.Forms.View.Details;
            // 
            // colName
            // 
            this.colName.Text = "Company Name";
            this.colName.Width = 293;
            // 
            // colFolder
            // 
            this.colFolder.Text = "Data Folder";
            this.colFolder.Width = 376;
            // 
            // bgwFolderList
            // 
            this.bgwFolderList.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwFolderList_DoWork);
            this.bgwFolderList.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwFolderList_RunWorkerCompleted);
            // 
            // waitIcon1
            // 
            this.waitIcon1.BackColor = System.Drawing.SystemColors.Window;
            this.waitIcon1.Location = new System.Drawing.Point(303, 128);
            this.waitIcon1.Name = "waitIcon1";
            this.waitIcon1.Size = new System.Drawing.Size(100, 100);
            this.waitIcon1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(109, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Company Data Folder";
            // 
            // Sage300CREDataFolderSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.waitIcon1);
            this.Controls.Add(this.lstDataFolders);
            this.Name = "Sage300CREDataFolderSelector";
            this.Size = new System.Drawing.Size(730, 355);
            this.Resize += new System.EventHandler(this.Sage300CREDataFolderSelector_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lstDataFolders;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colFolder;
        private System.ComponentModel.BackgroundWorker bgwFolderList;
        private Common.WindowsClient.CustomControls.WaitIcon waitIcon1;
        private System.Windows.Forms.Label label1;
    }
}
