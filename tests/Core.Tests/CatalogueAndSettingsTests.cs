/*
 * Tests the Core data layer through the collections on Database, using one CoreFixture database
 * shared by every test in the class. The tests cover companies linked to their addresses and
 * contacts, nested standard phases and their items, and vendor prices stored from one quote and
 * applied to another. They also cover general and database settings, including copying plug-in
 * files. Tests that price items build their own packages, groups and quotes through the fixture.
 * The settings test expects the default due days and an unconfigured database as it first finds
 * them, so any earlier save of those settings in this class would change its outcome.
 */
using System;
using System.IO;
using System.Linq;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using Xunit;

namespace BrineTia.BuyOut.Core.Tests
{
    public class CatalogueAndSettingsTests : IClassFixture<CoreFixture>
    {
        private readonly CoreFixture mFixture;
        private Database Db => mFixture.Db;

        public CatalogueAndSettingsTests(CoreFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void ACompanyIsStoredWithItsAddressesAndContacts()
        {
            // Create fills in CompanyId, which the address and contact then reference. The company
            // is updated last to point back at them.
            var company = new Company { Name = "Acme Supply", EmailAddress = "sales@acme.example" };
            Db.Companies.Create(company);
            var street = new CompanyAddress { CompanyId = company.CompanyId, Address1 = "1 Main St", City = "Springfield", StateOrProvince = "IL" };
            Db.CompanyAddresses.Create(street);
            var contact = new CompanyContact { CompanyId = company.CompanyId, AddressId = street.AddressId, Name = "Pat Buyer", EmailAddress = "pat@acme.example" };
            Db.CompanyContacts.Create(contact);
            company.StreetAddressId = street.AddressId;
            company.PrimaryContactId = contact.ContactId;
            Db.Companies.Update(company);

            var read = Db.Companies.SafeRead(company.CompanyId);
            Assert.Equal(street.AddressId, read.StreetAddressId);
            // ShippingAddressId was never set, so it stays null.
            Assert.Null(read.ShippingAddressId);
            Assert.Equal("Springfield", read.Addresses.Single().City);
            Assert.Equal("Pat Buyer", read.Contacts.Single().Name);
            // With a contact id, GetEmailAddress returns that contact's address; with null it
            // falls back to the company's own.
            Assert.Equal("pat@acme.example", Db.Companies.GetEmailAddress(company.CompanyId, contact.ContactId).Email);
            Assert.Equal("sales@acme.example", Db.Companies.GetEmailAddress(company.CompanyId, null).Email);
        }

        [Fact]
        public void StandardPhasesNestAndHoldUniqueItems()
        {
            var division = new StandardPhase { PhaseCode = "09", Description = "Finishes" };
            Db.StandardPhases.Create(division);
            // ParentPhaseId nests this phase under the division, and the item below hangs from
            // this phase.
            var phase = new StandardPhase { PhaseCode = "09-20", Description = "Drywall", ParentPhaseId = division.StandardPhaseId };
            Db.StandardPhases.Create(phase);
            var item = new StandardItem { StandardPhaseId = phase.StandardPhaseId, ItemNumber = "GWB-58", Description = "Board 5/8\"", UnitOfMeasure = "SF" };
            Db.StandardItems.Create(item);

            // Query with the division's id returns the phases beneath it, here just "09-20".
            Assert.Equal("09-20", Db.StandardPhases.Query(division.StandardPhaseId).Single().PhaseCode);
            // The item was created without setting an item type, yet a lookup by phase, number and
            // Material still finds it.
            Assert.Equal(item.StandardItemId, Db.StandardItems.Find(phase.StandardPhaseId, "GWB-58", EstimateItemTypeEnum.Material).StandardItemId);
            // A second item with the same number in the same phase is rejected.
            Assert.Throws<DataValidationException>(() => Db.StandardItems.Create(new StandardItem { StandardPhaseId = phase.StandardPhaseId, ItemNumber = "GWB-58", Description = "Again" }));
            // The division still has a phase under it, so deleting it is refused.
            Assert.Throws<DataValidationException>(() => Db.StandardPhases.Delete(division, false));
        }

        [Fact]
        public void PricingStoredFromAQuoteIsAppliedToAnotherQuote()
        {
            var vendor = new Company { Name = "Concrete Co" };
            Db.Companies.Create(vendor);
            var items = mFixture.CreatePackageWithItems(out BuyOutPackage package, ("C-100", 10, 90), ("C-200", 4, 80));
            // The same item number priced again in a second package, to take the stored price.
            items.AddRange(mFixture.CreatePackageWithItems(out BuyOutPackage second, ("C-100", 4, 95)));

            Quote first = zzQuoteFor(package, items[0], vendor, 12.5);
            // This price starts yesterday with no end date. A lookup for today finds 12.5, while
            // one for two days ago falls before the start and returns null.
            Db.Quotes.StorePricing(first, DateTime.Today.AddDays(-1), null);
            Assert.Equal(12.5, Db.VendorItems.GetPrice(vendor.CompanyId, "03", "C-100", EstimateItemTypeEnum.Material, "EA", DateTime.Today).UnitPrice);
            Assert.Null(Db.VendorItems.GetPrice(vendor.CompanyId, "03", "C-100", EstimateItemTypeEnum.Material, "EA", DateTime.Today.AddDays(-2)));
            // A price for days before the open-ended one leaves that one as it is.
            var earlier = mFixture.CreatePackageWithItems(out BuyOutPackage third, ("C-100", 2, 95));
            // A closed range from 30 to 10 days ago at 11 answers lookups inside it, such as 20
            // days ago, and leaves today's 12.5 unchanged.
            Db.Quotes.StorePricing(zzQuoteFor(third, earlier[0], vendor, 11), DateTime.Today.AddDays(-30), DateTime.Today.AddDays(-10));
            Assert.Equal(11, Db.VendorItems.GetPrice(vendor.CompanyId, "03", "C-100", EstimateItemTypeEnum.Material, "EA", DateTime.Today.AddDays(-20)).UnitPrice);
            Assert.Equal(12.5, Db.VendorItems.GetPrice(vendor.CompanyId, "03", "C-100", EstimateItemTypeEnum.Material, "EA", DateTime.Today).UnitPrice);

            Quote other = zzQuoteFor(second, items[2], vendor, 0);
            // Today's stored price of 12.5 is applied to the zero-priced quote item. The amount is
            // the item's 4 units times 12.5, which is 50.
            Db.Quotes.ApplyStoredPricing(other, DateTime.Today, false);
            QuoteItem priced = Db.QuoteItems.Query(other.QuoteId, items[2].ItemId).Single();
            Assert.Equal(12.5, priced.UnitPrice);
            Assert.Equal(50, priced.Amount);
        }

        /// <summary>
        /// Each call makes a new quote group in the package and moves the item into it. The quote
        /// holds one line with the item's units, unit of measure "EA" and the given unit price.
        /// </summary>
        private Quote zzQuoteFor(BuyOutPackage package, EstimateItem item, Company vendor, double unitPrice)
        {
            var group = new QuoteGroup { BuyOutPackageId = package.BuyOutPackageId, Description = "Concrete", ItemType = EstimateItemTypeEnum.Material };
            Db.QuoteGroups.Create(group);
            item.QuoteGroupId = group.QuoteGroupId;
            Db.EstimateItems.Update(item);
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            Db.Quotes.Create(quote);
            Db.QuoteItems.Create(new QuoteItem { QuoteId = quote.QuoteId, ItemId = item.ItemId, Units = item.Units, UnitOfMeasure = "EA", UnitPrice = unitPrice });
            return quote;
        }

        [Fact]
        public void GeneralAndDatabaseSettingsAreReadAndSaved()
        {
            GeneralSettings general = Db.GeneralSettings.Read();
            Assert.Equal(10, general.DefaultDueDays);
            general.DefaultDueDays = 7;
            general.DefaultDueTime = new TimeSpan(15, 30, 0);
            // The second CreateOrUpdate has to update the same settings. The read afterwards shows
            // both the due time and AutoSelectLowestQuote kept.
            Db.GeneralSettings.CreateOrUpdate(general);
            general.AutoSelectLowestQuote = true;
            Db.GeneralSettings.CreateOrUpdate(general);
            GeneralSettings read = Db.GeneralSettings.Read();
            Assert.Equal(new TimeSpan(15, 30, 0), read.DefaultDueTime);
            Assert.True(read.AutoSelectLowestQuote);

            // No database settings exist yet, so the database is not configured.
            Assert.False(Db.IsConfigured(out string message));
            // Empty settings lack a required property and cannot be created.
            Assert.Throws<DataRequiredPropertyException>(() => Db.DatabaseSettings.Create(new DatabaseSettings()));
            // The plug-in files are copied before settings that name plug-in type ids are saved
            // and checked.
            zzInstallPlugIns("SageEstimating.dll", "NoOperationsSystem.dll");
            var settings = new DatabaseSettings
            {
                EstimatingPlugInTypeID = "09EE86F7-8E31-41A9-8D6E-A772B87C0671", EstimatingDatabaseIdentifier = "localhost\\Estimates",
                OperationsPlugInTypeID = "B0C21D3F-515A-4D27-9461-D2C03D2D0B98"
            };
            Db.DatabaseSettings.Create(settings);
            Assert.Equal("localhost\\Estimates", Db.DatabaseSettings.Read().EstimatingDatabaseIdentifier);
            // message is passed as the assertion text, so a failure shows why the database counts
            // as unconfigured.
            Assert.True(Db.IsConfigured(out message), message);
            // Deleting the database settings is refused.
            Assert.Throws<DataDeletionException>(() => Db.DatabaseSettings.Delete(settings, false));
        }

        /// <summary>
        /// Puts plug-ins from the programs' folder (build/Plugins) in the Plugins folder beside
        /// the tests, where the plug-in collections look.
        /// </summary>
        private static void zzInstallPlugIns(params string[] files)
        {
            // BaseDirectory ends with a separator, so the loop trims it before asking for the
            // parent. Without the trim, GetDirectoryName would return the same folder. If no
            // folder up to the drive root holds BuyOut.sln, root becomes null and Path.Combine
            // throws.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "BuyOut.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            Directory.CreateDirectory(EstimatingPlugInCollection.PlugInFolder);
            foreach (string file in files)
                File.Copy(Path.Combine(root, "build", "Plugins", file), Path.Combine(EstimatingPlugInCollection.PlugInFolder, file), true);
        }
    }
}
