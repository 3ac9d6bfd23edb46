/*
 * Holds one summary cell: an item count and an amount for one estimate item type within one
 * summary category. The type and category are fixed at construction, and only the count and amount
 * can be changed later.
 */
namespace BrineTia.BuyOut.Core.Models {
   public class BuyoutPackageSummaryValue {
      private EstimateItemTypeEnum mItemType;
      private SummaryCategoryEnum mCategory;
      private int mItemCount = 0;
      private double mAmount = 0.00;
   
      public BuyoutPackageSummaryValue( EstimateItemTypeEnum itemType, SummaryCategoryEnum category, int itemCount, double amount ) {
         mItemType = itemType;
         mCategory = category;
         mItemCount = itemCount;
         mAmount = amount;
      }

      public EstimateItemTypeEnum ItemType {
         get {
            return mItemType;
         }
      }

      public SummaryCategoryEnum Category {
         get {
            return mCategory;
         }
      }

      public int ItemCount {
         get {
            return mItemCount;
         }
         set {
            mItemCount = value;
         }
      }

      public double Amount {
         get {
            return mAmount;
         }
         set {
            mAmount = value;
         }
      }

      /// <summary>
      /// Each category is given an explicit number from 0 to 7, so reordering the members leaves
      /// their numeric values unchanged.
      /// </summary>
      public enum SummaryCategoryEnum {
         Estimated = 0,
         Deleted = 1,
         Unassigned = 2,
         Assigned = 3,
         Sent = 4,
         Received = 5,
         Selected = 6,
         Committed = 7,
      }
   }  /* BuyoutPackageSummaryValue */

}
