/*
 * Shows a print dialog for a buyout package report. The caller passes a report document and a
 * package id, which may be zero. The user picks a printer and package, adjusts page and printer
 * settings, then previews or prints. The ShowDialog overload here must be used, since it stores
 * the report in mDoc, fills the printer list and shows the package description before the form
 * opens. Each action copies the chosen printer name, and for preview and print the package id,
 * onto mDoc just before use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.WindowsClient;
using BrineTia.Common.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.WindowsClient
{
	public class frmBuyoutPackageReport : FormBase
	{
		#region "Properties"

		/// <summary>
		/// Null until ShowDialog is called; every button handler depends on it.
		/// </summary>
		private BuyoutPackageReport mDoc;
		#endregion

		#region "Windows Form Designer generated code"

		/// <summary>
		/// Zero means no package is chosen; preview and print refuse to run until it is set.
		/// </summary>
		private long mBuyoutPackageId;
		private System.Windows.Forms.GroupBox grpPrintOptions;
		private System.Windows.Forms.Button cmdPreview;
		private System.Windows.Forms.Button cmdPrinterSettings;
		private System.Windows.Forms.Button cmdPageSetup;
		private System.Windows.Forms.Label lblPrinter;
		private System.Windows.Forms.ComboBox ddlPrinter;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdPrint;
		private System.Windows.Forms.Label lblBuyoutPackage;
		private BrineTia.Common.WindowsClient.CustomControls.EllipsesBox txtBuyoutPackage;
		private System.Windows.Forms.PageSetupDialog pageSetupDialog1;
		private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
		/// <summary>
		/// With a null output buffer and mode 0 this returns the DEVMODE size the printer needs;
		/// mode 14 (in buffer, prompt, out buffer) shows the driver's properties dialog and writes
		/// the edited DEVMODE out.
		/// </summary>
		[DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, 
			[MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
					IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

		[DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
		private static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
		private static extern bool GlobalFree(IntPtr hMem);


		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components = null;

		public frmBuyoutPackageReport()
		{
			InitializeComponent();
		}
		
		public DialogResult ShowDialog(IWin32Window parent, BuyoutPackageReport report, long buyoutPackageId)
		{
			this.Text = report.DocumentTitle;
			mDoc = report;
            zzInitPrinterList();
            mBuyoutPackageId = buyoutPackageId;
            zzShowBuyoutPackageDesc();
			base.ShowDialog(parent);
			return base.DialogResult;
		}

		private void zzInitPrinterList()
		{

			try
			{
				ddlPrinter.Items.Clear();
				foreach (string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
					ddlPrinter.Items.Add(printer);
				// The list is sorted before the default printer is looked up; with no printers
				// installed nothing is selected, and the printer name copied later is empty.
				ddlPrinter.Sorted = true;

				if (ddlPrinter.Items.Count == 0)
					return;

				System.Drawing.Printing.PrinterSettings ps = new System.Drawing.Printing.PrinterSettings();
				// If the default printer's name is not in the list, idx is -1 and the first
				// printer is selected instead.
				int idx = ddlPrinter.FindStringExact(ps.PrinterName);
				ddlPrinter.SelectedIndex = idx >= 0 ? idx : 0;
			}
			catch (Exception exc)
			{
				Messaging.HandleUnexpected(exc, this);
			}
		}

		private void cmdPageSetup_Click(System.Object sender, System.EventArgs e)
		{
			try
			{
                // The printer name is copied first so the page settings handed to the dialog
                // belong to the selected printer.
                mDoc.PrinterSettings.PrinterName = ddlPrinter.Text;

				pageSetupDialog1.PageSettings = mDoc.DefaultPageSettings;
				pageSetupDialog1.ShowDialog(this);
			}
			catch (Exception exc)
			{
				Messaging.HandleUnexpected(exc, this);
			}
		}

		private void cmdPrinterSettings_Click(System.Object sender, System.EventArgs e)
		{
			try
			{
                mDoc.PrinterSettings.PrinterName = ddlPrinter.Text;

                zzOpenPrinterPropertiesDialog(mDoc.PrinterSettings, this);
			}
			catch (Exception exc)
			{
				Messaging.HandleUnexpected(exc, this);
			}
		}

		public void zzOpenPrinterPropertiesDialog( System.Drawing.Printing.PrinterSettings printerSettings, System.Windows.Forms.Form owner)
		{

			try
			{
              // GetHdevmode returns a global DEVMODE copy that this method frees itself; locking
              // it gives the pointer DocumentProperties reads as input.
              IntPtr hDevMode = printerSettings.GetHdevmode();
              IntPtr pDevMode = GlobalLock(hDevMode);
              int sizeNeeded = DocumentProperties(owner.Handle, System.IntPtr.Zero, printerSettings.PrinterName, System.IntPtr.Zero, pDevMode, 0);
              // The output buffer is sized from the first call, so any driver data after the
              // public DEVMODE fields fits.
              IntPtr devModeData = Marshal.AllocHGlobal(sizeNeeded);
              int result = DocumentProperties(owner.Handle, System.IntPtr.Zero, printerSettings.PrinterName, devModeData, pDevMode, 14);
              GlobalUnlock(hDevMode);
              // DocumentProperties returns IDOK, which equals DialogResult.OK's value of 1, when
              // the user accepts; on cancel nothing is applied, but both buffers are still freed.
              if (result == (int)DialogResult.OK)
              {
                  // The edited DEVMODE goes to the default page settings too, so paper and
                  // orientation picked in the driver dialog reach the page layout.
                  printerSettings.SetHdevmode(devModeData);
                  printerSettings.DefaultPageSettings.SetHdevmode(devModeData);
              }
              GlobalFree(hDevMode);
              Marshal.FreeHGlobal(devModeData);
			}
			catch ( Exception exc)
			{
				Messaging.HandleUnexpected(exc, this);
			}
		}

		private void cmdPreview_Click(System.Object sender, System.EventArgs e)
		{
			try
			{

                if (mBuyoutPackageId == 0)
                {
                    Messaging.Alert(this, "Please select a Buyout Package.", "Required Entry");
                    return;
                }

                mDoc.BuyoutPackageId = mBuyoutPackageId;
                mDoc.PrinterSettings.PrinterName = ddlPrinter.Text;
                
				printPreviewDialog1.Document = mDoc;
				// center the window on the screen
				// get the current screen
				Screen cs = Screen.FromRectangle(this.RectangleToScreen(this.ClientRectangle));

				//// we will set the size of the window to 100 pixels smaller than
				//// the current work area, so that we will get the title bar and
				//// a little boarder around the window
				printPreviewDialog1.Size = new Size(cs.WorkingArea.Width - 100, cs.WorkingArea.Height - 100);
                // Zoom 1.0 shows pages at full size; for a 1920 by 1040 working area the preview
                // is 1820 by 940, placed at (50, 50).
                printPreviewDialog1.PrintPreviewControl.Zoom = 1.0;

				// set the window location to center of current screen

				printPreviewDialog1.DesktopLocation = new Point((cs.WorkingArea.Width - printPreviewDialog1.Width) / 2, (cs.WorkingArea.Height - printPreviewDialog1.Height) / 2);

				printPreviewDialog1.ShowDialog(this);
			}
			catch (Exception exc)
			{
				Messaging.HandleUnexpected(exc, this);
			}
		}

		private void cmdPrint_Click(System.Object sender, System.EventArgs e)
		{
			try
			{

                if (mBuyoutPackageId == 0)
                {
                    Messaging.Alert(this, "Please select a Buyout Package.", "Required Entry");
                    return;
                }

                mDoc.BuyoutPackageId = mBuyoutPackageId;
                this.Cursor = Cursors.WaitCursor;
                mDoc.PrinterSettings.PrinterName = ddlPrinter.Text;
                // Print runs synchronously, and this handler closes the form once the job ends.
                mDoc.EndPrint += MDoc_EndPrint;
                // A preview before, in this dialog, leaves Mono's preview controller on the document.
                mDoc.PrintController = new System.Drawing.Printing.StandardPrintController();
                mDoc.Print();
			}
			catch (Exception exc)
			{
				// Unlike the other handlers, errors here are logged and rethrown rather than shown
				// to the user.
				throw Logging.LogException(exc);
			}
		}

        private void MDoc_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            this.Close();
        }

        private void txtBuyoutPackage_ButtonClick(object sender, EventArgs e)
        {
            // The selection form works on a copy, so cancelling leaves the current package and its
            // description unchanged.
            long buyoutPackageId = mBuyoutPackageId;
            frmSelectBuyoutPackage form = new frmSelectBuyoutPackage();
            if (form.ShowDialog(this, ref buyoutPackageId, false) == System.Windows.Forms.DialogResult.OK)
            {
                this.mBuyoutPackageId = buyoutPackageId;
                this.zzShowBuyoutPackageDesc();
            }

        }
        private void zzShowBuyoutPackageDesc()
        {
            if (mBuyoutPackageId == 0)
                this.txtBuyoutPackage.Text = "";
            else
            {
                // A null result from SafeRead clears the box, the same as an id of zero.
                BuyOutPackage bp = Program.BuyOutApp.CurrentDatabase.BuyOutPackages.SafeRead(mBuyoutPackageId);
                if (bp == null)
                    this.txtBuyoutPackage.Text = "";
                else
                    this.txtBuyoutPackage.Text = bp.Description;
            }

        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The Print button is the accept button and Cancel closes with DialogResult.Cancel. The
        /// printer list is drop-down only, and the package box is read-only, so a package can be
        /// chosen only through its ellipsis button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBuyoutPackageReport));
            this.grpPrintOptions = new System.Windows.Forms.GroupBox();
            this.cmdPreview = new System.Windows.Forms.Button();
            this.cmdPrinterSettings = new System.Windows.Forms.Button();
            this.cmdPageSetup = new System.Windows.Forms.Button();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.ddlPrinter = new System.Windows.Forms.ComboBox();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdPrint = new System.Windows.Forms.Button();
            this.lblBuyoutPackage = new System.Windows.Forms.Label();
            this.txtBuyoutPackage = new BrineTia.Common.WindowsClient.CustomControls.EllipsesBox();
            this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
            this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
            this.grpPrintOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpPrintOptions
            // 
            this.grpPrintOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPrintOptions.Controls.Add(this.cmdPreview);
            this.grpPrintOptions.Controls.Add(this.cmdPrinterSettings);
            this.grpPrintOptions.Controls.Add(this.cmdPageSetup);
            this.grpPrintOptions.Controls.Add(this.lblPrinter);
            this.grpPrintOptions.Controls.Add(this.ddlPrinter);
            this.grpPrintOptions.Location = new System.Drawing.Point(21, 67);
            this.grpPrintOptions.Name = "grpPrintOptions";
            this.grpPrintOptions.Size = new System.Drawing.Size(310, 192);
            this.grpPrintOptions.TabIndex = 7;
            this.grpPrintOptions.TabStop = false;
            this.grpPrintOptions.Text = "Print Options";
            // 
            // cmdPreview
            // 
            this.cmdPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPreview.Location = new System.Drawing.Point(192, 138);
            this.cmdPreview.Name = "cmdPreview";
            this.cmdPreview.Size = new System.Drawing.Size(100, 30);
            this.cmdPreview.TabIndex = 4;
            this.cmdPreview.Text = "Preview";
            this.cmdPreview.UseVisualStyleBackColor = true;
            this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
            // 
            // cmdPrinterSettings
            // 
            this.cmdPrinterSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPrinterSettings.Location = new System.Drawing.Point(192, 102);
            this.cmdPrinterSettings.Name = "cmdPrinterSettings";
            this.cmdPrinterSettings.Size = new System.Drawing.Size(100, 30);
            this.cmdPrinterSettings.TabIndex = 3;
            this.cmdPrinterSettings.Text = "Printer Settings";
            this.cmdPrinterSettings.UseVisualStyleBackColor = true;
            this.cmdPrinterSettings.Click += new System.EventHandler(this.cmdPrinterSettings_Click);
            // 
            // cmdPageSetup
            // 
            this.cmdPageSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPageSetup.Location = new System.Drawing.Point(192, 66);
            this.cmdPageSetup.Name = "cmdPageSetup";
            this.cmdPageSetup.Size = new System.Drawing.Size(100, 30);
            this.cmdPageSetup.TabIndex = 2;
            this.cmdPageSetup.Text = "Page Setup";
            this.cmdPageSetup.UseVisualStyleBackColor = true;
            this.cmdPageSetup.Click += new System.EventHandler(this.cmdPageSetup_Click);
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Location = new System.Drawing.Point(13, 23);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new System.Drawing.Size(37, 13);
            this.lblPrinter.TabIndex = 1;
            this.lblPrinter.Text = "Printer";
            // 
            // ddlPrinter
            // 
            this.ddlPrinter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlPrinter.FormattingEnabled = true;
            this.ddlPrinter.Location = new System.Drawing.Point(16, 39);
            this.ddlPrinter.Name = "ddlPrinter";
            this.ddlPrinter.Size = new System.Drawing.Size(276, 21);
            this.ddlPrinter.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(231, 279);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 30);
            this.cmdCancel.TabIndex = 10;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdPrint
            // 
            this.cmdPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPrint.Location = new System.Drawing.Point(125, 279);
            this.cmdPrint.Name = "cmdPrint";
            this.cmdPrint.Size = new System.Drawing.Size(100, 30);
            this.cmdPrint.TabIndex = 9;
            this.cmdPrint.Text = "Print";
            this.cmdPrint.UseVisualStyleBackColor = true;
            this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
            // 
            // lblBuyoutPackage
            // 
            this.lblBuyoutPackage.AutoSize = true;
            this.lblBuyoutPackage.Location = new System.Drawing.Point(18, 15);
            this.lblBuyoutPackage.Name = "lblBuyoutPackage";
            this.lblBuyoutPackage.Size = new System.Drawing.Size(86, 13);
            this.lblBuyoutPackage.TabIndex = 11;
            this.lblBuyoutPackage.Text = "Buyout Package";
            // 
            // txtBuyoutPackage
            // 
            this.txtBuyoutPackage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBuyoutPackage.ButtonEnabled = true;
            this.txtBuyoutPackage.ButtonVisible = true;
            this.txtBuyoutPackage.Location = new System.Drawing.Point(21, 31);
            this.txtBuyoutPackage.MaximumSize = new System.Drawing.Size(10000, 20);
            this.txtBuyoutPackage.MinimumSize = new System.Drawing.Size(100, 20);
            this.txtBuyoutPackage.Name = "txtBuyoutPackage";
            this.txtBuyoutPackage.ReadOnly = true;
            this.txtBuyoutPackage.Size = new System.Drawing.Size(310, 20);
            this.txtBuyoutPackage.TabIndex = 12;
            this.txtBuyoutPackage.ButtonClick += new System.EventHandler(this.txtBuyoutPackage_ButtonClick);
            // 
            // pageSetupDialog1
            // 
            this.pageSetupDialog1.AllowPrinter = false;
            // 
            // printPreviewDialog1
            // 
            this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.Visible = false;
            // 
            // frmBuyoutPackageReport
            // 
            this.AcceptButton = this.cmdPrint;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(349, 327);
            this.Controls.Add(this.txtBuyoutPackage);
            this.Controls.Add(this.lblBuyoutPackage);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdPrint);
            this.Controls.Add(this.grpPrintOptions);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(365, 365);
            this.Name = "frmBuyoutPackageReport";
            this.Padding = new System.Windows.Forms.Padding(15);
            this.PersistLocation = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BuyoutPackageReport";
            this.grpPrintOptions.ResumeLayout(false);
            this.grpPrintOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }

}
