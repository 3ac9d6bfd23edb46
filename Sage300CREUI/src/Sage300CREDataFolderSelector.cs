/*
 * Lists company data folders in a two-column list (company name, folder path) and reports the
 * selected folder path as the database name. Initialize shows a wait icon and starts a background
 * worker that fetches the folder list off the UI thread. The worker's completed handler hides the
 * icon, then either reports the error or fills, preselects and sorts the list. Every load and
 * every resize re-centres the wait icon and stretches the folder column.
 */
using BrineTia.BuyOut.PlugIns.Sage300CRETypes;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Controls
{
    public partial class Sage300CREDataFolderSelector : DatabaseSelectorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Sage300CREDataFolderSelector"/> class.
        /// </summary>
        public Sage300CREDataFolderSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the database list
        /// </summary>
        public override void Initialize(string databaseName)
        {
            // The icon stays visible until the completed handler hides it; RunWorkerAsync throws
            // if an earlier load is still running.
            waitIcon1.Visible = true;
            bgwFolderList.RunWorkerAsync(databaseName);
        }

        private void bgwFolderList_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The requested name travels with the list so the completed handler can preselect
                // it; an exception is stored as the result rather than thrown, which is why that
                // handler tests the result's type.
                e.Result = new Tuple<string, List<DataFolder>>((string)e.Argument, Sage300CRE.GetDataFolderList());
            }
            catch (Exception exc)
            {
                e.Result = exc;
            }
        }

        private void bgwFolderList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            waitIcon1.Visible = false;
            if (e.Result is Exception)
            {
                Messaging.HandleUnexpected((Exception)e.Result, ParentForm);
            }
            else
            {
                lstDataFolders.BeginUpdate();
                var results = (Tuple<string, List<DataFolder>>)e.Result;
                var folderList = results.Item2;
                lstDataFolders.Items.Clear();
                foreach (DataFolder folder in folderList)
                {
                    var item = new ListViewItem();
                    item.Text = folder.CompanyName;
                    item.SubItems.Add(folder.FolderPath);
                    lstDataFolders.Items.Add(item);
                    // Only an exact, case-sensitive path match preselects a row.
                    if (folder.FolderPath == results.Item1)
                        item.Selected = true;
                }
                colName.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                colFolder.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                // Sorting runs after all rows are added and orders them by item text, the company
                // name.
                lstDataFolders.Sorting = SortOrder.Ascending;
                lstDataFolders.Sort();
                lstDataFolders.EndUpdate();
            }
            zzPlaceControls();
        }

        public override string DatabaseName
        {
            get
            {
                // Returns the second-column path of the first selected row, or an empty string
                // when nothing is listed or selected.
                if (lstDataFolders.Items.Count == 0)
                    return "";
                else if (lstDataFolders.SelectedItems.Count == 0)
                    return "";
                else
                    return lstDataFolders.SelectedItems[0].SubItems[1].Text;
            }
            set
            {
                // Selects the first row whose path equals the value; with no match, the selection
                // is left unchanged.
                foreach (ListViewItem item in lstDataFolders.Items)
                {
                    if (item.SubItems[1].Text == value)
                    {
                        item.Selected = true;
                        break;
                    }
                }
            }
        }

        private void Sage300CREDataFolderSelector_Resize(object sender, EventArgs e)
        {
            zzPlaceControls();
        }

        private void zzPlaceControls()
        {
            // A 730x355 control with a 100x100 icon puts the icon at (315, 127).
            var location = new Point((Width - waitIcon1.Width) / 2, (Height - waitIcon1.Height) / 2);
            waitIcon1.Location = location;

            // The folder column fills the remaining width; with a 293-wide name column, 1-pixel
            // borders and a 17-pixel scrollbar, 730 - 293 - 2 - 17 = 418.
            colFolder.Width = lstDataFolders.Width - colName.Width - SystemInformation.BorderSize.Width * 2 - SystemInformation.VerticalScrollBarWidth;
        }
    }
}
