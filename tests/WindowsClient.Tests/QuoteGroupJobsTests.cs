using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using Xunit;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    /// <summary>
    /// The client fixture's database with NoOperationsSystem and the Sage Estimating stand-in (loaded
    /// afresh); its estimate item sits in the group, which has a quote from Summit Concrete Pumping.
    /// </summary>
    public class QuoteGroupFixture : ClientFixture
    {
        /// <summary>
        /// Has no priced items, so an attempt to select it is refused until a lump sum is entered.
        /// </summary>
        public Quote Summit { get; }

        public QuoteGroupFixture()
        {
            BuyOut.PlugIns.Tests.SageFixture.LoadStandIn();
            Db.DatabaseSettings.Create(new DatabaseSettings
            {
                EstimatingPlugInTypeID = Program.BuyOutApp.EstimatingPlugIns.Single(p => p.Assembly.EndsWith("SageEstimating.dll")).TypeGUID,
                EstimatingDatabaseIdentifier = BuyOut.PlugIns.Tests.SageFixture.Identifier,
                OperationsPlugInTypeID = Program.BuyOutApp.AccountingPlugIns.Single(p => p.Assembly.EndsWith("NoOperationsSystem.dll")).TypeGUID
            });
            // Single throws unless the client fixture's database holds exactly one estimate item.
            EstimateItem item = Db.EstimateItems.Query(new Filter[0], "ItemId").Single();
            item.QuoteGroupId = Group.QuoteGroupId;
            Db.EstimateItems.Update(item);
            var summit = new Company { Name = "Summit Concrete Pumping" };
            Db.Companies.Create(summit);
            Summit = new Quote { QuoteGroupId = Group.QuoteGroupId, VendorCompanyId = summit.CompanyId };
            Db.Quotes.Create(Summit);
        }
    }

    /// <summary>
    /// frmMain's Quote Groups window, opened as the user does: the client started on the database,
    /// the package picked, Quote Groups clicked.
    /// </summary>
    public class QuoteGroupJobsTests : IClassFixture<QuoteGroupFixture>
    {
        private readonly QuoteGroupFixture mFx;

        public QuoteGroupJobsTests(QuoteGroupFixture fx)
        {
            mFx = fx;
            // Program.Main replaces the current database, so each test sets it back here, and
            // again in InQuoteGroups' finally block.
            Program.BuyOutApp.CurrentDatabase = fx.Db;
        }

        /// <summary>
        /// Runs the caller's steps after the package choice and the Quote Groups click. It rethrows
        /// the first step failure or timeout only after the forms have closed and the fixture's
        /// database has been restored.
        /// </summary>
        private void InQuoteGroups(params (string Form, Action<Form> Step)[] steps)
        {
            var all = new List<(string Form, Action<Form> Step)>
            {
                ("frmSelectBuyoutPackage", f =>
                {
                    var packages = UI.Find<ListBox>(f, "lstPackages");
                    packages.SelectedItem = packages.Items.Cast<object>().Single(i => i.ToString() == "Main Street Clinic");
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdQuoteGroups")))
            };
            // A failing step, or a form no step expects within 60 s, has the forms closed one by one
            // from the top, so the test fails rather than waits.
            Exception failed = null;
            // A WinForms timer ticks on the UI thread, in between the steps; the first tick comes
            // after 60000 ms.
            var watchdog = new System.Windows.Forms.Timer { Interval = 60000 };
            watchdog.Tick += (s, e) =>
            {
                // After the first tick, the interval drops to 300 ms, so each further tick closes
                // one more form until none are left.
                watchdog.Interval = 300;
                // The ?? keeps a step's exception, if one was recorded first, instead of replacing
                // it with the timeout.
                failed = failed ?? new TimeoutException("Still open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(o => o.Text)));
                // OpenForms lists forms in opening order, so the last one is the topmost, most
                // recently opened form.
                Application.OpenForms.Cast<Form>().LastOrDefault()?.Close();
            };
            watchdog.Start();
            // Each step's exception is recorded and shortens the timer instead of escaping into
            // UI.Drive, so the timer closes the forms that are still open.
            all.AddRange(steps.Select(s => (s.Form, (Action<Form>)(f =>
            {
                try { s.Step(f); }
                catch (Exception x) { failed = x; watchdog.Interval = 300; }
            }))));
            ExternalUI.Estimating = null;
            // The client is started as the user starts it, given the host and the fixture's
            // database name.
            try { UI.Drive(() => Program.Main(new[] { "localhost", mFx.Db.Name }), all.ToArray()); }
            catch (InvalidOperationException) when (failed != null) { }
            finally
            {
                watchdog.Dispose();
                // Closes the database object that Program.Main opened, unless it is the fixture's
                // own.
                if (Program.BuyOutApp.CurrentDatabase != mFx.Db) Program.BuyOutApp.CurrentDatabase.CloseDatabase();
                Program.BuyOutApp.CurrentDatabase = mFx.Db;
                ExternalUI.Estimating = null;
            }
            if (failed != null) throw failed;
        }

        private static void Close(Form quoteGroups)
        {
            quoteGroups.Close();
            // frmMain must close too, or Program.Main does not return and the watchdog has to end
            // the run.
            Application.OpenForms["frmMain"].Close();
        }

        /// <summary>
        /// Right-clicks the group's row and picks the menu item; gives where the menu opened and
        /// where on the screen the click was.
        /// </summary>
        private static (Point Menu, Point Click) MenuItem(Form form, string group, string item)
        {
            var grid = UI.Find<DataGridView>(form, "quoteGroupGrid");
            int row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Description"].Value == group).Index;
            // The rectangle of the row's first cell; with false, the whole cell is given even if
            // part of it is scrolled out of view.
            Rectangle cell = grid.GetCellDisplayRectangle(0, row, false);
            var click = new Point(cell.X + 5, cell.Y + 5);
            // OnMouseDown is protected, so it is called through reflection with a right click 5
            // pixels inside the cell, as a real click would arrive.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, click.X, click.Y, 0) });
            // The grid is expected to have attached the menu to the row's first cell; its location
            // is read before the menu is closed and its item is clicked by name.
            ContextMenuStrip menu = grid.Rows[row].Cells[0].ContextMenuStrip;
            Point shown = menu.Location;
            menu.Close();
            menu.Items[item].PerformClick();
            // Both points are in screen coordinates, so a caller can check that the menu opened at
            // the pointer.
            return (shown, grid.PointToScreen(click));
        }

        private static ListView Quotes(Form form)
        {
            return UI.Find<ListView>(form, "lvQuotes");
        }

        private static void Choose(Form form, string vendor)
        {
            Quotes(form).Items.Cast<ListViewItem>().Single(i => i.Text == vendor).Selected = true;
        }

        private static string Row(Form form, string vendor)
        {
            return string.Join("|", Quotes(form).Items.Cast<ListViewItem>().Single(i => i.Text == vendor).SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }

        [Fact]
        public void NewQuoteGroupsAreCreatedAndOneWithAVendorDeletedThroughTheMenuAndTheGridScrolls()
        {
            // A second group with a quote, so deleting it brings up the "Vendors have been
            // assigned" confirmation.
            var rebar = new QuoteGroup { BuyOutPackageId = mFx.Package.BuyOutPackageId, Description = "Rebar supply", ItemType = EstimateItemTypeEnum.Material };
            mFx.Db.QuoteGroups.Create(rebar);
            mFx.Db.Quotes.Create(new Quote { QuoteGroupId = rebar.QuoteGroupId, VendorCompanyId = mFx.Summit.VendorCompanyId });
            (Point Menu, Point Click) opened = default;
            string prompt = null;
            List<string> shown = null;
            bool fits = false, scrolls = false;
            InQuoteGroups(("frmquoteGroupTable", f =>
                {
                    // Only the first call's points are kept; the two calls are expected to create
                    // "New Quote Group" and "New Quote Group 2".
                    opened = MenuItem(f, "Concrete supply", "cmNewQuoteGroup");
                    MenuItem(f, "Concrete supply", "cmNewQuoteGroup");
                    // Posted because the confirmation box is modal and would block this step; the
                    // next step answers it.
                    f.BeginInvoke(new Action(() => MenuItem(f, "Rebar supply", "cmDeleteQuoteGroup")));
                }),
                ("Confirm", f => { prompt = UI.MessageText(f); UI.Click(f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes")); }),
                ("frmquoteGroupTable", f =>
                {
                    var grid = UI.Find<DataGridView>(f, "quoteGroupGrid");
                    shown = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Description"].Value).ToList();
                    // The grid must end within the left panel's client width and still show its
                    // horizontal scroll bar.
                    fits = grid.Right <= UI.Find<SplitContainer>(f, "splitContainer1").Panel1.ClientSize.Width;
                    scrolls = grid.Controls.OfType<HScrollBar>().Single().Visible;
                    Close(f);
                }));
            Assert.Equal(opened.Click, opened.Menu);
            Assert.StartsWith("Vendors have been assigned to this Quote Group.", prompt);
            // Sorted so that the grid's own row order does not matter.
            Assert.Equal(new[] { "Concrete supply", "New Quote Group", "New Quote Group 2" }, shown.OrderBy(d => d));
            QuoteGroup created = mFx.Db.QuoteGroups.Find(mFx.Package.BuyOutPackageId, "New Quote Group");
            Assert.Equal(EstimateItemTypeEnum.Material, created.ItemType);
            Assert.NotNull(created.DueDateTime);
            // SafeRead is expected to return null for the deleted group rather than throw, and the
            // group's quotes go with it.
            Assert.Null(mFx.Db.QuoteGroups.SafeRead(rebar.QuoteGroupId));
            Assert.Empty(mFx.Db.Quotes.Query(rebar.QuoteGroupId));
            Assert.True(fits && scrolls);
        }

        [Fact]
        public void SendRequestsForQuotesOpensTheSendWindowWithTheGroupsQuotes()
        {
            List<Quote> quotes = null;
            // Posted: the send window is modal, and a step must not hold up the driver's timer.
            InQuoteGroups(("frmquoteGroupTable", f => f.BeginInvoke(new Action(() => MenuItem(f, "Concrete supply", "cmSendRFQs")))),
                ("frmSend", f =>
                {
                    // The send options hold a document of the group's quotes, read here through
                    // QuoteDocumentBase.
                    quotes = ((QuoteDocumentBase)UI.Find<SendQuoteOptions>(f, "sendQuoteOptions").Options.Document).Quotes;
                    f.Close();
                }),
                ("frmquoteGroupTable", Close));
            Assert.Contains(quotes, q => q.VendorName == "Summit Concrete Pumping");
            Assert.All(quotes, q => Assert.Equal(mFx.Group.QuoteGroupId, q.QuoteGroupId));
        }

        [Fact]
        public void AddVendorImportsTheCompanyPickedInTheAddressBookAndGivesItAQuote()
        {
            string row = null;
            InQuoteGroups(("frmquoteGroupTable", f => UI.Click(UI.Find<Button>(f, "cmdAddVendor"))),
                ("frmSelectCompany", f =>
                {
                    var grid = UI.Find<DataGridView>(f, "dgvCompanies");
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "Valley Ready Mix").Cells["Name"];
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }),
                ("frmquoteGroupTable", f => { row = Row(f, "Valley Ready Mix"); Close(f); }));
            // A newly added vendor's row shows status New and price 0.00.
            Assert.Equal("Valley Ready Mix|New|0.00", row);
            Assert.Contains(mFx.Db.Quotes.FullQuery(mFx.Group.QuoteGroupId), q => q.VendorName == "Valley Ready Mix");
        }

        [Fact]
        public void AnUnpricedQuoteIsRefusedAndALumpSumPricedOneSelected()
        {
            string refusal = null, row = null;
            // The fixture's quote has no complete pricing, so selecting it brings up the refusal
            // captioned "Select Quote".
            InQuoteGroups(("frmquoteGroupTable", f => { Choose(f, "Summit Concrete Pumping"); UI.Click(UI.Find<Button>(f, "cmdSelectQuote")); }),
                ("Select Quote", f => { refusal = UI.MessageText(f); f.Close(); }),
                ("frmquoteGroupTable", f => UI.Click(UI.Find<Button>(f, "cmdLumpSumPrice"))),
                ("frmLumpSumPrice", f => { UI.Find<Control>(f, "txtPrice").Text = "1150"; UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("frmquoteGroupTable", f =>
                {
                    UI.Find<Button>(f, "cmdSelectQuote").PerformClick();
                    row = Row(f, "Summit Concrete Pumping");
                    Close(f);
                }));
            Assert.Equal("Quote cannot be selected because it does not contain complete pricing.", refusal);
            Assert.Equal("Summit Concrete Pumping|Selected|1,150.00", row);
            Assert.Equal(mFx.Summit.QuoteId, mFx.Db.QuoteGroups.Read(mFx.Group.QuoteGroupId).SelectedQuoteId);
        }

        /// <summary>
        /// Types the text into the row of the chosen quote's property grid, as the grid takes an edit.
        /// </summary>
        private static void Type(Form form, string category, string row, string text)
        {
            // Climbs from whichever item is selected up to the root, then finds the category and
            // row by their labels.
            GridItem item = UI.Find<PropertyGrid>(form, "quotePropertyGrid").SelectedGridItem;
            while (item.Parent != null) item = item.Parent;
            item = item.GridItems[category].GridItems[row];
            var args = new object[] { text, null };
            // SetValue is not public on GridItem, so it is looked up by reflection on the item's
            // runtime type.
            item.GetType().GetMethod("SetValue", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(item, args);
        }

        [Fact]
        public void ALumpSumPriceIsSpreadByEstimateOverALineWithUnitsAndALumpSumLine()
        {
            // The fixture's own estimate item, whose estimate and phase the new items reuse.
            EstimateItem concrete = mFx.Db.EstimateItems.Query(new Filter[0], "ItemId").First();
            var group = new QuoteGroup { BuyOutPackageId = mFx.Package.BuyOutPackageId, Description = "Site work", ItemType = EstimateItemTypeEnum.Subcontract };
            mFx.Db.QuoteGroups.Create(group);
            var vendor = new Company { Name = "Grade Right Excavating" };
            mFx.Db.Companies.Create(vendor);
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            mFx.Db.Quotes.Create(quote);
            var lines = new List<QuoteItem>();
            foreach (var (number, units, unit, price, lumpSum) in new[] { ("E-1", 4.0, "EA", 150.0, false), ("E-2", 1.0, "LS", 400.0, true) })
            {
                var item = new EstimateItem
                {
                    EstimateId = concrete.EstimateId, PhaseId = concrete.PhaseId, QuoteGroupId = group.QuoteGroupId, ItemNumber = number, Description = number,
                    ItemType = EstimateItemTypeEnum.Subcontract, Units = units, UnitOfMeasure = unit, UnitPrice = price, Amount = units * price, IsLumpSum = lumpSum
                };
                mFx.Db.EstimateItems.Create(item);
                // As a quote of the estimate's own vendor starts: the estimate's units, prices and lump sum.
                var line = new QuoteItem { QuoteId = quote.QuoteId, ItemId = item.ItemId, Units = units, UnitOfMeasure = unit, UnitPrice = price, Amount = units * price, IsLumpSum = lumpSum };
                mFx.Db.QuoteItems.Create(line);
                lines.Add(line);
            }
            string row = null;
            InQuoteGroups(("frmquoteGroupTable", f =>
                {
                    // The new group is a subcontract, so the item type box is set to Subcontract
                    // before the vendor's quote is chosen.
                    UI.Find<ComboBox>(f, "ddlItemType").SelectedItem = EstimateItemTypeEnum.Subcontract;
                    Choose(f, "Grade Right Excavating");
                    UI.Click(UI.Find<Button>(f, "cmdLumpSumPrice"));
                }),
                ("frmLumpSumPrice", f => { UI.Find<Control>(f, "txtPrice").Text = "1300"; UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("frmquoteGroupTable", f => { row = Row(f, "Grade Right Excavating"); Close(f); }));
            QuoteItem withUnits = mFx.Db.QuoteItems.Read(lines[0].QuoteItemId), lumpSumLine = mFx.Db.QuoteItems.Read(lines[1].QuoteItemId);
            Assert.Equal("Grade Right Excavating|New|1,300.00", row);
            Assert.Equal((4.0, 195.0, 780.0), (withUnits.Units.Value, withUnits.UnitPrice.Value, withUnits.Amount.Value));
            Assert.Equal((1.0, 520.0, 520.0), (lumpSumLine.Units.Value, lumpSumLine.UnitPrice.Value, lumpSumLine.Amount.Value));
            // The quote's bid is the sum of the spread lines, 780 + 520 = 1300.
            Assert.Equal(1300.0, mFx.Db.Quotes.FullRead(quote.QuoteId).BidAmount);
        }

        [Fact]
        public void AQuotesDateEditedInThePropertyGridIsSaved()
        {
            InQuoteGroups(("frmquoteGroupTable", f =>
            {
                Choose(f, "Summit Concrete Pumping");
                Type(f, "Status", "Date Request Sent", "12/14/2026 09:30");
                Close(f);
            }));
            Assert.Equal(new DateTime(2026, 12, 14, 9, 30, 0), mFx.Db.Quotes.Read(mFx.Summit.QuoteId).DateSent);
        }

        [Fact]
        public void ACommitmentNumberTypedInThePropertyGridIsSavedAndOneWithASlashRefused()
        {
            string refusal = null;
            // Posted: the refusal's message box is modal.
            InQuoteGroups(("frmquoteGroupTable", f => { Choose(f, "Summit Concrete Pumping"); f.BeginInvoke(new Action(() => Type(f, "Commitment", "Commitment Number", "PO/7"))); }),
                ("Quote", f => { refusal = UI.MessageText(f); f.Close(); }),
                ("frmquoteGroupTable", f => { Type(f, "Commitment", "Commitment Number", "PO-7"); Close(f); }));
            // A slash is one of the refused characters; the accepted value PO-7 is then saved.
            Assert.Equal("A commitment Id cannot hold any of the characters \\ / : * ? \" < > |.", refusal);
            Assert.Equal("PO-7", mFx.Db.Quotes.Read(mFx.Summit.QuoteId).CommitmentNumber);
        }
    }
}
