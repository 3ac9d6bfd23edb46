/*
 * Loads, checks and names package folders kept in a SQL table where each row points to its parent
 * through ParentFolderId, and a null parent means top level. GetFolderTree creates one
 * parameterized command in mListCmd, and the recursive zzGetChildrenOf reuses it for each level,
 * so zzGetChildrenOf only works during a GetFolderTree call. Validate and ValidateDeletion guard
 * saves and deletes with small existence queries. FullPath walks the parent chain upwards. The
 * default folder is kept as a per-user preference, not in the table.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using Microsoft.Win32;
using System;
using System.Data.SqlClient;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class BuyOutPackageFolderController : ControllerBase<BuyOutPackageFolder>
    {
        /// <summary>
        /// Shared between GetFolderTree and its recursive helper; it is set at the start of a tree
        /// build and reset to null at the end.
        /// </summary>
        private SqlCommand mListCmd;

        public BuyOutPackageFolderController(Database db) : base(db) { }

        /// <summary>
        /// Returns a virtual root folder containing all the folders.
        /// </summary>
        public BuyOutPackageFolder GetFolderTree()
        {
            string sql = "";
            try
            {
                // The OR branch lets the same statement return top-level rows when @ParentID is
                // DBNull, because "[ParentFolderId]=NULL" never matches in SQL.
                sql = "SELECT * FROM [Secured].[BuyOutPackageFolder] WHERE [ParentFolderId]=@ParentID OR ([ParentFolderId] IS NULL AND @ParentID IS NULL) ORDER BY [Description]";
                mListCmd = new SqlCommand(sql, mDatabase.Connection);
                mListCmd.Parameters.Add("ParentID", System.Data.SqlDbType.BigInt);

                // The virtual root has a null FolderId, so the first query returns the top-level
                // folders; it takes the database name as its label and is not a row in the table.
                var virtualRoot = new BuyOutPackageFolder() { FolderId = null, Description = mDatabase.Name, IsNew = false, ParentFolderId = null, RowVersion = "" };
                zzGetChildrenOf(virtualRoot);

                mListCmd = null;
                return virtualRoot;
            }
            catch(Exception e)
            {
                throw e.LogException("sql", sql);
            }
        }

        private void zzGetChildrenOf(BuyOutPackageFolder folder)
        {
            long? parentID = folder.FolderId;

            try
            {
                // A null id must be sent as DBNull to hit the IS NULL branch of the query.
                if (!parentID.HasValue) mListCmd.Parameters[0].Value = DBNull.Value;
                else mListCmd.Parameters[0].Value = parentID.Value;

                // All children of this folder are read and the reader is disposed before
                // recursing, because each recursive call re-executes this same command with a new
                // parameter value.
                using (var reader = mListCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var child = Read(reader);
                        folder.Children.Add(child);
                    }
                }
                // The tree is built level by level. For example, if the root has A(1) and B(2),
                // both are read first, then A's children are queried with ParentID=1 and fully
                // expanded before B's.
                foreach (var child in folder.Children) zzGetChildrenOf(child);
            }
            catch (Exception e)
            {
                throw e.LogException("parentID", parentID);
            }
        }

        /// <summary>
        /// Checks if the given folder name has already been used under the given parent folder.
        /// </summary>
        /// <param name="folderId">Optional arg for Folder Id of the current folder (to ignore it in the search).</param>
        public bool NameExists(string name, long? parentId, long? folderId)
        {
            // This returns true if any row has the same Description under the same parent. When
            // folderId is given, that row is excluded so a folder keeps its own name on save. For
            // example, parentId null and folderId 5 adds "[ParentFolderId] IS NULL AND
            // [FolderId]<>5".
            string sql = "SELECT [FolderId] FROM " + mTableSchema.QualifiedName()
                          + " WHERE [Description]=@Name"
                          + " AND [ParentFolderId]" + (!parentId.HasValue ? " IS NULL" : "=" + parentId.Value.ToString())
                          + (folderId.HasValue ? " AND [FolderId]<>" + folderId.ToString() : "");
            var cmd = new SqlCommand(sql, mDatabase.Connection);
            cmd.Parameters.AddWithValue("@Name", (object)name ?? DBNull.Value);
            using (var reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        public override void Validate(BuyOutPackageFolder model, bool isNew)
        {
            if (model.Description == "")
                throw new DataRequiredPropertyException("Please enter a name for the new folder", "Description");

            //Make sure parent ID exists.
            if (model.ParentFolderId.HasValue)
            {
                // The out value is discarded; only whether the parent row exists matters here.
                if (!Exists(out _, model.ParentFolderId.Value))
                    throw new DataValidationException("Invalid parent folder.", "ParentFolderId");
            }

            //Make sure name is unique under the parent.
            if (NameExists(model.Description, model.ParentFolderId, model.FolderId))
                throw new DataValidationException("There is already a folder with this name.", "Description");
        }

        public override void ValidateDeletion(BuyOutPackageFolder model)
        {
            // A null or zero FolderId is treated as the root, which covers the virtual root built
            // by GetFolderTree. Rejecting it here also keeps a null id out of the two queries
            // below.
            if ((model.FolderId ?? 0) == 0)
                throw new DataDeletionException("Cannot delete the root folder.");

            if (HasSubfolders(model))
                throw new DataDeletionException("Cannot delete a folder that contains subfolders.");

            if (HasBuyOutPackages(model))
                throw new DataDeletionException("Cannot delete a folder that contains BuyOut Packages.");
        }

        public bool HasSubfolders(BuyOutPackageFolder model)
        {
            // Returns true as soon as one row names this folder as its parent.
            string sql = "SELECT [FolderId] FROM " + mTableSchema.QualifiedName()
                          + " WHERE [ParentFolderId]=" + model.FolderId.ToString();
            var cmd = new SqlCommand(sql, mDatabase.Connection);
            using (var reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        public bool HasBuyOutPackages(BuyOutPackageFolder model)
        {
            // Returns true if any package row is filed under this folder.
            string sql = "SELECT [BuyOutPackageId] FROM [Secured].[BuyOutPackage] WHERE [FolderId]=" + model.FolderId.ToString();
            var cmd = new SqlCommand(sql, mDatabase.Connection);
            using (var reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        public long GetDefaultFolder()
        {
            // The preference is stored per database under a "FolderTree" subkey, and 0 is returned
            // when none is stored.
            return BuyOutApplication.GetUserPreference<long>("DefaultFolder", 0, mDatabase.Name + "\\FolderTree");
        }

        public void SetDefaultFolder(long folderID)
        {
            // It is stored as a QWord so the 64-bit folder id fits.
            BuyOutApplication.SetUserPreference("DefaultFolder", folderID, mDatabase.Name + "\\FolderTree", RegistryValueKind.QWord);
        }

        public string FullPath(long? folderId)
        {
            // A null id ends the recursion at the top of the chain.
            if (!folderId.HasValue) return "";
            var folder = Read(folderId);
            string path = FullPath(folder.ParentFolderId);
            // For example, folder 3 "Beams" under folder 1 "Steel": FullPath(1) gets "" from
            // FullPath(null) and returns "Steel", so the result is "Steel \ Beams".
            return (path != "" ? path + " \\ " : "") + folder.Description;
        }

    }
}
