/*
 * Builds a buyout-package report that lists estimate items under headings for their parent phase
 * and their phase. The constructor sets six display columns. QueryText supplies one SQL statement
 * that fills them. It merges item rows with separate heading rows for each group phase and each
 * phase, and hidden sort keys put every heading directly above its items.
 */
using System.Drawing;
using BrineTia.BuyOut.Core.Data;

namespace BrineTia.BuyOut.Core.Reporting
{
	/// <summary>
	/// Overrides only QueryText and adds columns; the rest of the report comes from
	/// BuyoutPackageReport.
	/// </summary>
	public class ItemReport : BuyoutPackageReport
	{
		public ItemReport(Database db)
				: base(db, "Item Report", "")
		{
			// Each column's second argument matches an alias selected in QueryText; Sort1, Sort2
			// and _FormatBold have no display column here.
			Columns.Add(new Column("Group", "GroupPhase", 70, "", ContentAlignment.TopLeft));
			Columns.Add(new Column("Phase", "PhaseCode", 70, "", ContentAlignment.TopLeft));
			Columns.Add(new Column("Item", "ItemNumber", 70, "", ContentAlignment.TopLeft));
			Columns.Add(new Column("Description", "Description", 180, "", ContentAlignment.TopLeft));
			Columns.Add(new Column("Category", "Category", 80, "", ContentAlignment.TopLeft));
			Columns.Add(new Column("Quote Group", "QuoteGroup", 180, "", ContentAlignment.TopLeft));
		}

		public override string QueryText
		{
			get
			{
				// The first select gives one row per item, with GroupPhase and PhaseCode blanked
				// and the codes moved into Sort1 and Sort2. ItemType 0 to 4 maps to a category
				// name, and any other value gives NULL. The second select adds one heading per
				// distinct group phase, with Sort2 set to ''. The third adds one heading per
				// distinct phase, with ItemNumber set to ''. ORDER BY 1,2,5 sorts on Sort1, Sort2
				// and ItemNumber, so for group G and phase P the order is G's heading, P's
				// heading, then P's items.
				return @"SELECT
                        [GroupPhase].[PhaseCode] AS [Sort1], [Phase].[PhaseCode] AS [Sort2],
                        '' AS [GroupPhase], '' AS [PhaseCode],
                        LTRIM([EstimateItem].[ItemNumber]) AS [ItemNumber], [EstimateItem].[Description],
                        CASE WHEN [EstimateItem].[ItemType]=0 THEN 'Labor'
                        WHEN [EstimateItem].[ItemType]=1 THEN 'Material'
                        WHEN [EstimateItem].[ItemType]=2 THEN 'Subcontract'
                        WHEN [EstimateItem].[ItemType]=3 THEN 'Equipment'
                        WHEN [EstimateItem].[ItemType]=4 THEN 'Other' END AS [Category],
                        [QuoteGroup].[Description] AS [QuoteGroup],
                        0 AS [_FormatBold]
                        FROM [Secured].[EstimateItem] AS [EstimateItem]
                        LEFT OUTER JOIN [Secured].[Estimate] AS [Estimate] ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [Phase] ON [Phase].[PhaseId]=[EstimateItem].[PhaseId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [GroupPhase] ON [GroupPhase].[PhaseId]=[Phase].[ParentPhaseId]
                        LEFT OUTER JOIN [Secured].[QuoteGroup] AS [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[EstimateItem].[QuoteGroupId]
                        WHERE [Estimate].[BuyOutPackageId]=@BuyoutPackageId
                        UNION ALL
                        SELECT DISTINCT [GroupPhase].[PhaseCode] AS [Sort1], '' AS [Sort2],
                        LTRIM([GroupPhase].[PhaseCode]) AS [GroupPhase], '' AS [PhaseCode],
                        '', [GroupPhase].[Description], '' AS [Category], '' AS [QuoteGroup], 1 AS [_FormatBold]
                        FROM [Secured].[EstimateItem] AS [EstimateItem]
                        LEFT OUTER JOIN [Secured].[Estimate] AS [Estimate] ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [Phase] ON [Phase].[PhaseId]=[EstimateItem].[PhaseId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [GroupPhase] ON [GroupPhase].[PhaseId]=[Phase].[ParentPhaseId]
                        LEFT OUTER JOIN [Secured].[QuoteGroup] AS [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[EstimateItem].[QuoteGroupId]
                        WHERE [Estimate].[BuyOutPackageId]=@BuyoutPackageId
                        UNION ALL
                        SELECT DISTINCT [GroupPhase].[PhaseCode] AS [Sort1], [Phase].[PhaseCode] AS [Sort2],
                        '' AS [GroupPhase], LTRIM([Phase].[PhaseCode]) AS [PhaseCode],
                        '', [Phase].[Description], '' AS [Category], '' AS [QuoteGroup], 1 AS [_FormatBold]
                        FROM [Secured].[EstimateItem] AS [EstimateItem]
                        LEFT OUTER JOIN [Secured].[Estimate] AS [Estimate] ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [Phase] ON [Phase].[PhaseId]=[EstimateItem].[PhaseId]
                        LEFT OUTER JOIN [Secured].[EstimatePhase] AS [GroupPhase] ON [GroupPhase].[PhaseId]=[Phase].[ParentPhaseId]
                        LEFT OUTER JOIN [Secured].[QuoteGroup] AS [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[EstimateItem].[QuoteGroupId]
                        WHERE [Estimate].[BuyOutPackageId]=@BuyoutPackageId
                        ORDER BY 1,2,5";
			}
		}
	}
}
