/*
 * Manages Quote records: it creates, updates and deletes them, refuses changes once a quote is
 * committed, and tells the owning quote group about each change. For display and export it builds
 * DataTables and DataSets with SQL over estimate and quote item data. Each row carries a row key
 * that is either a SHA2_512 hash of the grouping columns (combined mode) or the item id as text
 * (uncombined mode), and a Details table is related to the Items table through that key. Lump-sum
 * pricing spreads one price over many items in proportion to their estimate amounts and carries
 * each rounding remainder forward. It also writes a quote out as XML, sends commitments to the
 * operations system and writes the results back onto the quotes, and stores or applies vendor
 * pricing through standard phases, standard items and dated vendor items.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Drawing.Printing;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using SendGrid.Helpers.Mail;

namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    /// Controller for Quote rows. Besides its own table it uses the sibling controllers on
    /// mDatabase (QuoteGroups, QuoteItems, EstimateItems, VendorItems and others) to cascade
    /// deletes, send change notices and read related data.
    /// </summary>
    public class QuoteController : ControllerBase<Quote>
    {
        public QuoteController(Database db)
            : base(db)
        {
        }

        #region " Create - Update - Delete "

        /// <summary>
        /// Inserts through the base class with its event turned off, then calls Read(model) before
        /// OnCreated runs, so listeners get the model as it stands after that read. When fireEvent
        /// is false, neither this class nor the quote group is notified.
        /// </summary>
        public override void Create(Quote model, Boolean fireEvent = true)
        {
            base.Create(model, false);
            Read(model);
            if (fireEvent) OnCreated(this, model);
        }

        /// <summary>
        /// Calls base.Update directly and so skips the Committed status check in this class's
        /// Update override, which means notes can still be edited on a committed quote. The quote
        /// group is then told about the change explicitly.
        /// </summary>
        public void UpdateNotes(Quote model, String notes)
        {
            model.Notes = notes;
            base.Update(model, true);
            mDatabase.QuoteGroups.OnUpdated(this, model.QuoteGroupId);
        }

        /// <summary>
        /// Also goes through base.Update so the committed-status check is skipped. This lets
        /// commitment fields be saved on a quote whose status is already Committed.
        /// </summary>
        public void UpdateCommitment(Quote model)
        {
            base.Update(model, true);
            mDatabase.QuoteGroups.OnUpdated(this, model.QuoteGroupId);
        }

        /// <summary>
        /// The only update path here that refuses a quote whose status is Committed. UpdateNotes,
        /// UpdateCommitment, zzUpdateQuoteStatus and Uncommit all call base.Update to get around
        /// this check.
        /// </summary>
        public override void Update(Quote model, Boolean fireEvent = true)
        {
            if (model.Status == Quote.QuoteStatusEnum.Committed)
                throw new DataValidationException("Quote cannot be modified once a commitment has been created.", "");

            base.Update(model, fireEvent);
            mDatabase.QuoteGroups.OnUpdated(this, model.QuoteGroupId);
        }

        /// <summary>
        /// Deletes the quote and, when it was the group's selected quote, clears that selection in
        /// the same transaction. If any step throws, both changes are rolled back.
        /// </summary>
        public override void Delete(Quote model, Boolean confirm = true)
        {

            try
            {
                mDatabase.BeginTransaction();

                base.Delete(model, confirm);

                // Check if selected quote 
                QuoteGroup qg = mDatabase.QuoteGroups.SafeRead(model.QuoteGroupId);
                // If the group can no longer be read, there is no selection to clear, so the
                // deletion alone is committed.
                if (qg == null)
                {
                    mDatabase.CommitTransaction();
                    return;
                }
                // Without this step the group would keep a SelectedQuoteId pointing at a quote
                // that no longer exists.
                if (qg.SelectedQuoteId == model.QuoteId)
                {
                    qg.SelectedQuoteId = null;
                    mDatabase.QuoteGroups.Update(qg, true);
                }

                mDatabase.CommitTransaction();
            }
            catch (Exception ex)
            {
                mDatabase.RollBackTransaction();
                // LogException returns the exception it is given, and the throw sends it on to the
                // caller after the rollback.
                throw Logging.LogException(ex);
            }
        }

        public override void Delete(object[] keys, Boolean confirm = true)
        {
            // Reads the entity for the keys and hands it to the model overload, so the transaction
            // and selection handling above also apply here.
            Delete(Read(keys));
        }

        /// <summary>
        /// Each QuoteItem of the quote is deleted one at a time, with confirm set to false, before
        /// the base class removes anything else.
        /// </summary>
        protected override void DeleteChildren(Quote model)
        {
            try
            {
                List<QuoteItem> quoteItems = mDatabase.QuoteItems.Query(Filter.Create("QuoteId", model.QuoteId), "QuoteItemId");
                foreach (QuoteItem quoteitem in quoteItems)
                    mDatabase.QuoteItems.Delete(quoteitem, confirm: false);

                base.DeleteChildren(model);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// For a quote that is not committed, any commitment number is checked with the operations
        /// system: its format must be valid and it must not already exist for the group's
        /// commitment type. For a committed quote, the model is compared with the stored row.
        /// </summary>
        public override void Validate(Quote model, Boolean isNew)
        {
            if (!model.IsCommitted)
            {
                QuoteGroup qg = mDatabase.QuoteGroups.Read(model.QuoteGroupId);

                // A null commitment number and an empty one are treated alike, and neither is
                // checked.
                if ((model.CommitmentNumber ?? "") != "")
                {
                    mDatabase.OperationsSystem.ValidateCommitmentId(model.CommitmentNumber, qg.CommitmentType);

                    if (mDatabase.OperationsSystem.CommitmentExists(model.CommitmentNumber, qg.CommitmentType))
                        throw new DataValidationException("Commitment already exists.", "CommitmentNumber");
                }
            }
            else
            {
                if (model.IsNew) return; // It is impossible to set the status of a new quote to 'Committed', so we're safe to skip this check.

                // The locks below only apply once the stored copy is already committed. The save
                // that first sets IsCommitted to true passes, because the old row is still
                // uncommitted at that point.
                Quote oldquote = Read(model.QuoteId);
                if (oldquote.IsCommitted)
                {
                    if (oldquote.CommitmentNumber != model.CommitmentNumber)
                        throw new DataValidationException("Cannot change commitment number after quote has been committed.", "Commitment Number");

                    // What counts as a change depends on Quote.Equals. Any difference it reports
                    // blocks the save, even when the commitment number itself is unchanged.
                    if (!oldquote.Equals(model))
                        throw new DataValidationException("Cannot make changes to quote after it has been committed.", "");
                }
            }
        }

        public override void ValidateDeletion(Quote model)
        {
            // Deletion is refused by status alone, before any base-class checks run.
            if (model.Status == Quote.QuoteStatusEnum.Committed)
                throw new DataValidationException("Quote cannot be deleted once a commitment has been created.", "");

            base.ValidateDeletion(model);
        }

        /// <summary>
        /// Runs the base handling first and then forwards the notice to the parent group. The
        /// sender is compared by exact type, so a class derived from QuoteGroupController would
        /// still be forwarded.
        /// </summary>
        internal override void OnCreated(object sender, Quote model)
        {
            base.OnCreated(sender, model);

            // Notify the parent object if the change did not come from the Quote Group
            if (sender.GetType() == typeof(QuoteGroupController)) return;
            // The original sender is passed on unchanged, so the group sees who started the change
            // rather than this controller.
            mDatabase.QuoteGroups.OnUpdated(sender, model.QuoteGroupId);
        }

        internal override void OnUpdated(object sender, Quote model)
        {
            base.OnUpdated(sender, model);

            // Notify the parent object if the change did not come from the Quote Group
            if (sender.GetType() == typeof(QuoteGroupController)) return;
            mDatabase.QuoteGroups.OnUpdated(sender, model.QuoteGroupId);
        }

        internal override void OnDeleted(object sender, Quote model)
        {
            base.OnDeleted(sender, model);

            // Notify the parent object if the change did not come from the Quote Group
            if (sender.GetType() == typeof(QuoteGroupController)) return;
            mDatabase.QuoteGroups.OnUpdated(sender, model.QuoteGroupId);
        }

        #endregion

        /// <summary>
        /// Looks up the single quote for a vendor company within a quote group. Both filters must
        /// match.
        /// </summary>
        public Quote Find(Int64 quoteGroupId, Int64 companyId)
        {
            return Find(Filter.Create("QuoteGroupId", quoteGroupId), Filter.Create("VendorCompanyId", companyId));
        }

        /// <summary>
        /// Lists a package's quotes with the caller's filters added on. Two fixed filters take the
        /// first two slots: with 3 caller filters, filterarr holds 5 entries and the caller's
        /// filters occupy slots 2 to 4.
        /// </summary>
        public List<Quote> FullQuery(Int64 buyoutPackageId, Filter[] filters)
        {
            Filter[] filterarr = new Filter[filters.Count() + 2];

            //These filters have to be added first so that they can be converted to parameters by the Filter.Apply extension method in the base class
            filterarr[0] = new Filter("BuyOutPackageId", buyoutPackageId, SqlDbType.BigInt);
            // Keeps only quotes whose status value is greater than or equal to Selected in the
            // enum's numbering.
            filterarr[1] = new Filter("Status", Quote.QuoteStatusEnum.Selected, SqlDbType.Int, 0, Filter.FilterOperatorEnum.GreaterOrEqual);

            filters.CopyTo(filterarr, 2);

            return FullQuery(filterarr, "VendorName");
        }

        /// <summary>
        /// Full rows for one group, ordered by QuoteId.
        /// </summary>
        public List<Quote> FullQuery(Int64 quoteGroupId)
        {
            return FullQuery(Filter.Create("QuoteGroupId", quoteGroupId), "QuoteId");
        }

        /// <summary>
        /// Plain rows for one group, ordered by QuoteId. QueryQuoteItemSummary uses this order for
        /// its quote columns.
        /// </summary>
        public List<Quote> Query(Int64 quoteGroupid)
        {
            return Query(Filter.Create("QuoteGroupId", quoteGroupid), "QuoteId");
        }

        /// <summary>
        /// Builds a pivot for one quote group. There is one row per distinct estimate line and one
        /// Double column per quote, named by the quote id, holding that vendor's amount for the
        /// line. A non-empty rowKey limits the result to one line, and a non-zero quoteId limits it
        /// to one quote.
        /// </summary>
        public DataTable QueryQuoteItemSummary(Int64 quoteGroupId, String rowKey = "", Int64 quoteId = 0)
        {
            String sql = "";
            try
            {
                // Estimate lines are joined to every quote in the group and to each quote's item
                // for that line. ROWKEY hashes phase id, phase code, item number, description,
                // unit of measure and unit price (formatted to four decimals). Estimate items with
                // identical values therefore merge, and their units and amounts are summed. In
                // QuoteAmount, an item marked IsIncluded counts as 0, and so does a missing quote
                // item.
                sql = "SELECT " +
                        " [Quote].[QuoteId], [Quote].[VendorCompanyId] AS [CompanyId], [Company].[Name] AS [CompanyName], " +
                        " [EstimateItem].[PhaseId], [EstimatePhase].[PhaseCode], " +
                        " [EstimateItem].[ItemNumber], [EstimateItem].[Description], SUM([EstimateItem].[Units]) AS [EstimateUnits], " +
                        " [EstimateItem].[UnitOfMeasure] AS [EstimateUnitOfMeasure], [EstimateItem].[UnitPrice] AS [EstimateUnitPrice], " +
                        " SUM([EstimateItem].[Amount]) AS [EstimateAmount], SUM(CASE WHEN [QuoteItem].[IsIncluded] = 1 THEN 0 ELSE ISNULL([QuoteItem].[Amount], 0) END) AS [QuoteAmount], " +
                        " master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT([EstimateItem].[PhaseId],[EstimatePhase].[PhaseCode],[EstimateItem].[ItemNumber],[EstimateItem].[Description],[EstimateItem].[UnitOfMeasure],FORMAT([EstimateItem].[UnitPrice],'#0.0000')))) AS ROWKEY " +
                    "FROM " +
                        " [Secured].[EstimateItem] [EstimateItem] " +
                        " LEFT OUTER JOIN [Secured].[EstimatePhase] [EstimatePhase] " +
                        " ON [EstimatePhase].[PhaseId]=[EstimateItem].[PhaseId] " +
                        " LEFT OUTER JOIN [Secured].[Quote] [Quote] " +
                        " ON [Quote].[QuoteGroupId]=[EstimateItem].[QuoteGroupId] " +
                        " LEFT OUTER JOIN [Secured].[Company] [Company] " +
                        " ON [Company].[CompanyId]=[Quote].[VendorCompanyId] " +
                        " LEFT OUTER JOIN [Secured].[QuoteItem] [QuoteItem] " +
                        " ON [QuoteItem].[QuoteId]=[Quote].[QuoteId] " +
                    "AND [QuoteItem].[ItemId]=[EstimateItem].[ItemId] " +
                    "WHERE " +
                        "[EstimateItem].[QuoteGroupId]=" + quoteGroupId.ToString() +
                        (rowKey != "" ? " AND master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512', CONCAT([EstimateItem].[PhaseId],[EstimatePhase].[PhaseCode],[EstimateItem].[ItemNumber],[EstimateItem].[Description],[EstimateItem].[UnitOfMeasure],FORMAT([EstimateItem].[UnitPrice],'#0.0000'))))=@RowKey" : "") +
                        (quoteId != 0 ? " AND [Quote].[QuoteId]=" + quoteId.ToString() : "") +
                    " GROUP BY " +
                        "[Quote].[QuoteId], [Quote].[VendorCompanyId], [Company].[Name], [EstimateItem].[PhaseId], [EstimatePhase].[PhaseCode], " +
                        "[EstimateItem].[ItemNumber], [EstimateItem].[Description], [EstimateItem].[UnitOfMeasure], [EstimateItem].[UnitPrice], master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT([EstimateItem].[PhaseId],[EstimatePhase].[PhaseCode],[EstimateItem].[ItemNumber],[EstimateItem].[Description],[EstimateItem].[UnitOfMeasure],FORMAT([EstimateItem].[UnitPrice],'#0.0000'))))";

                DataTable dt = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                // The parameter is always added, but the SQL only refers to it when the RowKey
                // condition was appended.
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                // Every quote in the group gets a column, even one with no matching SQL rows, so
                // callers can rely on the column set.
                var quotes = Query(quoteGroupId);

                DataTable summaryTable = new DataTable();
                summaryTable.Columns.Add("PhaseId", typeof(Int64));
                summaryTable.Columns.Add("PhaseCode");
                summaryTable.Columns.Add("ItemNumber");
                summaryTable.Columns.Add("Description");
                summaryTable.Columns.Add("EstimateUnits", typeof(Double));
                summaryTable.Columns.Add("EstimateUnitOfMeasure");
                summaryTable.Columns.Add("EstimateUnitPrice", typeof(Double));
                summaryTable.Columns.Add("EstimateAmount", typeof(Double));
                summaryTable.Columns.Add("ROWKEY");

                foreach (Quote q in quotes)
                {
                    // The column name is the quote id as text. The fill step below builds the same
                    // text from each row's QuoteId to find the right column.
                    summaryTable.Columns.Add(q.QuoteId.ToString(), typeof(Double));
                }

                // The SQL returns one row per quote and line. The first row for a key creates the
                // summary row, and later rows only fill in their quote's column. Example: 2 quotes
                // and 3 lines give 6 SQL rows, which become 3 summary rows with both quote columns
                // filled.
                Dictionary<string, DataRow> rowsAdded = new Dictionary<string, DataRow>();
                foreach (DataRow row in dt.Rows)
                {
                    DataRow newRow;

                    string key = SafeCast.ToString(row["ROWKEY"], "");

                    if (rowsAdded.ContainsKey(key) == false)
                    {
                        newRow = summaryTable.NewRow();
                        newRow["PhaseId"] = row["PhaseId"];
                        newRow["PhaseCode"] = row["PhaseCode"];
                        newRow["ItemNumber"] = row["ItemNumber"];
                        newRow["Description"] = row["Description"];
                        newRow["EstimateUnits"] = row["EstimateUnits"];
                        newRow["EstimateUnitOfMeasure"] = row["EstimateUnitOfMeasure"];
                        newRow["EstimateUnitPrice"] = row["EstimateUnitPrice"];
                        newRow["EstimateAmount"] = row["EstimateAmount"];
                        newRow["ROWKEY"] = row["ROWKEY"];

                        rowsAdded.Add(key, newRow);
                        summaryTable.Rows.Add(newRow);
                    }
                    else
                    {
                        newRow = rowsAdded[key];
                    }

                    // QuoteId is null only when the left join found no quote for the line. The row
                    // then keeps just its estimate columns.
                    if (row["QuoteId"] != System.DBNull.Value)
                        newRow[SafeCast.ToString(row["QuoteId"], "")] = row["QuoteAmount"];
                }

                return summaryTable;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteGroupId", quoteGroupId, "sql", sql);
            }
        }

        /// <summary>
        /// Groups the quote's items into combined lines, spreads the lump-sum price over those
        /// lines, writes each combined unit price down to the line's items, and saves them.
        /// OnUpdated is then raised once for the quote.
        /// </summary>
        public void SetLumpSumQuotePrice(Quote quote, Double price)
        {
            try
            {
                Double estimateTotal;
                List<QuoteItem> combinedItems = zzGetCombinedItemList(quote, out estimateTotal);
                zzSpreadQuoteAmount(combinedItems, estimateTotal, price);
                OnUpdated(this, quote);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }

        }

        /// <summary>
        /// Spreads price across combined items in proportion to estimate amounts, or evenly when
        /// the estimate total is 0. The last item gets whatever is left, so the allocated amounts
        /// add up to exactly price. Example: 100 over three equal estimates gives 33.33, 33.34 and
        /// 100 − 66.67 = 33.33.
        /// </summary>
        private void zzSpreadQuoteAmount(List<QuoteItem> combinedItems, Double estimateTotal, Double price)
        {
            Double allocated = 0, roundingDiff = 0;
            foreach (QuoteItem item in combinedItems)
            {
                Double amount = 0;
                // Compared against the list's final element on each pass, so the remainder lands
                // on whichever combined item comes last in dictionary order.
                if (item == combinedItems.Last())
                    amount = price - allocated;
                else
                    amount = (estimateTotal == 0)
                        ? zzProrateAmount(price, 1, combinedItems.Count, ref roundingDiff)
                        : zzProrateAmount(price, item.EstimateAmount, estimateTotal, ref roundingDiff);

                allocated += amount;

                // Units holds the summed detail units from zzGetCombinedItemList. It is null when
                // any detail had neither its own units nor estimate units, because adding null to
                // a nullable value gives null.
                if (item.Units.HasValue)
                    item.UnitPrice = amount / item.Units.Value;
                else
                    item.UnitPrice = amount;

                item.Amount = amount;
                // Pushes the unit price just set down to the detail items and saves them.
                zzSpreadCombinedItemAmount(item);
            }
        }

        /// <summary>
        /// Works out one share and carries the rounding remainder into the next call. Example: 10 ×
        /// 1/3 = 3.3333 rounds to 3.33, and 0.0033 is passed on. Callers must start roundingDiff at
        /// 0 and pass the same variable to every call in one spread.
        /// </summary>
        private Double zzProrateAmount(Double amountToProrate, Double numerator, Double denominator, ref Double roundingDiff)
        {
            Double prorated = (numerator / denominator) * amountToProrate + roundingDiff;
            Double rounded = Math.Round(prorated, 2);
            roundingDiff = prorated - rounded;
            return rounded;
        }

        /// <summary>
        /// Every detail item gets the combined unit price. Only details without units of their own
        /// have Amount set to that price; the others keep their Amount. Each detail is then marked
        /// lump sum and not included, and inserted when it has no id yet, or updated otherwise.
        /// </summary>
        private void zzSpreadCombinedItemAmount(QuoteItem combinedItem)
        {
            foreach (QuoteItem item in combinedItem.DetailItems)
            {
                item.UnitPrice = combinedItem.UnitPrice;
                if (!item.Units.HasValue) item.Amount = item.UnitPrice.Value;
                item.IsLumpSum = true;
                item.IsIncluded = false;
                if (item.QuoteItemId == 0) mDatabase.QuoteItems.Create(item, true);
                else mDatabase.QuoteItems.Update(item, true);
            }
        }

        /// <summary>
        /// Groups the quote's items by phase code, item number, description and unit of measure. It
        /// returns one unsaved QuoteItem per group that holds the group's detail items and the
        /// summed estimate amount and units. estimateTotal receives the estimate amount summed over
        /// all items.
        /// </summary>
        private List<QuoteItem> zzGetCombinedItemList(Quote quote, out Double estimateTotal)
        {
            List<QuoteItem> quoteItems = mDatabase.QuoteItems.FullQuery(Filter.Create("QuoteId", quote.ID), "ItemId");

            Dictionary<string, QuoteItem> combinedItems = new Dictionary<string, QuoteItem>();
            estimateTotal = 0;

            foreach (QuoteItem item in quoteItems)
            {
                estimateTotal += item.EstimateAmount;
                // The carriage-return separator stops fields from running together: "A"+"BC" and
                // "AB"+"C" give different keys. Unlike the SQL row key, this key does not include
                // phase id or unit price.
                string key = string.Join("\r", item.EstimatePhaseCode, item.EstimateItemNumber, item.EstimateDescription, item.EstimateUnitOfMeasure);
                // The combined item starts with Units set to 0, so the running sum below begins
                // from zero rather than from null.
                if (!combinedItems.ContainsKey(key)) combinedItems.Add(key, new QuoteItem() { Units = 0 });
                QuoteItem combinedItem = combinedItems[key];
                combinedItem.DetailItems.Add(item);
                combinedItem.EstimateAmount += item.EstimateAmount;
                // A line without units of its own has the estimate's, as in the view.
                item.Units = item.Units ?? item.EstimateUnits;
                // Since item.Units was filled in just above, the sum only becomes null when an
                // item has no estimate units either.
                combinedItem.Units = combinedItem.Units + item.Units;
            }

            return combinedItems.Values.ToList();
        }

        /// <summary>
        /// Applies a lump-sum price to the estimate items behind one summary row of one quote.
        /// rowKey is a ROWKEY value from QueryQuoteItemSummary. Each matching estimate item gets a
        /// prorated amount and a common unit price, and quote items are created for lines the
        /// vendor has not priced yet.
        /// </summary>
        public void SetLumpSumItemPrice(Quote quote, String rowKey, Double price)
        {
            String sql = "";
            try
            {
                // This hash expression computes the same value as ROWKEY in QueryQuoteItemSummary,
                // so a key from that table selects the same estimate items. Units falls back to
                // the estimate's units when the quote item has none or does not exist.
                sql = "SELECT " +
                        "[EstimateItem].[ItemId], " +
                        "[QuoteItem].[QuoteItemId], " +
                        "[EstimateItem].[Amount] AS [EstimateAmount], " +
                        "CASE " +
                        " WHEN [QuoteItem].[Units] IS NOT NULL THEN [QuoteItem].[Units] " +
                        " ELSE [EstimateItem].[Units] " +
                        "END AS [Units] " +
                    "FROM " +
                        "[Secured].[EstimateItem] [EstimateItem] " +
                        "LEFT OUTER JOIN [Secured].[EstimatePhase] [EstimatePhase] " +
                        "ON [EstimatePhase].[PhaseId]=[EstimateItem].[PhaseId] " +
                        "LEFT OUTER JOIN [Secured].[Quote] [Quote] " +
                        "ON [Quote].[QuoteGroupId]=[EstimateItem].[QuoteGroupId] " +
                        "LEFT OUTER JOIN [Secured].[QuoteItem] [QuoteItem] " +
                        "ON [QuoteItem].[QuoteId]=[Quote].[QuoteId] " +
                        "AND [QuoteItem].[ItemId]=[EstimateItem].[ItemId] " +
                    "WHERE " +
                        "[EstimateItem].[QuoteGroupId]=" + quote.QuoteGroupId.ToString() + " " +
                        "AND [Quote].[QuoteId]=" + quote.QuoteId.ToString() + " " +
                        "AND master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512', CONCAT([EstimateItem].[PhaseId],[EstimatePhase].[PhaseCode],[EstimateItem].[ItemNumber],[EstimateItem].[Description],[EstimateItem].[UnitOfMeasure],FORMAT([EstimateItem].[UnitPrice],'#0.0000'))))=@RowKey";


                DataTable dt = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };
                Double totalEstimate, totalUnits;
                zzGetSummaryRowTotals(dt, out totalEstimate, out totalUnits);

                Double unitPrice;
                // Example: price 250 over 40 total units gives a unit price of 6.25, rounded to
                // four decimals. When there are no units, the whole price becomes the unit price.
                if (totalUnits != 0)
                    unitPrice = Math.Round(price / totalUnits, 4);
                else
                    unitPrice = price;

                Double roundingDiff = 0;

                foreach (DataRow row in dt.Rows)
                {
                    Double estimateAmount = SafeCast.ToDouble(row["EstimateAmount"], 0);

                    // Each row's share of the estimate total, or an even share when the total is
                    // 0, plus the remainder carried from the previous row. Example: price 100 over
                    // estimates 50, 30 and 20 gives 50, 30 and 20. With the carry, the rounded
                    // amounts add up to within half a cent of price.
                    Double proratedValue = (price * (totalEstimate == 0 ? 1.0 / dt.Rows.Count : estimateAmount / totalEstimate)) + roundingDiff;
                    Double newAmount = Math.Round(proratedValue, 2);
                    roundingDiff = proratedValue - newAmount;

                    Int64 quoteItemId = SafeCast.ToInt64(row["QuoteItemId"], 0);

                    QuoteItem item;
                    // An id of 0 means the left join found no quote item, so a new one is linked
                    // to this quote and estimate item.
                    if (quoteItemId != 0)
                        item = mDatabase.QuoteItems.Read(quoteItemId);
                    else
                    {
                        item = new QuoteItem();
                        item.QuoteId = quote.QuoteId;
                        item.ItemId = SafeCast.ToInt64(row["ItemId"], 0);
                    }

                    item.UnitPrice = unitPrice;
                    item.Amount = newAmount;
                    item.IsLumpSum = true;
                    item.IsIncluded = false;
                    // Marked prorated whenever this row's amount differs from the whole price. A
                    // single row that takes the full price is not marked.
                    item.IsProrated = newAmount != price;
                    if (item.QuoteItemId == 0) mDatabase.QuoteItems.Create(item, true);
                    else mDatabase.QuoteItems.Update(item, true);
                }
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "rowKey", rowKey, "price", price, "sql", sql);
            }
        }

        /// <summary>
        /// Adds up estimate amounts and units over all rows. A null or non-numeric value counts as
        /// 0.
        /// </summary>
        private void zzGetSummaryRowTotals(DataTable dt, out Double totalEstimate, out Double totalUnits)
        {
            try
            {
                totalEstimate = 0;
                totalUnits = 0;
                foreach (DataRow row in dt.Rows)
                {
                    totalEstimate += SafeCast.ToDouble(row["EstimateAmount"], 0);
                    totalUnits += SafeCast.ToDouble(row["Units"], 0);
                }
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Returns a DataSet named "items" with an Items table (one row per combined line or per
        /// item), a Details table with one row per quote item, and a "RowKeys" relation joining
        /// them on _ROWKEY. A non-zero quoteItemId limits both tables to the row containing that
        /// item.
        /// </summary>
        public DataSet QueryItemData(Int64 quoteId, Boolean combineItems, Int64 quoteItemId = 0)
        {
            try
            {

                DataSet ds = new DataSet("items");
                String rowKey = "";
                if (quoteItemId != 0)
                    rowKey = zzGetItemRowKey(quoteId, quoteItemId, combineItems);

                if (combineItems) ds.Tables.Add(zzQueryItems_Combined(quoteId, rowKey));
                else ds.Tables.Add(zzQueryItems_Uncombined(quoteId, rowKey));

                ds.Tables.Add(zzQueryDetails(quoteId, combineItems, rowKey));

                // A relation added this way creates constraints by default. Items._ROWKEY values
                // must therefore be unique, and every Details key must appear in Items, or Add
                // throws.
                ds.Relations.Add("RowKeys", ds.Tables["Items"].Columns["_ROWKEY"], ds.Tables["Details"].Columns["_ROWKEY"]);

                return ds;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "combineItems", combineItems);
            }
        }

        /// <summary>
        /// Returns the _ROWKEY that the Items and Details tables would give the view row where the
        /// quote and ItemId match. quoteItemId is compared with the ItemId column. Returns an empty
        /// string when no row matches.
        /// </summary>
        private String zzGetItemRowKey(Int64 quoteId, Int64 quoteItemId, Boolean combineItems)
        {
            String sql = "";
            try
            {

                List<String> columns = zzGroupByColumns();

                String expr;
                // FORMAT turns the unit price into text with four decimals before hashing (12.5
                // becomes "12.5000"), so prices that agree to four places give the same key. The
                // column order from zzGroupByColumns fixes the concatenation order.
                if (combineItems)
                    expr = "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", columns).Replace("[UnitPrice]", "FORMAT([UnitPrice],'#0.0000')") + ")))";
                else
                    expr = "CONVERT(nvarchar(20),[ItemId])";

                columns.Add(expr);

                sql = "SELECT \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [SecuredView].[QuoteItem].[QuoteId]=" + quoteId.ToString() + "" +
                    "  AND [SecuredView].[QuoteItem].[ItemId]=" + quoteItemId.ToString();

                DataTable dt = new DataTable("Details");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                        return (string)reader["_ROWKEY"];
                    return "";
                };
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "sql", sql);
            }
        }

        /// <summary>
        /// Merges view rows that share every grouping column and sums units, amounts, tax and
        /// estimate figures. Text columns that can differ between merged rows are returned as '' or
        /// 0. The column names and order match zzQueryItems_Uncombined, so callers can read either
        /// table the same way.
        /// </summary>
        private DataTable zzQueryItems_Combined(Int64 quoteId, string rowKey)
        {
            String sql = "";
            try
            {

                List<String> columns = zzGroupByColumns();

                String expr = "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", columns).Replace("[UnitPrice]", "FORMAT([UnitPrice],'#0.0000')") + ")))";

                String extraWhere = "";
                // The filter uses the same expression as the selected key, so a key from
                // zzGetItemRowKey matches exactly one group.
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                // The hash is added to the GROUP BY list only after extraWhere is built, so that
                // it can appear in the SELECT list.
                columns.Add(expr);

                sql = "SELECT \r\n  " +
                        "[EstimatePhaseCode], \r\n  " +
                        "[EstimateItemNumber], \r\n  " +
                        "'' AS [EstimateLocation], \r\n  " +
                        "[QuoteItemDescription] AS [Description], \r\n  " +
                        zzSumColumn("[QuoteItemUnits]", "Units", true) + ", \r\n  " +
                        "[QuoteItemUnitOfMeasure] AS [UnitOfMeasure], \r\n  " +
                        "[UnitPrice], \r\n  " +
                        zzSumColumn("[Amount]", "Amount", true) + ", \r\n  " +
                        "'' AS [TaxGroup], \r\n  " +
                        "NULL AS [TaxPercent], \r\n  " +
                        zzSumColumn("[TaxAmount]", "TaxAmount", true) + ", \r\n  " +
                        "[IsLumpSum] AS [IsLumpSum], \r\n  " +
                        "[IsProrated] AS [IsProrated], \r\n  " +
                        "[IsIncluded] AS [IsIncluded], \r\n  " +
                        "[VendorPartNumber] AS [VendorPartNumber], \r\n  " +
                        "'' AS [VendorDescription], \r\n  " +
                        "'' AS [EstimateDescription], \r\n  " +
                        "'' AS [OrderDescription], \r\n  " +
                        "'' AS [BomDescription], \r\n  " +
                        "'' AS [BomClass], \r\n  " +
                        "'' AS [JobCostJob], \r\n  " +
                        "'' AS [JobCostExtra], \r\n  " +
                        "'' AS [JobCostCode], \r\n  " +
                        "'' AS [JobCostCategory], \r\n  " +
                        zzSumColumn("[EstimateUnits]", "EstimateUnits", true) + ", \r\n  " +
                        "'' AS [EstimateUnitOfMeasure], \r\n  " +
                        "0 AS [EstimateUnitPrice], \r\n  " +
                        zzSumColumn("[EstimateAmount]", "EstimateAmount", true) + ", \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n  " +
                    extraWhere + " \r\n" +
                    "GROUP BY " + String.Join(", ", columns);

                DataTable dt = new DataTable("Items");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                // Added whether or not extraWhere refers to it. A null rowKey is sent as an empty
                // string.
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                // Load can bring columns in as read-only. These are the columns callers edit in
                // the Items table, so they are unlocked here.
                dt.Columns["Units"].ReadOnly = false;
                dt.Columns["UnitOfMeasure"].ReadOnly = false;
                dt.Columns["UnitPrice"].ReadOnly = false;
                dt.Columns["Amount"].ReadOnly = false;
                dt.Columns["Description"].ReadOnly = false;
                dt.Columns["VendorPartNumber"].ReadOnly = false;
                dt.Columns["IsIncluded"].ReadOnly = false;
                dt.Columns["_ROWKEY"].ReadOnly = false;

                return dt;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "sql", sql);
            }
        }

        /// <summary>
        /// One row per view row, keyed by the item id as text. The same key form is used by
        /// zzGetItemRowKey and zzQueryDetails when combineItems is false.
        /// </summary>
        private DataTable zzQueryItems_Uncombined(Int64 quoteId, string rowKey)
        {
            String sql = "";
            try
            {

                // This text differs from the other copies only by a space, and SQL gives the same
                // value either way.
                String expr = "CONVERT(nvarchar(20), [ItemId])";

                String extraWhere = "";
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                sql = "SELECT \r\n  " +
                        "[EstimatePhaseCode], \r\n  " +
                        "[EstimateItemNumber], \r\n  " +
                        "[EstimateLocation], \r\n  " +
                        "[QuoteItemDescription] AS [Description], \r\n  " +
                        "[QuoteItemUnits] AS [Units], \r\n  " +
                        "[QuoteItemUnitOfMeasure] AS [UnitOfMeasure], \r\n  " +
                        "[UnitPrice], \r\n  " +
                        "[Amount] AS [Amount], \r\n  " +
                        "[TaxGroup] AS [TaxGroup], \r\n  " +
                        "[TaxPercent] AS [TaxPercent], \r\n  " +
                        "[TaxAmount] AS [TaxAmount], \r\n  " +
                        "[IsLumpSum] AS [IsLumpSum], \r\n  " +
                        "[IsProrated] AS [IsProrated], \r\n  " +
                        "[IsIncluded] AS [IsIncluded], \r\n  " +
                        "[VendorPartNumber] AS [VendorPartNumber], \r\n  " +
                        "[VendorDescription] AS [VendorDescription], \r\n  " +
                        "[EstimateDescription], \r\n  " +
                        "[OrderDescription], \r\n  " +
                        "[BomDescription], \r\n  " +
                        "[BomClass], \r\n  " +
                        "[JobCostJob], \r\n  " +
                        "[JobCostExtra], \r\n  " +
                        "[JobCostCode], \r\n  " +
                        "[JobCostCategory], \r\n  " +
                        "[EstimateUnits] AS [EstimateUnits], \r\n  " +
                        "[EstimateUnitOfMeasure], \r\n  " +
                        "[EstimateUnitPrice], \r\n  " +
                        "[EstimateAmount] AS [EstimateAmount], \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n  " +
                    extraWhere;

                DataTable dt = new DataTable("Items");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                dt.Columns["Units"].ReadOnly = false;
                dt.Columns["UnitOfMeasure"].ReadOnly = false;
                dt.Columns["UnitPrice"].ReadOnly = false;
                dt.Columns["Amount"].ReadOnly = false;
                dt.Columns["Description"].ReadOnly = false;
                dt.Columns["VendorPartNumber"].ReadOnly = false;
                dt.Columns["IsIncluded"].ReadOnly = false;
                dt.Columns["_ROWKEY"].ReadOnly = false;

                return dt;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "sql", sql);
            }
        }

        /// <summary>
        /// Lists each quote item with the ids, estimate amount, units and RowVersion that
        /// UpdateItemData and zzUpdateProperty need. Its key expression is chosen by combineItems
        /// exactly as in the Items query, so the RowKeys relation lines up.
        /// </summary>
        private DataTable zzQueryDetails(Int64 quoteId, Boolean combineItems, String rowKey)
        {
            String sql = "";
            try
            {

                List<String> columns = zzGroupByColumns();

                String expr;
                if (combineItems)
                    expr = "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", columns).Replace("[UnitPrice]", "FORMAT([UnitPrice],'#0.0000')") + ")))";
                else
                    expr = "CONVERT(nvarchar(20),[ItemId])";

                String extraWhere = "";
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                columns.Add(expr);

                sql = "SELECT \r\n  " +
                        "[QuoteId], \r\n  " +
                        "[QuoteItemId], \r\n  " +
                        "[ItemId], \r\n  " +
                        "[EstimateAmount], \r\n  " +
                        "[Units], \r\n  " +
                        "[RowVersion], \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n" +
                    "  " + extraWhere;

                DataTable dt = new DataTable("Details");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                // Every column is unlocked because callers may write to any Details column.
                foreach (DataColumn col in dt.Columns)
                    col.ReadOnly = false;

                return dt;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "combineItems", combineItems, "sql", sql);
            }
        }

        /// <summary>
        /// Grouping for commitment items. It groups on job-cost coding and tax group rather than on
        /// phase code, item number and IsIncluded. Reordering the list changes every combined key.
        /// </summary>
        private List<String> zzCommitmentItemGroupByColumns()
        {
            List<String> columns = new List<String>();
            columns.Add("[JobCostJob]");
            columns.Add("[JobCostExtra]");
            columns.Add("[JobCostCode]");
            columns.Add("[JobCostCategory]");
            columns.Add("[QuoteItemDescription]");
            columns.Add("[QuoteItemUnitOfMeasure]");
            columns.Add("[UnitPrice]");
            columns.Add("[IsLumpSum]");
            columns.Add("[IsProrated]");
            columns.Add("[TaxGroup]");
            columns.Add("[VendorPartNumber]");
            return columns;
        }

        /// <summary>
        /// A new list is returned on each call, so callers can add the hash expression without
        /// affecting later calls. Its order sets the hash concatenation order, so reordering it
        /// changes every combined key.
        /// </summary>
        private List<String> zzGroupByColumns()
        {
            List<String> columns = new List<String>();
            columns.Add("[EstimatePhaseCode]");
            columns.Add("[EstimateItemNumber]");
            columns.Add("[QuoteItemDescription]");
            columns.Add("[QuoteItemUnitOfMeasure]");
            columns.Add("[UnitPrice]");
            columns.Add("[IsLumpSum]");
            columns.Add("[IsProrated]");
            columns.Add("[IsIncluded]");
            columns.Add("[VendorPartNumber]");
            return columns;
        }

        private String zzSumColumn(String columnExpr, String alias, Boolean summarize = true)
        {
            // Example: ("[Amount]", "Amount") gives "SUM([Amount]) AS [Amount]". With summarize
            // set to false, it gives "[Amount] AS [Amount]".
            return (summarize ? "SUM(" : "") + columnExpr + (summarize ? ")" : "") + " AS [" + alias + "]";
        }

        #region " Private Helper Methods "

        /// <summary>
        /// Counts the quotes in one quote group.
        /// </summary>
        public Int64 Count(Int64 quoteGroupId)
        {
            return Count(Filter.Create("QuoteGroupId", quoteGroupId));
        }

        private Boolean zzIsSelectedQuote(Quote model)
        {
            // Returns false when the group has no selected quote.
            Int64? selectedQuoteId = (Int64?)mDatabase.QuoteGroups.Lookup(model.QuoteGroupId, "SelectedQuoteId");
            if (selectedQuoteId == null) return false;
            return selectedQuoteId.Value == model.QuoteId;
        }

        #endregion

        /// <summary>
        /// rows are Details rows for one Items row, so they need EstimateAmount, Units, QuoteId,
        /// ItemId, QuoteItemId and RowVersion. A single row gets the value directly. For several
        /// rows, Units and Amount are spread as a lump sum, and any other property is copied to
        /// each row.
        /// </summary>
        public void UpdateItemData(IEnumerable<DataRow> rows, String propertyName, Object value)
        {
            if (rows.Count() == 1)
            {
                zzUpdateProperty(rows.First(), propertyName, value);
            }
            else
            {
                Double totalEstimate, totalUnits;
                switch (propertyName)
                {
                    // For either name, value is treated as a total amount. It is split in
                    // proportion to estimate amounts, and the unit price is the total divided by
                    // the summed units.
                    case "Units":
                    case "Amount":
                        totalEstimate = 0;
                        totalUnits = 0;
                        foreach (DataRow row in rows)
                        {
                            totalEstimate += SafeCast.ToDouble(row["EstimateAmount"], 0);
                            totalUnits += SafeCast.ToDouble(row["Units"], 0);
                        }
                        break;

                    default:
                        foreach (DataRow row in rows)
                            zzUpdateProperty(row, propertyName, value);
                        return;
                }

                // Example: value 300 over rows with estimates 100 and 200 and units 10 and 20
                // gives a unit price of 10 and amounts of 100 and 200.
                Double newValue = SafeCast.ToDouble(value, 0);
                Double price = newValue / totalUnits;

                foreach (DataRow row in rows)
                {
                    Double proratedValue;
                    if (totalEstimate == 0)
                        proratedValue = 1.0 / rows.Count();
                    else
                        proratedValue = SafeCast.ToDouble(row["EstimateAmount"], 0) / totalEstimate;

                    // The item is found by quote and estimate item rather than by QuoteItemId, so
                    // rows without a saved quote item still resolve.
                    QuoteItem item = mDatabase.QuoteItems.FullFind(
                                        Filter.Create("QuoteId", (Int64)row["QuoteId"]),
                                        Filter.Create("ItemId", (Int64)row["ItemId"])
                                    );
                    // This returns from the method, so rows after a missing item are left
                    // unchanged.
                    if (item == null) return;
                    item.IsLumpSum = true;
                    item.IsIncluded = false;
                    item.UnitPrice = Math.Round(price, 4);
                    // Each amount is rounded on its own here; no remainder is carried between
                    // rows.
                    item.Amount = Math.Round(newValue * proratedValue, 2);

                    if (item.QuoteItemId == 0)
                        mDatabase.QuoteItems.Create(item, true);
                    else
                        mDatabase.QuoteItems.Update(item, true);
                }

            }
        }

        /// <summary>
        /// Sets one property on the quote item behind a Details row and saves it. A row with no
        /// QuoteItemId gets a new item filled from its estimate item. A saved item is checked
        /// against the RowVersion captured when the row was read.
        /// </summary>
        private void zzUpdateProperty(DataRow row, String propertyName, Object value)
        {
            QuoteItem item;

            if (row["QuoteItemId"].GetType() == typeof(System.DBNull))
            {
                item = new QuoteItem();
                item.QuoteId = SafeCast.ToInt64(row["QuoteId"], 0);
                item.ItemId = SafeCast.ToInt64(row["ItemId"], 0);

                EstimateItem estItem = mDatabase.EstimateItems.Read(item.ItemId);
                item.EstimateItemNumber = estItem.ItemNumber;
                item.EstimateDescription = estItem.Description;
                item.EstimateUnits = estItem.Units;
                item.EstimateUnitOfMeasure = estItem.UnitOfMeasure;
                item.EstimateUnitPrice = estItem.UnitPrice;
                item.EstimateAmount = estItem.Amount;
            }
            else
            {
                Int64 quoteItemId = SafeCast.ToInt64(row["QuoteItemId"], 0);
                String rowVersion = SafeCast.ToString(row["RowVersion"], "");
                item = mDatabase.QuoteItems.FullRead(quoteItemId);
                // If someone saved the item after the row was loaded, its RowVersion differs and
                // the edit is refused with a conflict exception instead of overwriting their
                // change.
                if (item.RowVersion != rowVersion)
                    throw new DataEntityUpdateConflictException<QuoteItem>(item);
            }

            switch (propertyName)
            {
                case "Units":
                    item.Units = SafeCast.ToDouble(value, 0);
                    break;

                case "UnitOfMeasure":
                    item.UnitOfMeasure = SafeCast.ToString(value, "");
                    break;

                case "UnitPrice":
                    item.UnitPrice = SafeCast.ToDouble(value, 0);
                    break;

                case "Amount":
                    item.Amount = SafeCast.ToDouble(value, 0);
                    break;

                // The Description column shown to users is saved as the vendor description.
                case "Description":
                    item.VendorDescription = SafeCast.ToString(value, "");
                    break;

                case "VendorPartNumber":
                    item.VendorPartNumber = SafeCast.ToString(value, "");
                    break;

                case "IsIncluded":
                    item.IsIncluded = SafeCast.ToBoolean(value, false);
                    break;

                case "IsLumpSum":
                    item.IsLumpSum = SafeCast.ToBoolean(value, false);
                    break;

                // An unknown property name saves nothing.
                default:
                    return;
            }


            // Inserts the new items built above and updates the items that were read.
            mDatabase.QuoteItems.CreateOrUpdate(item, true);

        }

        public PrintDocument RequestForQuoteDocument(List<Quote> quotes)
        {
            // Builds the printable request-for-quote document for the given quotes. No database
            // work happens here.
            var doc = new RequestForQuoteDocument(mDatabase, quotes);
            return doc;
        }

        /// <summary>
        /// Builds a &lt;Quote&gt; document with header values from the quote and its group, a
        /// ToCompany block for the vendor, a FromCompany block from the package, the package's
        /// project site address, and one Item element per combined item line.
        /// </summary>
        public XmlDocument GetQuoteXML(Quote quote)
        {
            try
            {
                QuoteGroup qg = mDatabase.QuoteGroups.Read(quote.QuoteGroupId);
                BuyOutPackage pkg = mDatabase.BuyOutPackages.Read(qg.BuyOutPackageId);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Quote></Quote>");

                // Uses the server's current local date and time, formatted in the current
                // culture's short forms.
                XMLHelper.AddElement(doc.DocumentElement, "RequestDateTime", System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());
                XMLHelper.AddElement(doc.DocumentElement, "QuoteGroup", qg.Description);
                XMLHelper.AddElement(doc.DocumentElement, "QuoteDueDateTime", qg.DueDateTimeText);
                XMLHelper.AddElement(doc.DocumentElement, "ItemType", qg.ItemType.ToString());
                XMLHelper.AddElement(doc.DocumentElement, "CommitmentNumber", quote.CommitmentNumber);
                XMLHelper.AddElement(doc.DocumentElement, "CommitmentDate", quote.CommitmentDate.HasValue ? quote.CommitmentDate.Value.ToShortDateString() : "");
                XMLHelper.AddElement(doc.DocumentElement, "BidAmount", quote.BidAmount.ToString());
                XMLHelper.AddElement(doc.DocumentElement, "TaxGroup", qg.TaxGroup);
                XMLHelper.AddElement(doc.DocumentElement, "Tax", quote.Tax.ToString());
                XMLHelper.AddElement(doc.DocumentElement, "IsLumpSum", quote.IsLumpSum.ToString());

                // The vendor always uses its street address. The sender uses the address type
                // stored on the package.
                zzXMLAddCompanyContact(doc, "ToCompany", quote.VendorCompanyId, quote.VendorContactId, CompanyAddressTypeEnum.StreetAddress);
                zzXMLAddCompanyContact(doc, "FromCompany", pkg.FromCompanyId, pkg.FromContactId, pkg.FromAddressType);

                zzXMLAddProjectInfo(doc, pkg);

                // Uses combined mode with no item filter, so the Item elements match the combined
                // Items table for the whole quote.
                DataSet qitems = mDatabase.Quotes.QueryItemData(quote.QuoteId, true, 0);
                zzXMLAddItemList(doc, qitems);

                return doc;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Adds one company block. Contact name and title come from the contact, company name and
        /// address from the company. Phone, fax and email come from the contact, with the company's
        /// value used only where the contact's is an empty string. The block and its Phone, Fax and
        /// Email elements are always written, even when both records are missing.
        /// </summary>
        private void zzXMLAddCompanyContact(XmlDocument doc, String elementName, Int64? companyId, Int64? contactId, CompanyAddressTypeEnum addressType)
        {
            try
            {
                Company comp = zzReadCompany(companyId);
                CompanyContact cont = zzReadContact(contactId);

                CompanyAddress addr = null;

                if (comp != null)
                {
                    Int64? addrId = null;

                    // Any address type not listed here, including StreetAddress, uses the street
                    // address id.
                    switch (addressType)
                    {
                        case CompanyAddressTypeEnum.ShippingAddress:
                            addrId = comp.ShippingAddressId;
                            break;
                        case CompanyAddressTypeEnum.RemittanceAddress:
                            addrId = comp.RemittanceAddressId;
                            break;
                        case CompanyAddressTypeEnum.OtherAddress:
                            addrId = comp.OtherAddressId;
                            break;
                        default:
                            addrId = comp.StreetAddressId;
                            break;
                    }

                    if (addrId != null)
                        addr = mDatabase.CompanyAddresses.SafeRead(addrId);
                }


                XmlElement el = XMLHelper.AddElement(doc.DocumentElement, elementName, "");

                String phone = "";
                String fax = "";
                String email = "";

                if (cont != null)
                {
                    XMLHelper.AddElement(el, "ContactName", cont.Name);
                    XMLHelper.AddElement(el, "ContactJobTitle", cont.JobTitle);
                    phone = cont.BusinessPhone;
                    fax = cont.BusinessFax;
                    email = cont.EmailAddress;
                }

                if (comp != null)
                {
                    XMLHelper.AddElement(el, "CompanyName", comp.Name);
                    // Only an empty contact value is replaced; a null one is kept.
                    if (phone == "") phone = comp.PrimaryPhone;
                    if (fax == "") fax = comp.PrimaryFax;
                    if (email == "") email = comp.EmailAddress;
                }

                if (addr != null)
                {
                    XMLHelper.AddElement(el, "Address1", addr.Address1);
                    XMLHelper.AddElement(el, "Address2", addr.Address2);
                    XMLHelper.AddElement(el, "Address3", addr.Address3);
                    XMLHelper.AddElement(el, "Address4", addr.Address4);
                    XMLHelper.AddElement(el, "City", addr.City);
                    XMLHelper.AddElement(el, "StateOrProvince", addr.StateOrProvince);
                    XMLHelper.AddElement(el, "PostalCode", addr.PostalCode);
                    XMLHelper.AddElement(el, "Country", addr.Country);
                }

                XMLHelper.AddElement(el, "Phone", phone);
                XMLHelper.AddElement(el, "Fax", fax);
                XMLHelper.AddElement(el, "Email", email);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private Company zzReadCompany(Int64? companyId)
        {
            try
            {
                // A null id returns null without a database read, and the caller then leaves out
                // the company elements.
                if (companyId == null) return null;
                return mDatabase.Companies.SafeRead(companyId.Value);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private CompanyContact zzReadContact(Int64? contactId)
        {
            try
            {
                // A null id returns null, so the contact elements are left out.
                if (contactId == null) return null;
                return mDatabase.CompanyContacts.SafeRead(contactId);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private void zzXMLAddProjectInfo(XmlDocument doc, BuyOutPackage package)
        {
            try
            {
                // Writes the package's site address as the Project block. Address elements are
                // written even when empty.
                XmlElement el = XMLHelper.AddElement(doc.DocumentElement, "Project", "");
                XMLHelper.AddElement(el, "Address1", package.SiteAddressLine1);
                XMLHelper.AddElement(el, "Address2", package.SiteAddressLine2);
                XMLHelper.AddElement(el, "Address3", package.SiteAddressLine3);
                XMLHelper.AddElement(el, "Address4", package.SiteAddressLine4);
                XMLHelper.AddElement(el, "City", package.SiteAddressCity);
                XMLHelper.AddElement(el, "StateOrProvince", package.SiteAddressState);
                XMLHelper.AddElement(el, "PostalCode", package.SiteAddressPostalCode);
                XMLHelper.AddElement(el, "Country", package.SiteAddressCountry);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private void zzXMLAddItemList(XmlDocument doc, DataSet items)
        {
            // The counter is passed by reference, so items are numbered 1, 2, 3 in Items table
            // order.
            int itemcount = 0;
            try
            {
                foreach (DataRow row in items.Tables["Items"].Rows)
                    zzXMLAddItem(doc, row, ref itemcount);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Each Item element holds a nested Item sequence number, the line's display values and an
        /// IdList. IdList lists the QuoteItemIds of the line's Details rows found through the
        /// RowKeys relation, for example "12,0,15", where 0 stands for a line with no saved quote
        /// item.
        /// </summary>
        private void zzXMLAddItem(XmlDocument doc, DataRow item, ref int itemSeq)
        {
            try
            {
                XmlElement el = XMLHelper.AddElement(doc.DocumentElement, "Item", "");

                itemSeq++;
                XMLHelper.AddElement(el, "Item", SafeCast.ToString(itemSeq, ""));

                XMLHelper.AddElement(el, "PhaseCode", SafeCast.ToString(item["EstimatePhaseCode"], ""));
                XMLHelper.AddElement(el, "ItemNumber", SafeCast.ToString(item["EstimateItemNumber"], ""));
                XMLHelper.AddElement(el, "Description", SafeCast.ToString(item["Description"], ""));
                XMLHelper.AddElement(el, "Units", SafeCast.ToDouble(item["Units"], 0).ToString());
                XMLHelper.AddElement(el, "UnitOfMeasure", SafeCast.ToString(item["UnitOfMeasure"], ""));
                XMLHelper.AddElement(el, "VendorPartNumber", SafeCast.ToString(item["VendorPartNumber"], ""));
                XMLHelper.AddElement(el, "UnitPrice", SafeCast.ToDouble(item["UnitPrice"], 0).ToString());
                XMLHelper.AddElement(el, "Amount", SafeCast.ToDouble(item["Amount"], 0).ToString());
                XMLHelper.AddElement(el, "IsIncluded", SafeCast.ToBoolean(item["IsIncluded"], false).ToString());
                XMLHelper.AddElement(el, "IsLumpSum", SafeCast.ToBoolean(item["IsLumpSum"], false).ToString());

                DataRow[] details = item.GetChildRows("RowKeys");
                List<String> xids = new List<String>();
                foreach (DataRow r in details)
                    xids.Add(SafeCast.ToInt64(r["QuoteItemId"], 0).ToString());

                XMLHelper.AddElement(el, "IdList", string.Join(",", xids));
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        #region " Commitment Creation "

        /// <summary>
        /// Builds an empty commitment DataSet, adds one Commitment row with its items for each
        /// quote, and sends it to the operations system in one call. It then updates every quote
        /// from its result row. Failures and warnings are collected into informationMessages rather
        /// than thrown.
        /// </summary>
        public void CreateCommitments(List<Quote> quotes, out List<String> informationMessages)
        {
            try
            {
                informationMessages = new List<string>();

                var data = ExternalSchema.Commitment.CreateEmptyDataSet();
                Dictionary<Int64, Quote> quoteList = new Dictionary<long, Quote>();
                // A duplicate QuoteId in the input makes Add throw before anything is sent.
                foreach (Quote quote in quotes)
                    quoteList.Add(quote.QuoteId, quote);

                foreach (Quote quote in quoteList.Values)
                    zzCreateCommitment(data, quote, informationMessages);

                List<string> commitmentWarnings = null;
                // After this call each Commitment row is read for _SuccessfullyCreated,
                // CommitmentID, Date and _ErrorMessage, so the results come back in data itself.
                mDatabase.OperationsSystem.CreateCommitments(data, out commitmentWarnings);

                foreach (DataRow row in data.Tables["Commitment"].Rows)
                    zzUpdateQuoteStatus(quoteList, row, informationMessages);

                if (commitmentWarnings != null)
                    informationMessages.AddRange(commitmentWarnings);

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Writes one result row back onto its quote. Success stores the commitment number and date
        /// and sets IsCommitted. Failure adds a message such as "Commitment for {group} / {vendor}
        /// - {error}" and clears the commitment fields. base.Update is used so the committed-status
        /// check in Update does not block the save.
        /// </summary>
        private void zzUpdateQuoteStatus(Dictionary<Int64, Quote> quoteList, DataRow resultRow, List<String> informationMessages)
        {
            Int64 quoteId = 0;
            String cno = "";
            DateTime? cdate = null;
            String message = "";
            try
            {
                quoteId = SafeCast.ToInt64(resultRow["_QuoteId"], 0);
                Quote quote = quoteList[quoteId];

                if (SafeCast.ToBoolean(resultRow["_SuccessfullyCreated"], false))
                {
                    // Commitment successfully created in Operations
                    cno = SafeCast.ToString(resultRow["CommitmentID"], "");
                    // When the date can't be converted, the default DateTime value is stored.
                    cdate = SafeCast.ToDate(resultRow["Date"], new DateTime());

                    quote.CommitmentNumber = cno;
                    quote.CommitmentDate = cdate;
                    quote.IsCommitted = true;
                }
                else
                {
                    // Commitment failed
                    message = "Commitment for " + SafeCast.ToString(quote.QuoteGroupDescription, "") + " / " + SafeCast.ToString(quote.VendorName, "") + " - " + SafeCast.ToString(resultRow["_ErrorMessage"], "");
                    informationMessages.Add(message);

                    quote.CommitmentNumber = "";
                    quote.CommitmentDate = null;
                    quote.IsCommitted = false;
                }
                base.Update(quote, true);
                mDatabase.QuoteGroups.OnUpdated(this, quote.QuoteGroupId);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId );
            }
        }

        /// <summary>
        /// Adds the quote's Commitment row followed by its item rows. The commitment id is the
        /// number the user entered, which Validate checks. CommitmentType is 1 for subcontract
        /// items and 2 for anything else.
        /// </summary>
        private void zzCreateCommitment(DataSet data, Quote quote, List<String> informationMessages)
        {
            try
            {
                DataTable dt = data.Tables["Commitment"];

                DataRow row = dt.NewRow();
                row["_QuoteId"] = quote.QuoteId;
                row["CommitmentID"] = quote.CommitmentNumber;
                row["CommitmentType"] = (quote.ItemTypeId == EstimateItemTypeEnum.Subcontract) ? 1 : 2;
                row["Description"] = SafeCast.ToString(quote.QuoteGroupDescription, "");
                row["Date"] = DateTime.Today;
                row["Vendor"] = SafeCast.ToString(quote.VendorNumber, "");
                row["CommittedtoJC"] = true;

                dt.Rows.Add(row);

                zzCreateCommitmentItems(data, quote);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private void zzCreateCommitmentItems(DataSet data, Quote quote)
        {
            try
            {
                DataTable dt = data.Tables["CommitmentItem"];

                DataTable commitmentItems = zzQueryCommitmentItems(quote.QuoteId);
                // Item rows are tagged with quote.ID so they can be tied back to their Commitment
                // row.
                foreach (DataRow item in commitmentItems.Rows)
                    zzCreateCommitmentItem(quote.ID, dt, item);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Turns one grouped row into a CommitmentItem row. Tax is rounded to cents before the
        /// TaxGroup decision and before it is stored.
        /// </summary>
        private void zzCreateCommitmentItem(Int64 quoteId, DataTable dt, DataRow quoteItem)
        {
            try
            {
                Double tax = Math.Round(SafeCast.ToDouble(quoteItem["Tax"], 0), 2);
                DataRow row = dt.NewRow();
                row["QuoteId"] = quoteId;
                row["Job"] = SafeCast.ToString(quoteItem["JobCostJob"], "");
                row["Extra"] = SafeCast.ToString(quoteItem["JobCostExtra"], "");
                row["CostCode"] = SafeCast.ToString(quoteItem["JobCostCode"], "");
                row["Category"] = SafeCast.ToString(quoteItem["JobCostCategory"], "");

                //Issue:  Need to ensure Operations recognizes a blank taxgroup as $0.00, rather than defaulting 
                //        to your company's default taxgroup.  Issue does not occur if all taxgroups for a company
                //        are set the same.
                if (tax != 0.00)
                    row["TaxGroup"] = SafeCast.ToString(quoteItem["TaxGroup"], "");
                else
                    row["TaxGroup"] = "";

                row["Description"] = SafeCast.ToString(quoteItem["Description"], "");
                row["Units"] = SafeCast.ToDouble(quoteItem["Units"], 0);
                row["UnitDescription"] = SafeCast.ToString(quoteItem["UnitOfMeasure"], "");
                row["Tax"] = tax;
                row["Amount"] = SafeCast.ToDouble(quoteItem["Amount"], 0);
                // UnitCost is only set when units are non-zero, rounded to five places. Example:
                // amount 1000 over 3 units gives 333.33333. Otherwise the column keeps its
                // default.
                if (SafeCast.ToDouble(quoteItem["Units"], 0) != 0)
                    row["UnitCost"] = Math.Round((SafeCast.ToDouble(quoteItem["Amount"], 0) / SafeCast.ToDouble(quoteItem["Units"], 0)), 5);
                row["ItemCode"] = SafeCast.ToString(quoteItem["PriceUpdateCode"], "");

                dt.Rows.Add(row);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Groups a quote's items by job-cost coding, price update code, tax group (the estimate
        /// item's, or the quote group's when null), description (vendor's, or estimate's when null)
        /// and unit of measure (quote's, or estimate's when null). Units are summed using quote
        /// units where present and estimate units otherwise.
        /// </summary>
        private DataTable zzQueryCommitmentItems(Int64 quoteId)
        {
            // Always true, so descriptions are selected and grouped on. Setting it to false would
            // put every description into one '' group.
            Boolean summarize = true;

            String sql = "";
            try
            {
                sql = "SELECT " +
                        " [EstimateItem].[JobCostJob], [EstimateItem].[JobCostExtra], [EstimateItem].[JobCostCode], [EstimateItem].[JobCostCategory], " +
                        " [EstimateItem].[PriceUpdateCode], ISNULL([EstimateItem].[TaxGroup],[QuoteGroup].[TaxGroup]) AS [TaxGroup], " +
                        (summarize ? "ISNULL([QuoteItem].[VendorDescription],[QuoteItem].[EstimateDescription])" : "''") + " AS [Description], " +
                        "SUM(ISNULL([QuoteItem].[Units],[QuoteItem].[EstimateUnits])) AS [Units], ISNULL([QuoteItem].[UnitOfMeasure],[QuoteItem].[EstimateUnitOfMeasure]) AS [UnitOfMeasure], " +
                        "SUM([QuoteItem].[TaxAmount]) AS [Tax], " +
                        "SUM([QuoteItem].[Amount]) AS [Amount] " +
                    "FROM " +
                        " [SecuredView].[QuoteItem] [QuoteItem] " +
                        " LEFT OUTER JOIN [Secured].[Quote] [Quote] ON [Quote].[QuoteId]=[QuoteItem].[QuoteId] " +
                        " LEFT OUTER JOIN [Secured].[QuoteGroup] [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[Quote].[QuoteGroupId] " +
                        " LEFT OUTER JOIN [Secured].[EstimateItem] [EstimateItem] ON [EstimateItem].[ItemId]=[QuoteItem].[ItemId] " +
                    "WHERE " +
                        "[QuoteItem].[QuoteId]=" + quoteId.ToString() + " " +
                    "GROUP BY " +
                        "[EstimateItem].[JobCostJob], [EstimateItem].[JobCostExtra], [EstimateItem].[JobCostCode], [EstimateItem].[JobCostCategory], " +
                        "[EstimateItem].[PriceUpdateCode], ISNULL([EstimateItem].[TaxGroup],[QuoteGroup].[TaxGroup]), " +
                        (summarize ? "ISNULL([QuoteItem].[VendorDescription],[QuoteItem].[EstimateDescription]), \r\n" : "") +
                        "ISNULL([QuoteItem].[UnitOfMeasure],[QuoteItem].[EstimateUnitOfMeasure]) \r\n";

                DataTable dt = new DataTable();
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                return dt;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "sql", sql, "summarize", summarize);
            }
        }

        /// <summary>
        /// Same shape as QueryItemData, with job-cost columns and commitment grouping. rowKey is
        /// used as given, with no lookup, and an empty key returns the whole quote.
        /// </summary>
        public DataSet QueryCommitmentItemData(Int64 quoteId, Boolean combineItems, String rowKey = "")
        {
            try
            {
                DataSet ds = new DataSet("items");

                if (combineItems) ds.Tables.Add(zzQueryCommitmentItems_Combined(quoteId, rowKey));
                else ds.Tables.Add(zzQueryCommitmentItems_Uncombined(quoteId, rowKey));

                ds.Tables.Add(zzQueryCommitmentItemDetails(quoteId, combineItems, rowKey));

                ds.Relations.Add("RowKeys", ds.Tables["Items"].Columns["_ROWKEY"], ds.Tables["Details"].Columns["_ROWKEY"]);

                return ds;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "combineItems", combineItems);
            }
        }

        /// <summary>
        /// Merges rows on the commitment grouping columns plus their hash and sorts by job-cost
        /// coding and description. Text columns that can differ between merged rows come back as ''
        /// or 0.
        /// </summary>
        private DataTable zzQueryCommitmentItems_Combined(Int64 quoteId, string rowKey)
        {
            String sql = "";
            try
            {

                List<String> columns = zzCommitmentItemGroupByColumns();

                String expr = "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", columns).Replace("[UnitPrice]", "FORMAT([UnitPrice],'#0.0000')") + ")))";

                String extraWhere = "";
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                // The hash is added to GROUP BY after extraWhere is built so that it can be
                // selected.
                columns.Add(expr);

                sql = "SELECT \r\n  " +
                        "[JobCostJob], \r\n  " +
                        "[JobCostExtra], \r\n  " +
                        "[JobCostCode], \r\n  " +
                        "[JobCostCategory], \r\n  " +
                        "[QuoteItemDescription] AS [Description], \r\n  " +
                        zzSumColumn("[QuoteItemUnits]", "Units", true) + ", \r\n  " +
                        "[QuoteItemUnitOfMeasure] AS [UnitOfMeasure], \r\n  " +
                        "[UnitPrice], \r\n  " +
                        zzSumColumn("[Amount]", "Amount", true) + ", \r\n  " +
                        "[IsLumpSum] AS [IsLumpSum], \r\n  " +
                        "[IsProrated] AS [IsProrated], \r\n  " +
                        "[TaxGroup] AS [TaxGroup], \r\n  " +
                        "[VendorPartNumber] AS [VendorPartNumber], \r\n  " +
                        "'' AS [VendorDescription], \r\n  " +
                        "'' AS [EstimateDescription], \r\n  " +
                        "'' AS [OrderDescription], \r\n  " +
                        "'' AS [BomDescription], \r\n  " +
                        "'' AS [BomClass], \r\n  " +
                        zzSumColumn("[EstimateUnits]", "EstimateUnits", true) + ", \r\n  " +
                        "'' AS [EstimateUnitOfMeasure], \r\n  " +
                        "0 AS [EstimateUnitPrice], \r\n  " +
                        zzSumColumn("[EstimateAmount]", "EstimateAmount", true) + ", \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n  " +
                    extraWhere + " \r\n" +
                    "GROUP BY " + String.Join(", ", columns) + " \r\n" +
                    "ORDER BY [JobCostJob], [JobCostExtra], [JobCostCode], [JobCostCategory], [QuoteItemDescription]";

                DataTable dt = new DataTable("Items");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                // Unlike the quote item version, IsIncluded and _ROWKEY are not unlocked; this
                // table has no IsIncluded column.
                dt.Columns["Units"].ReadOnly = false;
                dt.Columns["UnitOfMeasure"].ReadOnly = false;
                dt.Columns["UnitPrice"].ReadOnly = false;
                dt.Columns["Amount"].ReadOnly = false;
                dt.Columns["Description"].ReadOnly = false;
                dt.Columns["VendorPartNumber"].ReadOnly = false;

                return dt;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "sql", sql);
            }
        }

        /// <summary>
        /// One row per view row, keyed by the item id as text, in job-cost order.
        /// </summary>
        private DataTable zzQueryCommitmentItems_Uncombined(Int64 quoteId, string rowKey)
        {
            String sql = "";
            try
            {

                String expr = "CONVERT(nvarchar(20), [ItemId])";

                String extraWhere = "";
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                sql = "SELECT \r\n  " +
                        "[JobCostJob], \r\n  " +
                        "[JobCostExtra], \r\n  " +
                        "[JobCostCode], \r\n  " +
                        "[JobCostCategory], \r\n  " +
                        "[QuoteItemDescription] AS [Description], \r\n  " +
                        "[QuoteItemUnits] AS [Units], \r\n  " +
                        "[QuoteItemUnitOfMeasure] AS [UnitOfMeasure], \r\n  " +
                        "[UnitPrice], \r\n  " +
                        "[Amount] AS [Amount], \r\n  " +
                        "[IsLumpSum] AS [IsLumpSum], \r\n  " +
                        "[IsProrated] AS [IsProrated], \r\n  " +
                        "[TaxGroup] AS [TaxGroup], \r\n  " +
                        "[VendorPartNumber] AS [VendorPartNumber], \r\n  " +
                        "[VendorDescription] AS [VendorDescription], \r\n  " +
                        "[EstimateDescription], \r\n  " +
                        "[OrderDescription], \r\n  " +
                        "[BomDescription], \r\n  " +
                        "[BomClass], \r\n  " +
                        "[EstimateUnits] AS [EstimateUnits], \r\n  " +
                        "[EstimateUnitOfMeasure], \r\n  " +
                        "[EstimateUnitPrice], \r\n  " +
                        "[EstimateAmount] AS [EstimateAmount], \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n  " +
                    extraWhere + " \r\n" +
                    "ORDER BY [JobCostJob], [JobCostExtra], [JobCostCode], [JobCostCategory], [QuoteItemDescription]";

                DataTable dt = new DataTable("Items");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                dt.Columns["Units"].ReadOnly = false;
                dt.Columns["UnitOfMeasure"].ReadOnly = false;
                dt.Columns["UnitPrice"].ReadOnly = false;
                dt.Columns["Amount"].ReadOnly = false;
                dt.Columns["Description"].ReadOnly = false;
                dt.Columns["VendorPartNumber"].ReadOnly = false;

                return dt;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "sql", sql);
            }
        }

        /// <summary>
        /// Details for the commitment view. It has the same key rules as zzQueryDetails but no
        /// Units column, so these rows can't be passed to UpdateItemData.
        /// </summary>
        private DataTable zzQueryCommitmentItemDetails(Int64 quoteId, Boolean combineItems, String rowKey)
        {
            String sql = "";
            try
            {

                List<String> columns = zzCommitmentItemGroupByColumns();

                String expr;
                if (combineItems)
                    expr = "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", columns).Replace("[UnitPrice]", "FORMAT([UnitPrice],'#0.0000')") + ")))";
                else
                    expr = "CONVERT(nvarchar(20),[ItemId])";

                String extraWhere = "";
                if (rowKey != "")
                    extraWhere = " AND " + expr + "=@RowKey";

                columns.Add(expr);

                sql = "SELECT \r\n  " +
                        "[QuoteId], \r\n  " +
                        "[QuoteItemId], \r\n  " +
                        "[ItemId], \r\n  " +
                        "[EstimateAmount], \r\n  " +
                        "[RowVersion], \r\n  " +
                        expr + " AS [_ROWKEY] \r\n" +
                    "FROM \r\n" +
                    "  [SecuredView].[QuoteItem] \r\n" +
                    "WHERE \r\n" +
                    "  [QuoteId]=" + quoteId.ToString() + " \r\n" +
                    "  " + extraWhere;

                DataTable dt = new DataTable("Details");
                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Transaction = mDatabase.CurrentTransaction;
                cmd.Parameters.AddWithValue("@RowKey", rowKey ?? "");

                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                };

                foreach (DataColumn col in dt.Columns)
                    col.ReadOnly = false;

                return dt;

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteId", quoteId, "combineItems", combineItems, "sql", sql);
            }
        }

        #endregion

        /// <summary>
        /// Saves each eligible item's unit price as this vendor's stored price for the given date
        /// range. A null date means that end of the range is open.
        /// </summary>
        public void StorePricing(Quote quote, DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                List<QuoteItem> quoteItems = mDatabase.QuoteItems.Query(Filter.Create("QuoteId", quote.QuoteId), "QuoteItemId");
                foreach (QuoteItem quoteItem in quoteItems)
                    zzStoreItemPricing(quote.VendorCompanyId, quoteItem, fromDate, toDate);

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "fromDate", fromDate, "toDate", toDate);
            }
        }

        /// <summary>
        /// Only priced items qualify: a null or zero unit price is skipped, and so are lump-sum and
        /// included items.
        /// </summary>
        private Boolean zzCanStorePricing(QuoteItem item)
        {
            if (item.UnitPrice == null) return false;
            if (item.UnitPrice.Value == 0) return false;
            if (item.IsLumpSum) return false;
            if (item.IsIncluded) return false;
            return true;
        }

        /// <summary>
        /// Maps the estimate item to a standard phase and standard item, creating them when
        /// missing. It then trims or removes the vendor's overlapping stored prices for the same
        /// item and unit of measure and writes one record for the new range.
        /// </summary>
        private void zzStoreItemPricing(Int64 vendorId, QuoteItem quoteItem, DateTime? fromDate, DateTime? toDate)
        {
            try
            {

                if (!zzCanStorePricing(quoteItem)) return;

                EstimateItem estItem = mDatabase.EstimateItems.Read(quoteItem.ItemId);
                EstimatePhase estPhase = mDatabase.EstimatePhases.Read(estItem.PhaseId);
                StandardPhase stdPhase = zzGetStandardPhase(estPhase);
                StandardItem stdItem = zzGetStandardItem(stdPhase.StandardPhaseId, estItem);

                List<VendorItem> vendorItems = mDatabase.VendorItems.Query(
                    Filter.Create("StandardItemId", stdItem.StandardItemId),
                    Filter.Create("VendorId", vendorId),
                    Filter.Create("VendorUnitOfMeasure", quoteItem.UnitOfMeasure)
                   ,"VendorItemId");

                VendorItem storedItem = null;

                // If an existing record has exactly the same range, it is passed back through
                // storedItem and reused instead of adding a new row. If several match, the last
                // one wins.
                foreach (VendorItem vendorItem in vendorItems)
                    zzUpdateExistingStoredPrice(vendorItem, quoteItem, fromDate, toDate, ref storedItem);

                if (storedItem == null) storedItem = new VendorItem();
                storedItem.VendorId = vendorId;
                storedItem.StandardItemId = stdItem.StandardItemId;
                storedItem.VendorDescription = quoteItem.VendorDescription;
                storedItem.VendorPartNumber = quoteItem.VendorPartNumber;
                storedItem.VendorUnitOfMeasure = quoteItem.UnitOfMeasure;
                storedItem.FromDate = fromDate;
                storedItem.ToDate = toDate;
                storedItem.UnitPrice = quoteItem.UnitPrice.Value;
                mDatabase.VendorItems.CreateOrUpdate(storedItem, true);

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "vendorId", vendorId);
            }
        }

        /// <summary>
        /// Fits an existing stored price around a new range, applying only the first case that
        /// matches. Comparisons with a null date are false. Example: existing Jan 1–Dec 31 and new
        /// Jul 1–open is cut to Jan 1–Jun 30. Existing Jan 1–Mar 31 and new Jul 1–Dec 31 matches no
        /// case and is left alone.
        /// </summary>
        private void zzUpdateExistingStoredPrice(VendorItem vendorItem, QuoteItem quoteItem, DateTime? fromDate, DateTime? toDate, ref VendorItem existingItem)
        {
            // Shortcut if the existing record exaclty matches the new data
            if (vendorItem.FromDate == fromDate && vendorItem.ToDate == toDate)
            {
                existingItem = vendorItem;
                return;
            }

            // Remove the existing record if it is being superceded completely by the new record
            if ((vendorItem.FromDate >= fromDate || !fromDate.HasValue) && (vendorItem.ToDate <= toDate || !toDate.HasValue))
            {
                mDatabase.VendorItems.Delete(vendorItem, confirm: false);
                return;
            }

            // Shorten the existing record if it partially overlaps the new record off the start
            if ((vendorItem.FromDate == null || vendorItem.FromDate < fromDate) && (vendorItem.ToDate == null || vendorItem.ToDate >= fromDate) && fromDate.HasValue)
            {
                vendorItem.ToDate = fromDate.Value.AddDays(-1);
                mDatabase.VendorItems.Update(vendorItem, true);
                return;
            }

            // Shorten the existing record if it partially overlaps the new record off the end
            if ((vendorItem.FromDate == null || vendorItem.FromDate <= toDate) && (vendorItem.ToDate == null || vendorItem.ToDate > toDate) && toDate.HasValue)
            {
                vendorItem.FromDate = toDate.Value.AddDays(1);
                mDatabase.VendorItems.Update(vendorItem, true);
                return;
            }
        }

        /// <summary>
        /// Finds the standard item by phase, trimmed item number and item type, and creates it when
        /// allowed. With createIfMissing set to false it can return null.
        /// </summary>
        private StandardItem zzGetStandardItem(Int64 stdPhaseId, EstimateItem estItem, Boolean createIfMissing = true)
        {
            StandardItem stdItem = mDatabase.StandardItems.Find(stdPhaseId, estItem.ItemNumber.Trim(), estItem.ItemType);

            if (stdItem == null && createIfMissing)
            {
                stdItem = new StandardItem();
                stdItem.StandardPhaseId = stdPhaseId;
                stdItem.ItemNumber = estItem.ItemNumber.Trim();
                stdItem.Description = estItem.Description.Trim();
                stdItem.ItemType = estItem.ItemType;
                mDatabase.StandardItems.Create(stdItem, true);
            }

            return stdItem;
        }

        /// <summary>
        /// Resolves the parent chain first, always creating missing parents, so a new phase can be
        /// linked to its parent's standard phase. Recursion goes as deep as the phase nesting. The
        /// lookup uses the trimmed phase code alone, so an existing phase is returned whatever its
        /// parent.
        /// </summary>
        private StandardPhase zzGetStandardPhase(EstimatePhase estPhase, Boolean createIfMissing = true)
        {
            StandardPhase parentStdPhase = null;
            if (estPhase.ParentPhaseId != null)
            {
                EstimatePhase estParentPhase = mDatabase.EstimatePhases.Read(estPhase.ParentPhaseId);
                parentStdPhase = zzGetStandardPhase(estParentPhase, createIfMissing: true);
            }

            StandardPhase stdPhase = mDatabase.StandardPhases.Find(estPhase.PhaseCode.Trim());

            if (stdPhase == null && createIfMissing)
            {
                stdPhase = new StandardPhase();
                stdPhase.PhaseCode = estPhase.PhaseCode.Trim();
                stdPhase.Description = estPhase.Description.Trim();
                if (parentStdPhase != null)
                    stdPhase.ParentPhaseId = parentStdPhase.StandardPhaseId;
                else
                    stdPhase.ParentPhaseId = null;
                mDatabase.StandardPhases.Create(stdPhase, true);
            }

            return stdPhase;
        }

        /// <summary>
        /// Fills quote items from the vendor's stored prices as of effectiveDate. Committed quotes
        /// are refused. For the group's selected quote, the user must confirm first, and a refusal
        /// ends the call with nothing changed.
        /// </summary>
        public void ApplyStoredPricing(Quote quote, DateTime effectiveDate, Boolean applyToAll)
        {
            try
            {
                if (quote.IsCommitted)
                    throw new DataValidationException("Cannot apply stored pricing to a quote that has already been committed.", "");

                QuoteGroup qg = mDatabase.QuoteGroups.Read(quote.QuoteGroupId);
                if ((qg.SelectedQuoteId ?? 0) == quote.QuoteId)
                {
                    if (OnConfirmingAction(quote, "This quote has already been selected.  Changing the pricing now will result in the quote being unselected.\r\n\r\nContinue?") == false)
                        return;
                }
                List<QuoteItem> quoteItems = mDatabase.QuoteItems.FullQuery(Filter.Create("QuoteId", quote.QuoteId), "QuoteItemId");
                foreach (QuoteItem quoteItem in quoteItems)
                    zzApplyStoredPrice(quote.VendorCompanyId, quoteItem, effectiveDate, applyToAll);

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "effectiveDate", effectiveDate, "applyToAll", applyToAll);
            }
        }

        private void zzApplyStoredPrice(Int64 vendorId, QuoteItem quoteItem, DateTime effectiveDate, Boolean applyToAll)
        {
            try
            {

                // Only zero-priced items are filled unless applyToAll is set. A null UnitPrice
                // counts as not equal to 0 here, so items with no price are skipped too unless
                // applyToAll is set.
                if (quoteItem.UnitPrice != 0 && !applyToAll) return;

                EstimateItem estItem = mDatabase.EstimateItems.Read(quoteItem.ItemId);
                EstimatePhase estPhase = mDatabase.EstimatePhases.Read(estItem.PhaseId);
                StandardPhase stdPhase = zzGetStandardPhase(estPhase, createIfMissing: true);
                if (stdPhase == null) return;
                StandardItem stdItem = zzGetStandardItem(stdPhase.StandardPhaseId, estItem, createIfMissing: true);
                VendorItem vendorItem = mDatabase.VendorItems.GetPrice(vendorId, stdItem.StandardItemId, quoteItem.UnitOfMeasure, effectiveDate);
                if (vendorItem == null) return;

                quoteItem.UnitPrice = vendorItem.UnitPrice;
                // Example: 12 units at 4.50 gives 54. Estimate units are used when the item has
                // none, and the amount is null when both are null.
                quoteItem.Amount = (quoteItem.Units ?? quoteItem.EstimateUnits) * vendorItem.UnitPrice;
                quoteItem.VendorDescription = vendorItem.VendorDescription;
                quoteItem.VendorPartNumber = vendorItem.VendorPartNumber;
                quoteItem.UnitOfMeasure = vendorItem.VendorUnitOfMeasure;
                quoteItem.IsLumpSum = false;
                // IsNew is set from the id just before CreateOrUpdate, so items with no id yet are
                // treated as new.
                quoteItem.IsNew = (quoteItem.QuoteItemId == 0);
                mDatabase.QuoteItems.CreateOrUpdate(quoteItem, true);

            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "vendorId", vendorId, "effectiveDate", effectiveDate, "applyToAll", applyToAll);
            }
        }

        /// <summary>
        /// A quote is complete when every item that is not included is priced. Lump-sum items need
        /// a non-zero Amount, and the others need a non-zero UnitPrice, with null counting as 0. A
        /// quote with no items is complete.
        /// </summary>
        public Boolean IsQuoteComplete(Int64 quoteId)
        {
            List<QuoteItem> quoteItems = mDatabase.QuoteItems.FullQuery(Filter.Create("QuoteId", quoteId), "ItemId");
            foreach (QuoteItem quoteItem in quoteItems)
            {
                if (!quoteItem.IsIncluded)
                {
                    if (quoteItem.IsLumpSum)
                    {
                        if (quoteItem.Amount == 0) return false;
                    }
                    else
                    {
                        if ((quoteItem.UnitPrice ?? 0) == 0) return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Clears the commitment fields through base.Update, since Update would refuse a committed
        /// quote.
        /// </summary>
        public void Uncommit(Quote quote)
        {
            try
            {
                quote.CommitmentDate = null;
                quote.CommitmentNumber = null;
                quote.IsCommitted = false;
                base.Update(quote, true);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        public EmailAddress GetEmailAddress(Quote quote)
        {
            // Uses the vendor company and contact on the quote to get the email address.
            return mDatabase.Companies.GetEmailAddress(quote.VendorCompanyId, quote.VendorContactId);
        }

        public String GetEmailAddressStr(Quote quote)
        {
            // The same address as GetEmailAddress, turned into a string by the common email
            // helper.
            return BrineTia.Common.Email.EmailToString(GetEmailAddress(quote));
        }

    }
}
