/*
 * Builds the SecuredView.VendorItem view. Each vendor item is joined to its vendor company, its
 * standard item and that item's phase, and up to five ancestor phases are added through repeated
 * self-joins on StandardPhase.
 */
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class VendorItemView
    {
        public static View Definition()
        {
            // An empty string is treated like NULL for the vendor description and unit of measure,
            // so '' falls back to the standard item's value. Parent1Id through Parent5Id are the
            // ancestors of the item's phase, nearest first. They turn NULL once the chain ends,
            // and an ancestor more than five levels up does not appear.
            string viewText = @"CREATE VIEW [SecuredView].[VendorItem] AS SELECT [VendorItem].[VendorItemId], [VendorItem].[VendorId], [Vendor].[Name] AS [VendorName], [Item].[StandardPhaseId], [Phase].[PhaseCode], [Phase].[Description] AS [PhaseDescription], [VendorItem].[StandardItemId], [Item].[ItemNumber], [Item].[Description] AS [ItemDescription], CASE WHEN ISNULL([VendorItem].[VendorDescription], '') = '' THEN [Item].[Description] ELSE [VendorItem].[VendorDescription] END AS [VendorDescription], CASE WHEN ISNULL([VendorItem].[VendorUnitOfMeasure], '') = '' THEN [Item].[UnitOfMeasure] ELSE [VendorItem].[VendorUnitOfMeasure] END AS [VendorUnitOfMeasure], [VendorItem].[VendorPartNumber], [VendorItem].[FromDate], [VendorItem].[ToDate], [VendorItem].[UnitPrice], [VendorItem].[Notes], [VendorItem].[CreatedBy], [VendorItem].[CreatedDateTime], [VendorItem].[LastModifiedBy], [VendorItem].[LastModifiedDateTime], [VendorItem].[RowVersion], [Parent1].[StandardPhaseId] AS [Parent1Id], [Parent2].[StandardPhaseId] AS [Parent2Id], [Parent3].[StandardPhaseId] AS [Parent3Id], [Parent4].[StandardPhaseId] AS [Parent4Id], [Parent5].[StandardPhaseId] AS [Parent5Id] FROM [Secured].[VendorItem] AS [VendorItem] LEFT OUTER JOIN [Secured].[Company] AS [Vendor] ON [Vendor].[CompanyId] = [VendorItem].[VendorId] LEFT OUTER JOIN [Secured].[StandardItem] AS [Item] ON [Item].[StandardItemId] = [VendorItem].[StandardItemId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Phase] ON [Phase].[StandardPhaseId] = [Item].[StandardPhaseId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Parent1] ON [Parent1].[StandardPhaseId] = [Phase].[ParentPhaseId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Parent2] ON [Parent2].[StandardPhaseId] = [Parent1].[ParentPhaseId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Parent3] ON [Parent3].[StandardPhaseId] = [Parent2].[ParentPhaseId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Parent4] ON [Parent4].[StandardPhaseId] = [Parent3].[ParentPhaseId] LEFT OUTER JOIN [Secured].[StandardPhase] AS [Parent5] ON [Parent5].[StandardPhaseId] = [Parent4].[ParentPhaseId]";
            return new View("SecuredView", "VendorItem", viewText);
        }
    }
}
