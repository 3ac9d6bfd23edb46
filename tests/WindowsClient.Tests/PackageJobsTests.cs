/*
 * Drives the client's WinForms dialogs through UI.Drive, which shows a modal form and then runs an
 * ordered list of steps. Each step names the form or message box caption it acts on. All tests
 * share one SageFixture database through IClassFixture. The constructor points the application at
 * that database before any form opens. FromMain wraps the caller's steps: it adds the package
 * choice and a main-window button click before them, and closing the main window after them. Each
 * test then reads the fixture's database to check what the forms saved.
 */
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.PlugIns.Tests;
using Xunit;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    /// <summary>
    /// A new package, an estimate imported into it and the quote group assignment, through the
    /// client's forms on a database whose estimating system is the Sage Estimating stand-in.
    /// </summary>
    public class PackageJobsTests : IClassFixture<SageFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so packages made by one test stay for the others; the
        /// Single lookups in FromMain throw if two packages share a description, which is why each
        /// test uses its own.
        /// </summary>
        private readonly SageFixture mFx;

        public PackageJobsTests(SageFixture fx)
        {
            mFx = fx;
            Program.BuyOutApp.CurrentDatabase = fx.Db;
            // The plug-in UIs load again for this database, not one of another test class.
            ExternalUI.Estimating = null;
        }

        private static void Choose(ComboBox box, string caption)
        {
            // Items are matched by their ToString text; Single throws if no item, or more than
            // one, has that caption.
            box.SelectedItem = box.Items.Cast<object>().Single(i => i.ToString() == caption);
        }

        private BuyOutPackage NewPackage(string description)
        {
            var package = new BuyOutPackage { Description = description };
            // Create fills in BuyOutPackageId, which later assertions use to find what the import
            // saved.
            mFx.Db.BuyOutPackages.Create(package);
            return package;
        }

        /// <summary>
        /// Opens the main window, picks the package and clicks the button; steps follow, then the
        /// main window is closed.
        /// </summary>
        private static void FromMain(string package, string button, params (string Form, System.Action<Form> Step)[] steps)
        {
            // Runs first: choose the package in the selection dialog, then click the requested
            // button on frmMain.
            var all = new (string Form, System.Action<Form> Step)[]
            {
                ("frmSelectBuyoutPackage", f => { var list = UI.Find<ListBox>(f, "lstPackages"); list.SelectedItem = list.Items.Cast<object>().Single(i => i.ToString() == package); UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, button)))
            };
            // Order is selection, button, caller steps, then closing frmMain; that last close ends
            // ShowDialog, so Drive can return.
            UI.Drive(() => new frmMain().ShowDialog(), all.Concat(steps).Concat(new (string, System.Action<Form>)[] { ("frmMain", f => f.Close()) }).ToArray());
        }

        [Fact]
        public void NewPackageIsCreatedListedAndChosenAndAnEmptyNameRefused()
        {
            // Passed by ref to the selection dialog, which writes the chosen package's id into it.
            long id = 0;
            string refusal = null;
            // Clicking OK with an empty description brings up a message box captioned
            // "Description". Once it is closed, the new-package form is still open, so the name is
            // typed and accepted. OK on the selection dialog then returns the new package's id.
            UI.Drive(() => new frmSelectBuyoutPackage().ShowDialog(null, ref id, false),
                ("frmSelectBuyoutPackage", f => UI.Click(UI.Find<Button>(f, "cmdNew"))),
                ("frmNewBuyOutPackage", f => UI.Click(UI.Find<Button>(f, "cmdOK"))),
                ("Description", f => { refusal = UI.MessageText(f); f.Close(); }),
                ("frmNewBuyOutPackage", f => { UI.Find<TextBox>(f, "txtDescription").Text = "Harbor Warehouse"; UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("frmSelectBuyoutPackage", f => UI.Click(UI.Find<Button>(f, "cmdOK"))));
            Assert.Equal("Please provide a name for the BuyOut Package.", refusal);
            Assert.Equal("Harbor Warehouse", mFx.Db.BuyOutPackages.Read(id).Description);
        }

        [Fact]
        public void ImportEstimateBringsTheEstimateWithItsJobNumberAndWbsValueAndGroupsIt()
        {
            BuyOutPackage package = NewPackage("Riverside import");
            string jobNumber = null;
            bool[] types = null;
            FromMain("Riverside import", "cmdImportEstimate", ("frmImportEstimate", f =>
            {
                types = Enumerable.Range(0, 5).Select(UI.Find<CheckedListBox>(f, "lstItemTypes").GetItemChecked).ToArray();
                // Focus moves into the estimate id box and then out of it. The job number read
                // next is expected to be filled in from estimate 1001.
                UI.Find<TextBox>(f, "txtEstimateId").Focus();
                UI.Find<TextBox>(f, "txtEstimateId").Text = "1001";
                UI.Find<TextBox>(f, "txtJobNumber").Focus();
                jobNumber = UI.Find<TextBox>(f, "txtJobNumber").Text;
                // The WBS field is chosen before its value; item 1M is then expected to carry the
                // value as JobCostExtra.
                Choose(UI.Find<ComboBox>(f, "ddlWbsField"), "Area");
                Choose(UI.Find<ComboBox>(f, "ddlWbsValue"), "South");
                UI.Click(UI.Find<Button>(f, "cmdOK"));
            }));
            Assert.Equal(new[] { false, true, true, false, false }, types);
            Assert.Equal("26-104", jobNumber);
            Estimate estimate = mFx.Db.Estimates.Find(package.BuyOutPackageId, "1001");
            Assert.Equal("26-104", estimate.JobNumber);
            Assert.Equal("South", mFx.Db.EstimateItems.Find(estimate.EstimateId, "1M").JobCostExtra);
            // Item 1L is expected not to be imported at all.
            Assert.Null(mFx.Db.EstimateItems.Find(estimate.EstimateId, "1L"));
            // Exactly one material quote group, "03-100", is expected for the package after the
            // import.
            Assert.Equal(new[] { "03-100" }, mFx.Db.QuoteGroups.Query(package.BuyOutPackageId).Where(g => g.ItemType == EstimateItemTypeEnum.Material).Select(g => g.Description));
        }

        [Fact]
        public void AnUnknownEstimateIdShowsTheMessageAndImportsNothing()
        {
            BuyOutPackage package = NewPackage("Unknown import");
            string message = null;
            FromMain("Unknown import", "cmdImportEstimate",
                ("frmImportEstimate", f => { UI.Find<TextBox>(f, "txtEstimateId").Text = "9999"; UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("Import Estimate", f => { message = UI.MessageText(f); f.Close(); }),
                ("frmImportEstimate", f => f.Close()));
            // The expected text is the message .NET gives when row 0 of an empty DataRowCollection
            // is read, shown in a box captioned "Import Estimate".
            Assert.Equal("There is no row at position 0.", message);
            Assert.Null(mFx.Db.Estimates.Find(package.BuyOutPackageId, "9999"));
        }

        [Fact]
        public void BuyoutPackageOptionsSaveYourCompanyAndContactChosenInTheAddressBookAndTheSendWindowStartsFromThem()
        {
            BuyOutPackage package = NewPackage("Options");
            string from = null;
            // The first visit to the send window types a from address and closes without sending.
            // The final assertion expects the send window to show the chosen contact instead, not
            // the typed text.
            FromMain("Options", "cmdSendRequests",
                ("frmSend", f => { UI.Find<TextBox>(f, "txtFromEmail").Text = "Pat Reyes <pat@riverbendbuilders.example>"; f.Close(); }),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdPackageOptions"))),
                ("frmBuyoutPackageOptions", f => UI.Click(UI.Find<Button>(f, "cmdSelectCompany"))),
                ("frmSelectCompany", f =>
                {
                    var grid = UI.Find<DataGridView>(f, "dgvCompanies");
                    // Setting CurrentCell to the company's Name cell selects the row that the
                    // address book returns on OK.
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "Riverbend Builders").Cells["Name"];
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }),
                ("frmBuyoutPackageOptions", f => UI.Click(UI.Find<Button>(f, "cmdOK"))),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdSendRequests"))),
                ("frmSend", f => { from = UI.Find<TextBox>(f, "txtFromEmail").Text; f.Close(); }));
            // The package's from address is built from the company and contact saved through the
            // options dialog.
            Assert.Equal("Jordan Blake <jordan@riverbendbuilders.example>", mFx.Db.BuyOutPackages.GetFromEmailAddress(mFx.Db.BuyOutPackages.Read(package.BuyOutPackageId)));
            Assert.Equal("Jordan Blake <jordan@riverbendbuilders.example>", from);
        }

        [Fact]
        public void QuoteGroupAssignmentIsLoadedFromAndSavedToTheGeneralSettings()
        {
            // Created only so the selection dialog has a package to choose.
            NewPackage("Assignment");
            string material = null;
            FromMain("Assignment", "cmdQuoteGroupAssignment", ("frmQuoteGroupAssignment", f =>
            {
                // The level boxes sit inside the selMaterial and selEquipment controls, so the
                // search starts from those controls.
                material = UI.Find<ComboBox>(UI.Find<Control>(f, "selMaterial"), "ddlLevel1").Text;
                Choose(UI.Find<ComboBox>(UI.Find<Control>(f, "selEquipment"), "ddlLevel1"), "Vendor");
                UI.Click(UI.Find<Button>(f, "cmdOK"));
            }));
            Assert.Equal("Phase Code", material);
            GeneralSettings settings = mFx.Db.GeneralSettings.Read();
            Assert.Equal(("PhaseCode", "Vendor"), (settings.MaterialQuoteGroupAssignment, settings.EquipmentQuoteGroupAssignment));
        }
    }
}
