/*
 * Builds the SecuredView.QuoteItem view. It gives one row for each estimate item in a quote's
 * quote group, whether or not that quote has priced the item. Values from QuoteItem fall back to
 * the estimate's values, and units can be rounded according to the item's rounding settings and
 * the package's flags.
 */
namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class QuoteItemView
    {
        public static BrineTia.Common.SQLServer.SchemaManagement.View Definition()
        {
           // With Amount 200, ApplySalesTax nonzero and Percent 8.25, TaxAmount is 200*8.25/100 =
           // 16.5. A missing tax group gives a NULL Percent and so a NULL tax. The rounding cases
           // leave units unrounded when the direction is 0, the unit is 0 or the package flag is
           // 0. Directions 1, 2 and 3 round up, down and to nearest: quote units 23 with RoundUnit
           // 5 give 25, 20 and 25. Any other direction gives NULL. A NULL package flag fails the
           // "= 0" test, so rounding still applies. QuoteItem rows are matched on both ItemId and
           // QuoteId, so unpriced items appear with NULL quote fields.
           string viewText = @"CREATE VIEW [SecuredView].[QuoteItem] AS 
SELECT  
    [Quote].[QuoteId],  
    [QuoteItem].[QuoteItemId],  
    [EstimateItem].[ItemId],  
    [QuoteItem].[Units],  
    [QuoteItem].[UnitOfMeasure],  
    ROUND([QuoteItem].[UnitPrice],4) AS [UnitPrice],  
    [QuoteItem].[Amount],  
    [EstimateItem].[TaxGroup],  
    CASE  
        WHEN [EstimateItem].[ApplySalesTax] <> 0 THEN [TaxGroup].[Percent]  
        ELSE 0  
    END AS [TaxPercent],  
    CASE  
        WHEN [EstimateItem].[ApplySalesTax] <> 0 THEN ROUND([QuoteItem].[Amount] * [TaxGroup].[Percent] / 100,2)  
        ELSE 0  
    END AS [TaxAmount],  
    [QuoteItem].[IsLumpSum],  
    [QuoteItem].[IsIncluded],  
    [QuoteItem].[IsProrated],  
    [QuoteItem].[VendorPartNumber],  
    [QuoteItem].[VendorDescription],  
    [QuoteItem].[CreatedBy],  
    [QuoteItem].[CreatedDateTime],  
    [QuoteItem].[LastModifiedBy],  
    [QuoteItem].[LastModifiedDateTime],  
    [QuoteItem].[RowVersion],  
    [EstimatePhase].[PhaseCode] AS [EstimatePhaseCode],  
    [EstimatePhase].[Description] AS [EstimatePhaseDescription],  
    [EstimateItem].[ItemNumber] AS [EstimateItemNumber],  
    [EstimateItem].[Location] AS [EstimateLocation],  
    [EstimateItem].[JobCostJob],  
    [EstimateItem].[JobCostExtra],  
    [EstimateItem].[JobCostCode],  
    [EstimateItem].[JobCostCategory],  
    [EstimateItem].[Description] AS [EstimateDescription],  
    [EstimateItem].[OrderDescription] AS [OrderDescription],  
    [EstimateItem].[BomDescription] AS [BomDescription],  
    [EstimateItem].[BomClass] AS [BomClass],  
    CASE 
       WHEN [EstimateItem].[RoundDirection] = 0 OR[EstimateItem].[RoundUnit] = 0 OR[BuyOutPackage].[RoundEstimateQuantities] = 0 THEN[EstimateItem].[Units] 
       WHEN [EstimateItem].[RoundDirection] = 1 THEN CEILING([EstimateItem].[Units] / [EstimateItem].[RoundUnit]) * [EstimateItem].[RoundUnit] 
       WHEN [EstimateItem].[RoundDirection] = 2 THEN FLOOR([EstimateItem].[Units] / [EstimateItem].[RoundUnit]) * [EstimateItem].[RoundUnit] 
       WHEN [EstimateItem].[RoundDirection] = 3 THEN ROUND([EstimateItem].[Units] / [EstimateItem].[RoundUnit],0) * [EstimateItem].[RoundUnit] 
    END AS[EstimateUnits], 
    [EstimateItem].[UnitOfMeasure] AS [EstimateUnitOfMeasure],  
    [EstimateItem].[UnitPrice] AS [EstimateUnitPrice],  
    [EstimateItem].[Amount] AS [EstimateAmount],  
    ISNULL([QuoteItem].[VendorDescription], [EstimateItem].[Description]) AS [QuoteItemDescription],  
    CASE 
       WHEN [EstimateItem].[RoundDirection] = 0 OR[EstimateItem].[RoundUnit] = 0 OR[BuyOutPackage].[RoundBuyOutQuantities] = 0 THEN ISNULL([QuoteItem].[Units], [EstimateItem].[Units]) 
       WHEN [EstimateItem].[RoundDirection] = 1 THEN CEILING(ISNULL([QuoteItem].[Units], [EstimateItem].[Units]) / [EstimateItem].[RoundUnit]) * [EstimateItem].[RoundUnit] 
       WHEN [EstimateItem].[RoundDirection] = 2 THEN FLOOR(ISNULL([QuoteItem].[Units], [EstimateItem].[Units]) / [EstimateItem].[RoundUnit]) * [EstimateItem].[RoundUnit] 
       WHEN [EstimateItem].[RoundDirection] = 3 THEN ROUND(ISNULL([QuoteItem].[Units], [EstimateItem].[Units]) / [EstimateItem].[RoundUnit],0) * [EstimateItem].[RoundUnit] 
    END AS[QuoteItemUnits], 
    CASE WHEN [EstimateItem].[RoundUnit] = 0 THEN 0 ELSE [EstimateItem].[RoundDirection] END AS [RoundDirection], 
    [EstimateItem].[RoundUnit], 
    ISNULL([QuoteItem].[UnitOfMeasure], [EstimateItem].[UnitOfMeasure]) AS [QuoteItemUnitOfMeasure]  
FROM  
    [Secured].[Quote] [Quote]  
    LEFT OUTER JOIN [Secured].[EstimateItem] [EstimateItem] ON [EstimateItem].[QuoteGroupId] = [Quote].[QuoteGroupId]  
    LEFT OUTER JOIN [Secured].[TaxGroup] [TaxGroup] ON [TaxGroup].[TaxGroupCode] = [EstimateItem].[TaxGroup]  
    LEFT OUTER JOIN [Secured].[EstimatePhase] [EstimatePhase] ON [EstimatePhase].[PhaseId] = [EstimateItem].[PhaseId]  
    LEFT OUTER JOIN [Secured].[QuoteItem] [QuoteItem] ON [QuoteItem].[ItemId] = [EstimateItem].[ItemId] AND [QuoteItem].[QuoteId] = [Quote].[QuoteId] 
    LEFT OUTER JOIN [Secured].[QuoteGroup] [QuoteGroup] ON [QuoteGroup].[QuoteGroupId] = [Quote].[QuoteGroupId]  
    LEFT OUTER JOIN [Secured].[BuyOutPackage] [BuyOutPackage] ON [BuyOutPackage].[BuyOutPackageId] = [QuoteGroup].[BuyOutPackageId] 
";
            // The view is created under the SecuredView schema with the same object name,
            // QuoteItem, as the table in Secured.
            return new Common.SQLServer.SchemaManagement.View("SecuredView", "QuoteItem", viewText);
            
        }
    }
}
