using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// One quote group assignment selector per item type, loaded from the general settings'
    /// &lt;ItemType&gt;QuoteGroupAssignment and saved back on OK, so the next import groups by them.
    /// </summary>
    public class frmQuoteGroupAssignment : DialogBase
    {
        private GeneralSettings mSettings;
        private readonly Dictionary<EstimateItemTypeEnum, QuoteGroupAssignmentSelector> mSelectors = new Dictionary<EstimateItemTypeEnum, QuoteGroupAssignmentSelector>();

        public frmQuoteGroupAssignment()
        {
            Name = "frmQuoteGroupAssignment";
            Text = "Quote Group Assignment";
            ClientSize = new Size(700, ClientSize.Height);
            foreach (EstimateItemTypeEnum type in frmImportEstimate.ItemTypes)
                mSelectors[type] = EntryFields.Add(this, "sel" + type, type.ToString(), new QuoteGroupAssignmentSelector(), mSelectors.Count);
        }

        private static Database Db { get { return Program.BuyOutApp.CurrentDatabase; } }

        protected override void zzCopyDataToUI()
        {
            mSettings = Db.GeneralSettings.Read();
            foreach (var selector in mSelectors)
                selector.Value.Values = (string)zzProperty(selector.Key).GetValue(mSettings);
        }

        protected override bool zzIsValid()
        {
            return true;
        }

        protected override void zzCopyUIToData()
        {
            foreach (var selector in mSelectors)
                zzProperty(selector.Key).SetValue(mSettings, selector.Value.Values);
            Db.GeneralSettings.CreateOrUpdate(mSettings);
        }

        /// <summary>
        /// The general settings' assignment of an item type, e.g. MaterialQuoteGroupAssignment.
        /// </summary>
        private static System.Reflection.PropertyInfo zzProperty(EstimateItemTypeEnum type)
        {
            return typeof(GeneralSettings).GetProperty(type + "QuoteGroupAssignment");
        }
    }
}
