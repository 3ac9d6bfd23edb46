using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Data;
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

        public frmMain()
        {
            Name = "frmMain";
            Text = "BuyOut - " + Db.Name;
            ClientSize = new Size(300, 440);
            var buttons = new FlowLayoutPanel { Name = "pnlButtons", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            lblPackage = new Label { Name = "lblPackage", Dock = DockStyle.Top, Height = 30, Padding = new Padding(10, 8, 10, 0) };
            Controls.Add(buttons);
            Controls.Add(lblPackage);

            zzAddButton(buttons, "cmdSelectPackage", "Buyout Package...", false, zzSelectPackage);
            zzAddButton(buttons, "cmdImportEstimate", "Import Estimate...", true, () => new frmImportEstimate().ShowDialog(this, mPackage));
            zzAddButton(buttons, "cmdQuoteGroups", "Quote Groups", true, zzShowQuoteGroups);
            zzAddButton(buttons, "cmdSendOptions", "Send Options", true, zzShowSendOptions);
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

        private void zzShowSendOptions()
        {
            var tabs = new TabControl { Name = "tabSendOptions", Dock = DockStyle.Fill };
            var send = new SendQuoteOptions { Name = "sendQuoteOptions", Dock = DockStyle.Fill };
            var email = new QuoteEmailOptions { Name = "quoteEmailOptions", Dock = DockStyle.Fill };
            tabs.TabPages.Add("Send");
            tabs.TabPages.Add("E-mail");
            tabs.TabPages[0].Controls.Add(send);
            tabs.TabPages[1].Controls.Add(email);
            var ok = new Button { Name = "cmdOK", Text = "OK", Dock = DockStyle.Bottom, Height = 30 };
            Form form = zzShowScreen("Send Options - " + mPackage.Description, tabs, 640, 560);
            form.Controls.Add(ok);
            ok.Click += (s, e) => { if (send.ValidateOptions()) form.Close(); };
            send.Options = new SendOptionsModel { Document = new RequestForQuoteDocument(Db, Db.Quotes.FullQuery(mPackage.BuyOutPackageId, new Core.Controllers.Filter[0])) };
        }

        private void zzShowReport(BuyoutPackageReport report)
        {
            new frmBuyoutPackageReport().ShowDialog(this, report, mPackage.BuyOutPackageId);
        }
    }
}
