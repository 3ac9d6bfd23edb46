/*
 * Drives a full purchase-order cycle through the NoOperationsSystem plug-in. Settings are loaded
 * with a numbering scheme, a selected quote is committed and its text output checked, and it is
 * then uncommitted and committed again to show the sequence moves on and is saved. zzSelectedQuote
 * builds the package, estimate, quote group and priced vendor quote that the cycle needs, in the
 * database and output folder of the shared NoOpsFixture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using Xunit;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// The tests in this class share one fixture database, so packages and companies created by one
    /// test remain for the next.
    /// </summary>
    public class CommitmentTests : IClassFixture<NoOpsFixture>
    {
        private readonly NoOpsFixture mFixture;
        private Database Db => mFixture.Db;

        public CommitmentTests(NoOpsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void ASelectedQuoteIsWrittenNumberedCommittedAndTheNextRunGoesOn()
        {
            OperationsPlugInBase ops = Db.OperationsSystem;
            // System-assigned ids with prefix PO-, 4 digits and next number 41 give PO-0041 for
            // the first commitment.
            ops.Settings.LoadXml("<Settings><SystemAssignedCommitmentIds>True</SystemAssignedCommitmentIds><OutputFolder>" + mFixture.Folder + "</OutputFolder>" +
                                 "<PurchaseOrderOptions><AssignedByDestination>False</AssignedByDestination><Prefix>PO-</Prefix><DigitsInSequence>4</DigitsInSequence><NextNumber>41</NextNumber></PurchaseOrderOptions></Settings>");
            // UpdateSettings is called after LoadXml so the plug-in works from the XML just
            // loaded.
            ops.UpdateSettings();
            long quoteId = zzSelectedQuote();

            List<string> messages;
            Db.Quotes.CreateCommitments(new List<Quote> { Db.Quotes.FullRead(quoteId) }, out messages);

            Quote quote = Db.Quotes.Read(quoteId);
            Assert.True(quote.IsCommitted);
            Assert.Equal("PO-0041", quote.CommitmentNumber);
            Assert.Equal(DateTime.Today, quote.CommitmentDate);
            Assert.Equal(new[] { "Purchase order PO-0041 created." }, messages);
            string output = File.ReadAllText(Path.Combine(mFixture.Folder, "PO-0041.txt"));
            Assert.Contains("Purchase Order PO-0041", output);
            Assert.Contains("Vendor: V-77", output);
            // The total 155 comes from the prices zzSelectedQuote sets: 10 × 4.5 + 10 × 11.
            Assert.Contains("Total: 155", output);

            string message = "";
            // CanUnCommit has to allow the undo before Uncommit clears the commitment.
            Assert.True(ops.CanUnCommit(quote.CommitmentNumber, CommitmentTypeEnum.PurchaseOrder, ref message));
            Db.Quotes.Uncommit(quote);
            Assert.False(Db.Quotes.Read(quoteId).IsCommitted);

            // The quote is fully read again so the second run starts from its uncommitted state.
            // The number moves on to 42, and the saved settings then hold 43.
            Db.Quotes.CreateCommitments(new List<Quote> { Db.Quotes.FullRead(quoteId) }, out messages);
            Assert.Equal("PO-0042", Db.Quotes.Read(quoteId).CommitmentNumber);
            Assert.True(File.Exists(Path.Combine(mFixture.Folder, "PO-0042.txt")));
            Assert.Contains("<NextNumber>43</NextNumber>", mFixture.SavedOperationsSettings());
        }

        /// <summary>
        /// A package with two material items in one quote group and a priced quote of vendor V-77,
        /// selected.
        /// </summary>
        private long zzSelectedQuote()
        {
            var package = new BuyOutPackage { Description = "Commitments" };
            Db.BuyOutPackages.Create(package);
            var estimate = new Estimate { BuyOutPackageId = package.BuyOutPackageId, Name = "Main estimate", JobNumber = "J-100" };
            Db.Estimates.Create(estimate);
            var phase = new EstimatePhase { EstimateId = estimate.EstimateId, PhaseCode = "03", Description = "Concrete" };
            Db.EstimatePhases.Create(phase);
            foreach (string number in new[] { "100", "200" })
                Db.EstimateItems.Create(new EstimateItem { EstimateId = estimate.EstimateId, PhaseId = phase.PhaseId, ItemNumber = number, Description = "Item " + number,
                                                           ItemType = EstimateItemTypeEnum.Material, Units = 10, UnitOfMeasure = "EA", UnitPrice = 5, Amount = 50 });
            // With material imported by default and grouped by phase code, AutoCreateQuoteGroups
            // puts both items in a group keyed "03", the code Find uses below.
            var settings = Db.GeneralSettings.Read();
            settings.ImportMaterialDefault = true;
            settings.MaterialQuoteGroupAssignment = "PhaseCode";
            Db.GeneralSettings.CreateOrUpdate(settings);
            Db.BuyOutPackages.AutoCreateQuoteGroups(package.BuyOutPackageId);

            var group = Db.QuoteGroups.Find(package.BuyOutPackageId, "03");
            var vendor = new Company { Name = "Acme Supply", VendorNumber = "V-77" };
            Db.Companies.Create(vendor);
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            Db.Quotes.Create(quote);
            // price starts at 4.5, and each pass adds 6.5 but passes the value from before the
            // addition, so the two rows get 4.5 and 11.
            double price = 4.5;
            // The rows are copied into a list first, so the table's row collection is not being
            // enumerated while rows are updated.
            foreach (DataRow row in Db.Quotes.QueryItemData(quote.QuoteId, false).Tables["Details"].Rows.Cast<DataRow>().ToList())
                Db.Quotes.UpdateItemData(new[] { row }, "UnitPrice", (price += 6.5) - 6.5);
            // The group is read again before SelectedQuoteId is set, so the update starts from its
            // stored state after the quote was added.
            group = Db.QuoteGroups.Read(group.QuoteGroupId);
            group.SelectedQuoteId = quote.QuoteId;
            Db.QuoteGroups.Update(group);
            return quote.QuoteId;
        }
    }
}
