/*
 * Describes the QuoteItem table in the Secured schema: one row per item priced on a quote. The
 * constants hold its column names so that other code can refer to them. Definition builds the
 * columns, adds the shared columns, sets the primary key, adds an index led by QuoteId, and adds
 * foreign keys to Quote and EstimateItem.
 */
using System.Data;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class QuoteItem
    {
        public const string QuoteItemId = "QuoteItemId";
        public const string QuoteId     = "QuoteId";
        public const string ItemId		= "ItemId";
        public const string Units		= "Units";
        public const string UnitOfMeasure = "UnitOfMeasure";
        public const string UnitPrice = "UnitPrice";
        public const string Amount = "Amount";
        public const string IsLumpSum = "IsLumpSum";
        public const string IsProrated = "IsProrated";
        public const string IsIncluded = "IsIncluded";
        public const string VendorPartNumber = "VendorPartNumber";
        public const string VendorDescription = "VendorDescription";

        public static BrineTia.Common.SQLServer.SchemaManagement.Table Definition()
        {
            var table = new Common.SQLServer.SchemaManagement.Table("Secured", "QuoteItem");

            // The key column is added with both trailing flags reversed compared with every other
            // column here.
            table.Columns.Add(QuoteItemId,      SqlDbType.BigInt, 0    , false, true);
            table.Columns.Add(QuoteId,          SqlDbType.BigInt, 0    , true, false);
            table.Columns.Add(ItemId,           SqlDbType.BigInt, 0    , true, false);
            table.Columns.Add(Units, SqlDbType.Float, 0, true, false);
            table.Columns.Add(UnitOfMeasure, SqlDbType.NVarChar, 10, true, false);
            table.Columns.Add(UnitPrice, SqlDbType.Float, 0, true, false);
            table.Columns.Add(Amount, SqlDbType.Float, 0, true, false);
            table.Columns.Add(IsLumpSum, SqlDbType.Bit, 0, true, false);
            table.Columns.Add(IsProrated, SqlDbType.Bit, 0, true, false);
            table.Columns.Add(IsIncluded, SqlDbType.Bit, 0, true, false);
            table.Columns.Add(VendorPartNumber, SqlDbType.NVarChar, 30, true, false);
            table.Columns.Add(VendorDescription, SqlDbType.NVarChar, 100, true, false);

            // The QuoteItem view reads CreatedBy, CreatedDateTime, LastModifiedBy,
            // LastModifiedDateTime and RowVersion from this table, none of which is added above.
            // The shared columns are added before the primary key is set.
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[QuoteItemId]);

            // The index is ordered by QuoteId first, which matches lookups of all items for one
            // quote.
            table.Indexes.Add("IDX_QuoteItem", QuoteId, QuoteItemId);
            
            table.ForeignKeys.Add("FK_QuoteItem_Quote", "Secured", "Quote"
                , new Common.SQLServer.SchemaManagement.ForeignKeyColumn(QuoteId, QuoteId));

            // ItemId refers to EstimateItem, not a standard item. The QuoteItem view joins on this
            // column together with QuoteId.
            table.ForeignKeys.Add("FK_QuoteItem_EstimateItem", "Secured", "EstimateItem"
                , new Common.SQLServer.SchemaManagement.ForeignKeyColumn(ItemId, ItemId));

            return table;
        }

     }
}
