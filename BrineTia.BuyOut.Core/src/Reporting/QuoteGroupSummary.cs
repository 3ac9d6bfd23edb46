/*
 * Defines a report of a buyout package's quote groups, with each group followed by its quotes. The
 * constructor adds six columns that map headings to result fields with widths, format strings and
 * alignment, and QueryText supplies the rows those fields name.
 */
using System.ComponentModel;
using System.Drawing;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;

namespace BrineTia.BuyOut.Core.Reporting
{
	public class QuoteGroupSummary : BuyoutPackageReport
	{
		public QuoteGroupSummary(Database db)
			: base(db, "Quote Group Summary", "")
		{
			// Field names match the aliases produced by QueryText; the three amount columns use
			// the format string "c" and right alignment.
			Columns.Add(new SimpleColumnarReport.Column("Quote Group", "QuoteGroupDescription", 140, "", ContentAlignment.TopLeft));
			Columns.Add(new SimpleColumnarReport.Column("Vendor", "VendorName", 140, "", ContentAlignment.TopLeft));
			Columns.Add(new SimpleColumnarReport.Column("Status", "Status", 70, "", ContentAlignment.TopLeft));
			Columns.Add(new SimpleColumnarReport.Column("Estimated Amount", "EstimateAmount", 100, "c", ContentAlignment.TopRight));
			Columns.Add(new SimpleColumnarReport.Column("Quoted Amount", "BidAmount", 100, "c", ContentAlignment.TopRight));
			Columns.Add(new SimpleColumnarReport.Column("Variance", "Variance", 100, "c", ContentAlignment.TopRight));
		}

		public override string QueryText
		{
			get
			{
				// Quote rows carry the group name only in Sort1 and leave QuoteGroupDescription
				// NULL, while group rows show the name, a blank vendor and no bid or variance,
				// with _FormatBold set to 1. Status codes 0 to 4 map to text, and any other code
				// yields NULL. ORDER BY 1,3 sorts by Sort1 and then by vendor, so a group row's
				// empty vendor sorts ahead of non-empty vendor names and the group row heads its
				// quotes.
				return "SELECT [QuoteGroupDescription] AS [Sort1], NULL AS [QuoteGroupDescription], [VendorName] AS [VendorName], "
						+ "CASE WHEN [Status]=0 THEN 'New' WHEN [Status]=1 THEN 'Sent' WHEN [Status]=2 THEN 'Received' WHEN [Status]=3 THEN 'Selected' WHEN [Status]=4 then 'Committed' END AS [Status], "
						+ "[EstimateAmount] AS [EstimateAmount], [BidAmount] AS [BidAmount], [Variance] AS [Variance], 0 AS [_FormatBold] "
						+ "FROM [SecuredView].[Quote] "
						+ "WHERE [BuyOutPackageId]=@BuyoutPackageId "
					+ "UNION ALL "
						+ "SELECT [Description] AS [Sort1], [Description] AS [QuoteGroupDescription], '' AS [VendorName], "
						+ "CASE WHEN [Status]=0 THEN 'New' WHEN [Status]=1 THEN 'Sent' WHEN [Status]=2 THEN 'Received' WHEN [Status]=3 THEN 'Selected' WHEN [Status]=4 then 'Committed' END AS [Status], "
						+ "[EstimateAmount] AS [EstimateAmount], NULL AS [BidAmount], NULL AS [Variance], 1 AS [_FormatBold] "
						+ "FROM [SecuredView].[QuoteGroup] "
						+ "WHERE [BuyOutPackageId]=@BuyoutPackageId "
					+ "ORDER BY 1,3";
			}
		}
	}
}
