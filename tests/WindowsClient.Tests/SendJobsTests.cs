/*
 * Drives the buy-out main window to send requests for quote, create commitments, e-mail purchase
 * orders and print a package report, then checks the database, an output folder, a mail outbox and
 * a printer queue. SendFixture seeds its data once for the whole test class, so every test sees
 * what earlier tests sent. Tests therefore count messages or printer jobs before acting and check
 * only what was added. Each test lists its form steps as (form name, action) pairs, and UI.Drive
 * runs them in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient.Tests;
using Xunit;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    /// <summary>
    /// ClientFixture's database with the NoOperationsSystem plug-in writing to a folder of its own, a
    /// sender and two vendors with addresses. Main Street Clinic's group has a quote of each vendor;
    /// River Bridge has five groups, each with a chosen quote: Steel (PO-1) and Lumber (PO-2)
    /// numbered, Paint without a number (the plug-in refuses it), Glass committed as PO-0 and the
    /// subcontract Formwork committed as SC-0. The SendGrid stand-in runs with an outbox of its own.
    /// </summary>
    public class SendFixture : ClientFixture, IDisposable
    {
        public SendGridFixture SendGrid { get; private set; }
        /// <summary>
        /// The folder name carries a fresh GUID, so each run writes to an empty folder of its own;
        /// Dispose deletes it with its contents.
        /// </summary>
        public string Folder { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SendTest_" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Holds the two quotes of the first package's group, whose DateSent the print test checks.
        /// </summary>
        public List<Quote> Requests { get; } = new List<Quote>();
        /// <summary>
        /// Maps each group name to its selected quote id, so tests can reread that quote after an
        /// action.
        /// </summary>
        public Dictionary<string, long> Chosen { get; } = new Dictionary<string, long>();

        public SendFixture()
        {
            // Single throws unless exactly one accounting plug-in assembly ends with that file
            // name; the estimating plug-in is simply the first one listed.
            Db.DatabaseSettings.Create(new DatabaseSettings
            {
                EstimatingPlugInTypeID = Program.BuyOutApp.EstimatingPlugIns.First().TypeGUID,
                EstimatingDatabaseIdentifier = "localhost;Estimates;AddressBook;StandardItems",
                OperationsPlugInTypeID = Program.BuyOutApp.AccountingPlugIns.Single(p => p.Assembly.EndsWith("NoOperationsSystem.dll")).TypeGUID
            });
            // With system-assigned ids off, the CommitmentNumber set on each quote below is what
            // the plug-in uses. The output folder is where the commitment test looks for files
            // such as PO-1.txt.
            Db.OperationsSystem.Settings.LoadXml("<Settings><SystemAssignedCommitmentIds>False</SystemAssignedCommitmentIds><OutputFolder>" + Folder + "</OutputFolder></Settings>");
            Company builder = zzCompany("Brine Builders", "pat@brine.test"), acme = zzCompany("Acme Supply", "ann@acme.test"), best = zzCompany("Best Materials", "sales@best.test");
            foreach (BuyOutPackage package in new[] { Package, OtherPackage })
            {
                // The package is read again from the database before the update, rather than
                // updating the fixture's own copy.
                BuyOutPackage saved = Db.BuyOutPackages.Read(package.BuyOutPackageId);
                saved.FromCompanyId = builder.CompanyId;
                Db.BuyOutPackages.Update(saved);
            }
            Requests.Add(zzQuote(Group, acme));
            Requests.Add(zzQuote(Group, best));
            var estimate = new Estimate { BuyOutPackageId = OtherPackage.BuyOutPackageId, Name = "Bridge estimate", JobNumber = "J-200" };
            Db.Estimates.Create(estimate);
            var phase = new EstimatePhase { EstimateId = estimate.EstimateId, PhaseCode = "05", Description = "Metals" };
            Db.EstimatePhases.Create(phase);
            // Formwork is the only subcontract item. Paint gets an empty number, which is what
            // later draws the refusal in the commitment recap.
            foreach (var (name, number) in new[] { ("Steel", "PO-1"), ("Lumber", "PO-2"), ("Paint", ""), ("Glass", "PO-0"), ("Formwork", "SC-0") })
            {
                var item = new EstimateItem { EstimateId = estimate.EstimateId, PhaseId = phase.PhaseId, ItemNumber = name, Description = name, ItemType = name == "Formwork" ? EstimateItemTypeEnum.Subcontract : EstimateItemTypeEnum.Material, Units = 2, UnitOfMeasure = "EA", UnitPrice = 50, Amount = 100 };
                Db.EstimateItems.Create(item);
                // Read again after creating the item, so AssignQuoteGroup receives the item's
                // stored RowVersion.
                item = Db.EstimateItems.Read(item.ItemId);
                Db.BuyOutPackages.AssignQuoteGroup(OtherPackage.BuyOutPackageId, name, item.ItemId, item.RowVersion);
                // The assignment created the group; it is looked up by package and group name to
                // get its id.
                QuoteGroup group = Db.QuoteGroups.Find(OtherPackage.BuyOutPackageId, name);
                // Lumber goes to the second vendor and every other group to the first.
                Quote quote = zzQuote(group, name == "Lumber" ? best : acme);
                // ToList takes a snapshot of the detail rows before any of them are updated; each
                // row's UnitPrice is set to 45.
                foreach (DataRow row in Db.Quotes.QueryItemData(quote.QuoteId, false).Tables["Details"].Rows.Cast<DataRow>().ToList())
                    Db.Quotes.UpdateItemData(new[] { row }, "UnitPrice", 45.0);
                // The group and then the quote are read again before each update, so the update
                // starts from the stored row.
                group = Db.QuoteGroups.Read(group.QuoteGroupId);
                group.SelectedQuoteId = quote.QuoteId;
                Db.QuoteGroups.Update(group);
                quote = Db.Quotes.Read(quote.QuoteId);
                quote.CommitmentNumber = number;
                // Only Glass and Formwork start committed, so creating commitments has Steel,
                // Lumber and Paint left to handle; Glass's PO-0 file is therefore never written.
                quote.IsCommitted = name == "Glass" || name == "Formwork";
                Db.Quotes.UpdateCommitment(quote);
                Chosen[name] = quote.QuoteId;
            }
            SendGrid = new SendGridFixture();
        }

        /// <summary>
        /// The address needs the new CompanyId, so the company is created first and updated a
        /// second time to point at its street address.
        /// </summary>
        private Company zzCompany(string name, string email)
        {
            var company = new Company { Name = name, EmailAddress = email, PrimaryContactId = null };
            Db.Companies.Create(company);
            var address = new CompanyAddress { CompanyId = company.CompanyId, Address1 = "1 " + name + " Way", City = "Shelbyville" };
            Db.CompanyAddresses.Create(address);
            company.StreetAddressId = address.AddressId;
            Db.Companies.Update(company);
            return company;
        }

        /// <summary>
        /// Creates a bare quote with only its group and vendor set.
        /// </summary>
        private Quote zzQuote(QuoteGroup group, Company vendor)
        {
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            Db.Quotes.Create(quote);
            return quote;
        }

        /// <summary>
        /// Hides the base Dispose. Because the class declares IDisposable again, an interface call
        /// lands here. It disposes the mail outbox, then the base fixture, then deletes the output
        /// folder.
        /// </summary>
        public new void Dispose()
        {
            SendGrid.Dispose();
            base.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// From the main window: requests for quote printed after their preview and e-mailed as
    /// workbooks, commitments created with their recap, purchase orders e-mailed, and a package
    /// report printed after its preview. Printing needs the stand-in printer.
    /// </summary>
    public class SendJobsTests : IClassFixture<SendFixture>
    {
        private readonly SendFixture mFx;

        public SendJobsTests(SendFixture fx)
        {
            mFx = fx;
            // The forms read the application's current database, so each test points it at the
            // fixture's database before driving any window.
            Program.BuyOutApp.CurrentDatabase = fx.Db;
        }

        /// <summary>
        /// Opens the main window on the package and runs the steps from its button on; the main
        /// window is closed at the end.
        /// </summary>
        private static void FromMain(string package, string button, params (string Form, Action<Form> Step)[] steps)
        {
            // Every run starts the same way: choose the package in the selection dialog, then
            // click the named button on the main window. The caller's steps follow, and closing
            // the main window comes last.
            var all = new List<(string, Action<Form>)>
            {
                ("frmSelectBuyoutPackage", Choose(package)),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, button)))
            };
            all.AddRange(steps);
            all.Add(("frmMain", f => f.Close()));
            UI.Drive(() => new frmMain().ShowDialog(), all.ToArray());
        }

        private static Action<Form> Choose(string package)
        {
            // The package must match an item's ToString exactly; Single throws if no item matches
            // or more than one does.
            return f => { UI.Find<ListBox>(f, "lstPackages").SelectedItem = UI.Find<ListBox>(f, "lstPackages").Items.Cast<object>().Single(i => i.ToString() == package); UI.Click(UI.Find<Button>(f, "cmdOK")); };
        }

        /// <summary>
        /// The jobs the stand-in printer's queue has had.
        /// </summary>
        private static int PrinterJobs()
        {
            // "-W all" lists finished jobs as well as pending ones, so the count only grows. Job
            // lines start with the queue name and a dash, and the tests compare counts taken
            // before and after an action.
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W all -o BuyOutPrinter") { UseShellExecute = false, RedirectStandardOutput = true });
            string output = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            return output.Split('\n').Count(l => l.StartsWith("BuyOutPrinter-"));
        }

        private static Action<Form> Close(Action<string> text)
        {
            // Captures the message box text through the callback before closing the box.
            return f => { text(UI.MessageText(f)); f.Close(); };
        }

        [Fact]
        public void RequestsForQuotePreviewThenPrintAndTheQuotesAreMarkedSent()
        {
            // Set one second earlier, so a DateSent written within the same second still passes
            // the >= check.
            DateTime start = DateTime.Now.AddSeconds(-1);
            // pages is assigned inside the preview step and read after the window closes.
            int jobs = PrinterJobs(), pages = 0;
            FromMain("Main Street Clinic", "cmdSendRequests",
                ("frmSend", f => { UI.Find<RadioButton>(f, "rbPrint").Checked = true; UI.Click(UI.Find<Button>(f, "cmdPreview")); }),
                ("dlgPreview", f => { UI.WaitFor(() => (pages = UI.PreviewPages((PrintPreviewDialog)f)) > 0); f.Close(); }),
                ("frmSend", f => UI.Click(UI.Find<Button>(f, "cmdOK"))));
            // Expects two preview pages, which matches the two requests in the group.
            Assert.Equal(2, pages);
            Assert.True(PrinterJobs() > jobs);
            Assert.All(mFx.Requests, q => Assert.True(mFx.Db.Quotes.Read(q.QuoteId).DateSent >= start));
        }

        [Fact]
        public void RequestsForQuoteRefuseAnEmptyFromThenGoByEmailWithTheirWorkbooksAndTheOptionsAreKept()
        {
            string refusal = null, result = null, keptFrom = null;
            // The outbox is shared by all tests, so only messages after this count are checked.
            int before = mFx.SendGrid.Messages().Count;
            FromMain("Main Street Clinic", "cmdSendRequests",
                ("frmSend", f =>
                {
                    UI.Find<RadioButton>(f, "rbEmail").Checked = true;
                    UI.Find<CheckBox>(f, "cbSendAsExcel").Checked = true;
                    // The From box is emptied first so that OK raises the "From Address" message;
                    // the second OK supplies an address.
                    UI.Find<TextBox>(f, "txtFromEmail").Text = "";
                    UI.Click(UI.Find<Button>(f, "cmdOK"));
                }),
                ("From Address", Close(t => refusal = t)),
                ("frmSend", f => { UI.Find<TextBox>(f, "txtFromEmail").Text = "Pat Buyer <pat@brine.test>"; UI.Click(UI.Find<Button>(f, "cmdOK")); }),
                ("Send Requests For Quotes", Close(t => result = t)),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdSendRequests"))),
                ("frmSend", f => { keptFrom = UI.Find<TextBox>(f, "txtFromEmail").Text; f.Close(); }));

            Assert.Equal("From email address is required.", refusal);
            // The result text is split into lines and sorted, so the check does not depend on the
            // order in which vendors were sent.
            Assert.Equal(new[] { "Acme Supply: Sent", "Best Materials: Sent" }, result.Split(new[] { Environment.NewLine }, StringSplitOptions.None).OrderBy(l => l));
            List<string> sent = mFx.SendGrid.Messages().Skip(before).ToList();
            Assert.Equal(2, sent.Count);
            Assert.All(sent, m => Assert.Contains("RequestForQuote.xlsx", m));
            Assert.Contains(sent, m => m.Contains("To: Acme Supply <ann@acme.test>"));
            // Reopening the send window from the same package shows the From address typed in the
            // earlier send.
            Assert.Equal("Pat Buyer <pat@brine.test>", keptFrom);
        }

        [Fact]
        public void AnotherPackagesSendWindowStartsFromItsFromAddressWithoutTheAttachmentsAndKeepsTheCc()
        {
            string from = null, cc = null;
            int attachments = -1;
            FromMain("Main Street Clinic", "cmdSendRequests",
                ("frmSend", f =>
                {
                    UI.Find<TextBox>(f, "txtFromEmail").Text = "Pat Buyer <pat@brine.test>";
                    UI.Find<TextBox>(f, "txtCcEmail").Text = "office@brine.test";
                    // The test assembly's own file serves as an existing file to attach.
                    UI.Find<SendQuoteOptions>(f, "sendQuoteOptions").Options.AddAttachment(typeof(SendJobsTests).Assembly.Location);
                    f.Close();
                }),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdSelectPackage"))),
                ("frmSelectBuyoutPackage", Choose("River Bridge")),
                ("frmMain", f => UI.Click(UI.Find<Button>(f, "cmdSendPurchaseOrders"))),
                ("frmSend", f => { from = UI.Find<TextBox>(f, "txtFromEmail").Text; cc = UI.Find<TextBox>(f, "txtCcEmail").Text; attachments = UI.Find<ListView>(f, "lvAttachments").Items.Count; f.Close(); }));
            // After switching packages, From shows the other package's sender company with its
            // e-mail, not the typed value. The Cc is kept and the attachment list starts empty.
            Assert.Equal("Brine Builders <pat@brine.test>", from);
            Assert.Equal("office@brine.test", cc);
            Assert.Equal(0, attachments);
        }

        [Fact]
        public void CreateCommitmentsCommitsTheChosenQuotesAndTheRecapSaysWhyOneWasRefused()
        {
            List<string> recap = null;
            FromMain("River Bridge", "cmdCreateCommitments",
                ("dlgPreview", f =>
                {
                    var document = (CreateCommitmentsRecap)((PrintPreviewDialog)f).Document;
                    // Reads the private mMessages list by reflection, so renaming that field
                    // breaks this test. The list is fetched by reference before the wait, so
                    // messages added while the preview renders still appear in it.
                    recap = (List<string>)typeof(CreateCommitmentsRecap).GetField("mMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(document);
                    UI.WaitFor(() => UI.PreviewPages((PrintPreviewDialog)f) > 0);
                    f.Close();
                }));

            Assert.True(File.Exists(Path.Combine(mFx.Folder, "PO-1.txt")));
            Assert.True(File.Exists(Path.Combine(mFx.Folder, "PO-2.txt")));
            Assert.True(mFx.Db.Quotes.Read(mFx.Chosen["Steel"]).IsCommitted);
            Assert.False(mFx.Db.Quotes.Read(mFx.Chosen["Paint"]).IsCommitted);
            // Glass was committed in the fixture, so creating commitments writes no file for PO-0.
            Assert.False(File.Exists(Path.Combine(mFx.Folder, "PO-0.txt")));
            Assert.Contains("Commitment for Paint / Acme Supply - No commitment Id was entered.", recap);
            Assert.Contains("Purchase order PO-2 created.", recap);
        }

        [Fact]
        public void PurchaseOrdersGoByEmailToTheCommittedVendors()
        {
            int before = mFx.SendGrid.Messages().Count;
            FromMain("River Bridge", "cmdSendPurchaseOrders",
                ("frmSend", f => UI.Click(UI.Find<Button>(f, "cmdOK"))),
                ("Send Purchase Orders", f => f.Close()));
            List<string> sent = mFx.SendGrid.Messages().Skip(before).ToList();
            // Glass was committed in the fixture as PO-0, so its order is mailed whatever order
            // the tests run in. Paint is never committed, and Formwork is a subcontract, so
            // neither may appear.
            Assert.Contains(sent, m => m.Contains("Subject: Purchase Order") && m.Contains("for Glass under purchase order PO-0"));
            Assert.DoesNotContain(sent, m => m.Contains("Request For Quote") || m.Contains("for Paint under") || m.Contains("for Formwork under"));
        }

        [Fact]
        public void APackageReportPrintedAfterItsPreviewReachesThePrinter()
        {
            int jobs = PrinterJobs();
            // Opens the report form directly, without going through the main window, for the
            // fixture's first package.
            UI.Drive(() => new frmBuyoutPackageReport().ShowDialog(null, new ItemReport(mFx.Db), mFx.Package.BuyOutPackageId),
                ("frmBuyoutPackageReport", f => UI.Click(UI.Find<Button>(f, "cmdPreview"))),
                ("printPreviewDialog1", f => { UI.WaitFor(() => UI.PreviewPages((PrintPreviewDialog)f) > 0); f.Close(); }),
                ("frmBuyoutPackageReport", f => UI.Click(UI.Find<Button>(f, "cmdPrint"))));
            Assert.True(PrinterJobs() > jobs);
        }
    }
}
