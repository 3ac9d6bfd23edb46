/*
 * Edits the settings of a NoOperationsSystem instance in a modal dialog. ShowDialog keeps the
 * instance and copies its values into the General tab and the two commitment option tabs. After an
 * OK close it copies the controls back onto the same instance. On OK, FormClosing runs the input
 * checks and keeps the dialog open if they fail, so values are only written back after validation
 * passes.
 */
using System;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;
using BrineTia.BuyOut.PlugIns;
using BrineTia.BuyOut.PlugIns.WindowsClient.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
    public partial class frmConfigure : FormBase
    {
        private NoOperationsSystem mNoERP;

        public frmConfigure()
        {
            InitializeComponent();


        }

        public DialogResult ShowDialog(IWin32Window parent, NoOperationsSystem erpSys)
        {
            string strExample = erpSys.GetExampleJob();

            mNoERP = erpSys;

            // The controls must be filled before the dialog is shown; setting cbSystemIds here can
            // raise cbSystemIds_CheckedChanged.
            zzCopyPropertiesToUI();

            ShowDialog(parent);

            if (DialogResult == DialogResult.OK)
            {
                // Values are written back only on OK; Cancel leaves the settings object untouched.
                zzCopyUIToProperties();


            }

            return DialogResult;
        }

        /// <summary>
        /// Mirrors the checkbox into both commitment tabs. The event fires only when Checked
        /// actually changes, so loading a false value onto an unchecked box leaves the tabs at
        /// their designer default.
        /// </summary>
        private void cbSystemIds_CheckedChanged(object sender, EventArgs e)
        {
            ctlSubcontractOptions.SystemGeneratedId = cbSystemIds.Checked;
            ctlPurchaseOrderOptions.SystemGeneratedId = cbSystemIds.Checked;
        }

        private void zzCopyPropertiesToUI()
        {
            cbSystemIds.Checked = mNoERP.SystemAssignedCommitmentIds;
            txtOutputFolder.Text = mNoERP.OutputFolder;
            txtOutputTemplate.Text = mNoERP.OutputTemplate;

            zzCopyPropertiesToUIEx(mNoERP.SubcontractOptions, ctlSubcontractOptions);
            zzCopyPropertiesToUIEx(mNoERP.PurchaseOrderOptions, ctlPurchaseOrderOptions);
        }
        /// <summary>
        /// Copies one options object into its tab control. The names differ between the two sides:
        /// DigitsInSequence goes to Digits, and AssignedByDestination goes to AssignedByPurchasing.
        /// Any failure is logged and the result of LogException is thrown.
        /// </summary>
        private void zzCopyPropertiesToUIEx(CommitmentOptions data, BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctl)
        {
            try
            {
                ctl.AutoCommit = data.AutoCommit;
                ctl.CombineItems = data.CombineItems;
                ctl.Prefix = data.Prefix;
                ctl.Digits = data.DigitsInSequence;
                ctl.AssignedByPurchasing = data.AssignedByDestination;
                ctl.NextNumber = data.NextNumber;
            }
            catch (Exception e)
            {
                throw Common.Diagnostics.Logging.LogException(e);
            }
        }
        /// <summary>
        /// Writes into the same instance that was passed to ShowDialog; the caller decides whether
        /// to save the settings.
        /// </summary>
        private void zzCopyUIToProperties()
        {
            mNoERP.SystemAssignedCommitmentIds = cbSystemIds.Checked;
            mNoERP.OutputFolder = txtOutputFolder.Text;
            mNoERP.OutputTemplate = txtOutputTemplate.Text;

            zzCopyUIToPropertiesEx(mNoERP.SubcontractOptions, ctlSubcontractOptions);
            zzCopyUIToPropertiesEx(mNoERP.PurchaseOrderOptions, ctlPurchaseOrderOptions);
        }

        /// <summary>
        /// The reverse of zzCopyPropertiesToUIEx, with the same field pairing and no exception
        /// handling.
        /// </summary>
        private void zzCopyUIToPropertiesEx(CommitmentOptions data, BrineTia.BuyOut.PlugIns.WindowsClient.Controls.CommitmentOptions ctl)
        {
            data.AutoCommit = ctl.AutoCommit;
            data.CombineItems = ctl.CombineItems;
            data.Prefix = ctl.Prefix;
            data.DigitsInSequence = ctl.Digits;
            data.AssignedByDestination = (ctl.AssignedByPurchasing);
            data.NextNumber = (ctl.NextNumber);
        }

        private void txtOutputFolder_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                string strFind = txtOutputFolder.Text;
                // Starts the browser at the folder currently typed; a cancelled browse keeps the
                // existing text.
                folderBrowserDialog1.SelectedPath = strFind;

                if (folderBrowserDialog1.ShowDialog(this) != DialogResult.OK) return;

                txtOutputFolder.Text = folderBrowserDialog1.SelectedPath;
            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, this);
            }
        }

        private void txtOutputTemplate_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                string strFind = txtOutputTemplate.Text;
                // Only a non-blank path sets InitialDirectory; a path the Path class rejects ends
                // up in HandleUnexpected.
                if (strFind.Trim() != "") openFileDialog1.InitialDirectory = System.IO.Path.GetDirectoryName(strFind);
                openFileDialog1.FileName = strFind;

                if (openFileDialog1.ShowDialog(this) != DialogResult.OK) return;

                txtOutputTemplate.Text = openFileDialog1.FileName;
            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, this);
            }
        }

        private void frmConfigure_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Validation runs only for closes started by the user or by the dialog buttons;
                // other close reasons pass straight through.
                if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None) return;

                // Setting e.Cancel keeps the form open so the user can correct the field that
                // zzValidInput focused.
                if (DialogResult == DialogResult.OK) e.Cancel = !zzValidInput();


            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, this);
            }

        }

        /// <summary>
        /// Checks the fields in order, and the first failure selects the General tab, focuses the
        /// field, alerts and returns false. A non-blank output folder must exist. A blank output
        /// folder is rejected when system IDs are checked and either tab has AssignedByPurchasing
        /// false. For example, subcontracts true and purchase orders false triggers the alert. A
        /// non-blank template file must exist.
        /// </summary>
        private bool zzValidInput()
        {

            if (txtOutputFolder.Text.Trim() != "")
            {
                if (System.IO.Directory.Exists(txtOutputFolder.Text) == false)
                {

                    tabControl1.SelectedTab = ctlGeneralOptions;
                    txtOutputFolder.Focus();
                    Messaging.Alert(this, "Invalid output folder.", "Output Folder");
                    return false;
                }
            }
            else
            {
                if (cbSystemIds.Checked == true && (ctlSubcontractOptions.AssignedByPurchasing == false || ctlPurchaseOrderOptions.AssignedByPurchasing == false))
                {
                    tabControl1.SelectedTab = ctlGeneralOptions;
                    txtOutputFolder.Focus();
                    Messaging.Alert(this, "Output Folder must be specified in order to use automatically assigned Commitment Ids.", "Output Folder");
                    return false;
                }
            }

            if (txtOutputTemplate.Text.Trim() != "")
            {
                if (System.IO.File.Exists(txtOutputTemplate.Text) == false)
                {

                    tabControl1.SelectedTab = ctlGeneralOptions;
                    txtOutputTemplate.Focus();
                    Messaging.Alert(this, "Invaild output template.", "Output Template");
                    return false;
                }
            }

            return true;

        }


    }
}
