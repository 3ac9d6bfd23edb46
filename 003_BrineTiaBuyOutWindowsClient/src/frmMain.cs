using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Email;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// The main window: the package picker and, for the chosen package, one button per screen.
    /// </summary>
    public class frmMain : FormBase
    {
        private BuyOutPackage mPackage;
        private Label lblPackage;
        private readonly List<Button> mPackageButtons = new List<Button>();
        private SendOptionsModel mSendOptions;

        public frmMain()
        {
            Name = "frmMain";
            Text = "BuyOut - " + Db.Name;
            ClientSize = new Size(300, 460);
            var buttons = new FlowLayoutPanel { Name = "pnlButtons", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            lblPackage = new Label { Name = "lblPackage", Dock = DockStyle.Top, Height = 30, Padding = new Padding(10, 8, 10, 0) };
            Controls.Add(buttons);
            Controls.Add(lblPackage);

            zzAddButton(buttons, "cmdSelectPackage", "Buyout Package...", false, zzSelectPackage);
            zzAddButton(buttons, "cmdQuoteGroups", "Quote Groups", true, zzShowQuoteGroups);
            zzAddButton(buttons, "cmdSendRequests", "Send Requests For Quotes", true, () =>
                zzSendRequestsForQuotes(Db.QuoteGroups.Query(mPackage.BuyOutPackageId).SelectMany(g => Db.Quotes.FullQuery(g.QuoteGroupId)).ToList()));
            zzAddButton(buttons, "cmdCreateCommitments", "Create Commitments", true, zzCreateCommitments);
            zzAddButton(buttons, "cmdSendPurchaseOrders", "Send Purchase Orders", true, zzSendPurchaseOrders);
            zzAddButton(buttons, "cmdQuoteGroupAssignment", "Quote Group Assignment", true, () =>
                zzShowScreen("Quote Group Assignment", new QuoteGroupAssignmentSelector { Name = "quoteGroupAssignmentSelector", Dock = DockStyle.Top }, 600, 80));
            zzAddButton(buttons, "cmdStandardPhases", "Standard Phases and Items", false, zzShowStandardPhases);
            zzAddButton(buttons, "cmdCommitmentList", "Commitment List", true, () => zzShowReport(new CommitmentList(Db)));
            zzAddButton(buttons, "cmdItemReport", "Item Report", true, () => zzShowReport(new ItemReport(Db)));
            zzAddButton(buttons, "cmdQuoteGroupSummary", "Quote Group Summary", true, () => zzShowReport(new QuoteGroupSummary(Db)));
            zzAddButton(buttons, "cmdVendorPhoneList", "Vendor Phone List", true, () => zzShowReport(new VendorPhoneList(Db)));
            zzShowPackage();
        }

        private static Database Db { get { return Program.BuyOutApp.CurrentDatabase; } }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The user starts by picking a package.
            BeginInvoke(new Action(zzSelectPackage));
        }

        private void zzAddButton(Control parent, string name, string text, bool needsPackage, Action action)
        {
            var button = new Button { Name = name, Text = text, Width = 260, Height = 30 };
            button.Click += (s, e) =>
            {
                try { action(); }
                catch (Exception ex) { ex.HandleUnexpected(this); }
            };
            parent.Controls.Add(button);
            if (needsPackage) mPackageButtons.Add(button);
        }

        private void zzSelectPackage()
        {
            long id = mPackage == null ? 0 : mPackage.BuyOutPackageId;
            if (new frmSelectBuyoutPackage().ShowDialog(this, ref id, false) != DialogResult.OK)
                return;
            mPackage = Db.BuyOutPackages.Read(id);
            zzShowPackage();
        }

        private void zzShowPackage()
        {
            lblPackage.Text = "Buyout Package: " + (mPackage == null ? "(none)" : mPackage.Description);
            foreach (Button button in mPackageButtons)
                button.Enabled = mPackage != null;
        }

        /// <summary>
        /// Shows a control filling a window of its own, owned by this one.
        /// </summary>
        private Form zzShowScreen(string title, Control control, int width, int height)
        {
            var form = new Form { Text = title, Name = "frm" + control.Name, ClientSize = new Size(width, height), StartPosition = FormStartPosition.CenterScreen };
            form.Controls.Add(control);
            form.Show(this);
            return form;
        }

        private void zzShowQuoteGroups()
        {
            var table = new QuoteGroupTable { Name = "quoteGroupTable", Dock = DockStyle.Fill };
            var itemType = new ComboBox { Name = "ddlItemType", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            Form form = zzShowScreen("Quote Groups - " + mPackage.Description, table, 900, 500);
            form.Controls.Add(itemType);
            // The control must sit on its form before the package is set.
            table.Package = mPackage;
            itemType.SelectedIndexChanged += (s, e) => table.ItemType = (EstimateItemTypeEnum)itemType.SelectedItem;
            foreach (EstimateItemTypeEnum type in Enum.GetValues(typeof(EstimateItemTypeEnum)))
                itemType.Items.Add(type);
            itemType.SelectedItem = EstimateItemTypeEnum.Material;
        }

        private void zzShowStandardPhases()
        {
            var tree = new StandardPhaseItemTree { Name = "standardPhaseItemTree", Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            Form form = zzShowScreen("Standard Phases and Items", tree, 400, 500);
            form.Controls.Add(buttons);
            zzAddButton(buttons, "cmdAddPhase", "Add Phase", false, tree.AddStandardPhase);
            zzAddButton(buttons, "cmdAddItem", "Add Item", false, tree.AddStandardItem);
            zzAddButton(buttons, "cmdEdit", "Edit", false, tree.EditItem);
            zzAddButton(buttons, "cmdDelete", "Delete", false, tree.DeleteItem);
            foreach (Button button in buttons.Controls)
                button.Width = 85;
            tree.DoubleClick += (s, e) => tree.EditItem();
            tree.Database = Db;
        }

        /// <summary>
        /// Opens the send window for requests for quote on the quotes (the package's or a group's).
        /// </summary>
        private void zzSendRequestsForQuotes(List<Quote> quotes)
        {
            zzShowSend("Send Requests For Quotes", Db.Quotes.RequestForQuoteDocument(quotes), quotes, options => new RequestForQuoteEmail(Db, options));
        }

        /// <summary>
        /// Opens the send window for purchase orders on the package's committed purchase-order quotes.
        /// </summary>
        private void zzSendPurchaseOrders()
        {
            List<Quote> quotes = Db.Quotes.FullQuery(mPackage.BuyOutPackageId, new Filter[0]).Where(q => q.IsCommitted && q.ItemTypeId != EstimateItemTypeEnum.Subcontract).ToList();
            zzShowSend("Send Purchase Orders", new PurchaseOrderDocument(Db, quotes), quotes, options => new PurchaseOrderEmail(Db, options));
        }

        /// <summary>
        /// Commits the chosen quotes of the package's groups not yet committed and previews the recap of
        /// the messages the operations system returned.
        /// </summary>
        private void zzCreateCommitments()
        {
            List<string> messages;
            Db.Quotes.CreateCommitments(Db.Quotes.FullQuery(mPackage.BuyOutPackageId, new Filter[0]).Where(q => !q.IsCommitted).ToList(), out messages);
            new PrintPreviewDialog { Name = "dlgPreview", Size = new Size(900, 700), Document = new CreateCommitmentsRecap(mPackage.Description, messages) }.ShowDialog(this);
        }

        /// <summary>
        /// The send window: Send prints the document or e-mails the quotes through the e-mail class
        /// made by email, as the method chosen says; Preview shows the document. The options typed
        /// are kept for the next send.
        /// </summary>
        private void zzShowSend(string title, PrintDocument document, List<Quote> quotes, Func<SendOptionsModel, QuoteEmailBase> email)
        {
            if (mSendOptions == null)
                mSendOptions = new SendOptionsModel { FromAddress = Db.BuyOutPackages.GetFromEmailAddress(mPackage) };
            else
                document.PrinterSettings.PrinterName = mSendOptions.Document.PrinterSettings.PrinterName;
            mSendOptions.Document = document;
            mSendOptions.Quotes = quotes.ToDictionary(q => q.QuoteId);
            var send = new SendQuoteOptions { Name = "sendQuoteOptions", Dock = DockStyle.Fill, Options = mSendOptions };
            var progress = new Label { Name = "lblProgress", Dock = DockStyle.Bottom, Height = 20 };
            var ok = new Button { Name = "cmdOK", Text = "Send", Dock = DockStyle.Bottom, Height = 30 };
            var form = new Form { Text = title + " - " + mPackage.Description, Name = "frmSend", ClientSize = new Size(640, 560), StartPosition = FormStartPosition.CenterScreen };
            form.Controls.AddRange(new Control[] { send, ok, progress });
            send.PreviewClicked += (s, e) => new PrintPreviewDialog { Name = "dlgPreview", Size = new Size(900, 700), Document = document }.ShowDialog(form);
            ok.Click += async (s, e) =>
            {
                try
                {
                    if (!send.ValidateOptions()) return;
                    if (mSendOptions.Method == SendMethodEnum.SendViaPrintOrFax)
                    {
                        // Mono's preview leaves its own controller on the document.
                        document.PrintController = new StandardPrintController();
                        document.Print();
                    }
                    else
                    {
                        QuoteEmailBase sender = email(mSendOptions);
                        List<string> messages;
                        if (!sender.HasValidateEmailAddresses(out messages))
                        {
                            Messaging.Alert(form, string.Join(Environment.NewLine, messages), title);
                            return;
                        }
                        ok.Enabled = false;
                        sender.ProgressChanged += (o, quote) => progress.Text = quote.VendorName + ": " + quote.EmailStatus;
                        await sender.SendEmailsAsync();
                        Messaging.Alert(form, string.Join(Environment.NewLine, quotes.Select(q => q.VendorName + ": " + q.EmailStatus)), title);
                    }
                    form.Close();
                }
                catch (Exception ex) { ex.HandleUnexpected(form); }
            };
            form.ShowDialog(this);
        }

        private void zzShowReport(BuyoutPackageReport report)
        {
            new frmBuyoutPackageReport().ShowDialog(this, report, mPackage.BuyOutPackageId);
        }
    }
}
