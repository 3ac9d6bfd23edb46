using System;
using System.ComponentModel;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer;

namespace BrineTia.Common.WindowsClient.CustomControls
{
    /// <summary>
    /// Drop-down of the databases on a server, sibling of ServerComboBox. The list is read in the
    /// background; a name may also be typed.
    /// </summary>
    public class DatabaseComboBox : UserControl
    {
        private ComboBox ddlDatabase;
        private BackgroundWorker bgwDatabaseList;

        private string mServerName = "";
        private string mSelectDatabase = "";
        private SQLHelper.DatabaseQualifierDelegate mQualifier = null;
        private bool mPending = false;

        public DatabaseComboBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.ddlDatabase = new System.Windows.Forms.ComboBox();
            this.bgwDatabaseList = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // ddlDatabase
            // 
            this.ddlDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ddlDatabase.FormattingEnabled = true;
            this.ddlDatabase.Name = "ddlDatabase";
            this.ddlDatabase.Sorted = true;
            this.ddlDatabase.TabIndex = 0;
            // 
            // bgwDatabaseList
            // 
            this.bgwDatabaseList.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwDatabaseList_DoWork);
            this.bgwDatabaseList.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwDatabaseList_RunWorkerCompleted);
            // 
            // DatabaseComboBox
            // 
            this.Controls.Add(this.ddlDatabase);
            this.Name = "DatabaseComboBox";
            this.Size = new System.Drawing.Size(200, 21);
            this.ResumeLayout(false);
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return ddlDatabase.Text; }
            set { ddlDatabase.Text = value; }
        }

        /// <summary>
        /// Reloads the list with the databases on serverName that qualifyDatabase accepts (all when
        /// it is null), then selects selectDatabase, or the name typed meanwhile. A call made while a load runs replaces the
        /// request, which is loaded once the running one ends.
        /// </summary>
        public void RefreshListAync(string serverName, string selectDatabase, SQLHelper.DatabaseQualifierDelegate qualifyDatabase)
        {
            mServerName = serverName ?? "";
            mSelectDatabase = selectDatabase ?? "";
            mQualifier = qualifyDatabase;
            ddlDatabase.Text = mSelectDatabase;
            if (bgwDatabaseList.IsBusy)
            {
                mPending = true;
                return;
            }
            zzStartLoad();
        }

        private void zzStartLoad()
        {
            mPending = false;
            if (Utility.IsBlank(mServerName))
            {
                ddlDatabase.Items.Clear();
                ddlDatabase.Text = mSelectDatabase;
                return;
            }
            bgwDatabaseList.RunWorkerAsync(new object[] { mServerName, mQualifier });
        }

        private void bgwDatabaseList_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; the list goes back through e.Result.
            object[] args = (object[])e.Argument;
            e.Result = SQLHelper.GetDatabaseList((string)args[0], (SQLHelper.DatabaseQualifierDelegate)args[1]);
        }

        private void bgwDatabaseList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mPending)
            {
                zzStartLoad();
                return;
            }
            // The text is read before Clear, so a name typed during the load is kept.
            var originalText = ddlDatabase.Text;
            ddlDatabase.Items.Clear();
            // GetDatabaseList has already logged a failure; the list then stays empty and a typed
            // name still works.
            if (e.Error == null)
                foreach (string name in (SimpleCollection<string>)e.Result)
                    ddlDatabase.Items.Add(name);
            int index = ddlDatabase.FindStringExact(originalText);
            if (index >= 0)
                ddlDatabase.SelectedIndex = index;
            else
                ddlDatabase.Text = originalText;
        }
    }
}
