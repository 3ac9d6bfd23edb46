using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Controls
{
    /// <summary>
    /// Edits how one kind of commitment is created and numbered. The numbering fields apply only
    /// while ids are system generated and not assigned by Purchasing.
    /// </summary>
    public partial class CommitmentOptions : UserControl
    {
        private bool mSystemGeneratedId = false;

        public CommitmentOptions()
        {
            InitializeComponent();
            zzEnableControls();
        }

        [DefaultValue(true)]
        public bool AutoCommit
        {
            get { return chkAutoCommit.Checked; }
            set { chkAutoCommit.Checked = value; }
        }

        [DefaultValue(true)]
        public bool CombineItems
        {
            get { return chkCombineItems.Checked; }
            set { chkCombineItems.Checked = value; }
        }

        [DefaultValue(true)]
        public bool AssignedByPurchasing
        {
            get { return chkAssignedByPurchasing.Checked; }
            set { chkAssignedByPurchasing.Checked = value; }
        }

        [DefaultValue(false)]
        public bool SystemGeneratedId
        {
            get { return mSystemGeneratedId; }
            set
            {
                mSystemGeneratedId = value;
                zzEnableControls();
            }
        }

        [DefaultValue("")]
        public string Prefix
        {
            get { return txtPrefix.Text; }
            set { txtPrefix.Text = value ?? ""; }
        }

        [DefaultValue(4)]
        public int Digits
        {
            get { return (int)numDigits.Value; }
            set { numDigits.Value = Math.Max(numDigits.Minimum, Math.Min(numDigits.Maximum, value)); }
        }

        [DefaultValue(1L)]
        public long NextNumber
        {
            get { return (long)numNextNumber.Value; }
            set { numNextNumber.Value = Math.Max(numNextNumber.Minimum, Math.Min(numNextNumber.Maximum, value)); }
        }

        private void chkAssignedByPurchasing_CheckedChanged(object sender, EventArgs e)
        {
            zzEnableControls();
        }

        private void zzEnableControls()
        {
            grpIds.Enabled = mSystemGeneratedId;
            bool numbered = !chkAssignedByPurchasing.Checked;
            txtPrefix.Enabled = numbered;
            numDigits.Enabled = numbered;
            numNextNumber.Enabled = numbered;
        }
    }
}
