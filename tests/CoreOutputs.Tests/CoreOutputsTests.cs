/*
 * Checks the Core's printed and mailed outputs against the package that OutputsFixture builds once
 * and shares with every test in the class. Documents are rendered through
 * OutputsFixture.PreviewText, which gives one text string per page, and the assertions look for
 * labels, vendor names and amounts in that text. Some tests add their own packages, companies or
 * quotes to the same database. The mail tests count the fixture's captured messages before sending
 * and skip that many afterwards, so mail from earlier tests is ignored. The e-mail tests block on
 * SendEmailsAsync with Wait, and the workbook test writes a temporary .xlsx and reads it back with
 * EPPlus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Email;
using BrineTia.BuyOut.Core.Excel;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using OfficeOpenXml;
using Xunit;

namespace BrineTia.BuyOut.Core.Tests
{
    /// <summary>
    /// The Core's outputs: the printed quote documents and reports, the RFQ and PO e-mails and the quote
    /// workbook, on the package of OutputsFixture. Printing needs the stand-in printer and OCR needs
    /// tesseract (scripts/services.sh, .ci/run).
    /// </summary>
    public class CoreOutputsTests : IClassFixture<OutputsFixture>
    {
        /// <summary>
        /// One fixture instance serves the whole class, so records a test creates stay visible to
        /// later tests; tests therefore filter by group or by committed state rather than taking
        /// all quotes.
        /// </summary>
        private readonly OutputsFixture mFixture;
        private Database Db => mFixture.Db;

        public CoreOutputsTests(OutputsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void TheRequestForQuoteDocumentShowsEachVendorsItemsAndARealPrintMarksTheQuotesSent()
        {
            // Only the quotes of one group are taken, because the fixture's package holds quotes
            // in other groups too.
            var quotes = mFixture.Quotes().Where(q => q.QuoteGroupId == mFixture.Grout.QuoteGroupId).ToList();
            // The preview renders one page per vendor quote, so two quotes give two pages, each
            // starting its own page count at Page 1.
            var pages = OutputsFixture.PreviewText(Db.Quotes.RequestForQuoteDocument(quotes));
            Assert.Equal(2, pages.Count);
            Assert.All(pages, p => Assert.Contains("Item 300", p));
            Assert.All(pages, p => Assert.Contains("Total", p));
            Assert.Contains("Acme Supply", pages[0]);
            Assert.Contains("Best Materials", pages[1]);
            Assert.All(pages, p => Assert.Contains("Page 1", p));
            // Previewing must not count as sending: no quote has a DateSent yet at this point.
            Assert.All(quotes, q => Assert.Null(Db.Quotes.Read(q.QuoteId).DateSent));

            // A fresh document is built for the real print. StandardPrintController replaces the
            // default controller, which would otherwise show a status dialog.
            var document = Db.Quotes.RequestForQuoteDocument(quotes);
            document.PrintController = new StandardPrintController();
            document.Print();
            // Only the real print stamps DateSent, and it does so on every quote it printed.
            Assert.All(quotes, q => Assert.NotNull(Db.Quotes.Read(q.QuoteId).DateSent));
        }

        [Fact]
        public void ThePurchaseOrderDocumentShowsTheVendorItemsAndTotal()
        {
            // Single throws unless the fixture holds exactly one committed quote.
            var quote = mFixture.Quotes().Single(q => q.IsCommitted);
            string page = OutputsFixture.PreviewText(new PurchaseOrderDocument(Db, new List<Quote> { quote })).Single();
            Assert.Contains("Acme Supply", page);
            Assert.Contains("Item 200", page);
            Assert.Contains("155.00", page);
        }

        [Fact]
        public void ThePackageReportsAndTheCommitmentsRecapRenderTheirRows()
        {
            long id = mFixture.Package.BuyOutPackageId;
            // Each report is paired with text that must appear somewhere in its output; the recap
            // takes its messages directly instead of reading the database.
            var reports = new Dictionary<PrintDocument, string[]>
            {
                { new CommitmentList(Db) { BuyoutPackageId = id }, new[] { "Acme Supply", "Best Materials", "Material" } },
                { new ItemReport(Db) { BuyoutPackageId = id }, new[] { "Item 200", "Concrete", "Grout" } },
                { new QuoteGroupSummary(Db) { BuyoutPackageId = id }, new[] { "Grout", "Best Materials", "Committed" } },
                { new VendorPhoneList(Db) { BuyoutPackageId = id }, new[] { "Acme Supply", "Ann Lee", "sales@best.test" } },
                { new CreateCommitmentsRecap(mFixture.Package.Description, new List<string> { "Commitment PO-1001 created for Acme Supply." }), new[] { "PO-1001 created" } }
            };
            foreach (var report in reports)
            {
                // Pages are joined so an expected string may come from any page.
                string text = string.Join("\n", OutputsFixture.PreviewText(report.Key));
                // The failure message carries the whole rendered text, which makes a missing row
                // easy to see.
                Assert.All(report.Value, expected => Assert.True(text.Contains(expected), expected + " is not in: " + text));
            }
        }

        [Fact]
        public void TheCommitmentListNamesTheItemTypeOfEachQuotesGroup()
        {
            // A package of its own keeps the fixture's groups out of the row count.
            var package = new BuyOutPackage { Description = "Categories" };
            Db.BuyOutPackages.Create(package);
            // One group per non-material item type, each with a single quote, which should give
            // exactly three rows.
            foreach (var type in new[] { EstimateItemTypeEnum.Subcontract, EstimateItemTypeEnum.Equipment, EstimateItemTypeEnum.Other })
            {
                var group = new QuoteGroup { BuyOutPackageId = package.BuyOutPackageId, ItemType = type, Description = type.ToString() };
                Db.QuoteGroups.Create(group);
                Db.Quotes.Create(new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = mFixture.Acme.CompanyId });
            }
            // PreviewPrintController renders without a printer; printing is what fills DataSource,
            // so the rows are read after Print.
            var list = new CommitmentList(Db) { BuyoutPackageId = package.BuyOutPackageId, PrintController = new PreviewPrintController() };
            list.Print();
            Assert.Equal(3, list.DataSource.Rows.Count);
            // Each group's description was set to its type name, so equal columns mean Category
            // shows the item type.
            Assert.All(list.DataSource.Rows.Cast<DataRow>(), row => Assert.Equal(row["QuoteGroupDescription"], row["Category"]));
        }

        [Fact]
        public void RequestForQuoteEmailsRefuseAVendorWithoutAddressThenSendOneMessagePerQuoteWithItsWorkbook()
        {
            // A company with no primary contact has no address to mail to.
            var cole = new Company { Name = "Cole Concrete", PrimaryContactId = null };
            Db.Companies.Create(cole);
            // The quote is never stored; the id -1 only has to match its key in the Quotes
            // dictionary, since validation reads the quote as given.
            var noAddress = new Quote { QuoteId = -1, QuoteGroupId = mFixture.Grout.QuoteGroupId, VendorCompanyId = cole.CompanyId, VendorName = cole.Name, QuoteGroupDescription = "Grout" };
            var options = new SendOptionsModel { FromAddress = "Pat Buyer <pat@brine.test>", Quotes = new Dictionary<long, Quote> { { -1, noAddress } } };
            List<string> messages;
            // Validation fails and names the vendor and group in a single message.
            Assert.False(new RequestForQuoteEmail(Db, options).HasValidateEmailAddresses(out messages));
            Assert.Equal(new[] { "No email address for Cole Concrete under Quote Group 'Grout'." }, messages);

            var quotes = mFixture.Quotes().Where(q => q.QuoteGroupId == mFixture.Grout.QuoteGroupId).ToList();
            // SendViaEmailAsExcel makes each message carry the quote as a RequestForQuote.xlsx
            // attachment.
            options = new SendOptionsModel { Method = SendMethodEnum.SendViaEmailAsExcel, FromAddress = "Pat Buyer <pat@brine.test>", Quotes = quotes.ToDictionary(q => q.QuoteId) };
            var email = new RequestForQuoteEmail(Db, options);
            Assert.True(email.HasValidateEmailAddresses(out messages));
            var progress = new List<string>();
            // ProgressChanged reports each quote together with its EmailStatus after it is
            // handled.
            email.ProgressChanged += (sender, quote) => progress.Add(quote.VendorName + " " + quote.EmailStatus);
            // Messages are counted first, so only the ones this send adds are examined.
            int before = mFixture.Messages().Count;
            email.SendEmailsAsync().Wait();

            var sent = mFixture.Messages().Skip(before).ToList();
            Assert.Equal(2, sent.Count);
            Assert.Contains(sent, m => m.Contains("To: Ann Lee <ann@acme.test>") && m.Contains("Subject: Request For Quote") && m.Contains("RequestForQuote.xlsx") && m.Contains("Item 300"));
            Assert.Contains(sent, m => m.Contains("To: Best Materials <sales@best.test>"));
            Assert.Contains("Acme Supply Sent", progress);
            Assert.Contains("Best Materials Sent", progress);
            // Each quote's Notes receive a copy of the message that was sent, subject included.
            Assert.All(quotes, q => Assert.Contains("Subject: Request For Quote", Db.Quotes.Read(q.QuoteId).Notes));
        }

        [Fact]
        public void APurchaseOrderEmailGoesToTheCommittedVendorAndIsNotedOnItsQuote()
        {
            var quote = mFixture.Quotes().Single(q => q.IsCommitted);
            // CcAddress should appear in the message headers that are recorded on the quote.
            var options = new SendOptionsModel { FromAddress = "Pat Buyer <pat@brine.test>", CcAddress = "office@brine.test", Quotes = new Dictionary<long, Quote> { { quote.QuoteId, quote } } };
            int before = mFixture.Messages().Count;
            new PurchaseOrderEmail(Db, options).SendEmailsAsync().Wait();

            string message = mFixture.Messages().Skip(before).Single();
            Assert.Contains("Subject: Purchase Order", message);
            Assert.Contains("purchase order PO-1001", message);
            // The status is written on the Quote object that was passed in, not only on the stored
            // row.
            Assert.Equal("Sent", quote.EmailStatus);
            Assert.Contains("Cc: office@brine.test", Db.Quotes.Read(quote.QuoteId).Notes);
        }

        [Fact]
        public void TheQuoteWorkbookHoldsTheQuotesItemsAndNamedCells()
        {
            var quote = mFixture.Quotes().Single(q => q.IsCommitted);
            // A random name keeps parallel or repeated runs from colliding on the same temp file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            // The template supplies the named cells and the QuoteItems table; GetQuoteXML provides
            // the data that fills them.
            new QuoteWorkbook("PurchaseOrderTemplate.xltx").CreateWorkbook(Db.Quotes.GetQuoteXML(quote), file);

            using (var workbook = new ExcelPackage(new FileInfo(file)))
            {
                var names = workbook.Workbook.Names;
                // Named ranges hold the header values, so they are read by name rather than by
                // cell address.
                Assert.Equal("PO-1001", names["CommitmentNumber"].Value);
                Assert.Equal(new DateTime(2026, 12, 1).ToShortDateString(), names["CommitmentDate"].Value);
                Assert.Contains("Acme Supply", (string)names["ToCompany"].Value);
                var table = workbook.Workbook.Worksheets.SelectMany(w => w.Tables).Single(t => t.Name == "QuoteItems");
                var sheet = table.WorkSheet;
                // The table's first row is its header, so the first item row is one row below it.
                int first = table.Address.Start.Row + 1;
                // Column 2 of the table holds item numbers and column 6 holds amounts, stored as
                // doubles.
                Assert.Equal(new object[] { "Item 100", "Item 200" }, new[] { sheet.Cells[first, 2].Value, sheet.Cells[first + 1, 2].Value });
                Assert.Equal(new object[] { 45.0, 110.0 }, new[] { sheet.Cells[first, 6].Value, sheet.Cells[first + 1, 6].Value });
            }
            // The file is deleted only after the using block has closed the package.
            File.Delete(file);
        }
    }
}
