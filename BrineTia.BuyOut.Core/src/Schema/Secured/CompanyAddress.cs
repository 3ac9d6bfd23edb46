/*
 * Describes the Secured.CompanyAddress table. The constants name the columns, and Definition
 * builds a new Table with the address text columns and the shared common columns. It then adds a
 * primary key on AddressId, three indexes and one foreign key to Company. Company's four address
 * foreign keys target this table's AddressId, while this table's CompanyId points back at Company.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class CompanyAddress
    {
        // Table Columns
        public const string AddressId = "AddressId";
        public const string CompanyId = "CompanyId";
        public const string Address1 = "Address1";
        public const string Address2 = "Address2";
        public const string Address3 = "Address3";
        public const string Address4 = "Address4";
        public const string City = "City";
        public const string StateOfProvince = "StateOrProvince";
        public const string PostalCode = "PostalCode";
        public const string Country = "Country";
        public const string EstimatingId = "EstimatingId";
        public const string OperationsId = "OperationsId";



        public static Table Definition()
        {
            Table table = new Table("Secured", "CompanyAddress");

            table.Columns.Add(AddressId, SqlDbType.BigInt, 0, false, true);
            // CompanyId is a BigInt so that it matches Company.CompanyId, which the foreign key
            // below targets.
            table.Columns.Add(CompanyId, SqlDbType.BigInt);
            table.Columns.Add(Address1, SqlDbType.NVarChar, 50);
            table.Columns.Add(Address2, SqlDbType.NVarChar, 50);
            table.Columns.Add(Address3, SqlDbType.NVarChar, 50);
            table.Columns.Add(Address4, SqlDbType.NVarChar, 50);
            table.Columns.Add(City, SqlDbType.NVarChar, 50);
            table.Columns.Add(StateOfProvince, SqlDbType.NVarChar, 20);
            table.Columns.Add(PostalCode, SqlDbType.NVarChar, 15);
            table.Columns.Add(Country, SqlDbType.NVarChar, 30);
            table.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);
            table.Columns.Add(OperationsId, SqlDbType.NVarChar, 80); 

            CommonColumns.Add(table);

            // The key, index and foreign key lines find columns by their constant names, so they
            // must stay after the Add calls above.
            table.PrimaryKey.Add(table.Columns[AddressId]);
            // In this index CompanyId comes first and AddressId second, so a company's address
            // rows sit together, ordered by AddressId.
            table.Indexes.Add("IDX_Address_CompanyId", CompanyId, AddressId);
            table.Indexes.Add("IDX_Address_EstimatingId", EstimatingId);
            table.Indexes.Add("IDX_Address_OperationsId", OperationsId);
            table.ForeignKeys.Add("FK_Address_Company", "Secured", "Company", new ForeignKeyColumn(CompanyId, Company.CompanyId));

            return table;
        }
    }
}
