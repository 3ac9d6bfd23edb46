/*
 * Finds one company address by company id plus the address's id in the Estimating or Operations
 * system; the source type picks which id column is matched, and any other source type returns
 * null.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class CompanyAddressController : ControllerBase<CompanyAddress>
    {
        public CompanyAddressController(Database db) : base(db) { }

        public CompanyAddress Find(SourceTypeEnum sourceType, long companyId, string sourceId)
        {
            switch (sourceType)
            {
                case SourceTypeEnum.Estimating: return Find(new Filter("CompanyId", companyId), new Filter("EstimatingId", sourceId));
                case SourceTypeEnum.Operations: return Find(new Filter("CompanyId", companyId), new Filter("OperationsId", sourceId));
            }
            return null;
        }

    }
}
