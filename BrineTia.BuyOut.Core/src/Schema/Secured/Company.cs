/*
 * Describes the Secured.Company table for the schema management library. The string constants name
 * each column, and Definition builds a new Table from them on each call. It adds the typed columns
 * first, then the shared common columns, then the primary key, three indexes and four foreign keys
 * to CompanyAddress. The class holds no state. CompanyAddress and CompanyContact read its
 * CompanyId constant when they declare keys that point back at this table.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class Company
    {
        // Table Columns
        public const string CompanyId = "CompanyId";
        public const string Name = "Name";
        public const string SortAs = "SortAs";
        public const string Region = "Region";
        public const string Location = "Location";
        public const string PrimaryPhone = "PrimaryPhone";
        public const string OtherPhone = "OtherPhone";
        public const string PrimaryFax = "PrimaryFax";
        public const string EmailAddress = "EmailAddress";
        public const string WebAddress = "WebAddress";
        public const string ShippingAddressId = "ShippingAddressId";
        public const string RemittanceAddressId = "RemittanceAddressId";
        public const string StreetAddressId = "StreetAddressId";
        public const string OtherAddressId = "OtherAddressId";
        public const string IsMinorityBusiness = "IsMinorityBusiness";
        public const string IsWomenBusiness = "IsWomenBusiness";
        public const string IsSmallBusiness = "IsSmallBusiness";
        public const string IsDisadvantagedBusiness = "IsDisadvantagedBusiness";
        public const string IsVeteranBusiness = "IsVeteranBusiness";
        public const string IsInactive = "IsInactive";
        public const string EstimatingId = "EstimatingId";
        public const string OperationsId = "OperationsId";
        public const string VendorNumber = "VendorNumber";
        public const string PrimaryContactId = "PrimaryContactId";
        public const string Notes = "Notes";

        public static Table Definition()
        {
            Table table = new Table("Secured", "Company");

            // CompanyId is the only column here added with the extra arguments 0, false and true.
            // It is also the column the primary key is built on below.
            table.Columns.Add(CompanyId, SqlDbType.BigInt, 0, false, true);
            // For NVarChar columns the number after the type is the length. The BigInt and Bit
            // columns further down are added with no length.
            table.Columns.Add(Name, SqlDbType.NVarChar, 100);
            table.Columns.Add(SortAs, SqlDbType.NVarChar, 50);
            table.Columns.Add(Region, SqlDbType.NVarChar, 100);
            table.Columns.Add(Location, SqlDbType.NVarChar, 100);
            table.Columns.Add(PrimaryPhone, SqlDbType.NVarChar, 15);
            table.Columns.Add(OtherPhone, SqlDbType.NVarChar, 15);
            table.Columns.Add(PrimaryFax, SqlDbType.NVarChar, 15);
            table.Columns.Add(EmailAddress, SqlDbType.NVarChar, 255);
            table.Columns.Add(WebAddress, SqlDbType.NVarChar, 255);
            // Each of these four address ids is a BigInt, matching the type of
            // CompanyAddress.AddressId. Each one gets its own foreign key at the end of
            // Definition.
            table.Columns.Add(ShippingAddressId, SqlDbType.BigInt);
            table.Columns.Add(RemittanceAddressId, SqlDbType.BigInt);
            table.Columns.Add(StreetAddressId, SqlDbType.BigInt);
            table.Columns.Add(OtherAddressId, SqlDbType.BigInt);
            table.Columns.Add(IsMinorityBusiness, SqlDbType.Bit);
            table.Columns.Add(IsWomenBusiness, SqlDbType.Bit);
            table.Columns.Add(IsSmallBusiness, SqlDbType.Bit);
            table.Columns.Add(IsDisadvantagedBusiness, SqlDbType.Bit);
            table.Columns.Add(IsVeteranBusiness, SqlDbType.Bit);
            table.Columns.Add(IsInactive, SqlDbType.Bit);
            table.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);
            table.Columns.Add(OperationsId, SqlDbType.NVarChar, 80);
            table.Columns.Add(VendorNumber, SqlDbType.NVarChar, 20);
            table.Columns.Add(PrimaryContactId, SqlDbType.BigInt);
            table.Columns.Add(Notes, SqlDbType.NText);

            // The shared columns are added after the company's own columns and before any key or
            // index is declared.
            CommonColumns.Add(table);

            // The key column is fetched by name through the Columns indexer, so this line relies
            // on CompanyId having been added above. Moving key, index or foreign key lines above
            // the Add calls would look up columns that are not there yet.
            table.PrimaryKey.Add(table.Columns[CompanyId]);
            // A composite index with Name as the first column and CompanyId as the second.
            table.Indexes.Add("IDX_Company_Name", Name, CompanyId);
            table.Indexes.Add("IDX_Company_EstimatingId", EstimatingId);
            table.Indexes.Add("IDX_Company_OperationsId", OperationsId);
            // These four foreign keys all target the same CompanyAddress.AddressId column, one per
            // address role. CompanyAddress in turn declares a foreign key back to Company, so the
            // two tables refer to each other.
            table.ForeignKeys.Add("FK_Company_ShippingAddress", "Secured", "CompanyAddress", new ForeignKeyColumn(ShippingAddressId, CompanyAddress.AddressId));
            table.ForeignKeys.Add("FK_Company_RemittanceAddress", "Secured", "CompanyAddress", new ForeignKeyColumn(RemittanceAddressId, CompanyAddress.AddressId));
            table.ForeignKeys.Add("FK_Company_StreetAddress", "Secured", "CompanyAddress", new ForeignKeyColumn(StreetAddressId, CompanyAddress.AddressId));
            table.ForeignKeys.Add("FK_Company_OtherAddress", "Secured", "CompanyAddress", new ForeignKeyColumn(OtherAddressId, CompanyAddress.AddressId));

            return table;
        }
    }
}
