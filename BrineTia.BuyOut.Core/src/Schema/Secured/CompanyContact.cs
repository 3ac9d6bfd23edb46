/*
 * Describes the Secured.CompanyContact table, which ties each contact row to a company and an
 * address. The constants name the columns, and Definition builds a new Table with them. It then
 * adds the shared common columns, a primary key on ContactId, one index and two foreign keys. The
 * foreign keys use Company.CompanyId and CompanyAddress.AddressId from the neighbouring schema
 * classes, so the contact columns point at those two tables' keys.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class CompanyContact
    {
        // Table Columns
        public const string ContactId = "ContactId";
        public const string CompanyId = "CompanyId";
        public const string AddressId = "AddressId";
        public const string Name = "Name";
        public const string SortAs = "SortAs";
        public const string JobTitle = "JobTitle";
        public const string Department = "Department";
        public const string BusinessPhone = "BusinessPhone";
        public const string BusinessFax = "BusinessFax";
        public const string BusinessPhoneExtension = "BusinessPhoneExtension";
        public const string MobilePhone = "MobilePhone";
        public const string OtherPhone1 = "OtherPhone1";
        public const string OtherPhone2 = "OtherPhone2";
        public const string OtherPhone3 = "OtherPhone3";
        public const string EmailAddress = "EmailAddress";
        public const string WebAddress = "WebAddress";
        public const string IsInactive = "IsInactive";
        public const string EstimatingId = "EstimatingId";
        public const string OperationsId = "OperationsId";
        public const string Notes = "Notes";

        public static Table Definition()
        {
            Table table = new Table("Secured", "CompanyContact");

            table.Columns.Add(ContactId, SqlDbType.BigInt, 0, false, true);
            // CompanyId and AddressId are BigInt to match the Company and CompanyAddress key
            // columns named in the foreign keys below.
            table.Columns.Add(CompanyId, SqlDbType.BigInt);
            table.Columns.Add(AddressId, SqlDbType.BigInt);
            table.Columns.Add(Name, SqlDbType.NVarChar, 100);
            table.Columns.Add(SortAs, SqlDbType.NVarChar, 50);
            table.Columns.Add(JobTitle, SqlDbType.NVarChar, 20);
            table.Columns.Add(Department, SqlDbType.NVarChar, 30);
            table.Columns.Add(BusinessPhone, SqlDbType.NVarChar, 15);
            table.Columns.Add(BusinessFax, SqlDbType.NVarChar, 15);
            // The phone extension has its own 5-character column, separate from the 15-character
            // BusinessPhone column.
            table.Columns.Add(BusinessPhoneExtension, SqlDbType.NVarChar, 5);
            table.Columns.Add(MobilePhone, SqlDbType.NVarChar, 15);
            table.Columns.Add(OtherPhone1, SqlDbType.NVarChar, 15);
            table.Columns.Add(OtherPhone2, SqlDbType.NVarChar, 15);
            table.Columns.Add(OtherPhone3, SqlDbType.NVarChar, 15);
            table.Columns.Add(EmailAddress, SqlDbType.NVarChar, 254);
            table.Columns.Add(WebAddress, SqlDbType.NVarChar, 255);
            table.Columns.Add(IsInactive, SqlDbType.Bit);
            table.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);
            table.Columns.Add(OperationsId, SqlDbType.NVarChar, 80);
            table.Columns.Add(Notes, SqlDbType.NText);

            // The common columns are added after the contact columns. The key, index and foreign
            // keys come after them because they look columns up by name.
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[ContactId]);
            // This is the only index on the table, covering CompanyId then AddressId. Unlike
            // Company and CompanyAddress, no index is declared on EstimatingId or OperationsId
            // here.
            table.Indexes.Add("IDX_Contact_Company", CompanyId, AddressId);
            table.ForeignKeys.Add("FK_Contact_Company", "Secured", "Company", new ForeignKeyColumn(CompanyId, Company.CompanyId));
            // This key checks only that AddressId exists in CompanyAddress. No key shown here ties
            // that address to the contact's own CompanyId.
            table.ForeignKeys.Add("FK_Contact_Address", "Secured", "CompanyAddress", new ForeignKeyColumn(AddressId, CompanyAddress.AddressId));


            return table;
        }
    }
}
