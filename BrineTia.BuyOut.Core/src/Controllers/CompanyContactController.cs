/*
 * Looks up company contacts. Find gets a single contact by company id plus its Estimating or
 * Operations id, and returns null for other source types; Query lists all contacts of one company.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.Diagnostics;
using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class CompanyContactController : ControllerBase<CompanyContact>
    {
        public CompanyContactController(Database db) : base(db) { }

        public CompanyContact Find(SourceTypeEnum sourceType, long companyId, string sourceId)
        {
            switch (sourceType)
            {
                case SourceTypeEnum.Estimating: return Find(new Filter("CompanyId", companyId), new Filter("EstimatingId", sourceId));
                case SourceTypeEnum.Operations: return Find(new Filter("CompanyId", companyId), new Filter("OperationsId", sourceId));
            }
            return null;
        }

        public List<CompanyContact> Query(long companyId)
        {
            // The list is ordered by the Name column.
            return Query(new Filter("CompanyId", companyId), "Name");
        }

    }
}
