using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls
{
    partial class ServerComboBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerComboBox));
            this.cmdRefreshServers = new System.Windows.Forms.Button();
            this.txtServer = new System.Windows.Forms.ComboBox();
            this.bgwServerList = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // cmdRefreshServers
            // 
            this.cmdRefreshServers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRefreshServers.Image = ((System.Drawing.Image)(resources.GetObject("cmdRefreshServers.Image")));
            this.cmdRefreshServers.Location = new System.Drawing.Point(651, 0);
            this.cmdRefreshServers.Name = "cmdRefreshServers";
            this.cmdRefreshServers.Size = new System.Drawing.Size(25, 25);
            this.cmdRefreshServers.TabIndex = 13;
            this.cmdRefreshServers.UseVisualStyleBackColor = true;
            this.cmdRefreshServers.Click += new System.EventHandler(this.cmdRefreshServers_Click);
            // 
            // txtServer
            // 
            this.txtServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtServer.FormattingEnabled = true;
            this.txtServer.Location = new System.Drawing.Point(0, 2);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(645, 21);
            this.txtServer.TabIndex = 12;
            this.txtServer.SelectedIndexChanged += new System.EventHandler(this.txtServer_SelectedIndexChanged);
            this.txtServer.Enter += new System.EventHandler(this.txtServer_Enter);
            this.txtServer.Leave += new System.EventHandler(this.txtServer_Leave);
            // 
            // bgwServerList
            // 
            this.bgwServerList.WorkerSupportsCancellation = true;
            this.bgwServerList.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwServerList_DoWork);
            this.bgwServerList.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwServerList_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(0, 2);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(645, 21);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 14;
            this.progressBar.Visible = false;
            // 
            // ServerComboBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.cmdRefreshServers);
            this.Controls.Add(this.txtServer);
            this.Name = "ServerComboBox";
            this.Size = new System.Drawing.Size(676, 25);
            this.ResumeLayout(false);

        }

        #endregion

        private Button cmdRefreshServers;
        private ComboBox txtServer;
        private System.ComponentModel.BackgroundWorker bgwServerList;
        private ProgressBar progressBar;
        private ToolTip toolTip1;
    }
}
