/*
 * Defines the Vendor Phone List report for one buyout package, with six display columns fed by a
 * SQL query that joins quotes to their quote group, vendor company and vendor contact and filters
 * on the @BuyoutPackageId parameter.
 */
using BrineTia.BuyOut.Core.Data;
using System.Collections.Generic;
using System.Dynamic;

namespace BrineTia.BuyOut.Core.Reporting {
    public class VendorPhoneList : BuyoutPackageReport {
        public VendorPhoneList(Database db) : base(db, "Vendor Phone List") {
            // The second argument of each column matches a field name or alias the query returns.
            Columns.Add(new Column("Vendor Name", "VendorName", 150));
            Columns.Add(new Column("Contact", "ContactName", 100));
            Columns.Add(new Column("Title", "JobTitle", 65));
            Columns.Add(new Column("Phone", "Phone", 90));
            Columns.Add(new Column("Fax", "Fax", 90));
            Columns.Add(new Column("Email", "Email", 150));
        }
        
        public override string QueryText {
            get {
                // DISTINCT merges repeated rows when one vendor contact has several quotes in the
                // package. Contact phone, fax and email fall back to the company's values when
                // null, and a non-empty extension is appended, so 555-0100 with extension 12
                // becomes 555-0100 x12.
                return "SELECT DISTINCT " +
                    "[Company].[Name] AS [VendorName], " +
                    "[Contact].[Name] AS [ContactName], " +
                    "[Contact].[JobTitle], " +
                    "ISNULL([Contact].[BusinessPhone],[Company].[PrimaryPhone]) + " +
                    "CASE WHEN ISNULL([Contact].[BusinessPhoneExtension],'')<>'' THEN ' x' + [Contact].[BusinessPhoneExtension] ELSE '' END AS[Phone], " +
                    "ISNULL([Contact].[BusinessFax], [Company].[PrimaryFax]) AS [Fax], " +
                    "ISNULL([Contact].[EmailAddress], [Company].[EmailAddress]) AS [Email] " +
                    "FROM [Secured].[Quote] AS [Quote] LEFT OUTER JOIN [Secured].[QuoteGroup] AS [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[Quote].[QuoteGroupId]" +
                    " LEFT OUTER JOIN[Secured].[Company] AS[Company] ON[Company].[CompanyId]=[Quote].[VendorCompanyId]" +
                    " LEFT OUTER JOIN[Secured].[CompanyContact] AS[Contact] ON[Contact].[ContactId]=[Quote].[VendorContactId]" +
                    " WHERE [QuoteGroup].[BuyOutPackageId]=@BuyoutPackageId " +
                    "ORDER BY [Company].[Name]";
            }
        }   
    }
}
