/*
 * Describes the TaxGroup table. The QuoteItem view joins it by TaxGroupCode against an estimate
 * item's TaxGroup and divides Percent by 100, so Percent holds a whole percentage: 8.25 means
 * 8.25%.
 */
using System.Data;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class TaxGroup
    {
        public const string TaxGroupId = "TaxGroupId";
        public const string TaxGroupCode = "TaxGroupCode";
        public const string Description = "Description";
        public const string Percent = "Percent";
        
        public static BrineTia.Common.SQLServer.SchemaManagement.Table Definition()
        {
            var table = new Common.SQLServer.SchemaManagement.Table("Secured", "TaxGroup");

            table.Columns.Add(TaxGroupId,      SqlDbType.BigInt, 0 , false, true);
            table.Columns.Add(TaxGroupCode, SqlDbType.VarChar, 10, true, false);
            table.Columns.Add(Description, SqlDbType.VarChar, 30, true, false);
            table.Columns.Add(Percent, SqlDbType.Float, 0, true, false);
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[TaxGroupId]);

            // The index leads with TaxGroupCode, the column that the QuoteItem view joins on.
            table.Indexes.Add("IDX_QuoteItem", TaxGroupCode, TaxGroupId);
            
            return table;
        }
    }
}
