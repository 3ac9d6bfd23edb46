/*
 * Shows a SendOptionsModel in a WinForms panel and edits it: the delivery method (print/fax,
 * email, or email with an Excel workbook), the printer with its page and driver settings, the
 * email addresses, and the attachment files. Assigning Options fills the controls from the model.
 * After that, each control's event handler writes changes straight back into that same model
 * object, so the UI and the model share one state and are never copied at a save point. A change
 * of method switches which of the two overlapping option groups is visible and raises
 * SendMethodChanged. The Preview button only raises PreviewClicked for the host to handle.
 * ValidateOptions runs the model's own validation and turns a failure into focus and an alert on
 * the matching address box, while driver settings go through the Win32 DocumentProperties dialog
 * using unmanaged DEVMODE buffers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient.CustomControls {

  /// <summary>Manages default print/email selection and printer and email settings.</summary>
  public class SendQuoteOptions : UserControl {

    //******************************************************************************
    #region  Module Variables
    //******************************************************************************

    private SendOptionsModel mSendOptions;

    //******************************************************************************
    #endregion

    //******************************************************************************
    #region  Events
    //******************************************************************************

    /// <summary>Notifies the form that a modification has been made.</summary>
    public event EventHandler SendMethodChanged;
    /// <summary>
    /// Copying the delegate first keeps a handler removed between the null check and the call from
    /// causing a null reference. A subscriber's exception is logged and not passed back into the
    /// control's own event handler.
    /// </summary>
    protected virtual void OnSendMethodChanged() {
      EventHandler ev = SendMethodChanged;
      try {
        if (ev != null) ev(this, new EventArgs());
      }
      catch (Exception exp) {
        Logging.LogEventException(exp, "SendMethodChanged", ev);
      }
    }

    //------------------------------------------------------------------------------
    /// <summary>Launches preview window.</summary>
    public event EventHandler PreviewClicked;
    /// <summary>
    /// This follows the same guarded pattern as OnSendMethodChanged. An exception from a preview
    /// handler is logged and does not propagate into cmdPreview_Click.
    /// </summary>
    protected virtual void OnPreviewClicked() {
      EventHandler ev = PreviewClicked;
      try {
        if (ev != null) ev(this, new EventArgs());
      }
      catch (Exception exp) {
        Logging.LogEventException(exp, "PreviewClicked", ev);
      }
    }

    //******************************************************************************
    #endregion

    //------------------------------------------------------------------------------
    private System.ComponentModel.IContainer components = null;

    //------------------------------------------------------------------------------
    public SendQuoteOptions() {
      // This builds and wires the controls while mSendOptions is still null. The handlers that
      // write to the model expect Options to be assigned before the user edits anything.
      InitializeComponent();
    }

    //------------------------------------------------------------------------------
    /// <summary>Gets the or sets the send options to display.</summary>
    public SendOptionsModel Options {
      get { return mSendOptions; }
      set {
        mSendOptions = value;
        // Assigning options rebuilds the whole panel. Control events raised during the rebuild
        // write back into this same model.
        zzCopyValuesToUI();
      }
    }

    //------------------------------------------------------------------------------
    /// <summary>Copy the current values to the UI form.</summary>
    private void zzCopyValuesToUI() {
      // Filling the list selects the default printer, and its change handler writes that into the
      // document, so the saved printer is kept first.
      string printerName = mSendOptions?.Document?.PrinterSettings.PrinterName;
      // initialize printer list
      zzInitPrinterList();
      // The printer list is filled even when no options are set.
      if (mSendOptions == null) return;
      // set method of delivery
      switch (mSendOptions.Method) {
        // A Method value outside these three cases leaves the radio buttons as they are, and
        // zzSendMethodUpdated below then overwrites Method from the controls. Each Checked
        // assignment that changes state also runs zzSendMethodUpdated through its event while the
        // other control is not yet set. Method can therefore pass through an intermediate value
        // during a load, and SendMethodChanged can fire more than once.
        case SendMethodEnum.SendViaPrintOrFax:
          rbPrint.Checked = true;
          break;
        case SendMethodEnum.SendViaEmail:
          rbEmail.Checked = true;
          cbSendAsExcel.Checked = false;
          break;
        case SendMethodEnum.SendViaEmailAsExcel:
          rbEmail.Checked = true;
          cbSendAsExcel.Checked = true;
          break;
      }
      // Setting Checked raises no event when the button is already checked, so the update is run
      // directly. That makes Method and the group visibility always match the controls after a
      // load.
      zzSendMethodUpdated();
      // email options
      txtFromEmail.Text = mSendOptions.FromAddress;
      // Assigning Text raises TextChanged only when the text differs. Its handler then copies the
      // box's text back into the model.
      txtCcEmail.Text = mSendOptions.CcAddress;
      txtBccEmail.Text = mSendOptions.BccAddress;
      // attachments kept in the options from an earlier send
      lvAttachments.Items.Clear();
      // zzAddFile calls AddAttachment on the model while this loop reads the model's list. The
      // loop walks an array copied first, so any change AddAttachment makes to that list cannot
      // disturb the enumeration.
      foreach (string fileName in mSendOptions.Attachments.ToArray()) zzAddFile(fileName);
      // printer options
      int pos = ddlPrinter.FindStringExact(printerName);
      // If the saved printer is no longer installed, pos is -1. The system default picked by
      // zzInitPrinterList then stays, and the change handler has already written it into the
      // document. When the saved name is found, setting the index runs that handler again, which
      // puts the saved name back.
      if (pos >= 0) ddlPrinter.SelectedIndex = pos;
    }

    //------------------------------------------------------------------------------
    /// <summary>Initiallaizes list of installed printers.</summary>
    private void zzInitPrinterList() {
      try {
        ddlPrinter.Items.Clear();
        // Each installed printer name is added as a plain string, and its position only means
        // something after sorting.
        foreach (string printer in PrinterSettings.InstalledPrinters)
          ddlPrinter.Items.Add(printer);
        // The list is sorted before the default printer is looked up, so the index found matches
        // the sorted order.
        ddlPrinter.Sorted = true;
        // If no printers are installed, nothing is selected.
        if (ddlPrinter.Items.Count == 0) return;
        // A new PrinterSettings reports the system default printer.
        int pos = ddlPrinter.FindStringExact(new PrinterSettings().PrinterName);
        // For example, with printers B, A, C installed and C as the default, the sorted list is A,
        // B, C and pos is 2. If the default name is not listed, pos is -1 and the first entry is
        // taken.
        ddlPrinter.SelectedIndex = (pos >= 0) ? pos : 0;
      }
      catch (Exception exp) {
        // A failure here is only logged. The combo keeps whatever entries were added before the
        // error.
        Logging.LogException(exp);
      }
    }

    //------------------------------------------------------------------------------
    /// <summary>Browse for attachment files and attach to email.</summary>
    private void zzAttachFile() {
      // find file to attach
      if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
        // Add the file to the list of attachments
        string fileName = openFileDialog1.FileName;
        // Item keys are full paths, and list view key lookup ignores case. A file picked again is
        // refused, not attached twice.
        if (lvAttachments.Items.ContainsKey(fileName.ToUpper()))
          Messaging.Alert(this, "File is already attached", "Attach File");
        else zzAddFile(fileName);
      }
    }

    //------------------------------------------------------------------------------
    /// <summary>Adds th file to the list of attachments.</summary>
    private void zzAddFile(string fileName) {
      // The key and tag hold the full path, while the text shows only the file name.
      ListViewItem item = lvAttachments.Items.Add(fileName, Path.GetFileName(fileName), 0);
      // zzRemoveFile reads this Tag back to tell the model which attachment to drop.
      item.Tag = fileName;
      item.ToolTipText = fileName;
      item.BackColor = Color.LightGray;
      mSendOptions.AddAttachment(fileName);
    }

    //------------------------------------------------------------------------------
    /// <summary>Removes a file attachment.</summary>
    private void zzRemoveFile() {
      // With nothing selected, the click does nothing. When several items are selected, only the
      // first is removed per click.
      if (lvAttachments.SelectedItems.Count == 0) return;
      // The path is read from the tag before the item is removed, because SelectedItems no longer
      // holds that item afterwards.
      mSendOptions.RemoveAttachment((string)lvAttachments.SelectedItems[0].Tag);
      lvAttachments.SelectedItems[0].Remove();
    }
    //------------------------------------------------------------------------------
    private void cmAddAttachment_Click(object sender, EventArgs e) {
      zzAttachFile();
    }

    //------------------------------------------------------------------------------
    private void cmRemoveAttachment_Click(object sender, EventArgs e) {
      zzRemoveFile();
    }

    //------------------------------------------------------------------------------
    private void rbMethod_CheckChanged(object sender, EventArgs e) {
      zzSendMethodUpdated();
    }

    //------------------------------------------------------------------------------
    /// <summary>Processes a change in the delivery method (window visibility).</summary>
    private void zzSendMethodUpdated() {
      // update collected send option
      if (rbPrint.Checked) mSendOptions.Method = SendMethodEnum.SendViaPrintOrFax;
      else {
        // This handler serves both radio buttons and the check box. If neither radio button is
        // checked, Email is recorded.
        mSendOptions.Method = (rbEmail.Checked && cbSendAsExcel.Checked) ? SendMethodEnum.SendViaEmailAsExcel : SendMethodEnum.SendViaEmail;
      }
      // set visibilaty of different send elements based on selection
      grpEmailOptions.Visible = mSendOptions.Method == SendMethodEnum.SendViaEmail || mSendOptions.Method == SendMethodEnum.SendViaEmailAsExcel;
      // Both groups sit in the same area below the method group, so only one is shown at a time.
      grpPrintOptions.Visible = mSendOptions.Method == SendMethodEnum.SendViaPrintOrFax;
      // Listeners can receive this more than once for one user change, because both radio buttons
      // raise CheckedChanged when the choice moves.
      OnSendMethodChanged();
    }

    //------------------------------------------------------------------------------
    private void txtFromEmail_TextChanged(object sender, EventArgs e) {
      // Each keystroke is copied into the model unchecked. Problems surface only when
      // ValidateOptions calls Validate.
      mSendOptions.FromAddress = txtFromEmail.Text;
    }

    //------------------------------------------------------------------------------
    private void txtCcEmail_TextChanged(object sender, EventArgs e) {
      mSendOptions.CcAddress = txtCcEmail.Text;
    }

    //------------------------------------------------------------------------------
    private void txtBccEmail_TextChanged(object sender, EventArgs e) {
      mSendOptions.BccAddress = txtBccEmail.Text;
    }

    //------------------------------------------------------------------------------
    private void cmdPreview_Click(object sender, EventArgs e) {
      // The control draws no preview itself; whatever subscribes to PreviewClicked does the work.
      OnPreviewClicked();
    }

    //------------------------------------------------------------------------------
    private void cmdPageSetup_Click(object sender, EventArgs e) {
      // The page setup dialog has AllowPrinter set to false, so it offers no printer choice. For
      // that reason the combo's printer is put into the document before the dialog opens.
      try {
        // use the selected printer for page setup
        mSendOptions.Document.PrinterSettings.PrinterName = ddlPrinter.Text;
        // The dialog edits the document's own PageSettings object. Accepted changes land in the
        // document and Cancel leaves it unchanged, so the result of ShowDialog is not needed.
        pageSetupDialog1.PageSettings = mSendOptions.Document.DefaultPageSettings;
        pageSetupDialog1.ShowDialog(this);
      }
      catch (Exception exp) {
        Messaging.HandleUnexpected(exp, this);
      }
    }

    //------------------------------------------------------------------------------
    private void cmdPrinterSettings_Click(object sender, EventArgs e) {
      try {
        // If the control is not on a form, ParentForm is null. Reading owner.Handle then throws
        // inside zzOpenPrinterPropertiesDialog, where the error is reported.
        zzOpenPrinterPropertiesDialog(mSendOptions.Document.PrinterSettings, this.ParentForm);
      }
      catch (Exception exp) {
        Messaging.HandleUnexpected(exp, this);
      }
    }

    //------------------------------------------------------------------------------
    public void zzOpenPrinterPropertiesDialog(System.Drawing.Printing.PrinterSettings printerSettings, Form owner) {
      // The steps run in a fixed order. First a call with mode 0 and no output buffer returns the
      // bytes the driver's DEVMODE needs, which can exceed the public structure because of driver
      // data. Next a buffer of that size is allocated. Then a second call shows the dialog and
      // fills that buffer from the current settings. Finally, on OK, the new DEVMODE is copied
      // into the printer and page settings.
      try {
        // https://support.microsoft.com/en-us/kb/322091
        // Update the handle of memory that contains the DEVMODE.
        IntPtr hDevMode = printerSettings.GetHdevmode();
        // The current DEVMODE stays locked while DocumentProperties reads it and is unlocked only
        // after the dialog closes.
        IntPtr lpDevMode = GlobalLock(hDevMode);
        // Get Buffersize needed
        int sizeNeeded = DocumentProperties(
                       owner.Handle, IntPtr.Zero, printerSettings.PrinterName,
                       IntPtr.Zero, lpDevMode, 0);
        // Allocate memory
        IntPtr hDevModeNew = Marshal.AllocHGlobal(sizeNeeded);
        // Get new DEVMODE
        int result = DocumentProperties(owner.Handle, IntPtr.Zero, printerSettings.PrinterName,
          hDevModeNew, lpDevMode, DM_PROMPT | DM_IN_BUFFER | DM_OUT_BUFFER);
        // Unlock and free memory
        GlobalUnlock(hDevMode);
        // With DM_PROMPT set, DocumentProperties returns IDOK (1) or IDCANCEL (2), the same
        // numbers as DialogResult.OK and DialogResult.Cancel. Cancel, or a negative error result,
        // therefore skips the update.
        if (result == (int)DialogResult.OK)
        {
          // SetHdevmode copies the DEVMODE, so both buffers can be freed below. The handle from
          // GetHdevmode belongs to the caller to free.
          printerSettings.SetHdevmode(hDevModeNew);
          // The page settings take the same DEVMODE, so paper and orientation chosen in the dialog
          // reach them too.
          printerSettings.DefaultPageSettings.SetHdevmode(hDevModeNew);
        }
        // Both handles are freed on both the OK and the Cancel path.
        GlobalFree(hDevMode);
        Marshal.FreeHGlobal(hDevModeNew);
      }
      catch (Exception exp) {
        Messaging.HandleUnexpected(exp, this);
      }
    }

    // DocumentProperties mode flags
    private const int DM_OUT_BUFFER = 2;
    /// <summary>
    /// These flags are OR'ed together as the mode for DocumentProperties.
    /// </summary>
    private const int DM_PROMPT = 4;
    /// <summary>
    /// Combined as used above, DM_PROMPT | DM_IN_BUFFER | DM_OUT_BUFFER is 4 + 8 + 2 = 14. That
    /// means: show the dialog, start from the input DEVMODE, and write the result to the output
    /// buffer.
    /// </summary>
    private const int DM_IN_BUFFER = 8;

    // Used in Windows API call
    [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true,
     ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
    private static extern int DocumentProperties(
        IntPtr hwnd,
        IntPtr hPrinter,
        [MarshalAs(UnmanagedType.LPWStr)]
        string pDeviceName,
        IntPtr pDevModeOutput,
        IntPtr pDevModeInput,
        int fMode);

    /// <summary>
    /// GetHdevmode returns a movable global memory handle. It must be locked to obtain a pointer
    /// that DocumentProperties can read, and released with GlobalFree.
    /// </summary>
    [DllImport("kernel32.dll")]
    private static extern IntPtr GlobalLock(IntPtr hMem);
    [DllImport("kernel32.dll")]
    private static extern bool GlobalUnlock(IntPtr hMem);
    [DllImport("kernel32.dll")]
    private static extern bool GlobalFree(IntPtr hMem);

    //------------------------------------------------------------------------------
    /// <summary>Update printer selected by user.</summary>
    private void ddlPrinter_SelectedIndexChanged(object sender, EventArgs e) {
      // This runs for selections made in code by zzInitPrinterList and zzCopyValuesToUI as well as
      // for the user's, so the document's printer follows the combo.
      mSendOptions.Document.PrinterSettings.PrinterName = ddlPrinter.Text;
    }

    //------------------------------------------------------------------------------
    /// <summary>Gets the list of attachments.</summary>
    public System.Collections.Generic.List<string> Attachments {
      // The model's own list is returned, not a copy. A caller that adds to it changes the model
      // without adding an item to lvAttachments.
      get { return mSendOptions.Attachments; }
    }

    //------------------------------------------------------------------------------
    private void SendQuoteOptions_Load(object sender, EventArgs e) {

    }

    //------------------------------------------------------------------------------
    /// <summary>Validates user specified options and display details on error.</summary>
    public bool ValidateOptions() {
      try {
        // Validate reports a bad field by throwing DataValidationException with the property name.
        mSendOptions.Validate();
        return true;
      }
      catch (DataValidationException exp) {
        // Only the three address fields get focus and an alert. Any other property name still
        // returns false, without a message.
        switch (exp.PropertyName) {
          case "FromAddress":
            txtFromEmail.Focus();
            Messaging.Alert(ParentForm, exp.Message, "From Address");
            break;
          case "CcAddress":
            txtCcEmail.Focus();
            Messaging.Alert(ParentForm, exp.Message, "Cc Address");
            break;
          case "BccAddress":
            txtBccEmail.Focus();
            Messaging.Alert(ParentForm, exp.Message, "Bcc Address");
            break;
        }
        return false;
      }
      catch (Exception exp) {
        // Any other failure, such as Options not yet being assigned, is shown as an unexpected
        // error and also counts as invalid.
        Messaging.HandleUnexpected(exp, this);
        return false;
      }
    }

    //------------------------------------------------------------------------------
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // InitializeComponent never assigns components, so this branch does not run. The child
      // controls are disposed by base.Dispose through the Controls collection.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    //------------------------------------------------------------------------------
    /// <summary>Required method for Designer support - do not modify
    /// the contents of this method with the code editor.</summary>
    private void InitializeComponent() {
      this.grpSendMethod = new System.Windows.Forms.GroupBox();
      this.rbPrint = new System.Windows.Forms.RadioButton();
      this.rbEmail = new System.Windows.Forms.RadioButton();
      this.grpPrintOptions = new System.Windows.Forms.GroupBox();
      this.cmdPreview = new System.Windows.Forms.Button();
      this.cmdPrinterSettings = new System.Windows.Forms.Button();
      this.cmdPageSetup = new System.Windows.Forms.Button();
      this.lblPrinter = new System.Windows.Forms.Label();
      this.ddlPrinter = new System.Windows.Forms.ComboBox();
      this.grpEmailOptions = new System.Windows.Forms.GroupBox();
      this.txtBccEmail = new System.Windows.Forms.TextBox();
      this.txtCcEmail = new System.Windows.Forms.TextBox();
      this.txtFromEmail = new System.Windows.Forms.TextBox();
      this.lblBccEmail = new System.Windows.Forms.Label();
      this.lblCcEmail = new System.Windows.Forms.Label();
      this.lblFromEmail = new System.Windows.Forms.Label();
      this.lvAttachments = new System.Windows.Forms.ListView();
      this.toolStrip2 = new System.Windows.Forms.ToolStrip();
      this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
      this.cmRemoveAttachment = new System.Windows.Forms.ToolStripButton();
      this.cmAddAttachment = new System.Windows.Forms.ToolStripButton();
      this.cbSendAsExcel = new System.Windows.Forms.CheckBox();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
      this.grpSendMethod.SuspendLayout();
      this.grpPrintOptions.SuspendLayout();
      this.grpEmailOptions.SuspendLayout();
      this.toolStrip2.SuspendLayout();
      this.SuspendLayout();
      //
      // grpSendMethod
      //
      this.grpSendMethod.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.grpSendMethod.Controls.Add(this.rbPrint);
      this.grpSendMethod.Controls.Add(this.rbEmail);
      this.grpSendMethod.Location = new System.Drawing.Point(0, 0);
      this.grpSendMethod.Name = "grpSendMethod";
      this.grpSendMethod.Size = new System.Drawing.Size(600, 86);
      this.grpSendMethod.TabIndex = 6;
      this.grpSendMethod.TabStop = false;
      this.grpSendMethod.Text = "Method to Send Documents";
      //
      // rbPrint
      //
      this.rbPrint.AutoSize = true;
      this.rbPrint.Checked = true;
      this.rbPrint.Location = new System.Drawing.Point(16, 28);
      this.rbPrint.Name = "rbPrint";
      this.rbPrint.Size = new System.Drawing.Size(74, 17);
      this.rbPrint.TabIndex = 2;
      this.rbPrint.TabStop = true;
      this.rbPrint.Text = "Print / Fax";
      this.rbPrint.UseVisualStyleBackColor = true;
      this.rbPrint.CheckedChanged += new System.EventHandler(this.rbMethod_CheckChanged);
      //
      // rbEmail
      //
      this.rbEmail.AutoSize = true;
      this.rbEmail.Location = new System.Drawing.Point(16, 51);
      this.rbEmail.Name = "rbEmail";
      this.rbEmail.Size = new System.Drawing.Size(50, 17);
      this.rbEmail.TabIndex = 3;
      this.rbEmail.Text = "Email";
      this.rbEmail.UseVisualStyleBackColor = true;
      this.rbEmail.CheckedChanged += new System.EventHandler(this.rbMethod_CheckChanged);
      //
      // grpPrintOptions
      //
      this.grpPrintOptions.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
      this.grpPrintOptions.Controls.Add(this.cmdPreview);
      this.grpPrintOptions.Controls.Add(this.cmdPrinterSettings);
      this.grpPrintOptions.Controls.Add(this.cmdPageSetup);
      this.grpPrintOptions.Controls.Add(this.lblPrinter);
      this.grpPrintOptions.Controls.Add(this.ddlPrinter);
      this.grpPrintOptions.Location = new System.Drawing.Point(0, 90);
      this.grpPrintOptions.Name = "grpPrintOptions";
      this.grpPrintOptions.Size = new System.Drawing.Size(600, 510);
      this.grpPrintOptions.TabIndex = 7;
      this.grpPrintOptions.TabStop = false;
      this.grpPrintOptions.Text = "Print Options";
      //
      // cmdPreview
      //
      this.cmdPreview.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.cmdPreview.Location = new System.Drawing.Point(482, 138);
      this.cmdPreview.Name = "cmdPreview";
      this.cmdPreview.Size = new System.Drawing.Size(100, 30);
      this.cmdPreview.TabIndex = 4;
      this.cmdPreview.Text = "Preview";
      this.cmdPreview.UseVisualStyleBackColor = true;
      this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
      //
      // cmdPrinterSettings
      //
      this.cmdPrinterSettings.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.cmdPrinterSettings.Location = new System.Drawing.Point(482, 102);
      this.cmdPrinterSettings.Name = "cmdPrinterSettings";
      this.cmdPrinterSettings.Size = new System.Drawing.Size(100, 30);
      this.cmdPrinterSettings.TabIndex = 3;
      this.cmdPrinterSettings.Text = "Printer Settings";
      this.cmdPrinterSettings.UseVisualStyleBackColor = true;
      this.cmdPrinterSettings.Click += new System.EventHandler(this.cmdPrinterSettings_Click);
      //
      // cmdPageSetup
      //
      this.cmdPageSetup.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.cmdPageSetup.Location = new System.Drawing.Point(482, 66);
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
      this.ddlPrinter.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.ddlPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ddlPrinter.FormattingEnabled = true;
      this.ddlPrinter.Location = new System.Drawing.Point(16, 39);
      this.ddlPrinter.Name = "ddlPrinter";
      this.ddlPrinter.Size = new System.Drawing.Size(566, 21);
      this.ddlPrinter.TabIndex = 0;
      this.ddlPrinter.SelectedIndexChanged += new System.EventHandler(this.ddlPrinter_SelectedIndexChanged);
      //
      // grpEmailOptions
      //
      this.grpEmailOptions.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
      this.grpEmailOptions.Controls.Add(this.txtBccEmail);
      this.grpEmailOptions.Controls.Add(this.txtCcEmail);
      this.grpEmailOptions.Controls.Add(this.txtFromEmail);
      this.grpEmailOptions.Controls.Add(this.lblBccEmail);
      this.grpEmailOptions.Controls.Add(this.lblCcEmail);
      this.grpEmailOptions.Controls.Add(this.lblFromEmail);
      this.grpEmailOptions.Controls.Add(this.lvAttachments);
      this.grpEmailOptions.Controls.Add(this.toolStrip2);
      this.grpEmailOptions.Controls.Add(this.cbSendAsExcel);
      this.grpEmailOptions.Location = new System.Drawing.Point(0, 90);
      this.grpEmailOptions.Name = "grpEmailOptions";
      this.grpEmailOptions.Size = new System.Drawing.Size(600, 510);
      this.grpEmailOptions.TabIndex = 12;
      this.grpEmailOptions.TabStop = false;
      this.grpEmailOptions.Text = "Email Options";
      //
      // txtBccEmail
      //
      this.txtBccEmail.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtBccEmail.Location = new System.Drawing.Point(49, 76);
      this.txtBccEmail.Name = "txtBccEmail";
      this.txtBccEmail.Size = new System.Drawing.Size(539, 20);
      this.txtBccEmail.TabIndex = 8;
      this.txtBccEmail.TextChanged += new System.EventHandler(this.txtBccEmail_TextChanged);
      //
      // txtCcEmail
      //
      this.txtCcEmail.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtCcEmail.Location = new System.Drawing.Point(49, 50);
      this.txtCcEmail.Name = "txtCcEmail";
      this.txtCcEmail.Size = new System.Drawing.Size(539, 20);
      this.txtCcEmail.TabIndex = 7;
      this.txtCcEmail.TextChanged += new System.EventHandler(this.txtCcEmail_TextChanged);
      //
      // txtFromEmail
      //
      this.txtFromEmail.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.txtFromEmail.Location = new System.Drawing.Point(49, 24);
      this.txtFromEmail.Name = "txtFromEmail";
      this.txtFromEmail.Size = new System.Drawing.Size(539, 20);
      this.txtFromEmail.TabIndex = 6;
      this.txtFromEmail.TextChanged += new System.EventHandler(this.txtFromEmail_TextChanged);
      //
      // lblBccEmail
      //
      this.lblBccEmail.AutoSize = true;
      this.lblBccEmail.Location = new System.Drawing.Point(17, 80);
      this.lblBccEmail.Name = "lblBccEmail";
      this.lblBccEmail.Size = new System.Drawing.Size(26, 13);
      this.lblBccEmail.TabIndex = 5;
      this.lblBccEmail.Text = "Bcc";
      //
      // lblCcEmail
      //
      this.lblCcEmail.AutoSize = true;
      this.lblCcEmail.Location = new System.Drawing.Point(23, 52);
      this.lblCcEmail.Name = "lblCcEmail";
      this.lblCcEmail.Size = new System.Drawing.Size(20, 13);
      this.lblCcEmail.TabIndex = 4;
      this.lblCcEmail.Text = "Cc";
      //
      // lblFromEmail
      //
      this.lblFromEmail.AutoSize = true;
      this.lblFromEmail.Location = new System.Drawing.Point(13, 28);
      this.lblFromEmail.Name = "lblFromEmail";
      this.lblFromEmail.Size = new System.Drawing.Size(30, 13);
      this.lblFromEmail.TabIndex = 3;
      this.lblFromEmail.Text = "From";
      //
      // lvAttachments
      //
      this.lvAttachments.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.lvAttachments.HideSelection = false;
      this.lvAttachments.Location = new System.Drawing.Point(16, 174);
      this.lvAttachments.Name = "lvAttachments";
      this.lvAttachments.Size = new System.Drawing.Size(572, 320);
      this.lvAttachments.TabIndex = 2;
      this.lvAttachments.UseCompatibleStateImageBehavior = false;
      this.lvAttachments.View = System.Windows.Forms.View.SmallIcon;
      //
      // toolStrip2
      //
      this.toolStrip2.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
      this.toolStrip2.AutoSize = false;
      this.toolStrip2.Dock = System.Windows.Forms.DockStyle.None;
      this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.cmRemoveAttachment,
            this.cmAddAttachment});
      this.toolStrip2.Location = new System.Drawing.Point(16, 145);
      this.toolStrip2.Name = "toolStrip2";
      this.toolStrip2.Size = new System.Drawing.Size(572, 26);
      this.toolStrip2.TabIndex = 1;
      this.toolStrip2.Text = "toolStrip2";
      //
      // toolStripLabel2
      //
      this.toolStripLabel2.Name = "toolStripLabel2";
      this.toolStripLabel2.Size = new System.Drawing.Size(75, 23);
      this.toolStripLabel2.Text = "Attachments";
      //
      // cmRemoveAttachment
      //
      this.cmRemoveAttachment.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.cmRemoveAttachment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.cmRemoveAttachment.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.Delete_16x16;
      this.cmRemoveAttachment.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.cmRemoveAttachment.Name = "cmRemoveAttachment";
      this.cmRemoveAttachment.Size = new System.Drawing.Size(23, 23);
      this.cmRemoveAttachment.Text = "toolStripButton2";
      this.cmRemoveAttachment.ToolTipText = "Remove File Attachment";
      this.cmRemoveAttachment.Click += new System.EventHandler(this.cmRemoveAttachment_Click);
      //
      // cmAddAttachment
      //
      this.cmAddAttachment.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.cmAddAttachment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.cmAddAttachment.Image = global::BrineTia.BuyOut.WindowsClient.Properties.Resources.Plus_16x16;
      this.cmAddAttachment.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.cmAddAttachment.Name = "cmAddAttachment";
      this.cmAddAttachment.Size = new System.Drawing.Size(23, 23);
      this.cmAddAttachment.Text = "toolStripButton1";
      this.cmAddAttachment.ToolTipText = "Add File Attachment";
      this.cmAddAttachment.Click += new System.EventHandler(this.cmAddAttachment_Click);
      //
      // cbSendAsExcel
      //
      this.cbSendAsExcel.AutoSize = true;
      this.cbSendAsExcel.Location = new System.Drawing.Point(16, 111);
      this.cbSendAsExcel.Name = "cbSendAsExcel";
      this.cbSendAsExcel.Size = new System.Drawing.Size(242, 17);
      this.cbSendAsExcel.TabIndex = 0;
      this.cbSendAsExcel.Text = "Send request as an attached Excel workbook";
      this.cbSendAsExcel.UseVisualStyleBackColor = true;
      this.cbSendAsExcel.CheckedChanged += new System.EventHandler(this.rbMethod_CheckChanged);
      //
      // openFileDialog1
      //
      this.openFileDialog1.Filter = "All Files (*.*)|*.*";
      this.openFileDialog1.Title = "Add Attachment";
      //
      // pageSetupDialog1
      //
      this.pageSetupDialog1.AllowPrinter = false;
      //
      // SendQuoteOptions
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.grpSendMethod);
      this.Controls.Add(this.grpPrintOptions);
      this.Controls.Add(this.grpEmailOptions);
      this.Name = "SendQuoteOptions";
      this.Size = new System.Drawing.Size(600, 600);
      this.Load += new System.EventHandler(this.SendQuoteOptions_Load);
      this.grpSendMethod.ResumeLayout(false);
      this.grpSendMethod.PerformLayout();
      this.grpPrintOptions.ResumeLayout(false);
      this.grpPrintOptions.PerformLayout();
      this.grpEmailOptions.ResumeLayout(false);
      this.grpEmailOptions.PerformLayout();
      this.toolStrip2.ResumeLayout(false);
      this.toolStrip2.PerformLayout();
      this.ResumeLayout(false);

    }

    private System.Windows.Forms.GroupBox grpSendMethod;
    /// <summary>
    /// rbPrint starts checked, and its CheckedChanged handler is attached only after that.
    /// Construction therefore does not run zzSendMethodUpdated against a null model.
    /// </summary>
    private System.Windows.Forms.RadioButton rbPrint;
    private System.Windows.Forms.RadioButton rbEmail;
    private System.Windows.Forms.GroupBox grpPrintOptions;
    private System.Windows.Forms.Button cmdPreview;
    private System.Windows.Forms.Button cmdPrinterSettings;
    private System.Windows.Forms.Button cmdPageSetup;
    private System.Windows.Forms.Label lblPrinter;
    /// <summary>
    /// As a DropDownList, ddlPrinter's Text is always one of the listed printer names, or empty
    /// when nothing is selected. cmdPageSetup_Click copies that Text into the document.
    /// </summary>
    private System.Windows.Forms.ComboBox ddlPrinter;
    private System.Windows.Forms.GroupBox grpEmailOptions;
    private System.Windows.Forms.TextBox txtBccEmail;
    private System.Windows.Forms.TextBox txtCcEmail;
    private System.Windows.Forms.TextBox txtFromEmail;
    private System.Windows.Forms.Label lblBccEmail;
    private System.Windows.Forms.Label lblCcEmail;
    private System.Windows.Forms.Label lblFromEmail;
    private System.Windows.Forms.ListView lvAttachments;
    private System.Windows.Forms.ToolStrip toolStrip2;
    private System.Windows.Forms.ToolStripLabel toolStripLabel2;
    private System.Windows.Forms.ToolStripButton cmRemoveAttachment;
    private System.Windows.Forms.ToolStripButton cmAddAttachment;
    private System.Windows.Forms.CheckBox cbSendAsExcel;
    /// <summary>
    /// With the All Files filter and a single file per pick, zzAttachFile accepts any file type.
    /// </summary>
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    /// <summary>
    /// With AllowPrinter false, this dialog hides its printer button, and the printer is taken from
    /// ddlPrinter instead.
    /// </summary>
    private System.Windows.Forms.PageSetupDialog pageSetupDialog1;

    //***********************************************************************************
    #endregion

  } // SendQuoteOptions
} // BrineTia.BuyOut.WindowsClient.CustomControls
