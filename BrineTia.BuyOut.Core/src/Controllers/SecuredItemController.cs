/*
 * Manages the standard catalogue: phases arranged as a parent tree, items filed under a phase, and
 * tax groups that use only the base behaviour. The Find overloads that take an extra id add a
 * NotEqualTo filter on the record's own key. This lets an update test for uniqueness without
 * matching itself. Validation enforces required fields, the existence of the referenced phase or
 * parent chain, and uniqueness. Deletion is refused while dependants remain: vendor items for an
 * item, and child phases or items for a phase. The DataTable query returns id, number and
 * description rows for a phase and item type, optionally filtered by a description search.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using System;
using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class StandardItemController : ControllerBase<StandardItem>
    {
        public StandardItemController(Database db) : base(db) { }

        public List<StandardItem> Query(long standardPhaseId)
        {
            return Query(new Filter[] {new Filter("StandardPhaseId", standardPhaseId)}, "ItemNumber");
        }
        public StandardItem Find(long standardPhaseId, string itemNumber, EstimateItemTypeEnum itemType)
        {
            return Find(new Filter[] { new Filter("StandardPhaseId", standardPhaseId), new Filter("ItemNumber", itemNumber), new Filter("ItemType", itemType) });
        }
        public StandardItem Find(long standardPhaseId, string itemNumber, EstimateItemTypeEnum itemType, long excludeExistingItemId)
        {
            // The excluded id keeps an update from reporting a clash with its own stored row.
            return Find(new Filter[] { new Filter("StandardPhaseId", standardPhaseId), new Filter("ItemNumber", itemNumber), new Filter("ItemType", itemType), new Filter("StandardItemId", excludeExistingItemId, System.Data.SqlDbType.BigInt, 0, Filter.FilterOperatorEnum.NotEqualTo) });
        }
        /// <summary>
        /// The ids and the enum are concatenated as numbers, with the item type written as its byte
        /// value. Only the search text is passed as a parameter.
        /// </summary>
        public System.Data.DataTable Query(long standardPhaseId, EstimateItemTypeEnum itemType, string search = "")
        {
            string sql = "SELECT [StandardItem].[StandardItemId], [StandardItem].[ItemNumber], [StandardItem].[Description] FROM [Secured].[StandardItem] AS [StandardItem] WHERE [StandardItem].[StandardPhaseId]=" + standardPhaseId.ToString()
                + " AND [StandardItem].[ItemType]=" + ((byte)itemType).ToString();

            // The empty default means no description filter. A null search passes this test,
            // becomes "%%", and matches every non-null description.
            if (search != "")
                sql += " AND [StandardItem].[Description] LIKE @PhaseId";
            
            var cmd = new System.Data.SqlClient.SqlCommand(sql, mDatabase.Connection);
            if (search != "")
            {
                cmd.Parameters.Add("@PhaseId", System.Data.SqlDbType.NVarChar);
                // Wrapping in % gives a contains match; any % or _ the user types also acts as a
                // LIKE wildcard.
                cmd.Parameters["@PhaseId"].Value = ("%" + search + "%");
            }

            System.Data.DataTable dt = new System.Data.DataTable();
            using (var reader = cmd.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt;
        }

        public override void Validate(StandardItem model, bool isNew)
        {
            if (model.ItemNumber.Trim() == "")
                throw new DataValidationException("Item Number is requied.", "Item Number");
            if (model.Description.Trim() == "")
                throw new DataValidationException("Description is required.", "Description");
            // Zero is treated as an unset phase id, so the existence check below only sees
            // non-zero ids.
            if (model.StandardPhaseId == 0)
                throw new DataValidationException("Standard Phase Code is requied.", "Standard Phase Code");
            StandardPhase phase = mDatabase.StandardPhases.SafeRead(model.StandardPhaseId);
            if (phase == null)
                throw new DataValidationException("Standard Phase Code not found.", "Standard Phase Code");
            StandardItem other;
            // New items have no stored row to exclude, so the plain Find is used.
            if (isNew)
                other = this.Find(model.StandardPhaseId, model.ItemNumber, model.ItemType);
            else
                other = this.Find(model.StandardPhaseId, model.ItemNumber, model.ItemType, model.StandardItemId);
            if (other != null)
                throw new DataValidationException("Item must identify a unique combination of Phase Code, Item Number, Item Type, and Unit of Measure.  There is already a standard item with this combination of values.", "ItemNumber");
        }
        public override void ValidateDeletion(StandardItem model)
        {
            List<VendorItem> items = mDatabase.VendorItems.Query(new Filter[] { new Filter("StandardItemId", (object)model.StandardItemId)}, "VendorItemId");
            // Only the count matters here; the sort column has no effect on the outcome.
            if (items.Count != 0)
                throw new DataValidationException("Standard Item cannot be deleted when there are vendor items associated with it.", "Vendor Items");
        }
    }

    public class StandardPhaseController : ControllerBase<StandardPhase>
    {
        public StandardPhaseController(Database db) : base(db) { }
        public StandardPhase Find(string phaseCode)
        {
            return Find(new Filter[] { new Filter("PhaseCode", phaseCode) });
        }
        public StandardPhase Find(string phaseCode, long notPhaseCodeId)
        {
            return Find(new Filter[] { new Filter("PhaseCode", phaseCode), new Filter("StandardPhaseId", notPhaseCodeId, System.Data.SqlDbType.BigInt, 0, Filter.FilterOperatorEnum.NotEqualTo) });
        }
        public List<StandardPhase> Query(long? parentPhaseId)
        {
            return Query(new Filter[]{new Filter("ParentPhaseId", parentPhaseId)}, "PhaseCode");
        }

        public override void Validate(StandardPhase model, bool isNew)
        {
            // The parent chain is checked before the field checks, so a cycle is reported first.
            zzValidateParent(model, model.StandardPhaseId);
            if (model.PhaseCode.Trim() == "")
                throw new DataValidationException("Phase Code is required.", "PhaseCode");
            if (model.Description.Trim() == "")
                throw new DataValidationException("Description is required.", "Description");
            StandardPhase other;
            if (isNew)
                other = this.Find(model.PhaseCode);
            else
                other = this.Find(model.PhaseCode, model.StandardPhaseId);
            if (other != null)
                throw new DataValidationException("Phase Codes must be unique.  There is already a standard phase code " + BrineTia.Common.Str.Quote(model.PhaseCode, '\'') + ".", "PhaseCode");
        }
        /// <summary>
        /// Walks up the ancestors, comparing each ParentPhaseId with the id being saved. When
        /// editing phase 5 to have parent 8, where phase 8's parent is 5, the first call compares 5
        /// with 8 and passes. It then reads phase 8 and compares 5 with 8's parent 5, which throws.
        /// </summary>
        private void zzValidateParent(StandardPhase model, long phaseCodeId)
        {
            // This catches direct self-parenting on the first call and longer cycles on later
            // calls. The comparison lifts the long to long?, so a null parent never matches.
            if (phaseCodeId == model.ParentPhaseId)
                throw new DataValidationException("Phase Code cannot be its own parent.", "Parent Phase Code");
            if (model.ParentPhaseId == null)
                return; // No additional validation is possible if there is no parent.  No need to recurse.
            // A missing ancestor anywhere in the chain fails validation, not just a missing direct
            // parent.
            StandardPhase parent = this.SafeRead(model.ParentPhaseId);
            if (parent == null)
                throw new DataValidationException("Parent Phase Code not found.", "Parent Phase Code");
            // Recurse validation of all parents.
            this.zzValidateParent(parent, phaseCodeId);
        }
        public override void ValidateDeletion(StandardPhase model)
        {
            // Querying by this phase's id as a parent returns its direct children.
            List<StandardPhase> children = this.Query(model.StandardPhaseId);
            if (children.Count != 0)
                throw new DataValidationException("Cannot delete a standard phase that has standard phases below it.", "");
            List<StandardItem> items = mDatabase.StandardItems.Query(model.StandardPhaseId);
            if (items.Count != 0)
                throw new DataValidationException("Cannot delete a standard phase that has items below it.", "");
        }
    }

    /// <summary>
    /// Tax groups use the base controller's behaviour unchanged.
    /// </summary>
    public class TaxGroupController : ControllerBase<TaxGroup>
    {
        public TaxGroupController(Database db) : base(db) { }
    }
}
