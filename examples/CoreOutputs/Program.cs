using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Email;
using BrineTia.BuyOut.Core.Excel;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;

namespace BrineTia.BuyOut.Examples
{
    /// <summary>
    /// Runs the Core's outputs for one package as the client would: previews each report and quote
    /// document to PNG pages, e-mails the requests for quote (with their workbooks) and writes each
    /// quote's request workbook.
    /// Usage: CoreOutputs.exe server database package-name-or-id output-folder
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: CoreOutputs.exe server database package-name-or-id output-folder");
                return 2;
            }
            var db = new Database(new BuyOutApplication(), args[0], args[1]);
            long id;
            BuyOutPackage package = long.TryParse(args[2], out id) ? db.BuyOutPackages.SafeRead(id) : db.BuyOutPackages.Find(Filter.Create("Description", args[2]));
            if (package == null)
            {
                Console.Error.WriteLine($"No package {args[2]} in {args[1]}.");
                return 1;
            }
            string folder = Directory.CreateDirectory(args[3]).FullName;
            List<Quote> quotes = db.QuoteGroups.Query(package.BuyOutPackageId).SelectMany(g => db.Quotes.FullQuery(g.QuoteGroupId)).ToList();
            Console.WriteLine($"Package {package.Description}: {quotes.Count} quote(s)");

            Preview(new CommitmentList(db) { BuyoutPackageId = package.BuyOutPackageId }, folder, "CommitmentList");
            Preview(new ItemReport(db) { BuyoutPackageId = package.BuyOutPackageId }, folder, "ItemReport");
            Preview(new QuoteGroupSummary(db) { BuyoutPackageId = package.BuyOutPackageId }, folder, "QuoteGroupSummary");
            Preview(new VendorPhoneList(db) { BuyoutPackageId = package.BuyOutPackageId }, folder, "VendorPhoneList");
            // Without quotes there is no quote document, workbook or e-mail: the e-mail classes look the
            // sender up from the first quote's package.
            if (quotes.Count == 0)
                return 0;
            Preview(db.Quotes.RequestForQuoteDocument(quotes), folder, "RequestForQuote");
            // Purchase orders go to the committed quotes that are not subcontracts, as the client sends them.
            List<Quote> chosen = db.Quotes.FullQuery(package.BuyOutPackageId, new Filter[0]).Where(q => q.IsCommitted && q.ItemTypeId != EstimateItemTypeEnum.Subcontract).ToList();
            if (chosen.Count > 0)
                Preview(new PurchaseOrderDocument(db, chosen), folder, "PurchaseOrder");

            foreach (Quote quote in quotes)
            {
                string file = Path.Combine(folder, $"RequestForQuote-{quote.QuoteId}.xlsx");
                new QuoteWorkbook("RequestForQuoteTemplate.xltx").CreateWorkbook(db.Quotes.GetQuoteXML(quote), file);
                Console.WriteLine($"Workbook {file}");
            }

            var options = new SendOptionsModel
            {
                Method = SendMethodEnum.SendViaEmailAsExcel,
                FromAddress = db.BuyOutPackages.GetFromEmailAddress(package),
                Quotes = quotes.ToDictionary(q => q.QuoteId)
            };
            var email = new RequestForQuoteEmail(db, options);
            List<string> messages;
            if (!email.HasValidateEmailAddresses(out messages))
            {
                messages.ForEach(m => Console.WriteLine("Not sent: " + m));
                return 1;
            }
            options.Validate();
            email.ProgressChanged += (sender, quote) => Console.WriteLine($"E-mail to {quote.EmailRecipient}: {quote.EmailStatus}");
            email.SendEmailsAsync().Wait();
            return 0;
        }

        /// <summary>
        /// Prints the document through a preview controller and saves its pages as name-1.png, name-2.png, ...
        /// </summary>
        private static void Preview(PrintDocument document, string folder, string name)
        {
            var controller = new PreviewPrintController();
            document.PrintController = controller;
            document.Print();
            PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
            for (int i = 0; i < pages.Length; i++)
                pages[i].Image.Save(Path.Combine(folder, $"{name}-{i + 1}.png"), ImageFormat.Png);
            Console.WriteLine($"{name}: {pages.Length} page(s)");
        }
    }
}
