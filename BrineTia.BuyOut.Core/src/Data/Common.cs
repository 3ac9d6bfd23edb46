/*
 * Defines the table and column names for data exchanged with external software, and builds the
 * empty two-table data set that carries commitments. The names sit in one nested class per table.
 * Each non-static class also holds a Fields subclass, so the same constants can be reached one
 * level deeper. CreateEmptyDataSet builds a header table and a line table from these names and
 * joins them with a relation on the quote id. Because that relation adds constraints, header rows
 * must exist before the lines that point at them. Nothing here holds state, and each call returns
 * a new, empty set.
 */
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using System;
using System.ComponentModel;
using System.Data;

namespace BrineTia.BuyOut.Core.Data
{
    
    /// <summary>
    ///      Provides table and column names for data exchanged with external
    ///      software.
    /// </summary>

    public static class ExternalSchema
    {
        /// <summary>
        /// These are const fields, so their values are copied into every calling assembly at
        /// compile time; after changing one, rebuild the callers or they keep the old name. Each
        /// table value is the constant's name with the Table suffix dropped, so EstimatePhaseTable
        /// is "EstimatePhase".
        /// </summary>
        public const string EstimateTable = "Estimate";
        public const string EstimatePhaseTable = "EstimatePhase";
        public const string EstimateItemTable = "EstimateItem";
        public const string CompanyTable = "Company";
        public const string CompanyAddressTable = "CompanyAddress";
        public const string CompanyContactTable = "CompanyContact";
        public const string JobTable = "Job";
        public const string JobExtraTable = "JobExtra";
        public const string JobCostCodeTable = "JobCostCode";
        public const string JobCategoryTable = "JobCategory";
        public const string JobStandardCostCodeTable = "JobStandardCostCode";
        public const string JobStandardCategoryTable = "JobStandardCategory";
        public const string CommitmentTable = "Commitment";
        public const string CommitmentItemTable = "CommitmentItem";

