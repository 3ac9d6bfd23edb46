/*
 * Tests package-level operations on the shared CoreFixture database: the folder tree and package
 * naming, deletes that take dependent rows with them, refusal of stale updates, pricing and
 * comparison of quotes, and the item grid with its filter, grouping and sorting. Most tests build
 * their own package with CreatePackageWithItems, so each one holds a single estimate with phase
 * "03" and material items in "EA". Packages made directly get random descriptions so they cannot
 * clash with names used by other tests.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Filters;
using Xunit;

namespace BrineTia.BuyOut.Core.Tests
{
    public class PackageTests : IClassFixture<CoreFixture>
    {
        private readonly CoreFixture mFixture;
        private Database Db => mFixture.Db;

        public PackageTests(CoreFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void FoldersAndPackagesAreCreatedRenamedCopiedAndDeleted()
        {
            var jobs = new BuyOutPackageFolder { Description = "Jobs" };
            Db.BuyOutPackageFolders.Create(jobs);
            var year = new BuyOutPackageFolder { Description = "2026", ParentFolderId = jobs.FolderId };
            Db.BuyOutPackageFolders.Create(year);
            // Other tests may add top-level folders, so this folder is picked out by its
            // description.
            var tree = Db.BuyOutPackageFolders.GetFolderTree();
            Assert.Equal("2026", tree.Children.Single(f => f.Description == "Jobs").Children.Single().Description);
            // FullPath joins the folder descriptions from the top down, separated by " \ ".
            Assert.Equal(@"Jobs \ 2026", Db.BuyOutPackageFolders.FullPath(year.FolderId));

            var package = new BuyOutPackage { Description = "Library", FolderId = year.FolderId };
            Db.BuyOutPackages.Create(package);
            // A name that differs only in case from one already in the same folder is rejected, so
            // names are unique per folder regardless of case.
            Assert.Throws<DataValidationException>(() => Db.BuyOutPackages.Create(new BuyOutPackage { Description = "LIBRARY", FolderId = year.FolderId }));

            package.Description = "City Library";
            Db.BuyOutPackages.Update(package);
            var copy = Db.BuyOutPackages.CopyBuyoutPackage(package.BuyOutPackageId, jobs.FolderId, "City Library copy");
            // Query on a folder id lists only the packages directly in that folder, so the
            // original and the copy each show up in their own folder.
            Assert.Equal(new[] { "City Library" }, Db.BuyOutPackages.Query(year.FolderId).Select(p => p.Description));
            Assert.Equal(new[] { "City Library copy" }, Db.BuyOutPackages.Query(jobs.FolderId).Select(p => p.Description));

            Db.BuyOutPackages.Delete(copy, false);
            // SafeRead returns null for a row that no longer exists.
            Assert.Null(Db.BuyOutPackages.SafeRead(copy.BuyOutPackageId));
        }

        [Fact]
        public void AnEstimateWithADeletedItemIsDeleted()
        {
            BuyOutPackage package;
            var items = mFixture.CreatePackageWithItems(out package, ("1", 1, 1), ("2", 1, 1));
            // Deleting the first item by id and row version leaves the estimate holding only the
            // second item.
            Db.BuyOutPackages.DeleteItems(package.BuyOutPackageId, items[0].ItemId, items[0].RowVersion);

            // The estimate must still be deletable after one of its items is gone, and the delete
            // takes the remaining item with it.
            Db.Estimates.Delete(Db.Estimates.Read(items[0].EstimateId), false);
            Assert.Null(Db.EstimateItems.SafeRead(items[0].ItemId));
            Assert.Empty(Db.Estimates.Query(package.BuyOutPackageId));
        }

        [Fact]
        public void APackageIsDeletedWithItsEstimateAndQuoteGroups()
        {
            BuyOutPackage package;
            var items = mFixture.CreatePackageWithItems(out package, ("1", 1, 1));
            // Assigning by a group name the package does not have yet creates the "Doors" quote
            // group for the item.
            Db.BuyOutPackages.AssignQuoteGroup(package.BuyOutPackageId, "Doors", items[0].ItemId, items[0].RowVersion);

            Db.BuyOutPackages.Delete(Db.BuyOutPackages.Read(package.BuyOutPackageId), false);
            Assert.Null(Db.BuyOutPackages.SafeRead(package.BuyOutPackageId));
            Assert.Null(Db.EstimateItems.SafeRead(items[0].ItemId));
        }

        [Fact]
        public void AnUpdateWithAStaleRowVersionIsRefused()
        {
            var package = new BuyOutPackage { Description = "Stale " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            Db.BuyOutPackages.Create(package);
            var first = Db.BuyOutPackages.Read(package.BuyOutPackageId);
            // Both reads carry the same row version. The first update changes it, so the second
            // update is refused and the stored Notes stay "first".
            var second = Db.BuyOutPackages.Read(package.BuyOutPackageId);

            first.Notes = "first";
            Db.BuyOutPackages.Update(first);
            second.Notes = "second";
            Assert.Throws<DataEntityUpdateConflictException<BuyOutPackage>>(() => Db.BuyOutPackages.Update(second));
            Assert.Equal("first", Db.BuyOutPackages.Read(package.BuyOutPackageId).Notes);
        }

        [Fact]
        public void QuotesOfTwoVendorsArePricedSelectedAndCompared()
        {
            BuyOutPackage package;
            // Item amounts are 10×5=50, 4×25=100 and 1×50=50.
            var items = mFixture.CreatePackageWithItems(out package, ("100", 10, 5), ("200", 4, 25), ("300", 1, 50));
            var settings = Db.GeneralSettings.Read();
            settings.ImportMaterialDefault = true;
            // With material imported by default and grouped by phase code, AutoCreateQuoteGroups
            // puts all three items into a group named "03".
            settings.MaterialQuoteGroupAssignment = "PhaseCode";
            Db.GeneralSettings.CreateOrUpdate(settings);

            Db.BuyOutPackages.AutoCreateQuoteGroups(package.BuyOutPackageId);
            var group = Db.QuoteGroups.Find(package.BuyOutPackageId, "03");
            // The item is re-read so its row version is current before it is reassigned.
            var moved = Db.EstimateItems.Read(items[2].ItemId);
            Db.BuyOutPackages.AssignQuoteGroup(package.BuyOutPackageId, "Grout", moved.ItemId, moved.RowVersion);
            Assert.Equal(new[] { "03", "Grout" }, Db.QuoteGroups.Query(package.BuyOutPackageId).Select(g => g.Description));
            // Moving item 300 to "Grout" leaves two items in group "03".
            Assert.Equal(2, Db.EstimateItems.Query(group.QuoteGroupId).Count);

            Quote quoteA = zzQuote(group, "Acme Supply"), quoteB = zzQuote(group, "Best Materials");
            // Quote A is priced row by row. Item 100 at 4.5 gives 10×4.5=45 and item 200 at 27.5
            // gives 4×27.5=110, for a total of 155.
            foreach (DataRow row in Db.Quotes.QueryItemData(quoteA.QuoteId, false).Tables["Details"].Rows.Cast<DataRow>().ToList())
                Db.Quotes.UpdateItemData(new[] { row }, "UnitPrice", (long)row["ItemId"] == items[0].ItemId ? 4.5 : 27.5);
            // Quote B is one lump sum of 160 for the whole group.
            Db.Quotes.SetLumpSumQuotePrice(quoteB, 160);

            // The group is re-read so its row version is current before the selected quote is
            // saved.
            group = Db.QuoteGroups.Read(group.QuoteGroupId);
            group.SelectedQuoteId = quoteA.QuoteId;
            Db.QuoteGroups.Update(group);
            var full = Db.QuoteGroups.FullRead(group.QuoteGroupId);
            Assert.Equal(QuoteGroup.QuoteGroupStatusEnum.Selected, full.Status);
            // The selected quote's total of 155 becomes the group's bid amount.
            Assert.Equal(155.0, full.BidAmount);

            var summary = Db.Quotes.QueryQuoteItemSummary(group.QuoteGroupId);
            Assert.Equal(2, summary.Rows.Count);
            // The summary has one row per item and one column per quote, named by the quote id.
            // Quote B's lump sum is spread over the two rows, so its sum is checked to 2 decimal
            // places.
            Assert.Equal(155.0, summary.Rows.Cast<DataRow>().Sum(r => (double)r[quoteA.QuoteId.ToString()]));
            Assert.Equal(160.0, summary.Rows.Cast<DataRow>().Sum(r => (double)r[quoteB.QuoteId.ToString()]), 2);
        }

        private Quote zzQuote(QuoteGroup group, string vendorName)
        {
            var vendor = new Company { Name = vendorName };
            Db.Companies.Create(vendor);
            var quote = new Quote { QuoteGroupId = group.QuoteGroupId, VendorCompanyId = vendor.CompanyId };
            Db.Quotes.Create(quote);
            return quote;
        }

        [Fact]
        public void TheItemGridFiltersGroupsAndSorts()
        {
            BuyOutPackage package;
            // The item numbers are B-1 (2 and 3 units), A-1 and C-1 at 500. The unit price filter
            // below drops C-1. A-1 is moved to unit LF so that it forms a second group.
            var items = mFixture.CreatePackageWithItems(out package, ("B-1", 2, 10), ("B-1", 3, 10), ("A-1", 3, 10), ("C-1", 1, 500));
            items[2].UnitOfMeasure = "LF";
            Db.EstimateItems.Update(items[2]);

            var view = new ItemView { Name = "Cheap items by unit" };
            view.AddDefaultDisplayColumns();
            view.GroupColumnsCollection.Add(new ItemViewGroup { TableName = "EstimateItem", ColumnName = "UnitOfMeasure" }, "EstimateItem.UnitOfMeasure");
            view.SortColumnCollection.Add(new ItemViewSort { TableName = "EstimateItem", ColumnName = "ItemNumber" }, "EstimateItem.ItemNumber");
            var tables = new FilterTables();
            var filter = new FilterSet { Tables = tables };
            filter.RootGroup.Members.Add(new FilterTerm { Column = tables.Add("EstimateItem").Columns.Add("UnitPrice", FilterColumnDataTypeEnum.Double), Operator = FilterComparisonTypeEnum.LessThan, Value = 100.0 });
            // The view stores its filter as XML text.
            view.Filter = filter.SaveToXML().OuterXml;
            Db.ItemViews.Create(view);
            // The view is re-read so the query runs on the view as stored in the database.
            view = Db.ItemViews.Read(view.ItemViewId);

            var rows = Db.BuyOutPackages.QueryItemData(view, package.BuyOutPackageId).Tables["Items"].Rows.Cast<DataRow>().ToList();
            // Grid columns are named Table_Column. Rows come grouped by unit, EA before LF, and
            // sorted by item number within each group.
            Assert.Equal(new[] { "EA|B-1", "EA|B-1", "LF|A-1" }, rows.Select(r => r["EstimateItem_UnitOfMeasure"] + "|" + r["EstimateItem_ItemNumber"]));
            // _ROWKEY holds the item id as a string, and _ROWVERSION holds the row version that
            // later updates need.
            Assert.Equal(items[2].ItemId.ToString(), rows[2]["_ROWKEY"]);
            Assert.Equal(items[2].RowVersion, rows[2]["_ROWVERSION"]);

            // With the last argument true, rows with equal values are combined. The two B-1 rows
            // merge into one with 2+3=5 units and two child rows under the RowKeys relation, which
            // leaves 2 rows.
            var combined = Db.BuyOutPackages.QueryItemData(view, package.BuyOutPackageId, "", true);
            var first = combined.Tables["Items"].Rows[0];
            Assert.Equal(new object[] { "B-1", 5.0 }, new[] { first["EstimateItem_ItemNumber"], first["EstimateItem_Units"] });
            Assert.Equal(2, first.GetChildRows("RowKeys").Length);
            Assert.Equal(2, combined.Tables["Items"].Rows.Count);

            var groups = Db.BuyOutPackages.QueryGroups(view, package.BuyOutPackageId);
            // QueryGroups counts the filtered items per group in _ITEMCOUNT: 2 in EA and 1 in LF.
            Assert.Equal(new[] { "EA:2", "LF:1" }, groups.Rows.Cast<DataRow>().Select(r => r["EstimateItem_UnitOfMeasure"] + ":" + r["_ITEMCOUNT"]));
        }
    }
}
