/*
 * Defines a commitment report for one buyout package. It sets six printed columns and supplies the
 * query whose result columns they bind to by name, while the inherited code runs the query and
 * loads the rows.
 */
using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Reporting
{
    public class CommitmentList : BuyoutPackageReport
    {
        public CommitmentList(BrineTia.BuyOut.Core.Data.Database db) : base(db, "Commitment List", "")
        {
            // The second argument of each column must equal a column name or alias in QueryText,
            // such as Category and Amount, which are renamed in the query. The number is the width
            // and the string is the format.
            Columns.Add(new SimpleColumnarReport.Column("Quote Group"
                , "QuoteGroupDescription", 100, ""
                , System.Drawing.ContentAlignment.TopLeft));

            Columns.Add(new SimpleColumnarReport.Column("Category"
                , "Category", 60, ""
                , System.Drawing.ContentAlignment.TopLeft));

            Columns.Add(new SimpleColumnarReport.Column("Vendor"
                , "VendorName",100, ""
                , System.Drawing.ContentAlignment.TopLeft));

            Columns.Add(new SimpleColumnarReport.Column("Commitment ID"
                , "CommitmentNumber",80, ""
                , System.Drawing.ContentAlignment.TopLeft));

            // Amount is the only column with a format string and the only one aligned right; the
            // query has already rounded it to two places.
            Columns.Add(new SimpleColumnarReport.Column("Amount"
                , "Amount",80, "c"
                , System.Drawing.ContentAlignment.TopRight));

            Columns.Add(new SimpleColumnarReport.Column("Is Committed"
                , "IsCommitted", 60, ""
                , System.Drawing.ContentAlignment.TopLeft));

        }

        public override string QueryText
        {
            get
            {
                // Reads from the secured quote view for one package and sorts by quote group.
                // VendorNumber is selected but has no printed column.
                return @"SELECT 
                [QuoteGroupDescription]
                ,[ItemTypeDescription] AS [Category]
                ,[VendorNumber]
                ,[VendorName]
                ,[IsCommitted]
                ,[CommitmentNumber]
                ,ROUND([BidAmount],2) AS [Amount]
                FROM [SecuredView].[Quote]
                WHERE [BuyOutPackageId]=@BuyoutPackageId
                ORDER BY [QuoteGroupDescription]
                ";
            }
        }
    }
}
