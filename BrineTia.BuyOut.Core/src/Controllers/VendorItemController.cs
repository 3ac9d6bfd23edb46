/*
 * Builds vendor pricing trees, checks vendor item rows before they are saved, and reads vendor
 * item rows and prices over the database connection. The tree methods first get a DataTable of
 * ids, either from a DISTINCT query or as a one-row table built in memory. They pass each row to
 * private helpers that walk a phase's ParentPhaseId chain and nest the phase nodes root first.
 * Phases and companies read during one call are cached in dictionaries passed down through the
 * helpers, so repeated ids come from memory. Validate rejects a row whose dates overlap another
 * row for the same vendor, item and unit of measure, and GetPrice uses the same inclusive date
 * bounds to pick the price in force on a given day.
 */
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class VendorItemController : ControllerBase<Models.VendorItem>
    {
        public VendorItemController(Data.Database db)
            : base(db)
        { }


        #region VendorPricingTree

        /// <summary>
        /// Returns the top-level phase nodes keyed by id, each nesting child phases down to the
        /// phases that hold the item nodes. With no id, every distinct StandardItemId in VendorItem
        /// is placed; with an id, only that item is placed and the VendorItem table is not queried.
        /// </summary>
        public Dictionary<long, Models.VendorPricingTreePhaseNode> QueryDistinctPhaseItems(long? standardItemId = null)
        {
            string sql = "";
            try
            {
                // query
                DataTable dt = new DataTable();

                if (!standardItemId.HasValue)
                {
                    sql = "SELECT DISTINCT"
                        + " [VendorItem].[StandardItemId] AS [ItemId]"
                        + "FROM [Secured].[VendorItem] AS [VendorItem]";
                    SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
                else
                {
                    // A one-row table with the same ItemId column as the query lets both branches
                    // share the build loop below.
                    dt.Columns.Add("ItemId", typeof(long));
                    dt.Rows.Add(standardItemId.Value);
                }

                // build

                Dictionary<long, Models.VendorPricingTreePhaseNode> tree = new Dictionary<long, Models.VendorPricingTreePhaseNode>();
                // Shared by every row of this call, so a phase common to several items is read
                // from the database once.
                Dictionary<long, Models.StandardPhase> alreadyLoadedPhases = new Dictionary<long, Models.StandardPhase>();
                foreach (DataRow dr in dt.Rows)
                    zzAddPhaseItemToTree(dr, tree, alreadyLoadedPhases);

                return tree;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            }
        }

        /// <summary>
        /// Reads the item named in the row, makes sure its whole phase chain exists in the tree,
        /// and attaches an item node to the deepest phase. Items is keyed by item ID and
        /// Dictionary.Add throws on a key already present, so each item may appear only once in the
        /// rows.
        /// </summary>
        private void zzAddPhaseItemToTree(DataRow itemRow, Dictionary<long, Models.VendorPricingTreePhaseNode> tree, Dictionary<long, Models.StandardPhase> alreadyLoadedPhases)
        {
            long? phaseId = null;
            try
            {
                Models.StandardItem item = mDatabase.StandardItems.SafeRead(itemRow["ItemId"]);
                phaseId = item.StandardPhaseId;

                // create parent phase tree nodes if they are missing
                Models.VendorPricingTreePhaseNode phaseNode = zzAddPhaseAndParentsToTree(phaseId, tree, alreadyLoadedPhases);
                phaseNode.Items.Add(item.ID, new Models.VendorPricingTreeItemNode(item));
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "phaseId", phaseId);
            }
        }

        /// <summary>
        /// Example: phase 30, whose parent is 20, whose parent 10 has no parent, gives the list 10,
        /// 20, 30. Node 10 is found or added in tree, 20 under 10's ChildPhases, and 30 under 20's,
        /// and node 30 is returned. Existing nodes are reused, so items in sibling phases share
        /// their common ancestors.
        /// </summary>
        private Models.VendorPricingTreePhaseNode zzAddPhaseAndParentsToTree(long? phaseId, Dictionary<long, Models.VendorPricingTreePhaseNode> tree, Dictionary<long, Models.StandardPhase> alreadyLoadedPhases)
        {
            try
            {
                // build ordered list
                List<Models.StandardPhase> orderedPhaseList = new List<Models.StandardPhase>();
                // Walks upward until ParentPhaseId is null; inserting at index 0 keeps the list
                // root first, which the loop below needs so each node's parent exists before the
                // node is added.
                while (phaseId.HasValue)
                {
                    Models.StandardPhase phase = zzGetPhase(alreadyLoadedPhases, phaseId.Value);
                    orderedPhaseList.Insert(0, phase);
                    phaseId = phase.ParentPhaseId;
                }

                // populate tree with nodes
                Models.VendorPricingTreePhaseNode node = null;
                for (int index = 0; index < orderedPhaseList.Count; index++)
                    node = zzAddParentPhaseToTree(orderedPhaseList[index], tree, node);
                return node;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "phaseId", phaseId);
            }
        }

        /// <summary>
        /// The first, root phase goes into the top-level dictionary passed in; every later phase
        /// goes into the ChildPhases of the node made one step before.
        /// </summary>
        private Models.VendorPricingTreePhaseNode zzAddParentPhaseToTree(Models.StandardPhase phase, Dictionary<long, Models.VendorPricingTreePhaseNode> tree, Models.VendorPricingTreePhaseNode parent)
        {
            return parent == null
                ? zzAddPhaseNodeIfMissing(phase, tree)
                : zzAddPhaseNodeIfMissing(phase, parent.ChildPhases);
        }

        /// <summary>
        /// Looks up or creates a node in the given level only, so the same phase can appear as
        /// separate nodes under different vendors.
        /// </summary>
        private Models.VendorPricingTreePhaseNode zzAddPhaseNodeIfMissing(Models.StandardPhase phase, Dictionary<long, Models.VendorPricingTreePhaseNode> phaseList)
        {
            if (phaseList.ContainsKey(phase.StandardPhaseId))
                return phaseList[phase.StandardPhaseId];
            Models.VendorPricingTreePhaseNode node = new Models.VendorPricingTreePhaseNode(phase);
            phaseList.Add(node.ID, node);
            return node;
        }

        /// <summary>
        /// Returns the cached phase when present; otherwise it reads the phase through
        /// StandardPhases.SafeRead and stores it for later rows of the same call.
        /// </summary>
        private Models.StandardPhase zzGetPhase(Dictionary<long, Models.StandardPhase> alreadyLoadedPhases, long phaseId)
        {
            try
            {
                if (alreadyLoadedPhases.ContainsKey(phaseId))
                    return alreadyLoadedPhases[phaseId];

                Models.StandardPhase phase = mDatabase.StandardPhases.SafeRead(phaseId);
                alreadyLoadedPhases.Add(phase.StandardPhaseId, phase);
                return alreadyLoadedPhases[phaseId];
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "phaseId", phaseId);
            }
        }

        /// <summary>
        /// Builds the vendor tree for one vendor and one phase without querying VendorItem; the
        /// one-row table has the same VendorId and PhaseId columns that the parameterless overload
        /// reads from the database.
        /// </summary>
        public Dictionary<long, Models.VendorPricingTreeVendorNode> QueryDistinctVendorPhases(long vendorId, long phaseId)
        {
            try
            {
                // query
                DataTable dt = new DataTable();
                dt.Columns.Add("VendorId", typeof(long));
                dt.Columns.Add("PhaseId", typeof(long));
                dt.Rows.Add(vendorId, phaseId);

                // build
                return zzQueryDistinctVendorPhases(dt);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "vendorId", vendorId, "phaseId", phaseId);
            }
        }

        /// <summary>
        /// Lists each distinct pair of vendor and item phase in VendorItem, joining StandardItem to
        /// get each item's phase, then builds one vendor node per vendor with its phase chains
        /// beneath it.
        /// </summary>
        public Dictionary<long, Models.VendorPricingTreeVendorNode> QueryDistinctVendorPhases()
        {
            string sql = "";
            try
            {
                // query
                sql = "SELECT DISTINCT"
                    + " [VendorItem].[VendorId] AS [VendorId]"
                    + ", [StandardItem].[StandardPhaseId] AS [PhaseId]"
                    + " FROM [Secured].[VendorItem] AS [VendorItem]"
                    + " LEFT OUTER JOIN [Secured].[StandardItem] AS [StandardItem]"
                    + " ON [StandardItem].[StandardItemId]=[VendorItem].[StandardItemId] ";
                DataTable dt = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }

                // build
                return zzQueryDistinctVendorPhases(dt);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            }
        }

        private Dictionary<long, Models.VendorPricingTreeVendorNode> zzQueryDistinctVendorPhases(DataTable dt)
        {
            try
            {
                // build
                Dictionary<long, Models.VendorPricingTreeVendorNode> tree = new Dictionary<long, Models.VendorPricingTreeVendorNode>();

                // Both caches last for one build and are shared across all rows and vendors; only
                // the loaded records are shared, while each vendor gets its own phase nodes.
                Dictionary<long, Models.Company> alreadyLoadedCompanies = new Dictionary<long, Models.Company>();
                Dictionary<long, Models.StandardPhase> alreadyLoadedPhases = new Dictionary<long, Models.StandardPhase>();
                foreach (DataRow dr in dt.Rows)
                    zzAddVendorPhaseToTree(dr, tree, alreadyLoadedCompanies, alreadyLoadedPhases);

                return tree;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the vendor node on the first row for that vendor, then adds the row's phase
        /// chain under that vendor's ChildPhases rather than the top-level tree. The deepest node
        /// returned by the chain helper is not used, so vendor trees carry phases but no item
        /// nodes.
        /// </summary>
        private void zzAddVendorPhaseToTree(DataRow vendorPhaseRow, Dictionary<long, Models.VendorPricingTreeVendorNode> tree, Dictionary<long, Models.Company> alreadyLoadedCompanies, Dictionary<long, Models.StandardPhase> alreadyLoadedPhases)
        {
            long companyId = 0;
            try
            {
                // create parent vendor nodes if they are missing
                companyId = (long)vendorPhaseRow["VendorId"];
                if (!tree.ContainsKey(companyId))
                    tree.Add(companyId, new Models.VendorPricingTreeVendorNode(zzGetCompany(alreadyLoadedCompanies, companyId)));
                Models.VendorPricingTreeVendorNode vendorNode = tree[companyId];

                // create parent phase tree nodes if they are missing
                zzAddPhaseAndParentsToTree((long)vendorPhaseRow["PhaseId"], vendorNode.ChildPhases, alreadyLoadedPhases);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "companyId", companyId);
            }
        }

        /// <summary>
        /// The same read-once cache as zzGetPhase, keyed by company id, with companies read through
        /// Companies.SafeRead.
        /// </summary>
        private Models.Company zzGetCompany(Dictionary<long, Models.Company> alreadyLoadedCompanies, long companyId)
        {
            try
            {
                if (alreadyLoadedCompanies.ContainsKey(companyId))
                    return alreadyLoadedCompanies[companyId];

                Models.Company company = mDatabase.Companies.SafeRead(companyId);
                alreadyLoadedCompanies.Add(companyId, company);
                return alreadyLoadedCompanies[companyId];
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "companyId", companyId);
            }
        }
        #endregion VendorPricingTree


        /// <summary>
        /// Throws DataValidationException, tagged with a property name, at the first broken rule,
        /// in this order: vendor missing, item missing, zero unit price, overlapping dates. If it
        /// returns normally, the row passed. When isNew is false, the row's own id is left out of
        /// the overlap search so that an update does not collide with itself.
        /// </summary>
        public override void Validate(Models.VendorItem model, bool isNew)
        {
            // ------------------------------------------------------------
            // not nullable foreign keys must exist

            if(!mDatabase.Companies.Exists(out Models.Company _, model.VendorId))
            {
                throw new DataValidationException("Vendor not found.", nameof(Models.VendorItem.VendorId));
            }
            if(!mDatabase.StandardItems.Exists(out Models.StandardItem _, model.StandardItemId))
            {
                throw new DataValidationException("Item not found.", nameof(Models.VendorItem.StandardItemId));
            }

            // ------------------------------------------------------------
            // business rules

            if(model.UnitPrice == 0)
            {
                throw new DataValidationException("Unit Price is required.", nameof(Models.VendorItem.UnitPrice));
            }

            // Pricing for the same item and vendor cannot overlap in time

            // attempt to find another record for the same vendor and item
            // whose dates overlap the checked range; the rules for each
            // case are given below

            // build the query
            string sql = "SELECT VendorItemId FROM [Secured].[VendorItem] WHERE [VendorId]=" + model.VendorId.ToString()
                + " AND [StandardItemId]=" + model.StandardItemId.ToString()
                + " AND ([VendorUnitOfMeasure]" + ((model.VendorUnitOfMeasure ?? "") == "" ? " IS NULL OR [VendorUnitOfMeasure]=''" : "=@VendorUnitOfMeasure") + ")";
            if(!isNew)
                sql += " AND [VendorItemId]<>" + model.VendorItemId.ToString();
            // Overlap test when both ends are given: another row matches if it has no start or
            // starts on or before this range's end, and has no end or ends on or after this
            // range's start. For 2020-01-01 to 2020-06-30, a row starting 2020-03-01 matches.
            if(model.FromDate.HasValue && model.ToDate.HasValue)
            {
                // Dates are written as ODBC {d 'yyyy-MM-dd'} literals and both comparisons are
                // inclusive, so a row that ends on the day this range starts still overlaps.
                string fromParam = "{d '" + model.FromDate.Value.ToString("yyyy-MM-dd") + "'}";
                string toParam = "{d '" + model.ToDate.Value.ToString("yyyy-MM-dd") + "'}";
                sql += " AND (([FromDate] IS NULL OR [FromDate]<=" + toParam + ") AND ([ToDate] IS NULL OR [ToDate]>=" + fromParam + "))";
            }
            else if(model.FromDate.HasValue)
            {
                // Only a start date: any row with no end, or any row ending on or after the
                // start, counts as an overlap.
                string dateCheck = ">={d '" + model.FromDate.Value.ToString("yyyy-MM-dd") + "'}";
                // For a start of 2021-01-01, a row ending 2020-12-31 passes and a row ending
                // 2021-01-01 is rejected.
                sql += " AND ([ToDate] IS NULL OR [ToDate]" + dateCheck + ")";
            }
            else if(model.ToDate.HasValue)
            {
                // Only an end date: any row with no start, or any row starting on or before the
                // end, counts as an overlap.
                string dateCheck = "<={d '" + model.ToDate.Value.ToString("yyyy-MM-dd") + "'}";
                sql += " AND ([FromDate] IS NULL OR [FromDate]" + dateCheck + ")";
            }

            // execute
            bool duplicateFound = false;
            // With neither date set, no date clause was added, so any other row for the same
            // vendor, item and unit counts as overlapping, whatever its dates.
            SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
            cmd.Parameters.AddWithValue("@VendorUnitOfMeasure", model.VendorUnitOfMeasure ?? "");
            using(SqlDataReader reader = cmd.ExecuteReader())
            {
                // One returned row is enough to reject the save; the ids it returns are not
                // examined.
                duplicateFound = reader.Read();
            }

            // duplicate found?
            if(duplicateFound)
            {
                throw new DataValidationException("Cannot save pricing when the date range overlaps with other pricing for the same vendor and item.", nameof(Models.VendorItem.FromDate));
            }
        }

        /// <summary>
        /// Returns the view row for one vendor item as an editable DataTable, with no rows when
        /// that id is not found.
        /// </summary>
        public DataTable QueryItemTable(long vendorItemId)
        {
            string sql = "";
            try
            {
                sql = "SELECT * FROM [SecuredView].[VendorItem] WHERE [VendorItemId]=" + vendorItemId.ToString();
                return zzQueryItemTable(sql);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "vendorItemId", vendorItemId, "sql", sql);
            }
        }

        /// <summary>
        /// Each non-null argument adds a filter, and the filters are joined with AND; when all
        /// three are null, every row of the view is returned. The phase filter matches a row whose
        /// StandardPhaseId or any of the five parent columns equals the id. Example: vendorId 4 and
        /// phaseId 7 give WHERE [VendorId]=4 AND ([StandardPhaseId]=7 OR [Parent1Id]=7 OR … OR
        /// [Parent5Id]=7).
        /// </summary>
        public DataTable QueryItemTable(long? vendorId, long? phaseId, long? itemId)
        {
            string sql = "";
            sql = "SELECT * FROM [SecuredView].[VendorItem]";

            List<string> where = new List<string>();

            if (vendorId != null)
                where.Add("[VendorId]=" + vendorId.ToString());
            if (phaseId != null)
            {
                List<string> phaseWhere = new List<string>();
                var list = new string[] { "StandardPhaseId", "Parent1Id", "Parent2Id", "Parent3Id", "Parent4Id", "Parent5Id" };
                foreach (string column in list)
                    phaseWhere.Add("[" + column + "]=" + phaseId.ToString());
                where.Add("(" + string.Join(" OR ", phaseWhere) + ")");
            }
            if (itemId != null)
                where.Add("[StandardItemId]=" + itemId.ToString());

            if (where.Count > 0)
                sql += " WHERE " + string.Join(" AND ", where);

            return zzQueryItemTable(sql);
        }

        /// <summary>
        /// Loads the whole result into a new DataTable, then clears ReadOnly on every column,
        /// because Load can mark columns read-only from the reader's schema; afterwards every cell
        /// of the returned table can be edited.
        /// </summary>
        private DataTable zzQueryItemTable(string sql)
        {
            try
            {
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);

                // retrieve the data
                DataTable dt = new DataTable();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }

                // make writable
                foreach (DataColumn column in dt.Columns)
                    column.ReadOnly = false;

                return dt;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            }
        }

        /// <summary>
        /// Resolves the trimmed phase code to a phase, then the trimmed item number and type to an
        /// item within that phase. It returns null as soon as either lookup finds nothing, and
        /// otherwise calls the id-based overload with the trimmed unit of measure.
        /// </summary>
        public Models.VendorItem GetPrice(long vendorId, string phaseCode, string itemNumber, Models.EstimateItemTypeEnum itemType, string unitOfMeasure, DateTime effectiveDate)
        {
            Models.StandardPhase phase = mDatabase.StandardPhases.Find(phaseCode.Trim());
            if (phase == null)
                return null;

            Models.StandardItem item = mDatabase.StandardItems.Find(phase.StandardPhaseId, itemNumber.Trim(), itemType);
            if (item == null)
                return null;

            return GetPrice(vendorId, item.StandardItemId, unitOfMeasure.Trim(), effectiveDate);
        }

        /// <summary>
        /// Returns the first row the reader yields for the vendor, item and unit whose date range
        /// contains effectiveDate, or null if none does. A missing bound is open and both ends are
        /// inclusive: a row from 2020-01-01 to 2020-06-30 is returned for 2020-06-30 but not for
        /// 2020-07-01. A null unit is compared as the empty string, and SQL equality never matches
        /// that to a NULL column.
        /// </summary>
        public Models.VendorItem GetPrice(long vendorId, long standardItemId, string unitOfMeasure, DateTime effectiveDate)
        {
            string sql = "";
            try
            {
                string dateParam = "{d '" + effectiveDate.ToString("yyyy-MM-dd") + "'}";
                sql = "SELECT * FROM [Secured].[VendorItem] WHERE [VendorId]=" + vendorId.ToString() + " AND [StandardItemId]=" + standardItemId.ToString()
                    + " AND [VendorUnitOfMeasure]=@VendorUnitOfMeasure"
                    + " AND (([FromDate] IS NULL OR " + dateParam + ">=[FromDate]) AND ([ToDate] IS NULL OR " + dateParam + "<=[ToDate]))";

                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Parameters.AddWithValue("@VendorUnitOfMeasure", unitOfMeasure ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                        return Read(reader);
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex,
                    "vendorId", vendorId,
                    "standardItemId", standardItemId,
                    "effectiveDate", effectiveDate,
                    "sql", sql);
            }
        }
    }
}
