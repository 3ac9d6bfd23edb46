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
using BrineTia.BuyOut.Core.PlugIns;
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
            ClientSize = new Size(300, 540);
            var buttons = new FlowLayoutPanel { Name = "pnlButtons", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            lblPackage = new Label { Name = "lblPackage", Dock = DockStyle.Top, Height = 30, Padding = new Padding(10, 8, 10, 0) };
            Controls.Add(buttons);
            Controls.Add(lblPackage);

            zzAddButton(buttons, "cmdSelectPackage", "Buyout Package...", false, zzSelectPackage);
            zzAddButton(buttons, "cmdPackageOptions", "Buyout Package Options...", true, zzPackageOptions);
            zzAddButton(buttons, "cmdImportEstimate", "Import Estimate...", true, () => new frmImportEstimate().ShowDialog(this, mPackage));
            zzAddButton(buttons, "cmdQuoteGroups", "Quote Groups", true, zzShowQuoteGroups);
            zzAddButton(buttons, "cmdSendRequests", "Send Requests For Quotes", true, () =>
                zzSendRequestsForQuotes(Db.QuoteGroups.Query(mPackage.BuyOutPackageId).SelectMany(g => Db.Quotes.FullQuery(g.QuoteGroupId)).ToList()));
            zzAddButton(buttons, "cmdCreateCommitments", "Create Commitments", true, zzCreateCommitments);
            zzAddButton(buttons, "cmdSendPurchaseOrders", "Send Purchase Orders", true, zzSendPurchaseOrders);
            zzAddButton(buttons, "cmdQuoteGroupAssignment", "Quote Group Assignment", true, () => new frmQuoteGroupAssignment().ShowDialog(this));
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
            bool another = mPackage != null && id != mPackage.BuyOutPackageId;
            mPackage = Db.BuyOutPackages.Read(id);
            // The options kept for the session start another package's sends from its own From
            // address, without the last package's attachments.
            if (mSendOptions != null && another)
            {
                mSendOptions.FromAddress = Db.BuyOutPackages.GetFromEmailAddress(mPackage);
                mSendOptions.Attachments.Clear();
            }
            zzShowPackage();
        }

        /// <summary>
        /// The options kept for the session start their From address from the package's new Your Company.
        /// </summary>
        private void zzPackageOptions()
        {
            if (new frmBuyoutPackageOptions().ShowDialog(this, mPackage) == DialogResult.OK && mSendOptions != null)
                mSendOptions.FromAddress = Db.BuyOutPackages.GetFromEmailAddress(mPackage);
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
                if (type != EstimateItemTypeEnum.Undefined)
                    itemType.Items.Add(type);
            itemType.SelectedItem = EstimateItemTypeEnum.Material;
            table.NewQuoteGroupClicked += (s, e) => zzTry(form, "New Quote Group", () => zzNewQuoteGroup(table));
            table.DeleteQuoteGroupClicked += (s, e) => zzTry(form, "Delete Quote Group", () => zzDeleteQuoteGroup(form, table.QuoteGroup));
            table.SendRequestsForQuotesClicked += (s, e) => zzTry(form, "Send Requests For Quotes", () => zzSendRequestsForQuotes(Db.Quotes.FullQuery(table.QuoteGroup.QuoteGroupId)));
            zzShowQuotes(form, table);
        }

        /// <summary>
        /// Runs an action of the Quote Groups window: the Core's refusal shows with its message,
        /// anything else as unexpected.
        /// </summary>
        private static void zzTry(Form form, string caption, Action action)
        {
            try { action(); }
            catch (DataValidationException ex) { Messaging.Alert(form, ex.Message, caption); }
            catch (Exception ex) { ex.HandleUnexpected(form); }
        }

        /// <summary>
        /// A group of the table's package and item type, under a name no group of the package has
        /// yet; it appears through the table's QuoteGroups_Created.
        /// </summary>
        private void zzNewQuoteGroup(QuoteGroupTable table)
        {
            string name = "New Quote Group";
            for (int i = 2; Db.QuoteGroups.Find(table.Package.BuyOutPackageId, name) != null; i++)
                name = "New Quote Group " + i;
            Db.QuoteGroups.Create(new QuoteGroup { BuyOutPackageId = table.Package.BuyOutPackageId, ItemType = table.ItemType, Description = name });
        }

        private void zzDeleteQuoteGroup(Form form, QuoteGroup group)
        {
            // The Core asks through ConfirmingAction; No is the default button.
            EventHandler<ConfirmModelActionArgs<QuoteGroup>> confirm = (s, e) => e.Confirmed =
                MessageBox.Show(form, e.UserPrompt, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            Db.QuoteGroups.ConfirmingAction += confirm;
            try { Db.QuoteGroups.Delete(group); }
            finally { Db.QuoteGroups.ConfirmingAction -= confirm; }
        }

        /// <summary>
        /// Below the table: the current group's quotes (vendor, status, amount), the chosen one in a
        /// property grid whose edits are saved, and the buttons that add a vendor, price the chosen
        /// quote as a lump sum and make it the group's selected quote.
        /// </summary>
        private void zzShowQuotes(Form form, QuoteGroupTable table)
        {
            var pane = new Panel { Name = "pnlQuotes", Dock = DockStyle.Bottom, Height = 240 };
            var quotes = new ListView { Name = "lvQuotes", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            var properties = new PropertyGrid { Name = "quotePropertyGrid", Dock = DockStyle.Right, Width = 340, ToolbarVisible = false };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            pane.Controls.AddRange(new Control[] { quotes, properties, buttons });
            quotes.Columns.Add("Vendor", 280);
            quotes.Columns.Add("Status", 100);
            quotes.Columns.Add("Amount", 120, HorizontalAlignment.Right);
            form.Controls.Add(pane);
            form.ClientSize = new Size(form.ClientSize.Width, form.ClientSize.Height + pane.Height);

            Func<Quote> chosen = () => quotes.SelectedItems.Count == 0 ? null : (Quote)quotes.SelectedItems[0].Tag;
            Action show = () =>
            {
                long chosenId = chosen() == null ? 0 : chosen().QuoteId;
                quotes.Items.Clear();
                // Clearing the list raises no SelectedIndexChanged; the chosen quote, if still listed, is selected again below.
                properties.SelectedObject = null;
                if (table.QuoteGroup == null)
                    return;
                foreach (Quote quote in Db.Quotes.FullQuery(table.QuoteGroup.QuoteGroupId))
                {
                    ListViewItem item = quotes.Items.Add(quote.VendorName);
                    item.SubItems.Add(quote.Status.ToString());
                    item.SubItems.Add(quote.BidAmount.ToString("N2"));
                    item.Tag = quote;
                    item.Selected = quote.QuoteId == chosenId;
                }
            };
            table.QuoteGroupChanged += (s, e) => show();
            quotes.SelectedIndexChanged += (s, e) => properties.SelectedObject = chosen() == null ? null : new QuoteUIWrapper(chosen());
            properties.PropertyValueChanged += (s, e) => { zzTry(form, "Quote", () => Db.Quotes.Update(chosen())); show(); };
            zzAddButton(buttons, "cmdAddVendor", "Add Vendor...", false, () => { zzTry(form, "Add Vendor", () => zzAddVendor(form, table.QuoteGroup)); show(); });
            zzAddButton(buttons, "cmdLumpSumPrice", "Lump Sum Price...", false, () => { zzTry(form, "Lump Sum Price", () => zzLumpSumPrice(form, chosen())); show(); });
            zzAddButton(buttons, "cmdSelectQuote", "Select Quote", false, () => { zzTry(form, "Select Quote", () => zzSelectQuote(table.QuoteGroup, chosen())); show(); });
            foreach (Button button in buttons.Controls)
                button.Width = 130;
            show();
        }

        /// <summary>
        /// Imports the vendor picked in the operations system's vendor list, or in the estimating
        /// system's address book when the operations system lists none, and gives it a quote in the group.
        /// </summary>
        private void zzAddVendor(Form form, QuoteGroup group)
        {
            if (group == null)
                return;
            string id = "";
            Company company = null;
            SourceTypeEnum source = Db.OperationsSystem.QueryVendors().Rows.Count == 0 ? SourceTypeEnum.Estimating : SourceTypeEnum.Operations;
            if (ExternalUI.SelectCompany(form, source, true, ref id, ref company, CompanyQueryTypeEnum.Vendor) == DialogResult.OK)
                Db.Quotes.Create(new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = company.CompanyId });
        }

        private void zzLumpSumPrice(Form form, Quote quote)
        {
            if (quote == null)
                return;
            var dialog = new frmLumpSumPrice(quote.VendorName);
            if (dialog.ShowDialog(form) == DialogResult.OK)
                Db.Quotes.SetLumpSumQuotePrice(quote, dialog.txtPrice.Value);
        }

        /// <summary>
        /// The Core refuses a quote without complete pricing; the table's own group stays as it was.
        /// </summary>
        private void zzSelectQuote(QuoteGroup group, Quote quote)
        {
            if (group == null || quote == null)
                return;
            group = group.Clone();
            group.SelectedQuoteId = quote.QuoteId;
            Db.QuoteGroups.Update(group);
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
            zzPreview(this, new CreateCommitmentsRecap(mPackage.Description, messages));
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
            send.PreviewClicked += (s, e) => zzPreview(form, document);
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

        /// <summary>
        /// Shows a document in a print preview large enough for its page and Close button.
        /// </summary>
        private static void zzPreview(IWin32Window owner, PrintDocument document)
        {
            new PrintPreviewDialog { Name = "dlgPreview", Size = new Size(900, 700), Document = document }.ShowDialog(owner);
        }

        private void zzShowReport(BuyoutPackageReport report)
        {
            new frmBuyoutPackageReport().ShowDialog(this, report, mPackage.BuyOutPackageId);
        }
    }
}
