using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.WindowsClient.Tests;

namespace BrineTia.BuyOut.Core.Tests
{
    /// <summary>
    /// A database on the SQL Server stand-in holding one package with two quote groups ("03" with
    /// items 100 and 200, "Grout" with item 300) and quotes from two vendors in each; Acme Supply's
    /// quote for "03" is selected and committed as PO-1001. The SendGrid stand-in (stubs/SendGrid)
    /// runs on a free port with an outbox of its own, and the e-mail host setting points at it.
    /// </summary>
    public class OutputsFixture : CoreFixture, IDisposable
    {
        private readonly SendGridFixture mSendGrid = new SendGridFixture();
        public BuyOutPackage Package;
        public QuoteGroup Concrete, Grout;
        public Company Acme, Best;

        public OutputsFixture()
        {
            var builder = zzCompany("Brine Builders", "buyer@brine.test", "Pat Buyer", "pat@brine.test");
            Acme = zzCompany("Acme Supply", "office@acme.test", "Ann Lee", "ann@acme.test");
            Best = zzCompany("Best Materials", "sales@best.test", null, null);

            var items = CreatePackageWithItems(out Package, ("100", 10, 5), ("200", 4, 25), ("300", 1, 50));
            Package = Db.BuyOutPackages.Read(Package.BuyOutPackageId);
            Package.FromCompanyId = builder.CompanyId;
            Package.FromContactId = builder.PrimaryContactId;
            Package.SiteAddressLine1 = "12 Main Street";
            Package.SiteAddressCity = "Springfield";
            Db.BuyOutPackages.Update(Package);
            var settings = Db.GeneralSettings.Read();
            settings.ImportMaterialDefault = true;
            settings.MaterialQuoteGroupAssignment = "PhaseCode";
            Db.GeneralSettings.CreateOrUpdate(settings);
            Db.BuyOutPackages.AutoCreateQuoteGroups(Package.BuyOutPackageId);
            var moved = Db.EstimateItems.Read(items[2].ItemId);
            Db.BuyOutPackages.AssignQuoteGroup(Package.BuyOutPackageId, "Grout", moved.ItemId, moved.RowVersion);
            Concrete = Db.QuoteGroups.Find(Package.BuyOutPackageId, "03");
            Concrete.DueDateTime = new DateTime(2026, 12, 18, 17, 0, 0);
            Db.QuoteGroups.Update(Concrete);
            Grout = Db.QuoteGroups.Find(Package.BuyOutPackageId, "Grout");

            var committed = zzQuote(Concrete, Acme, 4.5, 27.5);
            zzQuote(Concrete, Best, 5.5, 30);
            zzQuote(Grout, Acme, 48);
            zzQuote(Grout, Best, 52);
            Concrete = Db.QuoteGroups.Read(Concrete.QuoteGroupId);
            Concrete.SelectedQuoteId = committed.QuoteId;
            Db.QuoteGroups.Update(Concrete);
            committed = Db.Quotes.Read(committed.QuoteId);
            committed.CommitmentNumber = "PO-1001";
            committed.CommitmentDate = new DateTime(2026, 12, 1);
            committed.IsCommitted = true;
            Db.Quotes.UpdateCommitment(committed);

        }

        /// <summary>
        /// The package's quotes as the client lists them (with vendor and group names), by quote id.
        /// </summary>
        public List<Quote> Quotes()
        {
            return new[] { Concrete, Grout }.SelectMany(g => Db.Quotes.FullQuery(g.QuoteGroupId)).ToList();
        }

