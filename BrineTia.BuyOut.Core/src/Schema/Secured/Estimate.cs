/*
 * Describes the Secured.Estimate table. The constants name the columns, and Definition builds a
 * new Table with them and the shared common columns. It keys the table on EstimateId, indexes it
 * by Name then EstimatingId, and declares a foreign key on BuyOutPackageId against the
 * Secured.BuyOutPackage table.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class Estimate
    {
        // Table Columns
        public const string EstimateId = "EstimateId";
        public const string BuyOutPackageId = "BuyOutPackageId";
        public const string Name = "Name";
        public const string JobNumber = "JobNumber";        
        public const string Estimator = "Estimator";
        public const string EstimatingId = "EstimatingId";

        public static Table Definition()
        {
            Table table = new Table("Secured", "Estimate");

            table.Columns.Add(EstimateId, SqlDbType.BigInt, 0, false, true);
            table.Columns.Add(BuyOutPackageId, SqlDbType.BigInt);
            table.Columns.Add(Name, SqlDbType.NVarChar, 100);
            table.Columns.Add(JobNumber, SqlDbType.NVarChar, 50);
            table.Columns.Add(Estimator, SqlDbType.NVarChar, 50);            
            table.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);            

            // The common columns are added before the key lines, which look up EstimateId and the
            // index columns by name.
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[EstimateId]);
            // Unlike Company's name index, which pairs Name with the table key, this one pairs
            // Name with EstimatingId.
            table.Indexes.Add("IDX_Estimate_Name", Name, EstimatingId);
            table.ForeignKeys.Add("FK_Estimate_BuyOutPackage", "Secured", "BuyOutPackage", new ForeignKeyColumn(BuyOutPackageId, BuyOutPackageId));

            return table;
        }
    }
}
