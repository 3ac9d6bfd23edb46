/*
 * Base for modal OK/Cancel dialogs. ShowDialog fills the controls through zzCopyDataToUI, shows
 * the form, and runs zzCopyUIToData only when the result is OK. An OK close is cancelled unless
 * zzIsValid returns true, so subclasses override these hooks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BrineTia.Common.WindowsClient
{
	public partial class DialogBase : FormBase
	{
		public DialogBase()
		{
			InitializeComponent();
		}

		public virtual System.Windows.Forms.DialogResult ShowDialog(IWin32Window parent)
		{
			zzCopyDataToUI();
			base.ShowDialog(parent);
			// Cancel, or closing the window, leaves the data untouched.
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
				zzCopyUIToData();
			return DialogResult;
		}
		protected virtual void zzCopyDataToUI()
		{
		}
		protected virtual void zzCopyUIToData()
		{
		}

		private void frmNewBuyOutPackage_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try
			{
				// Closes started elsewhere, such as by the owner or by application exit, skip
				// validation.
				if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
					return;
				if (DialogResult == System.Windows.Forms.DialogResult.OK)
					e.Cancel = !zzIsValid();
				return;
			}
			catch (System.Exception ex)
			{
				// The close then goes ahead, since e.Cancel stays unset.
				BrineTia.Common.WindowsClient.Messaging.HandleUnexpected(ex, ParentForm);
				return;
			}
		}

		protected virtual bool zzIsValid()
		{
			return false;
		}

		private void DialogBase_Load(object sender, EventArgs e)
		{
		}

		private void button1_Click(object sender, EventArgs e)
		{
		}

		private void DialogBase_Resize(object sender, EventArgs e)
		{
			cmdOK.Location = new Point(this.ClientSize.Width - cmdOK.Width - cmdCancel.Width - 20, this.ClientSize.Height - cmdOK.Height - 12);
			cmdCancel.Location = new Point(cmdOK.Left + cmdOK.Width + 8, cmdOK.Top);
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// FormBase's InitializeComponent sizes the form before the buttons exist.
			if (cmdOK == null)
				return;
			// With the default 426x298 client area and 128x46 buttons, OK lands at (150, 240) and
			// Cancel at (286, 240), 12 pixels from the right and bottom edges.
			cmdOK.Location = new Point(this.ClientSize.Width - cmdOK.Width - cmdCancel.Width - 20, this.ClientSize.Height - cmdOK.Height - 12);
			cmdCancel.Location = new Point(cmdOK.Left + cmdOK.Width + 8, cmdOK.Top);
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Forces one placement pass once the dialog is on screen.
			OnResize(new EventArgs());
		}

	}
}