        /// <summary>
        /// Prints the document as a preview, each page drawn three times larger than the preview's
        /// (whose small letters OCR misreads, "Item" as "ltern"), and reads the pages back with OCR
        /// (tesseract) once they are black and white without their table rules. Returns the text
        /// of each page.
        /// </summary>
        public static List<string> PreviewText(PrintDocument document)
        {
            var controller = new zzLargePreview();
            document.PrintController = controller;
            document.Print();
            var pages = new List<string>();
            foreach (var page in controller.Pages)
            {
                string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
                zzPlain(page);
                page.Save(png, ImageFormat.Png);
                page.Dispose();
                var ocr = Process.Start(new ProcessStartInfo("tesseract", $"\"{png}\" stdout") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                pages.Add(ocr.StandardOutput.ReadToEnd());
                ocr.WaitForExit();
                File.Delete(png);
            }
            return pages;
        }

        /// <summary>
        /// A preview whose pages are three times the size of PreviewPrintController's.
        /// </summary>
        private class zzLargePreview : PrintController
        {
            public readonly List<Bitmap> Pages = new List<Bitmap>();

            public override bool IsPreview => true;

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                var page = new Bitmap(e.PageSettings.PaperSize.Width * 3, e.PageSettings.PaperSize.Height * 3);
                Pages.Add(page);
                var g = Graphics.FromImage(page);
                g.Clear(Color.White);
                g.ScaleTransform(3, 3);
                return g;
            }

            public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
            {
                e.Graphics.Dispose();
            }
        }

        /// <summary>
        /// Makes the page black and white, below the light grey of the headings, and whitens the dark
        /// runs longer than a letter (table rules and box edges), which OCR reads as noise.
        /// </summary>
        private static void zzPlain(Bitmap page)
        {
            int w = page.Width, h = page.Height;
            var data = page.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            var bytes = new byte[data.Stride * h];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            var dark = new bool[w, h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * data.Stride + x * 4;
                    dark[x, y] = bytes[i] + bytes[i + 1] + bytes[i + 2] < 3 * 205;
                }
            var black = (bool[,])dark.Clone();
            for (int y = 0; y < h; y++)
            {
                int run = 0;
                for (int x = 0; x <= w; x++)
                {
                    if (x < w && dark[x, y]) { run++; continue; }
                    if (run > 90) for (int i = x - run; i < x; i++) black[i, y] = false;
                    run = 0;
                }
            }
            for (int x = 0; x < w; x++)
            {
                int run = 0;
                for (int y = 0; y <= h; y++)
                {
                    if (y < h && dark[x, y]) { run++; continue; }
                    if (run > 45) for (int i = y - run; i < y; i++) black[x, i] = false;
                    run = 0;
                }
            }
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * data.Stride + x * 4;
                    bytes[i] = bytes[i + 1] = bytes[i + 2] = black[x, y] ? (byte)0 : (byte)255;
                    bytes[i + 3] = 255;
                }
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            page.UnlockBits(data);
        }

        /// <summary>
        /// The messages written to the outbox so far, oldest first.
        /// </summary>
        public List<string> Messages()
        {
            return mSendGrid.Messages();
        }

        private Company zzCompany(string name, string email, string contactName, string contactEmail)
        {
            var company = new Company { Name = name, EmailAddress = email, PrimaryPhone = "555-0100", PrimaryContactId = null };
            Db.Companies.Create(company);
            var address = new CompanyAddress { CompanyId = company.CompanyId, Address1 = "1 " + name + " Way", City = "Shelbyville" };
            Db.CompanyAddresses.Create(address);
            company.StreetAddressId = address.AddressId;
            if (contactName != null)
            {
                var contact = new CompanyContact { CompanyId = company.CompanyId, Name = contactName, EmailAddress = contactEmail, AddressId = null };
                Db.CompanyContacts.Create(contact);
                company.PrimaryContactId = contact.ContactId;
            }
            Db.Companies.Update(company);
            return company;
        }

        /// <summary>
        /// A quote of the vendor for the group, priced per item in item order.
        /// </summary>
        private Quote zzQuote(QuoteGroup group, Company vendor, params double[] unitPrices)
        {
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId, VendorContactId = vendor.PrimaryContactId };
            Db.Quotes.Create(quote);
            var rows = Db.Quotes.QueryItemData(quote.QuoteId, false).Tables["Details"].Rows.Cast<DataRow>().OrderBy(r => (long)r["ItemId"]).ToList();
            for (int i = 0; i < rows.Count; i++)
                Db.Quotes.UpdateItemData(new[] { rows[i] }, "UnitPrice", unitPrices[i]);
            return quote;
        }

        public new void Dispose()
        {
            mSendGrid.Dispose();
            base.Dispose();
        }
    }
}
