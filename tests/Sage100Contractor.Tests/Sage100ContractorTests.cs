/*
 * Drives the BuyOut client and its Sage 100 Contractor plug-in against the company and BuyOut
 * database that Sage100Fixture creates once for the class. UI tests start a window through
 * UI.Drive and pass one handler for each form expected to open, in order; each handler finds
 * controls by name, sets them and clicks buttons. Commitment tests build a package of their own
 * with zzSelectedQuote, call Db.Quotes.CreateCommitments, and then read the created rows straight
 * from the company tables through the fixture's Query. Option values set on Db.OperationsSystem
 * are not reset, so tests that depend on numbering set the options they need first. Tests that
 * open plug-in UI reset ExternalUI.Operations to null before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.PlugIns.WindowsClient;
using BrineTia.BuyOut.WindowsClient;
using BrineTia.Common.WindowsClient.Tests;
using Xunit;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    public class Sage100ContractorTests : IClassFixture<Sage100Fixture>
    {
        /// <summary>
        /// The shared fixture holds one company and one BuyOut database, so every test gives its
        /// packages unique descriptions.
        /// </summary>
        private readonly Sage100Fixture mFixture;
        private Database Db => mFixture.Db;

        public Sage100ContractorTests(Sage100Fixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void ConfigureSavesTheNumberingAndAWrongPasswordAsksAgain()
        {
            // The dialog's result is captured inside the lambda, because UI.Drive runs the call
            // itself.
            DialogResult result = DialogResult.None;
            // EditConfiguration is shown by a UI instance loaded fresh from the plug-in's UI
            // assembly and bound to the database's own plug-in, so saving writes to the same
            // settings read below.
            UI.Drive(() => result = mFixture.LoadUI(Db.OperationsSystem).EditConfiguration(null), f =>
            {
                UI.Find<CheckBox>(f, "chkSystemIds").Checked = true;
                Control po = UI.Find<Control>(f, "ctlPurchaseOrderOptions");
                // Purchase orders get client-side numbers (prefix PO, three digits), while
                // subcontracts keep Sage-assigned ids; the saved XML is checked for each of these
                // choices.
                UI.Find<CheckBox>(po, "chkSageAssignedIds").Checked = false;
                UI.Find<TextBox>(po, "txtPrefix").Text = "PO";
                UI.Find<NumericUpDown>(po, "numDigits").Value = 3;
                UI.Find<CheckBox>(UI.Find<Control>(f, "ctlSubcontractOptions"), "chkSageAssignedIds").Checked = true;
                UI.Find<Button>(f, "cmdOK").PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            // The plug-in's options are stored as one XML string in OperationsSettings.
            string saved = Db.DatabaseSettings.Read().OperationsSettings;
            Assert.Contains("<SystemAssignedCommitmentIds>True</SystemAssignedCommitmentIds>", saved);
            Assert.Contains("<SubcontractOptions><SageAssignedIds>True</SageAssignedIds>", saved);
            Assert.Contains("<Prefix>PO</Prefix>", saved);
            Assert.Contains("<DigitsInIdSequence>3</DigitsInIdSequence>", saved);

            // The client started on the database logs in through the plug-in's login form.
            var prompts = new List<string>();
            ExternalUI.Operations = null;
            try
            {
                // Main opens the named database. The handlers, in order: a login form with a wrong
                // password, a second login form with the right password, then two windows that are
                // closed.
                UI.Drive(() => Program.Main(new[] { "localhost", Db.Name }), f =>
                {
                    prompts.Add(UI.Find<Label>(f, "lblCompany").Text);
                    UI.Find<TextBox>(f, "txtUserName").Text = mFixture.Login;
                    UI.Find<TextBox>(f, "txtPassword").Text = "wrong";
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                }, f =>
                {
                    // The second login form should still hold the user name typed in the first
                    // one.
                    prompts.Add(UI.Find<TextBox>(f, "txtUserName").Text);
                    UI.Find<TextBox>(f, "txtPassword").Text = Sage100Fixture.Password;
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                }, f => f.Close(), f => f.Close());
                Assert.Equal(new[] { "Company " + mFixture.Company + " on localhost", mFixture.Login }, prompts);
                // A job name query only succeeds if the login opened the company database.
                Assert.Equal("Riverside Office Building", mFixture.App.CurrentDatabase.OperationsSystem.QueryJobName("1024"));
            }
            finally
            {
                // Main may leave its own Database instance as current; that instance and its
                // plug-in are closed, and the fixture's Db is restored so later tests use it.
                if (mFixture.App.CurrentDatabase != Db)
                {
                    mFixture.App.CurrentDatabase.OperationsSystem.CloseDatabase();
                    mFixture.App.CurrentDatabase.CloseDatabase();
                }
                mFixture.App.CurrentDatabase = Db;
                ExternalUI.Operations = null;
            }
        }

        [Fact]
        public void VendorCustomerJobAndTaxGroupArePickedAndTheVendorImported()
        {
            // Locals passed by ref must be initialized before the calls.
            string vendorId = "", customerId = "", job = "", jobName = "", taxGroup = "", taxGroupName = "";
            Company vendor = null, customer = null;
            UI.Drive(() =>
            {
                ExternalUI.Operations = null;
                // The vendor pick returns both the id and an imported Company, which the
                // assertions below inspect.
                ExternalUI.SelectCompany(null, SourceTypeEnum.Operations, true, ref vendorId, ref vendor, CompanyQueryTypeEnum.Vendor);
                ExternalUI.SelectCompany(null, SourceTypeEnum.Operations, false, ref customerId, ref customer, CompanyQueryTypeEnum.Customer);
                ExternalUI.Operations.SelectJob(null, ref job, ref jobName);
                ExternalUI.Operations.SelectTaxGroup(null, ref taxGroup, ref taxGroupName);
            }, f => zzPickRow(f, "actpay.101"), f => zzPickRow(f, "reccln.501"), f => zzPickItem(f, "1024"), f => zzPickItem(f, "2"));
            Assert.Equal(new[] { "actpay.101", "reccln.501", "1024", "Riverside Office Building", "2", "City Sales Tax" },
                         new[] { vendorId, customerId, job, jobName, taxGroup, taxGroupName });
            Assert.Equal("Riverside Holdings LLC", customer.Name);

            Assert.Equal("Northside Concrete Supply", vendor.Name);
            Assert.Equal("101", vendor.VendorNumber);
            // Address lines are flattened so the test can check both lines and the city in one
            // comparison.
            Assert.Equal("1200 Quarry Road|Suite 4|Springfield", string.Join("|", vendor.Addresses.Select(a => a.Address1 + "|" + a.Address2 + "|" + a.City)));
            Assert.Equal("Dana Miller", vendor.Contacts.Single().Name);
        }

        [Fact]
        public void TheQuoteGroupsWindowAddsAVendorPickedInSagesVendorList()
        {
            // A random suffix makes the description unique, so the package picker in zzInMain
            // matches exactly one entry.
            var package = new BuyOutPackage { Description = "Vendors " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Db.BuyOutPackages.Create(package);
            var group = new QuoteGroup { BuyOutPackageId = package.BuyOutPackageId, Description = "Concrete", ItemType = EstimateItemTypeEnum.Material };
            Db.QuoteGroups.Create(group);
            string row = null;
            // Steps after the package is opened: open the quote groups window, click Add Vendor,
            // pick the vendor row, then read the quotes list and close both windows.
            zzInMain(package, f => UI.Find<Button>(f, "cmdQuoteGroups").PerformClick(),
                f => UI.Find<Button>(f, "cmdAddVendor").PerformClick(),
                f => zzPickRow(f, "actpay.101"), f =>
            {
                ListViewItem quote = UI.Find<ListView>(f, "lvQuotes").Items.Cast<ListViewItem>().Single();
                row = string.Join("|", quote.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
                f.Close();
                // Closing the main window ends Application.Run, which lets UI.Drive return.
                Application.OpenForms["frmMain"].Close();
            });
            // A new quote row shows the vendor name, the status New and a zero amount.
            Assert.Equal("Northside Concrete Supply|New|0.00", row);
            // The picked vendor is stored as a company carrying the vendor number it has in the
            // operations system.
            Assert.Equal("101", Db.Companies.Read(Db.Quotes.Query(group.QuoteGroupId).Single().VendorCompanyId).VendorNumber);
        }

        [Fact]
        public void ACustomerImportsWithItsThreeContacts()
        {
            Company customer = Db.BuyOutPackages.ImportCompany(SourceTypeEnum.Operations, "reccln.501");
            Assert.Equal(new[] { "Alex Chen", "Jordan Lee", "Pat Kim" }, customer.Contacts.Select(c => c.Name).OrderBy(n => n));
            Assert.Equal(2, customer.Addresses.Count);
            // The company's primary contact id is the company id with a .1 suffix; after import,
            // PrimaryContactId must point at the contact imported under that operations id.
            Assert.Equal("reccln.501.1", Db.OperationsSystem.QueryCompany("reccln.501").Tables["Company"].Rows[0]["PrimaryContactId"]);
            Assert.Equal(customer.Contacts.Single(c => c.OperationsId == "reccln.501.1").ContactId, customer.PrimaryContactId);
        }

        [Fact]
        public void ACommitmentNumberTooLongOrAlreadyUsedIsRefused()
        {
            // Each tuple is one job cost line: job, extra, cost code, category.
            Quote quote = zzSelectedQuote("Numbers", EstimateItemTypeEnum.Material, "101", ("1024", "1", "3300", "MAT"));
            // The test expects this number to exist already in the company data, so Update throws.
            quote.CommitmentNumber = "1024-0001";
            Assert.Equal("Commitment already exists.", Assert.Throws<DataValidationException>(() => Db.Quotes.Update(quote)).Message);
            // Twenty-one characters are too long for a commitment id and are refused.
            quote.CommitmentNumber = new string('9', 21);
            Assert.Equal("Commitment ID is too long.", Assert.Throws<DataValidationException>(() => Db.Quotes.Update(quote)).Message);
            // An unused number of valid length is accepted without an exception.
            quote.CommitmentNumber = "1024-0900";
            Db.Quotes.Update(quote);
        }

        [Fact]
        public void SelectedQuotesBecomeASubcontractAndAPurchaseOrderInSageAndAFailingOneSaysWhy()
        {
            // dynamic reaches the plug-in's own option objects, which are not part of
            // OperationsPlugInBase as used here.
            dynamic sage = Db.OperationsSystem;
            sage.SystemAssignedCommitmentIds = true;
            sage.SubcontractOptions.SageAssignedIds = true;
            // With no prefix, the job number included and four digits, the next purchase order on
            // job 1024 is expected to be 1024-0002.
            sage.PurchaseOrderOptions.SageAssignedIds = false;
            sage.PurchaseOrderOptions.Prefix = "";
            sage.PurchaseOrderOptions.IncludeJobNumber = true;
            sage.PurchaseOrderOptions.DigitsInSequence = 4;
            // Subcontracts are numbered by Sage, so this one is expected to get the id 2.
            Quote sub = zzSelectedQuote("Drywall", EstimateItemTypeEnum.Subcontract, "102", ("1024", "3", "9200", "SUB"));
            Quote po = zzSelectedQuote("Concrete", EstimateItemTypeEnum.Material, "101", ("1024", "1", "3300", "MAT"), ("1024", "1", "3100", "1"));
            // Vendor number 999 has no vendor in the company, so this commitment must fail.
            Quote bad = zzSelectedQuote("Rebar", EstimateItemTypeEnum.Material, "999", ("1024", "1", "3300", "MAT"));

            List<string> messages;
            // All three quotes go in one call; a failure is reported in messages while the others
            // are still created.
            Db.Quotes.CreateCommitments(new List<Quote> { sub, po, bad }, out messages);

            // Record 2 is expected to be the subcontract just created.
            DataRow subcontract = mFixture.Query("SELECT * FROM [dbo].[subcon] WHERE [recnum]=2").Rows[0];
            // The amount is 10 units at 150, which gives 1500.00.
            Assert.Equal("2|102|1024|3|1500.00", string.Join("|", subcontract["ctcnum"], subcontract["vndnum"], subcontract["jobnum"], subcontract["phsnum"], subcontract["ctcamt"]));
            Assert.Equal(1, mFixture.Query("SELECT * FROM [dbo].[sbcgln] WHERE [recnum]=2").Rows.Count);
            DataRow order = mFixture.Query("SELECT * FROM [dbo].[pchord] WHERE [recnum]=2").Rows[0];
            // Two lines of 1500 each give the order total of 3000.00.
            Assert.Equal("1024-0002|101|1024|1|3000.00", string.Join("|", order["ordnum"], order["vndnum"], order["jobnum"], order["phsnum"], order["pchttl"]));
            Assert.Equal(2, mFixture.Query("SELECT * FROM [dbo].[pcorln] WHERE [recnum]=2").Rows.Count);

            Assert.Equal("2", Db.Quotes.Read(sub.QuoteId).CommitmentNumber);
            Assert.Equal("1024-0002", Db.Quotes.Read(po.QuoteId).CommitmentNumber);
            Assert.True(Db.Quotes.Read(po.QuoteId).IsCommitted);
            // The failed quote stays uncommitted while the other two are committed.
            Assert.False(Db.Quotes.Read(bad.QuoteId).IsCommitted);
            Assert.Contains(messages, m => m.Contains("Rebar") && m.EndsWith("Invalid field values."));
            // Trim is needed because the vendor message is matched whatever spacing surrounds it.
            Assert.Contains(messages, m => m.Trim() == "Vendor not found: 999");
            Assert.Contains(messages, m => m.StartsWith("Created Subcontract 2 with vendor 102"));
        }

        [Fact]
        public void TaxGroupsAreCheckedAndTheVendorsDistrictReplacesTheJobs()
        {
            // Tax group 9 is refused when the package is created, while group 1 is accepted.
            Assert.Throws<DataValidationException>(() => Db.BuyOutPackages.Create(new BuyOutPackage { Description = "Tax 9", DefaultTaxGroup = "9" }));
            Db.BuyOutPackages.Create(new BuyOutPackage { Description = "Tax 1", DefaultTaxGroup = "1" });
            // For this vendor the test expects tax group 2, not the group 1 that was passed in.
            Assert.Equal("2", Db.OperationsSystem.RetrieveTaxGroup("1024", "1", "3300", "1", "actpay.101"));
        }

        [Fact]
        public void ACommitmentWithoutANumberFailsWithItsReason()
        {
            // With client numbering and no number entered on the quote, the commitment has no id.
            Db.OperationsSystem.SystemAssignedCommitmentIds = false;
            Quote quote = zzSelectedQuote("Unnumbered", EstimateItemTypeEnum.Material, "101", ("1024", "1", "3300", "MAT"));

            List<string> messages;
            Db.Quotes.CreateCommitments(new List<Quote> { quote }, out messages);

            Assert.False(Db.Quotes.Read(quote.QuoteId).IsCommitted);
            // The failure message names the quote's group and gives the reason.
            Assert.Contains(messages, m => m.Contains("Unnumbered") && m.EndsWith("was not created because no commitment Id was entered."));
        }

        [Fact]
        public void TheEstimateImportedWithJob1024AndItsPhaseWbsCodeCommitsInSage()
        {
            Db.OperationsSystem.SystemAssignedCommitmentIds = false;
            // Material and subcontract items are grouped for quotes by their phase.
            GeneralSettings general = Db.GeneralSettings.Read();
            general.MaterialQuoteGroupAssignment = general.SubcontractQuoteGroupAssignment = "PhaseCode";
            Db.GeneralSettings.CreateOrUpdate(general);
            var package = new BuyOutPackage { Description = "Import " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Db.BuyOutPackages.Create(package);
            List<string> recap = null;
            // Steps: open the estimate import, enter estimate 1001 and open the job picker, pick
            // job 1024, choose the WBS field and confirm, then price, select and number in the
            // main window, read the recap, and close both windows.
            zzInMain(package, f => UI.Find<Button>(f, "cmdImportEstimate").PerformClick(), f =>
            {
                UI.Find<TextBox>(f, "txtEstimateId").Focus();
                UI.Find<TextBox>(f, "txtEstimateId").Text = "1001";
                UI.Find<TextBox>(f, "txtJobNumber").Focus();
                UI.Find<Button>(f, "cmdSelectJob").PerformClick();
            }, f => zzPickItem(f, "1024"), f =>
            {
                var field = UI.Find<ComboBox>(f, "ddlWbsField");
                // Wbs Code 2 is the field chosen to supply the phase of the imported items.
                field.SelectedItem = field.Items.Cast<object>().Single(i => i.ToString() == "Wbs Code 2");
                UI.Find<Button>(f, "cmdOK").PerformClick();
            }, f =>
            {
                // Sage's vendors priced, selected and numbered in the groups the import made.
                foreach (QuoteGroup group in Db.QuoteGroups.Query(package.BuyOutPackageId))
                {
                    // Subcontract groups get vendor 102 and all other groups vendor 101, matching
                    // the rows checked below.
                    bool sub = group.ItemType == EstimateItemTypeEnum.Subcontract;
                    Quote quote = zzSelectQuote(group, Db.BuyOutPackages.ImportCompany(SourceTypeEnum.Operations, sub ? "actpay.102" : "actpay.101"));
                    quote.CommitmentNumber = sub ? "SC-7" : "PO-7";
                    Db.Quotes.Update(quote);
                }
                UI.Find<Button>(f, "cmdCreateCommitments").PerformClick();
            }, f =>
            {
                // The recap's messages are kept in a private field, so they are read by reflection
                // from the document of the preview dialog.
                recap = (List<string>)typeof(CreateCommitmentsRecap).GetField("mMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(((PrintPreviewDialog)f).Document);
                f.Close();
            }, f => f.Close());
            // Each row's values are joined with | and the rows with commas, so a whole result can
            // be compared as a single string.
            Func<string, string> rows = sql => string.Join(",", mFixture.Query(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            // Both purchase order lines are expected with vendor 101, job 1024, phase 1, cost code
            // 3300 and category 1.
            Assert.Equal("101|1024|1|3300.000|1,101|1024|1|3300.000|1", rows("SELECT [o].[vndnum],[o].[jobnum],[o].[phsnum],[l].[cstcde],[l].[csttyp] FROM [dbo].[pchord] [o] " +
                                                                     "INNER JOIN [dbo].[pcorln] [l] ON [l].[recnum]=[o].[recnum] WHERE [o].[ordnum]='PO-7'"));
            // The subcontract line is expected with vendor 102 and category 4.
            Assert.Equal("102|1024|1|3300.000|4", rows("SELECT [s].[vndnum],[s].[jobnum],[s].[phsnum],[l].[cstcde],[l].[csttyp] FROM [dbo].[subcon] [s] " +
                                                       "INNER JOIN [dbo].[sbcgln] [l] ON [l].[recnum]=[s].[recnum] WHERE [s].[ctcnum]='SC-7'"));
            Assert.Contains(recap, m => m.StartsWith("Created Purchase Order PO-7 with vendor 101"));
        }

        /// <summary>
        /// A package with one item per job cost line (job, extra, cost code, category; 10 units of
        /// 150) in a quote group of its own, and the selected, priced quote of the vendor with that
        /// Sage vendor number.
        /// </summary>
        private Quote zzSelectedQuote(string name, EstimateItemTypeEnum type, string vendorNumber, params (string Job, string Extra, string Code, string Category)[] lines)
        {
            // A random suffix keeps packages from different tests apart in the shared database.
            var package = new BuyOutPackage { Description = name + " " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Db.BuyOutPackages.Create(package);
            var estimate = new Estimate { BuyOutPackageId = package.BuyOutPackageId, Name = name, JobNumber = "1024" };
            Db.Estimates.Create(estimate);
            var phase = new EstimatePhase { EstimateId = estimate.EstimateId, PhaseCode = "01", Description = name };
            Db.EstimatePhases.Create(phase);
            foreach (var line in lines)
            {
                // 10 units at 150 each give the stored amount of 1500.
                var item = new EstimateItem { EstimateId = estimate.EstimateId, PhaseId = phase.PhaseId, ItemNumber = line.Code, Description = name + " " + line.Code,
                                              ItemType = type, Units = 10, UnitOfMeasure = "EA", UnitPrice = 150, Amount = 1500,
                                              JobCostJob = line.Job, JobCostExtra = line.Extra, JobCostCode = line.Code, JobCostCategory = line.Category };
                Db.EstimateItems.Create(item);
                // AssignQuoteGroup takes the item's RowVersion, so the item is read back after
                // Create to get the stored value.
                item = Db.EstimateItems.Read(item.ItemId);
                // Every line is assigned to the group named after the package, so all lines share
                // one quote group.
                Db.BuyOutPackages.AssignQuoteGroup(package.BuyOutPackageId, name, item.ItemId, item.RowVersion);
            }

            // The vendor number is what links this company to a vendor in the company database.
            var vendor = new Company { Name = "Vendor " + vendorNumber, VendorNumber = vendorNumber };
            Db.Companies.Create(vendor);
            return zzSelectQuote(Db.QuoteGroups.Find(package.BuyOutPackageId, name), vendor);
        }

        /// <summary>
        /// The vendor's quote in the group, priced at 150 an item and selected.
        /// </summary>
        private Quote zzSelectQuote(QuoteGroup group, Company vendor)
        {
            // The quote is created in the group, and each of its detail rows is then priced.
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            Db.Quotes.Create(quote);
            // Each detail row is priced at 150 per unit.
            foreach (DataRow row in Db.Quotes.QueryItemData(quote.QuoteId, false).Tables["Details"].Rows.Cast<DataRow>().ToList())
                Db.Quotes.UpdateItemData(new[] { row }, "UnitPrice", 150.0);
            // The group is read again so SelectedQuoteId is set on the stored record rather than
            // on the caller's copy.
            group = Db.QuoteGroups.Read(group.QuoteGroupId);
            group.SelectedQuoteId = quote.QuoteId;
            Db.QuoteGroups.Update(group);
            // The quote is returned as stored after pricing and selection.
            return Db.Quotes.FullRead(quote.QuoteId);
        }

        /// <summary>
        /// The client's main window on the package, picked in its package picker, and the steps after
        /// it; the plug-in's UI is loaded afresh.
        /// </summary>
        private static void zzInMain(BuyOutPackage package, params Action<Form>[] steps)
        {
            // Clearing Operations here and again in finally keeps each run from reusing a plug-in
            // UI left over from another test.
            ExternalUI.Operations = null;
            try
            {
                // The first handler picks the package in the package picker; the caller's steps
                // follow it in order.
                UI.Drive(() => Application.Run(new frmMain()), new Action<Form>[] { f =>
                {
                    var packages = UI.Find<ListBox>(f, "lstPackages");
                    packages.SelectedItem = packages.Items.Cast<object>().Single(i => i.ToString() == package.Description);
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                } }.Concat(steps).ToArray());
            }
            finally { ExternalUI.Operations = null; }
        }

        /// <summary>
        /// Selects the grid row whose first cell equals the id and confirms; Single throws if the
        /// id is missing or appears twice.
        /// </summary>
        private static void zzPickRow(Form form, string companyId)
        {
            DataGridView grid = UI.Find<DataGridView>(form, "dgvCompanies");
            grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == companyId).Selected = true;
            UI.Find<Button>(form, "cmdOK").PerformClick();
        }

        /// <summary>
        /// Selects the list item whose text equals the id and confirms; Single throws unless
        /// exactly one item matches.
        /// </summary>
        private static void zzPickItem(Form form, string id)
        {
            UI.Find<ListView>(form, "lvwItems").Items.Cast<ListViewItem>().Single(i => i.Text == id).Selected = true;
            UI.Find<Button>(form, "cmdOK").PerformClick();
        }
    }
}
