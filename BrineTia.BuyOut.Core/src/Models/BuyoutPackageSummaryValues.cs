using System.Collections.Generic;
using static BrineTia.BuyOut.Core.Models.BuyoutPackageSummaryValue;

namespace BrineTia.BuyOut.Core.Models {
   // This class holds summary quantities for EstimateItems in a BuyOutPackage.
   // There are two categories of item quantities:
   // 1. Estimate items displayed in the UI by category (material, labor, lump-sum)
   // 2. Buyout package status for an item (internal, sent, selected, committed)
   // Each category has a list of quantities for each item type (see item type enumeration).
   public class BuyoutPackageSummaryValues {
      // key1 = summary category, key2 = EstimateItemType
      private Dictionary<SummaryCategoryEnum, Dictionary<EstimateItemTypeEnum, BuyoutPackageSummaryValue>> mValues = new Dictionary<SummaryCategoryEnum, Dictionary<EstimateItemTypeEnum, BuyoutPackageSummaryValue>>();

      // replaces existing values if one already exists
      public void AddValue( EstimateItemTypeEnum itemType, SummaryCategoryEnum category, int itemCount, double amount ) {
         // Creates the inner dictionary for a category on first use, so callers never have to
         // register categories first.
         Dictionary<EstimateItemTypeEnum, BuyoutPackageSummaryValue> itemTypes;
         if ( !mValues.ContainsKey( category ) ) {
            itemTypes = new Dictionary<EstimateItemTypeEnum, BuyoutPackageSummaryValue>();
            mValues.Add( category, itemTypes );
         } else
            itemTypes = mValues[ category ];

         // An existing entry is updated in place, so a value object returned earlier by GetValue
         // sees the new count and amount.
         BuyoutPackageSummaryValue summaryValue;
         if ( !itemTypes.ContainsKey( itemType ) ) {
            summaryValue = new BuyoutPackageSummaryValue( itemType, category, itemCount, amount );
            itemTypes.Add( itemType, summaryValue );
         } else {
            summaryValue = itemTypes[ itemType ];
            summaryValue.ItemCount = itemCount;
            summaryValue.Amount = amount;
         }
      }  /* AddValue() */

      // if value doesn't already exist, an empty value is returned
      public BuyoutPackageSummaryValue GetValue( SummaryCategoryEnum category, EstimateItemTypeEnum itemType ) {
         // A missing category or item type gives a fresh zero value that is not stored, so changes
         // to it are lost and later calls do not see them.
         if ( !mValues.ContainsKey( category ) )
            return new BuyoutPackageSummaryValue( itemType, category, 0, 0.00 );

         var itemTypes = mValues[ category ];
         if ( !itemTypes.ContainsKey( itemType ) )
            return new BuyoutPackageSummaryValue( itemType, category, 0, 0.00 );

         return itemTypes[ itemType ];
      }  /* GetValue() */

   }  /* BuyoutPackageSummaryValues */

}
