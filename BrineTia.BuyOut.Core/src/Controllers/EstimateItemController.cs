/*
 * Data access for estimate items, narrowing queries with Filter arrays. Most queries add
 * IsDeleted=false, directly or through the overridden Query(filters, orderBy), so soft-deleted
 * items stay hidden unless a caller passes excludeDeleted=false. Text codes are mapped to item
 * type and rounding enums. Deleting an item removes its quote items, then clears sent, received
 * and commitment data on each affected quote and the selected quote on each affected group.
 */
using BrineTia.BuyOut.Core.Data;
using System;
using System.Collections.Generic;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Controllers
{
    // ========================================================================================
    public class EstimateItemController : ControllerBase<EstimateItem>
    {
        // ========================================================================================
        public EstimateItemController(Database db) : base(db) { }
        // ----------------------------------------------------------------------------------------
        public EstimateItem Find(long estimateId, string sourceItemId)
        {
            EstimateItem result =  Find(new Filter[] 
            { 
                new Filter("EstimateId", estimateId), 
                new Filter("EstimatingId", sourceItemId) 
            });

            return result;
        }
        // ----------------------------------------------------------------------------------------
        public EstimateItemTypeEnum ToEstimateItemType(string typeCode)
        {
            // Only the first character after trimming counts, case-insensitively: "material" gives
            // Material, "x" gives Other. An empty or all-blank code makes Substring throw.
            switch (typeCode.Trim().Substring(0, 1).ToUpper())
            {
                case "L":
                    return EstimateItemTypeEnum.Labor;

                case "M":
                    return EstimateItemTypeEnum.Material;

                case "S":
                    return EstimateItemTypeEnum.Subcontract;

                case "E":
                    return EstimateItemTypeEnum.Equipment;

                default:
                    return EstimateItemTypeEnum.Other;
            }
        }
        // ----------------------------------------------------------------------------------------
        public RoundDirectionEnum ToRoundDirection(string roundCode)
        {
            // Unlike ToEstimateItemType, the whole trimmed code must match, so "Up" gives None
            // rather than RoundUp.
            switch (roundCode.ToUpper().Trim())
            {
                case "U":
                    return RoundDirectionEnum.RoundUp;

                case "D":
                    return RoundDirectionEnum.RoundDown;

                case "C":
                    return RoundDirectionEnum.Closest;

                default:
                    return RoundDirectionEnum.None;
            }
        }
        // ----------------------------------------------------------------------------------------
        public long Count(long quoteGruopId)
        {
            return Count(new Filter[] 
            { 
                new Filter("QuoteGroupId", quoteGruopId), 
            });
        }
        // ----------------------------------------------------------------------------------------
        public override List<EstimateItem> Query()
        {
            // Calls the base directly so IsDeleted=false appears once, ordered by ItemId.
            return base.Query(new Filter[]
            {
                new Filter("IsDeleted", false)
            }, "ItemId");
        }
        // ----------------------------------------------------------------------------------------
        public override List<EstimateItem> Query(Filter[] filters, string orderBy)
        {
            // Copies the caller's filters into an array one slot longer and puts IsDeleted=false
            // in the last slot; two filters in give three out, and the caller's array is left
            // unchanged.
            Filter[] allFilters = new Filter[filters.Length + 1];
            filters.CopyTo(allFilters, 0);
            allFilters[filters.Length] = new Filter("IsDeleted", false);
            return base.Query(allFilters, orderBy);
        }
        // ----------------------------------------------------------------------------------------
        public List<EstimateItem> Query(long estimateId, bool excludeDeleted=true)
        {
            Filter[] filters;

            if (excludeDeleted)
                filters = new Filter[]{
                    new Filter("EstimateId", estimateId),
                    new Filter("IsDeleted", false)
                };
            else
                filters = new Filter[] {
                    new Filter("EstimateId", estimateId),
                };

            // Goes to base.Query, bypassing the override, so excludeDeleted=false really returns
            // deleted items too.
            return base.Query(filters, "ItemId");
        }
        // ----------------------------------------------------------------------------------------
        public List<EstimateItem> Query(long quoteGroupId)
        {
            // A call with one long argument binds here rather than to Query(estimateId,
            // excludeDeleted), because C# prefers the overload that needs no default filled in.
            // This call reaches the override, which appends IsDeleted=false.
            return Query(new Filter[] 
            { 
                new Filter("QuoteGroupId", quoteGroupId) 
            }
            , "ItemId");
        }
        // ----------------------------------------------------------------------------------------
        protected override void DeleteChildren(EstimateItem model)
        {
            try
            {
                // Find all quote items associated with this item and delete them
                Dictionary<long, long> quotes = new Dictionary<long, long>();
                List<QuoteItem> quoteItems = mDatabase.QuoteItems.Query(model.ItemId);
                foreach (QuoteItem quoteItem in quoteItems)
                {
                    // The dictionary serves as a set of quote IDs, so a quote holding several of
                    // this item's quote items is read and reset once.
                    if (!quotes.ContainsKey(quoteItem.QuoteId))
                        quotes.Add(quoteItem.QuoteId, quoteItem.QuoteId);

                    // Each quote item is deleted as it is visited; the gathered quote IDs let the
                    // later passes find what changed.
                    mDatabase.QuoteItems.Delete(quoteItem, false);
                }

                // Mark quotes as unsent, reset group.selected, etc
                Dictionary<long, long> groupsToCheck = new Dictionary<long, long>();
                foreach (KeyValuePair<long, long> pair in quotes)
                {
                    Quote quote = mDatabase.Quotes.Read(pair.Value);
                    if (!groupsToCheck.ContainsKey(quote.QuoteGroupId))
                        groupsToCheck.Add(quote.QuoteGroupId, quote.QuoteGroupId);
                    // Only quotes with any of the three values set are written, avoiding needless
                    // updates.
                    if (quote.DateReceived != null || quote.DateSent != null || quote.CommitmentNumber != null)
                    {
                        quote.DateReceived = null;
                        quote.DateSent = null;
                        quote.CommitmentNumber = null;
                        mDatabase.Quotes.Update(quote, true);
                    }
                }
                // Every group that held one of the affected quotes loses its selected quote, even
                // if the selection was a different quote in that group.
                foreach (KeyValuePair<long, long> pair in groupsToCheck)
                {
                    QuoteGroup group = mDatabase.QuoteGroups.Read(pair.Value);
                    if (group.SelectedQuoteId != null)
                    {
                        group.SelectedQuoteId = null;
                        mDatabase.QuoteGroups.Update(group, true);
                    }
                }
            }
            catch (Exception exc)
            {
                // A failure anywhere in the cascade is logged and rethrown; steps already done are
                // not undone here.
                throw Logging.LogException(exc);
            }
        }
    }
}
