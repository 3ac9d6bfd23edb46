/*
 * Looks up, lists, deletes and renumbers estimates in the Database handed to the base controller.
 * Find and Query build Filter arrays keyed on the package id and pass them to the base class.
 * DeleteChildren, an override of the base controller, removes the estimate's items and then walks
 * its phase tree from the top down, deleting each phase's descendants before the phase itself.
 * ChangeJobNumber saves the estimate first and then copies the number onto each of its items. Each
 * multi-step method sends a failure to Logging.LogException and throws what that call returns.
 */
using System;
using System.Collections.Generic;
using BrineTia.BuyOut.Core.Data;
using BrineTia.Common;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    /// Estimates belong to a buy-out package; EstimatingId holds the id from the estimating system.
    /// </summary>
    public class EstimateController : ControllerBase<Estimate>
    {
        // ========================================================================================
        public EstimateController(Database db) : base(db) { }
        // ----------------------------------------------------------------------------------------
        public Estimate Find(long buyOutPackageId, string sourceEstimateId)
        { 
            // Both filters must match, so the same estimating-system id under another package is
            // not returned; what happens when no row or several rows match is decided by the base
            // Find.
            return Find(new Filter[] 
            { 
                new Filter("BuyOutPackageId", buyOutPackageId), 
                new Filter("EstimatingId", sourceEstimateId) 
            });
        }
        // ----------------------------------------------------------------------------------------
        public List<Estimate> Query(long buyOutPackageId)
        {
            // The package id is the only filter, so every estimate of that package comes back;
            // "Name" is passed through as the base Query's second argument.
            return Query(new Filter[]
            {
                new Filter("BuyOutPackageId", buyOutPackageId),
            }, "Name");
        }
        // ----------------------------------------------------------------------------------------
        public override void ValidateDeletion(Estimate model)
        {
        }
        // ----------------------------------------------------------------------------------------
        protected override bool ConfirmDeletion(Estimate model)
        {
            return base.ConfirmDeletion(model);
        }
        // ----------------------------------------------------------------------------------------
        protected override void DeleteChildren(Estimate model)
        {
            try
            {
                // Items are deleted before phases, soft-deleted ones included.
                List<EstimateItem> items = mDatabase.EstimateItems.Query(model.EstimateId, false);

                // Each item is deleted on its own with false as the second argument, the same flag
                // used when the phases are deleted below.
                foreach (EstimateItem item in items)
                    mDatabase.EstimateItems.Delete(item, false);

                // A null parent starts at the top-level phases.
                zzDeleteEstimatePhases(model, null);
            }
            catch (Exception exc)
            {
                throw Logging.LogException(exc);
            }
        }
        // ----------------------------------------------------------------------------------------
        private void zzDeleteEstimatePhases(Estimate estimate, long? parentPhaseId)
        {
            try
            {
                // Only phases whose parent is parentPhaseId are returned, so each call handles
                // exactly one level of the tree.
                List<EstimatePhase> phases = mDatabase.EstimatePhases.Query(estimate.EstimateId, parentPhaseId);
                foreach (EstimatePhase phase in phases)
                {
                    // Recursing before the Delete removes a phase's descendants first; for phase A
                    // with child B, the call for A finds B, the call for B finds nothing, B is
                    // deleted, then A.
                    zzDeleteEstimatePhases(estimate, phase.PhaseId);
                    mDatabase.EstimatePhases.Delete(phase, false);
                }
            }
            catch (Exception exc)
            {
                throw Logging.LogException(exc);
            }
        }
        // ----------------------------------------------------------------------------------------
        public void ChangeJobNumber(Estimate est, string jobNumber)
        {

            try
            {

                // The estimate is saved first; if an item update then fails, the estimate keeps
                // the new number while some items keep the old one.
                est.JobNumber = jobNumber;
                Update(est, true);

                // Update BuyOutItems
                List<EstimateItem> items = mDatabase.EstimateItems.Query(est.ID, true); 

                // Every returned item gets the new number in JobCostJob and is saved separately,
                // so there is one update per item.
                foreach (EstimateItem item in items)
                {
                    item.JobCostJob = jobNumber;
                    mDatabase.EstimateItems.Update(item, true);
                }


            }
            catch (Exception e)
            {
                // The new job number goes into the log entry, so a failed change can be traced to
                // the value being applied.
                throw Logging.LogException(e, "jobNumber", jobNumber);
            }

        }
        // -----------------------------------------------------------------------------
    }
}
