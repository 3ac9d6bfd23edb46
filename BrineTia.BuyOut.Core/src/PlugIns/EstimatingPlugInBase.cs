using System.Collections.Generic;
using System.Data;

using BrineTia.Common;

namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// An estimating system estimates are imported from. The data sets it returns use the table
    /// and column names of Data.ExternalSchema.
    /// </summary>
    public abstract class EstimatingPlugInBase : PlugInBase
    {
        public abstract void OpenDatabase();

        /// <summary>
        /// Returns the tables Estimate, EstimatePhase, EstimateItem, Company, CompanyAddress and
        /// CompanyContact for one estimate, holding the item types asked for.
        /// </summary>
        public abstract DataSet QueryEstimate(string estimateId, bool includeLabor, bool includeMaterial, bool includeSubcontract,
                                              bool includeEquipment, bool includeOther, string extraWBSField, string extraWBSValue);

        public abstract string QueryEstimateJobNumber(string estimateId);

        public abstract List<KeyedTextItem<string>> QueryWbsFields(string estimateId);

        public abstract List<string> QueryWbsValues(string estimateId, string wbsField);
    }
}
