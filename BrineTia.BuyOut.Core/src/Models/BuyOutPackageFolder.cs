/*
 * Represents one node in a tree of buyout package folders: its id, description, optional parent id
 * and a list of child folders that starts empty. Setting the parent id to 0 stores null, so 0 and
 * null read back the same.
 */
using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Models {
   public class BuyOutPackageFolder : ModelBase {
      public long? FolderId { get; set; }
      
      public string Description { get; set; }

      public long? ParentFolderId {
         get {
            return mParentFolderId;
         }

         set {
            if ( value == 0L )
               mParentFolderId = null;
            else
               mParentFolderId = value;
         }
      }
      private long? mParentFolderId = null;

      public List<BuyOutPackageFolder> Children { get; set; } = new List<BuyOutPackageFolder>();

   }  /* BuyOutPackageFolder */

}