        /// <summary>
        /// Header columns for one commitment. Apart from the three underscore names, each value
        /// equals its constant's name, so Commitment.ToZIPCode is "ToZIPCode". The class is static,
        /// so unlike Company and the other plain classes further down it has no Fields subclass.
        /// </summary>
        public static class Commitment {
            public const string CommitmentID = "CommitmentID";
            public const string CommitmentType = "CommitmentType";
            public const string Description = "Description";
            public const string Vendor = "Vendor";
            public const string Date = "Date";
            public const string RetainagePercent = "RetainagePercent";
            /// <summary>
            /// The lower-case "to" is part of the stored name, so any literal reference must spell
            /// it exactly this way.
            /// </summary>
            public const string CommittedtoJC = "CommittedtoJC";
            public const string ToAddress1 = "ToAddress1";
            public const string ToAddress2 = "ToAddress2";
            public const string ToCity = "ToCity";
            public const string ToState = "ToState";
            public const string ToZIPCode = "ToZIPCode";
            public const string ShipToAddress1 = "ShipToAddress1";
            public const string ShipToAddress2 = "ShipToAddress2";
            public const string ShipToCity = "ShipToCity";
            public const string ShipToState = "ShipToState";
            public const string ShipToZIPCode = "ShipToZIPCode";
            /// <summary>
            /// Names starting with an underscore mark the header's working columns: the quote link
            /// and the result of creating the commitment outside.
            /// </summary>
            public const string QuoteId = "_QuoteId";
            /// <summary>
            /// Nothing in CreateEmptyDataSet fills these two columns. No default value is set, so
            /// every new row starts with DBNull in both until the caller writes a result.
            /// </summary>
            public const string SuccessfullyCreated = "_SuccessfullyCreated";
            public const string ErrorMessage = "_ErrorMessage";
            /// <summary>
            /// Builds a new set on every call with no rows in it, so the caller owns it and may
            /// fill or change it freely. The header table gets twenty columns and the line table
            /// seventeen, in the order added below.
            /// </summary>
            public static DataSet CreateEmptyDataSet() {
                try
                {
                    // The data set and its header table both take the commitment table name.
                    DataSet ds = new DataSet(Data.ExternalSchema.CommitmentTable);
                    // Tables.Add with a name creates the table and returns it, so the following
                    // column adds go straight onto that instance.
                    DataTable dtEstimateTable = ds.Tables.Add(Data.ExternalSchema.CommitmentTable);
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.CommitmentID, typeof(string));
                    // CommitmentType is stored as an int, while CommitmentID and Vendor are stored
                    // as text.
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.CommitmentType, typeof(Int32));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.Description, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.Vendor, typeof(string));
                    // The header Date keeps a full DateTime, so any time part a caller writes is
                    // stored with it.
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.Date, typeof(DateTime));
                    // Retainage is a double on both tables, and no range or default is set here,
                    // so the table accepts any value the caller writes.
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.RetainagePercent, typeof(double));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.CommittedtoJC, typeof(bool));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ToAddress1, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ToAddress2, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ToCity, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ToState, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ToZIPCode, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ShipToAddress1, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ShipToAddress2, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ShipToCity, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ShipToState, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ShipToZIPCode, typeof(string));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.SuccessfullyCreated, typeof(bool));
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.ErrorMessage, typeof(string));
                    // The header quote id is Int64 to match the line table's QuoteId column. A
                    // relation needs both columns to have the same type, and Relations.Add throws
                    // if they differ.
                    dtEstimateTable.Columns.Add(Data.ExternalSchema.Commitment.QuoteId, typeof(Int64));
                    // Line rows are linked to their header by the quote id column rather than by
                    // commitment id.
                    DataTable dtEstimatePhaseTable = ds.Tables.Add(Data.ExternalSchema.CommitmentItemTable);


                    // Line column names here are literals; they must stay equal to the constants
                    // in CommitmentItem, which other code may use to read these columns.
                    dtEstimatePhaseTable.Columns.Add("ItemNumber", typeof(Int32));
                    // The line table reuses the header constants for Description and
                    // RetainagePercent. Their values equal CommitmentItem.Description and
                    // CommitmentItem.RetainagePercent, so code using either class reaches the same
                    // columns.
                    dtEstimatePhaseTable.Columns.Add(Data.ExternalSchema.Commitment.Description, typeof(string));
                    dtEstimatePhaseTable.Columns.Add(Data.ExternalSchema.Commitment.RetainagePercent, typeof(double));
                    // Each line has its own DeliveryDate, separate from the header's Date column.
                    dtEstimatePhaseTable.Columns.Add("DeliveryDate", typeof(DateTime));
                    dtEstimatePhaseTable.Columns.Add("ScopeOfWork", typeof(string));
                    // Uses the job table name as the column name; its value equals
                    // CommitmentItem.Job.
                    dtEstimatePhaseTable.Columns.Add(Data.ExternalSchema.JobTable, typeof(string));
                    // Extra, CostCode and Category hold text whose column names equal
                    // JobCategory.Extra, JobCategory.CostCode and JobCategory.Category.
                    dtEstimatePhaseTable.Columns.Add("Extra", typeof(string));
                    dtEstimatePhaseTable.Columns.Add("CostCode", typeof(string));
                    dtEstimatePhaseTable.Columns.Add("Category", typeof(string));
                    dtEstimatePhaseTable.Columns.Add("TaxGroup", typeof(string));
                    // Tax, Units, UnitCost and Amount are plain doubles with no Expression set, so
                    // Amount is not computed from the other two. The table keeps whatever Amount
                    // the caller writes.
                    dtEstimatePhaseTable.Columns.Add("Tax", typeof(double));
                    dtEstimatePhaseTable.Columns.Add("Units", typeof(double));
                    dtEstimatePhaseTable.Columns.Add("UnitCost", typeof(double));
                    // String and string are the same type, so this column is text like the other
                    // string columns.
                    dtEstimatePhaseTable.Columns.Add("UnitDescription", typeof(String));
                    dtEstimatePhaseTable.Columns.Add("Amount", typeof(double));
                    // The literal "QuoteId" equals CommitmentItem.QuoteId and is the child side of
                    // the relation added below.
                    dtEstimatePhaseTable.Columns.Add("QuoteId", typeof(Int64));
                    dtEstimatePhaseTable.Columns.Add("ItemCode", typeof(string));

                    // Creating the relation also adds a unique constraint on the header quote id
                    // and a foreign key on the lines, so every line's QuoteId must match a header
                    // row and header quote ids must be distinct.
                    ds.Relations.Add(Data.ExternalSchema.Commitment.QuoteId, ds.Tables[Data.ExternalSchema.CommitmentTable].Columns[Data.ExternalSchema.Commitment.QuoteId], ds.Tables[Data.ExternalSchema.CommitmentItemTable].Columns["QuoteId"]);

                    // The set comes back empty. Constraints are enforced by default, so adding a
                    // line whose QuoteId has no matching header _QuoteId throws, and so does a
                    // second header with the same quote id.
                    return ds;
                }
                catch(Exception ex) {
                    // Any failure is logged, and the exception that Logging.LogException returns
                    // is thrown in its place, the same pattern the controllers follow.
                    throw Logging.LogException(ex);
                }

                
            }
        }
        /// <summary>
        /// Line column names. Each value equals its constant's name, and the class is static, so it
        /// has no Fields subclass. CreateEmptyDataSet adds these columns by literal strings or
        /// header constants, so a change here must be mirrored there by hand.
        /// </summary>
        public static class CommitmentItem {
            public const string ItemNumber = "ItemNumber";
            public const string Description = "Description";
            public const string RetainagePercent = "RetainagePercent";
            public const string DeliveryDate = "DeliveryDate";
            public const string ScopeOfWork = "ScopeOfWork";
            /// <summary>
            /// The value equals ExternalSchema.JobTable, which is the constant CreateEmptyDataSet
            /// uses to add this column.
            /// </summary>
            public const string Job = "Job";
            public const string Extra = "Extra";
            public const string CostCode = "CostCode";
            public const string Category = "Category";
            public const string TaxGroup = "TaxGroup";
            public const string Tax = "Tax";
            public const string Units = "Units";
            public const string UnitCost = "UnitCost";
            public const string UnitDescription = "UnitDescription";
            public const string Amount = "Amount";
            /// <summary>
            /// Unlike the header's "_QuoteId", the line column has no underscore; the relation
            /// joins the two differing names.
            /// </summary>
            public const string QuoteId = "QuoteId";
            public const string ItemCode = "ItemCode";
        }
        

        /// <summary>
        /// Private, so these names are reachable only inside ExternalSchema.
        /// </summary>
        private static class Common
        {
            /// <summary>
            /// These values repeat names held by the public classes; for example, Common.City and
            /// CompanyAddress.City are both "City".
            /// </summary>
            public const string SourceId = "SourceId";
            public const string PhaseCode = "PhaseCode";
            public const string Name = "Name";
            public const string Description = "Description";
            public const string Address1 = "Address1";
            public const string Address2 = "Address2";
            public const string Address3 = "Address3";
            public const string Address4 = "Address4";
            public const string City = "City";
            public const string StateOrProvince = "StateOrProvince";
            public const string PostalCode = "PostalCode";
            public const string Country = "Country";
        }

        /// <summary>
        /// Company is declared as an ordinary class instead of a static one because C# lets no
        /// class derive from a static class, and Fields derives from Company. Each value here
        /// equals its constant's name.
        /// </summary>
        public class Company
        {
            // Each Fields class inherits the names of its own class, so the package controller's
            // Table.Company.Fields.Name (Table being its alias of ExternalSchema) is Company.Name.
            public class Fields : Company { }
            public const string SourceId = "SourceId";
            public const string Name = "Name";
            public const string SortAs = "SortAs";
            public const string Region = "Region";
            public const string Location = "Location";
            public const string PrimaryPhone = "PrimaryPhone";
            public const string OtherPhone = "OtherPhone";
            public const string PrimaryFax = "PrimaryFax";
            public const string EmailAddress = "EmailAddress";
            public const string WebAddress = "WebAddress";
            public const string SourceShippingAddressId = "SourceShippingAddressId";
            public const string SourceRemittanceAddressId = "SourceRemittanceAddressId";
            public const string SourceStreetAddressId = "SourceStreetAddressId";
            public const string SourceOtherAddressId = "SourceOtherAddressId";
            public const string IsMinorityBusiness = "IsMinorityBusiness";
            public const string IsWomenBusiness = "IsWomenBusiness";
            public const string IsSmallBusiness = "IsSmallBusiness";
            public const string IsDisadvantagedBusiness = "IsDisadvantagedBusiness";
            public const string IsVeteranBusiness = "IsVeteranBusiness";
            public const string IsInactive = "IsInactive";
            public const string Notes = "Notes";
            public const string VendorNumber = "VendorNumber";
            public const string PrimaryContactId = "PrimaryContactId";
            public const string OperationsId = "OperationsId";
        }

        /// <summary>
        /// The address columns are four lines plus city, state or province, postal code and
        /// country, the same set of names held by the private Common class.
        /// </summary>
        public class CompanyAddress
        {
            public class Fields : CompanyAddress { }
            public const string SourceId = "SourceId";
            public const string SourceCompanyId = "SourceCompanyId";
            public const string Address1 = "Address1";
            public const string Address2 = "Address2";
            public const string Address3 = "Address3";
            public const string Address4 = "Address4";
            public const string City = "City";
            public const string StateOrProvince = "StateOrProvince";
            public const string PostalCode = "PostalCode";
            public const string Country = "Country";
        }

        /// <summary>
        /// The three extra phone columns are numbered 1 to 3 without zero padding, unlike the Wbs
        /// columns of EstimateItem.
        /// </summary>
        public class CompanyContact
        {
            public class Fields : CompanyContact { }
            public const string SourceId = "SourceId";
            public const string SourceCompanyId = "SourceCompanyId";
            public const string SourceAddressId = "SourceAddressId";
            public const string Name = "Name";
            public const string SortAs = "SortAs";
            public const string JobTitle = "JobTitle";
            public const string Department = "Department";
            public const string BusinessPhone = "BusinessPhone";
            public const string BusinessFax = "BusinessFax";
            public const string BusinessPhoneExtension = "BusinessPhoneExtension";
            public const string MobilePhone = "MobilePhone";
            public const string OtherPhone1 = "OtherPhone1";
            public const string OtherPhone2 = "OtherPhone2";
            public const string OtherPhone3 = "OtherPhone3";
            public const string EmailAddress = "EmailAddress";
            public const string WebAddress = "WebAddress";
            public const string IsInactive = "IsInactive";
            public const string Notes = "Notes";
        }

        /// <summary>
        /// Estimate carries only a source id, a name, a job number and an estimator. The phases and
        /// items go in their own tables.
        /// </summary>
        public class Estimate
        {
            public class Fields : Estimate { }
            public const string SourceId = "SourceId";
            public const string Name = "Name";
            public const string JobNumber = "JobNumber";
            public const string Estimator = "Estimator";
        }

        /// <summary>
        /// Each value equals its constant's name, so code can use the constants or the literal text
        /// with the same result.
        /// </summary>
        public class EstimateItem
        {
            public class Fields : EstimateItem { }
            public const string SourceId = "SourceId";
            public const string PhaseCode = "PhaseCode";
            public const string ItemNumber = "ItemNumber";
            public const string ItemType = "ItemType";
            public const string Description = "Description";
            public const string OrderDescription = "OrderDescription";
            public const string Units = "Units";
            public const string UnitOfMeasure = "UnitOfMeasure";
            public const string UnitPrice = "UnitPrice";
            public const string Amount = "Amount";
            public const string IsLumpSum = "IsLumpSum";
            public const string PriceUpdateCode = "PriceUpdateCode";
            public const string BomClass = "BomClass";
            public const string BomPosition = "BomPosition";
            public const string BomDescription = "BomDescription";
            public const string TakeoffUnitName = "TakeoffUnitName";
            public const string TakeoffQuantity = "TakeoffQuantity";
            public const string ConversionFactor = "ConversionFactor";
            public const string JobCostJob = "JobCostJob";
            public const string JobCostExtra = "JobCostExtra";
            public const string JobCostCode = "JobCostCode";
            public const string JobCostCategory = "JobCostCategory";
            public const string RoundDirection = "RoundDirection";
            public const string RoundUnit = "RoundUnit";
            public const string SourceCompanyId = "SourceCompanyId";
            public const string ApplySalesTax = "ApplySalesTax";
            public const string Subcategory = "Subcategory";
            public const string ModelName = "ModelName";
            public const string AssemblyName = "AssemblyName";
            public const string AlternateName = "AlternateName";
            public const string Location = "Location";
            /// <summary>
            /// The forty Wbs names are zero-padded to two digits, Wbs01 through Wbs40. Code that
            /// builds them in a loop must pad the number, for example "Wbs" + n.ToString("00")
            /// gives "Wbs07" for n = 7, not "Wbs7".
            /// </summary>
            public const string Wbs01 = "Wbs01";
            public const string Wbs02 = "Wbs02";
            public const string Wbs03 = "Wbs03";
            public const string Wbs04 = "Wbs04";
            public const string Wbs05 = "Wbs05";
            public const string Wbs06 = "Wbs06";
            public const string Wbs07 = "Wbs07";
            public const string Wbs08 = "Wbs08";
            public const string Wbs09 = "Wbs09";
            public const string Wbs10 = "Wbs10";
            public const string Wbs11 = "Wbs11";
            public const string Wbs12 = "Wbs12";
            public const string Wbs13 = "Wbs13";
            public const string Wbs14 = "Wbs14";
            public const string Wbs15 = "Wbs15";
            public const string Wbs16 = "Wbs16";
            public const string Wbs17 = "Wbs17";
            public const string Wbs18 = "Wbs18";
            public const string Wbs19 = "Wbs19";
            public const string Wbs20 = "Wbs20";
            public const string Wbs21 = "Wbs21";
            public const string Wbs22 = "Wbs22";
            public const string Wbs23 = "Wbs23";
            public const string Wbs24 = "Wbs24";
            public const string Wbs25 = "Wbs25";
            public const string Wbs26 = "Wbs26";
            public const string Wbs27 = "Wbs27";
            public const string Wbs28 = "Wbs28";
            public const string Wbs29 = "Wbs29";
            public const string Wbs30 = "Wbs30";
            public const string Wbs31 = "Wbs31";
            public const string Wbs32 = "Wbs32";
            public const string Wbs33 = "Wbs33";
            public const string Wbs34 = "Wbs34";
            public const string Wbs35 = "Wbs35";
            public const string Wbs36 = "Wbs36";
            public const string Wbs37 = "Wbs37";
            public const string Wbs38 = "Wbs38";
            public const string Wbs39 = "Wbs39";
            public const string Wbs40 = "Wbs40";
            public const string Notes = "Notes";
        }

        /// <summary>
        /// A phase row can name its parent both by the ParentPhaseId column and by ParentPhaseCode.
        /// Top-level phases have no parent.
        /// </summary>
        public class EstimatePhase
        {
            public class Fields : EstimatePhase { }
            public const string SourceId = "SourceId";
            public const string PhaseCode = "PhaseCode";
            public const string Description = "Description";
            /// <summary>
            /// The constant is named ParentSourceId but the column is ParentPhaseId; use the value
            /// when matching external data.
            /// </summary>
            public const string ParentSourceId = "ParentPhaseId";
            public const string ParentPhaseCode = "ParentPhaseCode";
        }

        /// <summary>
        /// TaxGroup follows the Fields pattern but holds only a description and a rate, with no
        /// SourceId column.
        /// </summary>
        public class TaxGroup
        {
            public class Fields : TaxGroup { }
            public const string Description = "Description";
            public const string Rate = "Rate";
        }

        /// <summary>
        /// Job and the Job* classes below are static, so they have no Fields subclass and are
        /// reached directly, as in Job.JobNumber.
        /// </summary>
        public static class Job
        {
            public const string JobNumber = "JobNumber";
            public const string Description = "Description";
            public const string Address1 = "Address1";
            public const string Address2 = "Address2";
            public const string City = "City";
            public const string StateOrProvince = "StateOrProvince";
            public const string PostalCode = "PostalCode";
            public const string Country = "Country";
        }
        
        /// <summary>
        /// JobCategory carries Extra and CostCode columns next to Category, while
        /// JobStandardCategory below has only Category and Description.
        /// </summary>
        public static class JobCategory
        {
            public const string Extra = "Extra";
            public const string CostCode = "CostCode";
            public const string Category = "Category";
            public const string Description = "Description";
        }

        public static class JobCostCode
        {
            public const string Extra = "Extra";
            public const string CostCode = "CostCode";
            public const string Description = "Description";
        }

        /// <summary>
        /// JobExtra uses the same address column names as Job, so the same address-filling code can
        /// write both tables.
        /// </summary>
        public static class JobExtra
        {
            public const string Extra = "Extra";
            public const string Description = "Description";
            public const string Address1 = "Address1";
            public const string Address2 = "Address2";
            public const string City = "City";
            public const string StateOrProvince = "StateOrProvince";
            public const string PostalCode = "PostalCode";
            public const string Country = "Country";
        }
        
        public static class JobStandardCategory
        {
            public const string Category = "Category";
            public const string Description = "Description";
        }

        /// <summary>
        /// Like JobStandardCategory, this table has no Extra column, unlike its JobCostCode
        /// counterpart.
        /// </summary>
        public static class JobStandardCostCode
        {
            public const string CostCode = "CostCode";
            public const string Description = "Description";
        }
    }
}
