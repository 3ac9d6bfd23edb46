/*
 * Runs the buyout Windows client against a fixture database: startup from command-line arguments,
 * the quote group table, the standard phase and item tree, package reports with their previews,
 * send options and the quote group assignment selector. A second class checks that ExternalUI
 * loads the UIs of the configured plug-ins. Each constructor points
 * Program.BuyOutApp.CurrentDatabase at its fixture's database before any test runs. UI.Drive
 * starts a call and hands each form that appears, matched by name or caption, to the next handler
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.WindowsClient.Common;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using Xunit;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    public class ClientJobsTests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture mFx;

        public ClientJobsTests(ClientFixture fx)
        {
            mFx = fx;
            // The current database is static, so each class sets it before its tests use it.
            Program.BuyOutApp.CurrentDatabase = fx.Db;
        }

        private static void Choose(ComboBox box, string caption)
        {
            // Single throws if the caption is missing or appears twice, so a changed list fails
            // here.
            box.SelectedItem = box.Items.Cast<object>().Single(i => i.ToString() == caption);
        }

        private static void Choose(ListBox box, string caption)
        {
            box.SelectedItem = box.Items.Cast<object>().Single(i => i.ToString() == caption);
        }

        private static void PickPackage(Form picker, string description)
        {
            Choose(UI.Find<ListBox>(picker, "lstPackages"), description);
            UI.Click(UI.Find<Button>(picker, "cmdOK"));
        }

        [Fact]
        public void StartsOnTheDatabaseNamedAndPicksAPackage()
        {
            string shown = null;
            // The arguments are the server, then the database name; the package picker opens first
            // and the main form follows.
            UI.Drive(() => Program.Main(new[] { "localhost", mFx.Db.Name }),
                ("frmSelectBuyoutPackage", f => PickPackage(f, "River Bridge")),
                ("frmMain", f => { shown = UI.Find<Label>(f, "lblPackage").Text; f.Close(); }));
            // The database that Main opened is closed after the run.
            Program.BuyOutApp.CurrentDatabase.CloseDatabase();
            Assert.Equal("Buyout Package: River Bridge", shown);
        }

        [Fact]
        public void AMissingDatabaseGivesAMessage()
        {
            string text = null;
            // An unknown database name gives only a message box captioned Open Database.
            UI.Drive(() => Program.Main(new[] { "localhost", "NoSuchDatabase" }),
                ("Open Database", f => { text = UI.MessageText(f); f.Close(); }));
            Assert.Equal("Database NoSuchDatabase on localhost cannot be opened: Missing.", text);
        }

        [Fact]
        public void QuoteGroupTableSavesAGroupsDescriptionAndDueDateAndShowsOrHidesDetails()
        {
            using (var form = new Form { Width = 900, Height = 500 })
            {
                var table = new QuoteGroupTable { Dock = DockStyle.Fill };
                form.Controls.Add(table);
                form.Show();
                table.Package = mFx.Package;
                table.ItemType = EstimateItemTypeEnum.Material;
                var grid = UI.Find<DataGridView>(table, "quoteGroupGrid");
                var due = new DateTime(2027, 3, 1, 14, 0, 0);
                // Each cell edit is saved by EndEdit, so reading the group back shows the new
                // description and due date.
                grid.CurrentCell = grid.Rows[0].Cells["Description"];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Concrete and rebar";
                grid.EndEdit();
                grid.CurrentCell = grid.Rows[0].Cells["DueDateTime"];
                grid.BeginEdit(true);
                ((DateTimePicker)grid.EditingControl).Value = due;
                grid.EndEdit();
                QuoteGroup saved = mFx.Db.QuoteGroups.Read(mFx.Group.QuoteGroupId);
                Assert.Equal("Concrete and rebar", saved.Description);
                Assert.Equal(due, saved.DueDateTime);
                grid.CurrentCell = grid.Rows[0].Cells["DueDateTime"];
                grid.BeginEdit(true);
                // Delete on the due-date editor clears it, and the group is saved with a null due
                // date.
                grid.EditingControl.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid.EditingControl, new object[] { new KeyEventArgs(Keys.Delete) });
                grid.EndEdit();
                Assert.Null(mFx.Db.QuoteGroups.Read(mFx.Group.QuoteGroupId).DueDateTime);

                var split = UI.Find<SplitContainer>(table, "splitContainer1");
                // Hide collapses the detail panel and stores that choice in user preferences; Show
                // reverses both.
                UI.Find<Button>(table, "cmdHide").PerformClick();
                Assert.True(split.Panel2Collapsed);
                Assert.False(UserPreferences.ShowQuoteGroupDetails);
                UI.Find<Button>(table, "cmdShow").PerformClick();
                Assert.False(split.Panel2Collapsed);
                Assert.True(UserPreferences.ShowQuoteGroupDetails);
            }
        }

        [Fact]
        public void AQuoteGroupTableNeverDisposedIsFinalizedWithoutAForm()
        {
            // The finalizer is called here as the GC would call it, once.
            var table = new QuoteGroupTable();
            // SuppressFinalize keeps the GC from running the finalizer after the direct call, so
            // it runs once.
            GC.SuppressFinalize(table);
            // Finalize is protected and reached by reflection; the test passes if it throws
            // nothing while the table has no form.
            typeof(QuoteGroupTable).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(table, null);
        }

        [Fact]
        public void StandardPhasesAndItemsAreAddedEditedAndDeletedAndTheTreeFollows()
        {
            using (var form = new Form { Width = 400, Height = 500 })
            {
                var tree = new StandardPhaseItemTree { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                form.Show();
                tree.Database = mFx.Db;
                var nodes = UI.Find<TreeView>(tree, "tvGroups").Nodes;
                UI.Drive(tree.AddStandardPhase, ("frmStandardPhaseCode", f =>
                {
                    UI.Find<TextBox>(f, "txtPhaseCode").Text = "09";
                    UI.Find<TextBox>(f, "txtDescription").Text = "Finishes";
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }));
                // Nodes read as code, a dash, then the description; the new phase is the only root
                // node.
                Assert.Equal("09 - Finishes", nodes.Cast<TreeNode>().Single().Text);

                // The selected node decides where AddStandardItem adds and what EditItem and
                // DeleteItem act on.
                nodes[0].TreeView.SelectedNode = nodes[0];
                UI.Drive(tree.AddStandardItem, ("frmStandardItem", f =>
                {
                    UI.Find<TextBox>(f, "txtItemNumber").Text = "P-1";
                    UI.Find<TextBox>(f, "txtDescription").Text = "Paint";
                    UI.Find<TextBox>(f, "txtUnitOfMeasure").Text = "GAL";
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }));
                Assert.Equal("P-1 - Paint", nodes[0].Nodes.Cast<TreeNode>().Single().Text);

                nodes[0].TreeView.SelectedNode = nodes[0].Nodes[0];
                UI.Drive(tree.EditItem, ("frmStandardItem", f =>
                {
                    UI.Find<TextBox>(f, "txtDescription").Text = "Primer";
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }));
                Assert.Equal("P-1 - Primer", nodes[0].Nodes[0].Text);
                long phaseId = tree.StandardPhaseId.Value;
                // The edit is stored in the database, not only shown in the tree.
                Assert.Equal("Primer", mFx.Db.StandardItems.Query(phaseId).Single().Description);

                // Button captions may carry an & mnemonic, so it is stripped before matching Yes.
                Action<Form> yes = f => UI.Click(f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes"));
                // This first deletes the selected item; then, with the phase selected, it deletes
                // the phase itself.
                UI.Drive(tree.DeleteItem, ("Confirm", yes));
                Assert.Empty(nodes[0].Nodes);
                nodes[0].TreeView.SelectedNode = nodes[0];
                UI.Drive(tree.DeleteItem, ("Confirm", yes));
                Assert.Empty(nodes);
                Assert.Null(mFx.Db.StandardPhases.SafeRead(phaseId));
            }
        }

        [Fact]
        public void PackageReportsPreviewTheirPagesAndAnotherPackageIsChosenThroughThePicker()
        {
            // Each report opens its dialog and previews, and the test waits until the preview has
            // at least one page.
            var reports = new BuyoutPackageReport[] { new CommitmentList(mFx.Db), new ItemReport(mFx.Db), new QuoteGroupSummary(mFx.Db), new VendorPhoneList(mFx.Db) };
            foreach (var report in reports)
            {
                int pages = 0;
                UI.Drive(() => new frmBuyoutPackageReport().ShowDialog(null, report, mFx.Package.BuyOutPackageId),
                    ("frmBuyoutPackageReport", f => UI.Click(UI.Find<Button>(f, "cmdPreview"))),
                    ("printPreviewDialog1", f => { UI.WaitFor(() => (pages = UI.PreviewPages((PrintPreviewDialog)f)) > 0); f.Close(); }),
                    ("frmBuyoutPackageReport", f => f.Close()));
                // The report's title labels any failure.
                Assert.True(pages > 0, report.DocumentTitle);
            }

            string chosen = null;
            // The ellipsis button opens the package picker, and the chosen package's description
            // fills the text box.
            UI.Drive(() => new frmBuyoutPackageReport().ShowDialog(null, reports[0], mFx.Package.BuyOutPackageId),
                ("frmBuyoutPackageReport", f => UI.Click(UI.Find<Button>(f, "cmdEllipses"))),
                ("frmSelectBuyoutPackage", f => PickPackage(f, "River Bridge")),
                ("frmBuyoutPackageReport", f => { chosen = UI.Find<Control>(f, "txtBuyoutPackage").Text; f.Close(); }));
            Assert.Equal("River Bridge", chosen);
        }

        [Fact]
        public void SendOptionsChooseTheMethodAndRefuseABadFromAddress()
        {
            using (var form = new Form { Width = 640, Height = 900 })
            {
                var send = new SendQuoteOptions();
                form.Controls.Add(send);
                form.Show();
                var options = new SendOptionsModel { Document = new RequestForQuoteDocument(mFx.Db, new List<Quote>()) };
                send.Options = options;
                // Method follows the radio buttons and the Excel check box: print, then email,
                // then email as Excel.
                UI.Find<RadioButton>(send, "rbPrint").Checked = true;
                Assert.Equal(SendMethodEnum.SendViaPrintOrFax, options.Method);
                Assert.True(UI.Find<GroupBox>(send, "grpPrintOptions").Visible);
                UI.Find<RadioButton>(send, "rbEmail").Checked = true;
                Assert.Equal(SendMethodEnum.SendViaEmail, options.Method);
                UI.Find<CheckBox>(send, "cbSendAsExcel").Checked = true;
                Assert.Equal(SendMethodEnum.SendViaEmailAsExcel, options.Method);

                UI.Find<TextBox>(send, "txtFromEmail").Text = "buyer at example";
                bool valid = true;
                string refusal = null;
                // valid starts as true, so the assertion shows that ValidateOptions itself
                // returned false after its message box.
                UI.Drive(() => valid = send.ValidateOptions(), ("From Address", f => { refusal = UI.MessageText(f); f.Close(); }));
                Assert.False(valid);
                Assert.Equal("From email address it not valid.", refusal);
            }
        }

        [Fact]
        public void QuoteGroupAssignmentSelectorReadsBackTheGroupingFieldsPicked()
        {
            using (var form = new Form { Width = 900, Height = 100 })
            {
                var selector = new QuoteGroupAssignmentSelector { Dock = DockStyle.Top };
                form.Controls.Add(selector);
                form.Show();
                Choose(UI.Find<ComboBox>(selector, "ddlLevel1"), "Phase Code");
                Choose(UI.Find<ComboBox>(selector, "ddlLevel2"), "Vendor");
                // Values joins the field keys of the chosen levels with commas, not their
                // captions; setting it selects the levels by key.
                Assert.Equal("PhaseCode,Vendor", selector.Values);
                selector.Values = "BomClass,Wbs3";
                Assert.Equal("BomClass,Wbs3", selector.Values);

                // A choice in the last picker adds one; with the chain already scrolled, the added one shows whole.
                var interior = UI.Find<Panel>(selector, "pnlInterior");
                // Filling levels 3 to 6 widens the chain past the container, so the interior panel
                // is shifted left.
                for (int level = 3; level <= 6; level++)
                    Choose(UI.Find<ComboBox>(selector, "ddlLevel" + level), "Bill of Materials Description");
                Assert.True(interior.Left < 0);
                Choose(UI.Find<ComboBox>(selector, "ddlLevel7"), "Bill of Materials Description");
                // The new level-8 picker's right edge, shifted by the interior's negative offset,
                // lies within the container's width.
                Assert.True(UI.Find<ComboBox>(selector, "ddlLevel8").Right + interior.Left <= UI.Find<Panel>(selector, "pnlContainer").Width);
            }
        }
    }

    /// <summary>
    /// On a database of its own: its plug-in settings stay (they cannot be deleted).
    /// </summary>
    public class ExternalUITests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture mFx;

        public ExternalUITests(ClientFixture fx)
        {
            mFx = fx;
            Program.BuyOutApp.CurrentDatabase = fx.Db;
        }

        [Fact]
        public void ExternalUILoadsTheUIsOfTheConfiguredPlugIns()
        {
            // The settings name the estimating and operations plug-ins by type GUID, found by
            // assembly file name among the plug-ins the app loaded.
            var settings = new DatabaseSettings
            {
                EstimatingPlugInTypeID = Program.BuyOutApp.EstimatingPlugIns.Single(p => p.Assembly.EndsWith("SageEstimating.dll")).TypeGUID,
                EstimatingDatabaseIdentifier = "localhost;Estimates;AddressBook;StandardItems",
                OperationsPlugInTypeID = Program.BuyOutApp.AccountingPlugIns.Single(p => p.Assembly.EndsWith("NoOperationsSystem.dll")).TypeGUID
            };
            mFx.Db.DatabaseSettings.Create(settings);
            // Clearing both makes ExternalUI load them again from the settings just created.
            ExternalUI.Estimating = null;
            ExternalUI.Operations = null;
            Assert.Equal("SageEstimatingUI", ExternalUI.Estimating.GetType().Assembly.GetName().Name);
            // The loaded UI wraps the same plug-in instance that the database holds.
            Assert.Same(mFx.Db.EstimatingSystem, ExternalUI.Estimating.EstimatingSystem);
            Assert.Equal("NoOperationsSystemUI", ExternalUI.Operations.GetType().Assembly.GetName().Name);
            Assert.Same(mFx.Db.OperationsSystem, ExternalUI.Operations.OperationsSystem);
        }
    }
}
