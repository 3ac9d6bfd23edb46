using System;
using System.Windows.Forms;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Controls
{
	/// <summary>
	/// Edits how one kind of commitment is numbered when ids are system assigned: by Sage 100
	/// Contractor, or as prefix, job number, separator and a sequence of so many digits.
	/// </summary>
	public partial class CommitmentOptions : UserControl
	{
		public CommitmentOptions()
		{
			InitializeComponent();
		}

		public void ReadOptions(BrineTia.BuyOut.PlugIns.CommitmentOptions options)
		{
			chkSageAssignedIds.Checked = options.SageAssignedIds;
			chkCombineItems.Checked = options.CombineItems;
			chkIncludeJobNumber.Checked = options.IncludeJobNumber;
			txtPrefix.Text = options.Prefix;
			numDigits.Value = Math.Max(numDigits.Minimum, Math.Min(numDigits.Maximum, options.DigitsInSequence));
			txtSeparator.Text = options.SeparatorChar;
			zzEnableControls();
		}

		public void WriteOptions(BrineTia.BuyOut.PlugIns.CommitmentOptions options)
		{
			options.SageAssignedIds = chkSageAssignedIds.Checked;
			options.CombineItems = chkCombineItems.Checked;
			options.IncludeJobNumber = chkIncludeJobNumber.Checked;
			options.Prefix = txtPrefix.Text.Trim();
			options.DigitsInSequence = (int)numDigits.Value;
			options.SeparatorChar = txtSeparator.Text;
		}

		private void chkSageAssignedIds_CheckedChanged(object sender, EventArgs e)
		{
			zzEnableControls();
		}

		/// <summary>
		/// The numbering fields apply only while the plug-in builds the number.
		/// </summary>
		private void zzEnableControls()
		{
			grpNumbering.Enabled = !chkSageAssignedIds.Checked;
		}
	}
}
