/*
 * Holds the column-name constants and schema descriptions for the Secured buy-out package and
 * folder tables, plus the SQL of a summary view. Each Definition builds a fresh Table or View
 * object in the same order: own columns first, then the shared audit columns, then the key, index
 * and foreign keys, which refer to those columns through the constants. Folders form a tree
 * through a self-referencing key, and packages point to their folder. The view text is assembled
 * from shared string fragments joined by UNION ALL.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    /// <summary>
    /// Column-name constants and the table definition for a buy-out package. Each of the from,
    /// client, architect and engineer parties has a company, which of its addresses to use and a
    /// contact.
    /// </summary>
    public static class BuyOutPackage
    {
        /// <summary>
        /// Each value is the column's name in the database, and Definition uses the same constants,
        /// so the schema and any code naming columns through them stay in step.
        /// </summary>
        public const string BuyOutPackageId = "BuyOutPackageId";
        public const string Description = "Description";
        public const string PricingEffectiveDate = "PricingEffectiveDate";
        public const string SiteAddressLine1 = "SiteAddressLine1";
        public const string SiteAddressLine2 = "SiteAddressLine2";
        public const string SiteAddressLine3 = "SiteAddressLine3";
        public const string SiteAddressLine4 = "SiteAddressLine4";
        public const string SiteAddressCity = "SiteAddressCity";
        public const string SiteAddressState = "SiteAddressState";
        public const string SiteAddressPostalCode = "SiteAddressPostalCode";
        public const string SiteAddressCountry = "SiteAddressCountry";
        public const string QuoteDueDays = "QuoteDueDays";
        public const string QuoteDueTime = "QuoteDueTime";
        public const string RoundEstimateQuantities = "RoundEstimateQuantities";
        public const string RoundBuyOutQuantities = "RoundBuyOutQuantities";
        public const string DefaultTaxGroup = "DefaultTaxGroup";
        public const string FromCompanyId = "FromCompanyId";
        public const string FromAddressType = "FromAddressType";
        public const string FromContactId = "FromContactId";
        public const string ClientCompanyId = "ClientCompanyId";
        public const string ClientAddressType = "ClientAddressType";
        public const string ClientContactId = "ClientContactId";
        public const string ArchitectCompanyId = "ArchitectCompanyId";
        public const string ArchitectAddressType = "ArchitectAddressType";
        public const string ArchitectContactId = "ArchitectContactId";
        public const string EngineerCompanyId = "EngineerCompanyId";
        public const string EngineerAddressType = "EngineerAddressType";
        public const string EngineerContactId = "EngineerContactId";
        public const string MultiCurrencyEnabled = "MultiCurrencyEnabled";
        public const string BaseCurrencyId = "BaseCurrencyId";
        public const string FolderId = "FolderId";
        public const string Notes = "Notes";

        public static Table Definition()
        {
            // Each call builds a new Table description and touches no database.
            Table table = new Table(SqlMaintain.SchemaName_Secured, "BuyOutPackage");

            table.Columns.Add(BuyOutPackageId, SqlDbType.BigInt, 0, false, true);
            table.Columns.Add(Description, SqlDbType.NVarChar, 100);
            table.Columns.Add(PricingEffectiveDate, SqlDbType.DateTime);
            table.Columns.Add(SiteAddressLine1, SqlDbType.NVarChar, 50);
            table.Columns.Add(SiteAddressLine2, SqlDbType.NVarChar, 50);
            table.Columns.Add(SiteAddressLine3, SqlDbType.NVarChar, 50);
            table.Columns.Add(SiteAddressLine4, SqlDbType.NVarChar, 50);
            table.Columns.Add(SiteAddressCity, SqlDbType.NVarChar, 50);
            table.Columns.Add(SiteAddressState, SqlDbType.NVarChar, 20);
            table.Columns.Add(SiteAddressPostalCode, SqlDbType.NVarChar, 15);
            table.Columns.Add(SiteAddressCountry, SqlDbType.NVarChar, 30);
            table.Columns.Add(QuoteDueDays, SqlDbType.SmallInt);
            table.Columns.Add(QuoteDueTime, SqlDbType.Time);
            // SecuredView.QuoteItem reads the two rounding switches.
            table.Columns.Add(RoundEstimateQuantities, SqlDbType.Bit);
            table.Columns.Add(RoundBuyOutQuantities, SqlDbType.Bit);
            table.Columns.Add(DefaultTaxGroup, SqlDbType.NVarChar, 15);
            table.Columns.Add(FromCompanyId, SqlDbType.BigInt);
            table.Columns.Add(FromAddressType, SqlDbType.Int);
            table.Columns.Add(FromContactId, SqlDbType.BigInt);
            table.Columns.Add(ClientCompanyId, SqlDbType.BigInt);
            table.Columns.Add(ClientAddressType, SqlDbType.Int);
            table.Columns.Add(ClientContactId, SqlDbType.BigInt);
            table.Columns.Add(ArchitectCompanyId, SqlDbType.BigInt);
            table.Columns.Add(ArchitectAddressType, SqlDbType.Int);
            table.Columns.Add(ArchitectContactId, SqlDbType.BigInt);
            table.Columns.Add(EngineerCompanyId, SqlDbType.BigInt);
            table.Columns.Add(EngineerAddressType, SqlDbType.Int);
            table.Columns.Add(EngineerContactId, SqlDbType.BigInt);
            table.Columns.Add(MultiCurrencyEnabled, SqlDbType.Bit);
            table.Columns.Add(BaseCurrencyId, SqlDbType.BigInt);
            table.Columns.Add(FolderId, SqlDbType.BigInt);
            table.Columns.Add(Notes, SqlDbType.NText);

            // Adds the shared audit and concurrency columns after the package's own columns, as
            // the folder table does too.
            CommonColumns.Add(table);

            // The key column is looked up by name among the columns added above, so
            // BuyOutPackageId must already be in the list.
            table.PrimaryKey.Add(table.Columns[BuyOutPackageId]);
            // Packages are listed and named uniquely per folder.
            table.Indexes.Add("IDX_BuyOutPackage_Folder", FolderId, Description);
            // The folder table is named here by schema and a literal table name, with its key
            // column taken from BuyOutPackageFolder.FolderId, so renaming that table or column
            // means changing both places.
            table.ForeignKeys.Add("FK_BuyOutPackage_Folder", SqlMaintain.SchemaName_Secured, "BuyOutPackageFolder", new ForeignKeyColumn(FolderId, BuyOutPackageFolder.FolderId));

            return table;
        }
    }

    /// <summary>
    /// Column-name constants and the table definition for the folders packages are kept in. A null
    /// ParentFolderId marks a root folder.
    /// </summary>
    public static class BuyOutPackageFolder
    {
        public const string FolderId = "FolderId";
        public const string Description = "Description";
        public const string ParentFolderId = "ParentFolderId";

        public static Table Definition()
        {
            Table table = new Table(SqlMaintain.SchemaName_Secured, "BuyOutPackageFolder");

            table.Columns.Add(FolderId, SqlDbType.BigInt, 0, false, true);
            table.Columns.Add(Description, SqlDbType.NVarChar, 100);
            table.Columns.Add(ParentFolderId, SqlDbType.BigInt);

            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[FolderId]);
            // This index finds the children of one folder by ParentFolderId and orders them by
            // Description.
            table.Indexes.Add("IDX_BuyOutPackageFolder_Parent", ParentFolderId, Description);
            // The key points ParentFolderId at FolderId of the same table; a null ParentFolderId
            // is not checked by the key, which is how a root folder is stored.
            table.ForeignKeys.Add("FK_BuyOutPackageFolder_Parent", SqlMaintain.SchemaName_Secured, "BuyOutPackageFolder", new ForeignKeyColumn(ParentFolderId, FolderId));

            return table;
        }
    }

    /// <summary>
    /// Builds the SecuredView.BuyoutPackageSummary view: item count and amount per package, item
    /// type and summary category (BuyoutPackageSummaryValue.SummaryCategoryEnum).
    /// </summary>
    public class BuyoutPackageSummaryView
    {
        public static View Definition()
        {
            // Category 0 counts the items not deleted and 1 the deleted ones. Every item not
            // deleted is also counted once by its progress: 2 when in no quote group, otherwise
            // its group's status (0 to 4) plus 3, i.e. Assigned, Sent, Received, Selected or
            // Committed.
            string from = " FROM [Secured].[EstimateItem] [EstimateItem] INNER JOIN [Secured].[Estimate] [Estimate] ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId]";
            // COUNT(*) is cast to int and the sum to float; ISNULL turns a group whose Amount
            // values are all null into 0 rather than null.
            string totals = ", CONVERT(int,COUNT(*)) AS [ItemCount], CONVERT(float,ISNULL(SUM([EstimateItem].[Amount]),0)) AS [ItemAmount]";
            // All three branches group by package and item type, and the third adds the progress
            // expression so that each progress value gets its own row.
            string groupBy = " GROUP BY [Estimate].[BuyOutPackageId], [EstimateItem].[ItemType]";
            // Example: an item whose group has status Received (2) lands in category 5, while one
            // with no group, where the left join gives a null QuoteGroupId, lands in category 2.
            string progress = "CASE WHEN [QuoteGroup].[QuoteGroupId] IS NULL THEN 2 ELSE [QuoteGroup].[Status]+3 END";
            // UNION ALL keeps every row, so a package's non-deleted items show up both in category
            // 0 and spread over categories 2 to 7. The first and third branches treat a null
            // IsDeleted as not deleted, while the second's <>0 test leaves nulls out, so
            // categories 0 and 1 split the items with no overlap.
            string sql = "CREATE VIEW [SecuredView].[BuyoutPackageSummary] AS"
                + " SELECT [Estimate].[BuyOutPackageId], [EstimateItem].[ItemType], CONVERT(int,0) AS [Category]" + totals + from
                + " WHERE ISNULL([EstimateItem].[IsDeleted],0)=0" + groupBy
                + " UNION ALL SELECT [Estimate].[BuyOutPackageId], [EstimateItem].[ItemType], CONVERT(int,1) AS [Category]" + totals + from
                + " WHERE [EstimateItem].[IsDeleted]<>0" + groupBy
                + " UNION ALL SELECT [Estimate].[BuyOutPackageId], [EstimateItem].[ItemType], CONVERT(int," + progress + ") AS [Category]" + totals + from
                + " LEFT OUTER JOIN [SecuredView].[QuoteGroup] [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[EstimateItem].[QuoteGroupId]"
                + " WHERE ISNULL([EstimateItem].[IsDeleted],0)=0" + groupBy + ", " + progress;
            // The view is created in the SecuredView schema under the name held by
            // SpecialViews.BuyoutPackageSummary.
            return new View("SecuredView", SpecialViews.BuyoutPackageSummary, sql);
        }
    }
}
