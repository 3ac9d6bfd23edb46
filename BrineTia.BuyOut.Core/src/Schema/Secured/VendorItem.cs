/*
 * Describes the VendorItem table: a vendor's price and optional overrides for one standard item.
 * The row carries a FromDate/ToDate range, a part number and notes. VendorId points to a Company
 * row. When VendorDescription or VendorUnitOfMeasure is empty, the vendor item view substitutes
 * the standard item's values.
 */
using System;
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class VendorItem
    {
        public const string VendorItemId         = "VendorItemId";
        public const string VendorId             = "VendorId";
        public const string StandardItemId       = "StandardItemId";
        public const string VendorDescription    = "VendorDescription";
        public const string VendorUnitOfMeasure  = "VendorUnitOfMeasure";
        public const string VendorPartNumber     = "VendorPartNumber";
        public const string FromDate             = "FromDate";
        public const string ToDate               = "ToDate";
        public const string UnitPrice            = "UnitPrice";
        public const string Notes                = "Notes";

        public static Table Definition()
        {
            var table = new Table("Secured", "VendorItem");

            table.Columns.Add(VendorItemId,      SqlDbType.BigInt, 0    , false, true);
            table.Columns.Add(VendorId,          SqlDbType.BigInt, 0    , true, false);
            table.Columns.Add(StandardItemId,    SqlDbType.BigInt, 0    , true, false);
            // When this is NULL or empty, the vendor item view shows the standard item's
            // Description in its place. VendorUnitOfMeasure works the same way.
            table.Columns.Add(VendorDescription, SqlDbType.NVarChar, 100, true, false);
            table.Columns.Add(VendorUnitOfMeasure, SqlDbType.NVarChar, 20, true, false);
            table.Columns.Add(VendorPartNumber, SqlDbType.NVarChar, 30, true, false);
            // FromDate and ToDate are both nullable, and nothing in this table definition enforces
            // their order.
            table.Columns.Add(FromDate, SqlDbType.DateTime, 0, true, false);
            table.Columns.Add(ToDate, SqlDbType.DateTime, 0, true, false);
            table.Columns.Add(UnitPrice, SqlDbType.Float, 0, true, false);
            table.Columns.Add(Notes, SqlDbType.NText, 0, true, false);
            
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[VendorItemId]);

            table.ForeignKeys.Add("FK_VendorItem_StandardItem", "Secured", "StandardItem"
                , new ForeignKeyColumn(StandardItemId, StandardItemId));

            // The vendor key refers to CompanyId in Company, not to a column named VendorId, which
            // is why the two column names differ here.
            table.ForeignKeys.Add("FK_VendorItem_Company", "Secured", "Company"
                , new ForeignKeyColumn(VendorId, "CompanyId"));
    
            return table;
        }
    }
}
