using System;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	/// <summary>
	/// Edits the settings of the Sage 100 Contractor plug-in: whether commitment ids are system
	/// assigned, and how subcontracts and purchase orders are numbered then. OK writes them into
	/// the plug-in's settings; the caller saves them.
	/// </summary>
	public partial class frmConfigure : DialogBase
	{
		private Sage100Contractor mSage100Contractor;

		public frmConfigure()
		{
			InitializeComponent();
		}

		public DialogResult ShowDialog(IWin32Window parent, Sage100Contractor sage100Contractor)
		{
			mSage100Contractor = sage100Contractor;
			return ShowDialog(parent);
		}

		protected override void zzCopyDataToUI()
		{
			chkSystemIds.Checked = mSage100Contractor.SystemAssignedCommitmentIds;
			ctlSubcontractOptions.ReadOptions(mSage100Contractor.SubcontractOptions);
			ctlPurchaseOrderOptions.ReadOptions(mSage100Contractor.PurchaseOrderOptions);
			zzEnableControls();
		}

		protected override void zzCopyUIToData()
		{
			mSage100Contractor.SystemAssignedCommitmentIds = chkSystemIds.Checked;
			ctlSubcontractOptions.WriteOptions(mSage100Contractor.SubcontractOptions);
			ctlPurchaseOrderOptions.WriteOptions(mSage100Contractor.PurchaseOrderOptions);
		}

		protected override bool zzIsValid()
		{
			return true;
		}

		private void chkSystemIds_CheckedChanged(object sender, EventArgs e)
		{
			zzEnableControls();
		}

		/// <summary>
		/// The numbering options apply only to system assigned ids; otherwise the user enters each
		/// commitment id.
		/// </summary>
		private void zzEnableControls()
		{
			ctlSubcontractOptions.Enabled = chkSystemIds.Checked;
			ctlPurchaseOrderOptions.Enabled = chkSystemIds.Checked;
		}
	}
}
