using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.PlugIns;

namespace BrineTia.BuyOut.PlugIns
{
    /// <summary>
    /// The operations plug-in for users with no accounting system. It holds no commitments, jobs,
    /// companies or tax groups of its own: BuyOut's own data serves for those. A commitment is
    /// numbered from the settings and written as a file, rendered through the XSL output template,
    /// into the output folder.
    /// </summary>
    public class NoOperationsSystem : OperationsPlugInBase
    {
        /// <summary>
        /// The default output template, shipped beside the plug-in's assembly.
        /// </summary>
        public const string DefaultTemplateFile = "NoOperationsSystem.xsl";

        /// <summary>
        /// Characters a commitment Id cannot hold, since it names the commitment's output file.
        /// </summary>
        private static readonly char[] mInvalidIdChars = "\\/:*?\"<>|".ToCharArray();

        public NoOperationsSystem() {}

        public override string TypeGUID { get { return "B0C21D3F-515A-4D27-9461-D2C03D2D0B98"; } }

        public override string Name { get { return "No Operations System"; } }

        public override bool RequiresDatabase { get { return false; } }

        #region Settings

        public override bool SystemAssignedCommitmentIds
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(Settings.DocumentElement, "SystemAssignedCommitmentIds", "false")); }
            set { XMLHelper.SetElementText(Settings.DocumentElement, "SystemAssignedCommitmentIds", value.ToString()); }
        }

        /// <summary>
        /// The folder commitment files are written to; blank writes none.
        /// </summary>
        public string OutputFolder
        {
            get { return XMLHelper.GetElementText(Settings.DocumentElement, "OutputFolder", ""); }
            set { XMLHelper.SetElementText(Settings.DocumentElement, "OutputFolder", value ?? ""); }
        }

        /// <summary>
        /// The XSL file each commitment is rendered through; blank renders through the shipped
        /// template.
        /// </summary>
        public string OutputTemplate
        {
            get { return XMLHelper.GetElementText(Settings.DocumentElement, "OutputTemplate", ""); }
            set { XMLHelper.SetElementText(Settings.DocumentElement, "OutputTemplate", value ?? ""); }
        }

        public static string DefaultOutputTemplate
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(NoOperationsSystem).Assembly.Location), DefaultTemplateFile); }
        }

        // The options wrap elements of Settings, which the host may reload, so they are not cached.
        public CommitmentOptions SubcontractOptions
        {
            get { return new CommitmentOptions(XMLHelper.GetElement(Settings.DocumentElement, "SubcontractOptions", "")); }
        }

        public CommitmentOptions PurchaseOrderOptions
        {
            get { return new CommitmentOptions(XMLHelper.GetElement(Settings.DocumentElement, "PurchaseOrderOptions", "")); }
        }

        /// <summary>
        /// No system holds jobs here, so there is no example job to show.
        /// </summary>
        public string GetExampleJob()
        {
            return "";
        }

        #endregion

        #region Connection

        public override void OpenDatabase(ref bool cancel) {}

        public override void CloseDatabase() {}

        #endregion

        #region Companies, jobs and tax groups (BuyOut's own: none listed here)

        public override DataSet QueryCompany(string companyId)
        {
            DataSet data = new DataSet();
            data.Tables.Add(zzEmptyCompanies());
            data.Tables.Add(ExternalSchema.CompanyAddressTable).Columns.Add(ExternalSchema.CompanyAddress.SourceId);
            data.Tables.Add(ExternalSchema.CompanyContactTable).Columns.Add(ExternalSchema.CompanyContact.SourceId);
            return data;
        }

        public override DataSet QueryVendor(string companyId)
        {
            return QueryCompany(companyId);
        }

        public override DataTable QueryVendors()
        {
            return zzEmptyCompanies();
        }

        public override DataTable QueryCustomers()
        {
            return zzEmptyCompanies();
        }

        /// <summary>
        /// Job numbers are BuyOut's own, so every one is accepted.
        /// </summary>
        public override bool JobExists(string jobNumber)
        {
            return true;
        }

        public override string QueryJobName(string jobNumber)
        {
            return "";
        }

        public override DataSet QueryJob(string jobNumber)
        {
            DataSet data = new DataSet();
            foreach (string table in new[] { ExternalSchema.JobTable, ExternalSchema.JobExtraTable, ExternalSchema.JobCostCodeTable,
                                             ExternalSchema.JobCategoryTable, ExternalSchema.JobStandardCostCodeTable, ExternalSchema.JobStandardCategoryTable })
                data.Tables.Add(table);
            return data;
        }

        /// <summary>
        /// Tax groups are BuyOut's own, so every one is accepted.
        /// </summary>
        public override bool IsValidTaxGroup(string taxGroup)
        {
            return true;
        }

        public override DataTable QueryTaxGroup(string taxGroup)
        {
            return QueryTaxGroups();
        }

        public override DataTable QueryTaxGroups()
        {
            DataTable table = new DataTable("TaxGroup");
            table.Columns.Add(ExternalSchema.TaxGroup.Description);
            table.Columns.Add(ExternalSchema.TaxGroup.Rate, typeof(double));
            return table;
        }

        public override string QueryTaxGroupName(string taxGroup)
        {
            return "";
        }

        public override string RetrieveTaxGroup(string job, string extra, string costCode, string category, string vendorCompanyId)
        {
            return "";
        }

        private DataTable zzEmptyCompanies()
        {
            DataTable table = new DataTable(ExternalSchema.CompanyTable);
            table.Columns.Add(ExternalSchema.Company.SourceId);
            table.Columns.Add(ExternalSchema.Company.Name);
            return table;
        }

        #endregion

        #region Commitments

        /// <summary>
        /// True when the output folder holds a file named after the commitment, whatever its
        /// extension.
        /// </summary>
        public override bool CommitmentExists(string commitmentId, CommitmentTypeEnum commitmentType)
        {
            if (Utility.IsBlank(OutputFolder) || !Directory.Exists(OutputFolder)) return false;
            return Directory.GetFiles(OutputFolder, commitmentId + ".*").Length > 0;
        }

        public override void ValidateCommitmentId(string commitmentId, CommitmentTypeEnum commitmentType)
        {
            if ((commitmentId ?? "").IndexOfAny(mInvalidIdChars) >= 0)
                throw new DataValidationException("A commitment Id cannot hold any of the characters \\ / : * ? \" < > |.", "CommitmentNumber");
        }

        /// <summary>
        /// Numbers each commitment (Prefix and NextNumber padded to DigitsInSequence when the ids
        /// are system assigned and not assigned by the destination; else the Id it carries), writes
        /// it through the output template into the output folder, and saves the advanced numbers.
        /// </summary>
        public override void CreateCommitments(DataSet commitmentData, out List<string> informationMessages)
        {
            informationMessages = new List<string>();
            bool numbered = false;
            XslCompiledTransform template = null;

            foreach (DataRow commitment in commitmentData.Tables[ExternalSchema.CommitmentTable].Rows)
            {
                CommitmentTypeEnum commitmentType = SafeCast.ToEnum<CommitmentTypeEnum>(commitment[ExternalSchema.Commitment.CommitmentType]);
                CommitmentOptions options = (commitmentType == CommitmentTypeEnum.Subcontract ? SubcontractOptions : PurchaseOrderOptions);
                string commitmentId = SafeCast.ToString(commitment[ExternalSchema.Commitment.CommitmentID], "");

                try
                {
                    bool assign = SystemAssignedCommitmentIds && !options.AssignedByDestination;
                    if (assign) commitmentId = options.Prefix + options.NextNumber.ToString(new string('0', options.DigitsInSequence));

                    if (Utility.IsBlank(commitmentId))
                        throw new DataValidationException("No commitment Id was entered.", "CommitmentID");
                    ValidateCommitmentId(commitmentId, commitmentType);
                    if (CommitmentExists(commitmentId, commitmentType))
                        throw new DataValidationException("Commitment " + commitmentId + " already exists.", "CommitmentID");

                    commitment[ExternalSchema.Commitment.CommitmentID] = commitmentId;

                    if (!Utility.IsBlank(OutputFolder))
                    {
                        if (template == null) template = zzLoadTemplate();
                        File.WriteAllText(Path.Combine(OutputFolder, commitmentId + zzExtension(template)), XMLHelper.Transform(zzCommitmentXml(commitment), template));
                    }

                    if (assign)
                    {
                        options.NextNumber = options.NextNumber + 1;
                        numbered = true;
                    }

                    commitment[ExternalSchema.Commitment.SuccessfullyCreated] = true;
                    commitment[ExternalSchema.Commitment.ErrorMessage] = "";
                    informationMessages.Add((commitmentType == CommitmentTypeEnum.Subcontract ? "Subcontract " : "Purchase order ") + commitmentId + " created.");
                }
                catch (Exception e)
                {
                    // One failed commitment is reported on its row and does not stop the others.
                    commitment[ExternalSchema.Commitment.SuccessfullyCreated] = false;
                    commitment[ExternalSchema.Commitment.ErrorMessage] = e.Message;
                    Logging.LogException(e, "commitmentId", commitmentId, "commitmentType", commitmentType);
                }
            }

            // The advanced numbers travel back to the host's saved settings.
            if (numbered) UpdateSettings();
        }

        private XslCompiledTransform zzLoadTemplate()
        {
            string file = Utility.IsBlank(OutputTemplate) ? DefaultOutputTemplate : OutputTemplate;
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(file);
            return xslt;
        }

        private static string zzExtension(XslCompiledTransform template)
        {
            switch (template.OutputSettings.OutputMethod)
            {
                case XmlOutputMethod.Text: return ".txt";
                case XmlOutputMethod.Html: return ".html";
                default: return ".xml";
            }
        }

        /// <summary>
        /// The commitment as &lt;Commitment&gt; with one element per column, and one
        /// &lt;CommitmentItem&gt; per item row. Working columns (starting with "_") are left out.
        /// </summary>
        private static XmlDocument zzCommitmentXml(DataRow commitment)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<" + ExternalSchema.CommitmentTable + "/>");
            zzAddColumns(doc.DocumentElement, commitment);
            foreach (DataRow item in commitment.GetChildRows(ExternalSchema.Commitment.QuoteId))
                zzAddColumns(XMLHelper.AddElement(doc.DocumentElement, ExternalSchema.CommitmentItemTable), item);
            return doc;
        }

        private static void zzAddColumns(XmlElement parent, DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.ColumnName.StartsWith("_")) continue;
                object value = row[column];
                string text;
                if (value is DateTime) text = ((DateTime)value).ToString("yyyy-MM-dd");
                else if (value is IFormattable) text = ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
                else text = SafeCast.ToString(value, "");
                XMLHelper.AddElement(parent, column.ColumnName, text);
            }
        }

        #endregion
    }
}
