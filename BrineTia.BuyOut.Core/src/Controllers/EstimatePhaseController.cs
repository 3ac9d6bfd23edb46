/*
 * Data access for estimate phases, which form a tree through ParentPhaseId within one estimate.
 * Phases are fetched a level at a time ordered by PhaseCode, and GetPhaseTree fills ChildPhases
 * recursively. GetPhaseId looks a phase up by code with a direct SQL query, and Validate uses it
 * to reject duplicate codes on new phases.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class EstimatePhaseController : ControllerBase<EstimatePhase>
    {
        // ========================================================================================
        public EstimatePhaseController(Database db) : base(db) { }
        // ----------------------------------------------------------------------------------------
        public List<EstimatePhase> Query(long estimateId, long? parentPhaseId)
        {
            return Query(new Filter[]{
                new Filter("EstimateId", estimateId),
                new Filter("ParentPhaseId", parentPhaseId),
            }, "PhaseCode");
        }
        // ----------------------------------------------------------------------------------------
        public EstimatePhase Find(long estimateId, string sourcePhaseId)
        {
            return Find(new Filter[] 
            { 
                new Filter("EstimateId", estimateId), 
                new Filter("EstimatingId", sourcePhaseId) 
            });
        }
        // ----------------------------------------------------------------------------------------
        public long GetPhaseId(long estimateId, string phaseCode)
        {
            string sql = "";
            try
            {
                // The code is matched trimmed and upper-cased on both sides, so " ab " finds a
                // stored "AB"; estimateId is a long and is concatenated, while the code goes in as
                // a parameter.
                sql = "SELECT [PhaseId] FROM " + mTableSchema.QualifiedName() + " WHERE [EstimateId]=" + estimateId.ToString() 
                    + " AND UPPER(LTRIM(RTRIM([PhaseCode])))=@PhaseCode";

                SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
                cmd.Parameters.AddWithValue("@PhaseCode", phaseCode.Trim().ToUpper());
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    if (r.Read())
                        return Convert.ToInt64(r["PhaseId"]);

                    // 0 means no match; Validate relies on that, so a real PhaseId of 0 would read
                    // as absent.
                    return 0;
                }
            }
            catch (Exception exc)
            {
                // sql is declared before the try so the failing statement text can be logged along
                // with the arguments.
                throw Logging.LogException(exc, "estimateId", estimateId, "phaseCode", phaseCode, "sql", sql);
            }
        }
        // ----------------------------------------------------------------------------------------
        public List<EstimatePhase> GetPhaseTree(long estimateId)
        {
            List<EstimatePhase> topLevelPhases = Query(estimateId, null);
            // Runs one query per phase, depth first, so the cost grows with the number of phases.
            zzGetChildPhases(estimateId, topLevelPhases);
            return topLevelPhases;
        }
        // ----------------------------------------------------------------------------------------
        private void zzGetChildPhases(long estimateId, List<EstimatePhase> list)
        {
            foreach(EstimatePhase phase in list)
            {
                phase.ChildPhases = Query(estimateId, phase.PhaseId);
                zzGetChildPhases(estimateId, phase.ChildPhases);
            }
        }
        // ----------------------------------------------------------------------------------------
        public override void Validate(EstimatePhase model, bool isNew)
        {
            Estimate est = mDatabase.Estimates.SafeRead(model.EstimateId);
            if (est == null)
                throw new DataValidationException("Estimate not found.", "EstimateId");

            if (isNew)
            {
                // The duplicate-code check runs only for new phases; an update that changes
                // PhaseCode is not checked against other phases.
                if(GetPhaseId(model.EstimateId, model.PhaseCode) != 0)
                    throw new DataValidationException("Phase Code already exists for this estimate.", "PhaseCode");
            }

            if (model.ParentPhaseId != null)
            {
                // A parent ID pointing to no phase is rejected; whether the parent belongs to the
                // same estimate is not checked.
                if (SafeRead(model.ParentPhaseId) == null)
                    throw new DataValidationException("Parent phase not found.", "ParentPhaseId");
            }
        }
        // ----------------------------------------------------------------------------------------
    }
}
