/*
 * Builds in-code definitions of the Secured schema tables for estimate items, estimate phases,
 * general settings, item views, quotes and quote groups, plus one SQL view over quote groups. Each
 * static class pairs string constants for its column names with a Definition method. That method
 * creates a Table, adds its own typed columns, calls CommonColumns.Add, and then attaches any
 * primary key, index and foreign keys in that order. Foreign keys link items to estimates, phases
 * and quote groups; phases to estimates and to a parent phase; quotes to quote groups, companies
 * and contacts; and quote groups to buy-out packages. QuoteGroupView returns raw CREATE VIEW text
 * that derives status, counts and amounts from these tables.
 */
using System;
using System.Data;

using BrineTia.Common;
using BrineTia.Common.SQLServer;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    /// <summary>
    /// Holds the column names and table layout for one line of an estimate, which is tied to an
    /// estimate, a phase and a quote group through foreign keys.
    /// </summary>
    public static class EstimateItem
    {
        #region Column Names...
        /// <summary>
        /// Each constant's value matches its identifier. Definition passes these same constants to
        /// Columns.Add, the primary key, the index and the foreign keys, so changing a value
        /// renames the column in all of those places at once.
        /// </summary>
        public const string ItemId = "ItemId";
        public const string EstimateId = "EstimateId";
        public const string PhaseId = "PhaseId";
        public const string ItemNumber = "ItemNumber";
        public const string ItemType = "ItemType";
        public const string QuoteGroupId = "QuoteGroupId";
        public const string IsDeleted = "IsDeleted";
        public const string Description = "Description";
        public const string OrderDescription = "OrderDescription";
        public const string Units = "Units";
        public const string UnitOfMeasure = "UnitOfMeasure";
        public const string UnitPrice = "UnitPrice";
        public const string Amount = "Amount";
        public const string IsLumpSum = "IsLumpSum";
        public const string LumpSumAmount = "LumpSumAmount";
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
        public const string ApplySalesTax = "ApplySalesTax";
        public const string TaxGroup = "TaxGroup";
        public const string OneTimeItem = "OneTimeItem";
        public const string RoundDirection = "RoundDirection";
        public const string RoundUnit = "RoundUnit";
        public const string CompanyId = "CompanyId";
        public const string EstimatingId = "EstimatingId";
        public const string Subcategory = "Subcategory";
        public const string ModelName = "ModelName";
        public const string AssemblyName = "AssemblyName";
        public const string AlternateName = "AlternateName";
        public const string Location = "Location";
        /// <summary>
        /// Forty numbered Wbs columns follow one pattern. Adding another one needs both a constant
        /// here and a matching Columns.Add line in Definition, because nothing generates them.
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
        #endregion
        /// <summary>
        /// Builds a fresh Table on every call. The order of the Columns.Add calls sets the column
        /// order of the definition. Keys and the index come last because PrimaryKey.Add fetches its
        /// column through the t.Columns indexer, and that column must already exist.
        /// </summary>
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "EstimateItem");
            // The surrogate key is a BigInt, non-nullable and auto-incremented; it is the only
            // column in this table given those flags explicitly.
            t.Columns.Add(ItemId, SqlDbType.BigInt, NullEnabled: false, AutoIncrement: true);
            t.Columns.Add(EstimateId, SqlDbType.BigInt);
            t.Columns.Add(PhaseId, SqlDbType.BigInt);
            t.Columns.Add(ItemNumber, SqlDbType.NVarChar, 20);
            t.Columns.Add(ItemType, SqlDbType.TinyInt);
            // Center alignment is set on the column object by looking it back up by name after it
            // has been added.
            t.Columns[ItemType].Alignment = Column.AlignmentEnum.Center;
            t.Columns.Add(QuoteGroupId, SqlDbType.BigInt);
            t.Columns.Add(IsDeleted, SqlDbType.Bit);
            t.Columns.Add(Description, SqlDbType.NVarChar, 100);
            t.Columns.Add(OrderDescription, SqlDbType.NVarChar, 100);
            // Add returns the new column, so Format is set inline. "N4" is the .NET numeric format
            // with four decimal places, so 12.5 shows as 12.5000. Amount, below, gets no Format.
            t.Columns.Add(Units, SqlDbType.Float).Format = "N4";
            t.Columns.Add(UnitOfMeasure, SqlDbType.NVarChar, 10);
            t.Columns.Add(UnitPrice, SqlDbType.Float).Format = "N4";
            // Amount is stored as Float, and QuoteGroupView sums it per quote group to produce
            // EstimateAmount.
            t.Columns.Add(Amount, SqlDbType.Float);
            t.Columns.Add(IsLumpSum, SqlDbType.Bit);
            t.Columns.Add(LumpSumAmount, SqlDbType.Float);
            t.Columns.Add(PriceUpdateCode, SqlDbType.NVarChar, 20);
            t.Columns.Add(BomClass, SqlDbType.NVarChar, 50);
            t.Columns.Add(BomPosition, SqlDbType.Int);
            t.Columns.Add(BomDescription, SqlDbType.NVarChar, 260);
            t.Columns.Add(TakeoffUnitName, SqlDbType.NVarChar, 8);
            t.Columns.Add(TakeoffQuantity, SqlDbType.Float);
            t.Columns.Add(ConversionFactor, SqlDbType.Float);
            t.Columns.Add(JobCostJob, SqlDbType.NVarChar, 20);
            t.Columns.Add(JobCostExtra, SqlDbType.NVarChar, 20);
            t.Columns.Add(JobCostCode, SqlDbType.NVarChar, 20);
            t.Columns.Add(JobCostCategory, SqlDbType.NVarChar, 20);
            t.Columns.Add(ApplySalesTax, SqlDbType.Bit);
            t.Columns.Add(TaxGroup, SqlDbType.NVarChar, 15);
            t.Columns.Add(OneTimeItem, SqlDbType.Bit);
            t.Columns.Add(RoundDirection, SqlDbType.Int);
            // RoundUnit uses Money while the other fractional quantities here use Float, so its
            // values are held as fixed-point rather than binary floating point.
            t.Columns.Add(RoundUnit, SqlDbType.Money);
            t.Columns.Add(CompanyId, SqlDbType.BigInt);
            t.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);
            t.Columns.Add(Subcategory, SqlDbType.NVarChar, 20);
            t.Columns.Add(ModelName, SqlDbType.NVarChar, 20);
            t.Columns.Add(AssemblyName, SqlDbType.NVarChar, 20);
            t.Columns.Add(AlternateName, SqlDbType.NVarChar, 20);
            t.Columns.Add(Location, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs01, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs02, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs03, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs04, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs05, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs06, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs07, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs08, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs09, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs10, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs11, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs12, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs13, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs14, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs15, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs16, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs17, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs18, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs19, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs20, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs21, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs22, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs23, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs24, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs25, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs26, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs27, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs28, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs29, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs30, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs31, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs32, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs33, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs34, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs35, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs36, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs37, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs38, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs39, SqlDbType.NVarChar, 50);
            t.Columns.Add(Wbs40, SqlDbType.NVarChar, 50);
            // NText holds notes of unbounded length and, unlike the NVarChar columns above, takes
            // no length argument.
            t.Columns.Add(Notes, SqlDbType.NText);


            // Adds the columns shared by the tables in this file. It runs after the table's own
            // columns and before any keys, the same order every table Definition here uses.
            CommonColumns.Add(t);

            // ItemId alone forms the primary key.
            t.PrimaryKey.Add(t.Columns[ItemId]);
            // Composite index on EstimateId, PhaseId, ItemNumber, in that order. It can serve
            // lookups that filter on a leading prefix, such as EstimateId alone or EstimateId with
            // PhaseId.
            t.Indexes.Add("IDX_EstimateItem", EstimateId, PhaseId, ItemNumber);
            // Each foreign key names the target schema and table as strings and maps a local
            // column to a target column. Here the names match on both sides, for example
            // EstimateId to Estimate.EstimateId.
            t.ForeignKeys.Add("FK_EstimateItem_Estimate", SqlMaintain.SchemaName_Secured, "Estimate", new ForeignKeyColumn(EstimateId, EstimateId));
            t.ForeignKeys.Add("FK_EstimateItem_Phase", SqlMaintain.SchemaName_Secured, "EstimatePhase", new ForeignKeyColumn(PhaseId, PhaseId));
            t.ForeignKeys.Add("FK_EstimateItem_QuoteGroup", SqlMaintain.SchemaName_Secured, "QuoteGroup", new ForeignKeyColumn(QuoteGroupId, QuoteGroupId));
            return t;
        }
    }
    /// <summary>
    /// Column names and layout for estimate phases, which can nest under one another through
    /// ParentPhaseId.
    /// </summary>
    public static class EstimatePhase
    {
        #region Column Names...
        public const string PhaseId = "PhaseId";
        public const string ParentPhaseId = "ParentPhaseId";
        public const string EstimateId = "EstimateId";
        public const string PhaseCode = "PhaseCode";
        public const string Description = "Description";
        public const string EstimatingId = "EstimatingId";
        #endregion
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "EstimatePhase");
            t.Columns.Add(PhaseId, SqlDbType.BigInt, NullEnabled: false, AutoIncrement: true);
            t.Columns.Add(ParentPhaseId, SqlDbType.BigInt);
            t.Columns.Add(EstimateId, SqlDbType.BigInt);
            t.Columns.Add(PhaseCode, SqlDbType.NVarChar, 20);
            t.Columns.Add(Description, SqlDbType.NVarChar, 50);
            t.Columns.Add(EstimatingId, SqlDbType.NVarChar, 80);

            CommonColumns.Add(t);

            t.PrimaryKey.Add(t.Columns[PhaseId]);
            // The index key order is PhaseId and then EstimateId; reordering it changes which
            // lookups it can serve as a leading prefix.
            t.Indexes.Add("IDX_EstimatePhase_Estimate", PhaseId, EstimateId);
            t.ForeignKeys.Add("FK_EstimatePhase_Estimate", SqlMaintain.SchemaName_Secured, "Estimate", new ForeignKeyColumn(EstimateId, EstimateId));
            // Self-referencing foreign key: ParentPhaseId points at PhaseId in this same table, so
            // a parent phase row has to exist before a child row can reference it.
            t.ForeignKeys.Add("FK_EstimatePhase_ParentPhase", SqlMaintain.SchemaName_Secured, "EstimatePhase", new ForeignKeyColumn(ParentPhaseId, PhaseId));
            return t;
        }
    }
    /// <summary>
    /// Settings table holding defaults for the sender, quoting, due dates, rounding and import. It
    /// has one Bit per category for import defaults and one text column per category for quote
    /// group assignment.
    /// </summary>
    public static class GeneralSettings
    {
        #region Column Names...
        public const string DefaultFromCompanyId = "DefaultFromCompanyId";
        public const string DefaultFromContactId = "DefaultFromContactId";
        public const string DefaultFromAddressType = "DefaultFromAddressType";
        public const string AutoSelectLowestQuote = "AutoSelectLowestQuote";
        public const string CreateQuotesBasedOnStoredPricing = "CreateQuotesBasedOnStoredPricing";
        public const string KeepPreselectedVendors = "KeepPreselectedVendors";
        public const string DefaultDueDays = "DefaultDueDays";
        public const string DefaultDueTime = "DefaultDueTime";
        public const string RoundEstimateQuantities = "RoundEstimateQuantities";
        public const string RoundBuyOutQuantities = "RoundBuyOutQuantities";
        public const string ImportLaborDefault = "ImportLaborDefault";
        public const string ImportMaterialDefault = "ImportMaterialDefault";
        public const string ImportSubcontractDefault = "ImportSubcontractDefault";
        public const string ImportEquipmentDefault = "ImportEquipmentDefault";
        public const string ImportOtherDefault = "ImportOtherDefault";
        public const string LaborQuoteGroupAssignment = "LaborQuoteGroupAssignment";
        public const string MaterialQuoteGroupAssignment = "MaterialQuoteGroupAssignment";
        public const string SubcontractQuoteGroupAssignment = "SubcontractQuoteGroupAssignment";
        public const string EquipmentQuoteGroupAssignment = "EquipmentQuoteGroupAssignment";
        public const string OtherQuoteGroupAssignment = "OtherQuoteGroupAssignment";
        public const string AssignPreSelectedOnly = "AssignPreSelectedOnly";
        #endregion
        /// <summary>
        /// Declares no auto-increment id, so rows carry no generated key column.
        /// </summary>
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "GeneralSettings");
            t.Columns.Add(DefaultFromCompanyId, SqlDbType.BigInt);
            t.Columns.Add(DefaultFromContactId, SqlDbType.BigInt);
            t.Columns.Add(DefaultFromAddressType, SqlDbType.Int);
            t.Columns.Add(AutoSelectLowestQuote, SqlDbType.Bit);
            t.Columns.Add(CreateQuotesBasedOnStoredPricing, SqlDbType.Bit);
            t.Columns.Add(KeepPreselectedVendors, SqlDbType.Bit);
            t.Columns.Add(DefaultDueDays, SqlDbType.Int);
            // SqlDbType.Time stores a time of day with no date part.
            t.Columns.Add(DefaultDueTime, SqlDbType.Time);
            t.Columns.Add(RoundEstimateQuantities, SqlDbType.Bit);
            t.Columns.Add(RoundBuyOutQuantities, SqlDbType.Bit);
            t.Columns.Add(ImportLaborDefault, SqlDbType.Bit);
            t.Columns.Add(ImportMaterialDefault, SqlDbType.Bit);
            t.Columns.Add(ImportSubcontractDefault, SqlDbType.Bit);
            t.Columns.Add(ImportEquipmentDefault, SqlDbType.Bit);
            t.Columns.Add(ImportOtherDefault, SqlDbType.Bit);
            // There are five assignment columns, one for each category of the five Import*Default
            // flags, and each is NVarChar(1000).
            t.Columns.Add(LaborQuoteGroupAssignment, SqlDbType.NVarChar, 1000);
            t.Columns.Add(MaterialQuoteGroupAssignment, SqlDbType.NVarChar, 1000);
            t.Columns.Add(SubcontractQuoteGroupAssignment, SqlDbType.NVarChar, 1000);
            t.Columns.Add(EquipmentQuoteGroupAssignment, SqlDbType.NVarChar, 1000);
            t.Columns.Add(OtherQuoteGroupAssignment, SqlDbType.NVarChar, 1000);
            t.Columns.Add(AssignPreSelectedOnly, SqlDbType.Bit);

            CommonColumns.Add(t);
            // No primary key.
            return t;
        }
    }
    /// <summary>
    /// Column names and layout for a saved, named item view whose group, sort, display and filter
    /// settings are stored as text.
    /// </summary>
    public static class ItemView
    {
        #region Column Names...
        public const string ItemViewId = "ItemViewId";
        public const string Name = "Name";
        public const string GroupColumns = "GroupColumns";
        public const string SortColumns = "SortColumns";
        public const string DisplayColumns = "DisplayColumns";
        public const string Filter = "Filter";
        #endregion
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "ItemView");
            t.Columns.Add(ItemViewId, SqlDbType.BigInt, NullEnabled: false, AutoIncrement: true);
            t.Columns.Add(Name, SqlDbType.NVarChar, 50);
            // The four setting columns use non-Unicode Text with no length, unlike Name, which is
            // NVarChar(50).
            t.Columns.Add(GroupColumns, SqlDbType.Text);
            t.Columns.Add(SortColumns, SqlDbType.Text);
            t.Columns.Add(DisplayColumns, SqlDbType.Text);
            t.Columns.Add(Filter, SqlDbType.Text);

            CommonColumns.Add(t);

            t.PrimaryKey.Add(t.Columns[ItemViewId]);
            // Index on Name, with ItemViewId as the second key column.
            t.Indexes.Add("IDX_ItemView_Name", Name, ItemViewId);

            return t;
        }
    }
    /// <summary>
    /// Column names and layout for one vendor's quote within a quote group.
    /// </summary>
    public static class Quote
    {
        #region Column Names...
        public const string QuoteId = "QuoteId";
        public const string QuoteGroupId = "QuoteGroupId";
        public const string VendorCompanyId = "VendorCompanyId";
        public const string VendorContactId = "VendorContactId";
        public const string IsLumpSum = "IsLumpSum";
        public const string DateSent = "DateSent";
        public const string DateReceived = "DateReceived";
        public const string CommitmentNumber = "CommitmentNumber";
        public const string CommitmentDate = "CommitmentDate";
        public const string IsCommitted = "IsCommitted";
        public const string UsePieceCount = "UsePieceCount";
        public const string Notes = "Notes";
        #endregion
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "Quote");
            t.Columns.Add(QuoteId, SqlDbType.BigInt, NullEnabled: false, AutoIncrement: true);
            t.Columns.Add(QuoteGroupId, SqlDbType.BigInt);
            t.Columns.Add(VendorCompanyId, SqlDbType.BigInt);
            t.Columns.Add(VendorContactId, SqlDbType.BigInt);
            t.Columns.Add(IsLumpSum, SqlDbType.Bit);
            // QuoteGroupView reads DateSent and DateReceived: a non-null value counts toward
            // SentCount or ReceivedCount and drives the derived Status.
            t.Columns.Add(DateSent, SqlDbType.DateTime);
            t.Columns.Add(DateReceived, SqlDbType.DateTime);
            t.Columns.Add(CommitmentNumber, SqlDbType.NVarChar, 20);
            t.Columns.Add(CommitmentDate, SqlDbType.DateTime);
            // IsCommitted on a group's selected quote is what puts that group into Status 4 in
            // QuoteGroupView.
            t.Columns.Add(IsCommitted, SqlDbType.Bit);
            t.Columns.Add(UsePieceCount, SqlDbType.Bit);
            t.Columns.Add(Notes, SqlDbType.NText);

            CommonColumns.Add(t);

            t.PrimaryKey.Add(t.Columns[QuoteId]);
            // This index is named IDX_QuoteGroup but is built on the Quote table, keyed by
            // QuoteGroupId and then QuoteId, which matches the view's per-group quote counts.
            t.Indexes.Add("IDX_QuoteGroup", QuoteGroupId, QuoteId);
            t.ForeignKeys.Add("FK_Quote_QuoteGroup", SqlMaintain.SchemaName_Secured, "QuoteGroup", new ForeignKeyColumn(QuoteGroupId, QuoteGroupId));
            // Target column names are string literals here because the local columns are named
            // differently: VendorCompanyId maps to Company.CompanyId, and VendorContactId maps to
            // CompanyContact.ContactId.
            t.ForeignKeys.Add("FK_Quote_VendorCompany", SqlMaintain.SchemaName_Secured, "Company", new ForeignKeyColumn(VendorCompanyId, "CompanyId"));
            t.ForeignKeys.Add("FK_Quote_VendorContact", SqlMaintain.SchemaName_Secured, "CompanyContact", new ForeignKeyColumn(VendorContactId, "ContactId"));
            return t;
        }
    }
    /// <summary>
    /// Column names and layout for a quote group within a buy-out package; quotes and estimate
    /// items both point to it by QuoteGroupId.
    /// </summary>
    public static class QuoteGroup
    {
        #region Column Names...
        public const string QuoteGroupId = "QuoteGroupId";
        public const string BuyOutPackageId = "BuyOutPackageId";
        public const string Description = "Description";
        public const string ItemType = "ItemType";
        public const string SelectedQuoteId = "SelectedQuoteId";
        public const string DueDateTime = "DueDateTime";
        public const string TaxGroup = "TaxGroup";
        public const string Source = "Source";
        #endregion
        public static Table Definition()
        {
            Table t = new Table(SqlMaintain.SchemaName_Secured, "QuoteGroup");
            t.Columns.Add(QuoteGroupId, SqlDbType.BigInt, NullEnabled: false, AutoIncrement: true);
            t.Columns.Add(BuyOutPackageId, SqlDbType.BigInt);
            t.Columns.Add(Description, SqlDbType.NVarChar, 50);
            t.Columns.Add(ItemType, SqlDbType.TinyInt);
            // SelectedQuoteId marks the chosen quote. No foreign key is declared for it here, and
            // QuoteGroupView reaches that quote through a LEFT OUTER JOIN on this column.
            t.Columns.Add(SelectedQuoteId, SqlDbType.BigInt);
            t.Columns.Add(DueDateTime, SqlDbType.DateTime);
            t.Columns.Add(TaxGroup, SqlDbType.NVarChar, 15);
            t.Columns.Add(Source, SqlDbType.NVarChar, 64);
            
            CommonColumns.Add(t);

            t.PrimaryKey.Add(t.Columns[QuoteGroupId]);
            t.Indexes.Add("IDX_QuoteGroup_BuyOutPackage", BuyOutPackageId, QuoteGroupId);
            // Links each group to its buy-out package; together with the index above, it supports
            // listing a package's groups.
            t.ForeignKeys.Add("FK_QuoteGroup_BuyOutPackage", SqlMaintain.SchemaName_Secured, "BuyOutPackage", new ForeignKeyColumn(BuyOutPackageId, BuyOutPackageId));
            return t;
        }
    }
    /// <summary>
    /// Supplies the SecuredView.QuoteGroup view, which adds derived columns to each quote group
    /// row. VendorName comes from the Company of the selected quote's vendor and is NULL when no
    /// quote is selected.
    /// </summary>
    public class QuoteGroupView
    {
        /// <summary>
        /// Builds a new View on each call. EstimateAmount sums Amount over every EstimateItem with
        /// this QuoteGroupId, and ISNULL gives 0 when there are none. BidAmount sums the selected
        /// quote's QuoteItem amounts and stays NULL when nothing is selected or no items exist.
        /// Variance is NULL when nothing is selected; otherwise it is estimate minus bid, with both
        /// sides defaulting to 0. For example, 1200 estimated against a 1000 bid gives 200.
        /// </summary>
        public static View Definition()
        {
            // Status takes the first matching CASE branch: 4 when the selected quote is committed,
            // 3 when any quote is selected, 2 when at least one quote in the group has a
            // DateReceived, 1 when at least one has a DateSent, and 0 otherwise. A NULL
            // IsCommitted makes the <> 0 test unknown, so that row falls through to the next
            // branch. For example, three quotes with two sent, one received and none selected give
            // Status 2, SentCount 2 and ReceivedCount 1.
            string sql = "CREATE VIEW [SecuredView].[QuoteGroup]  AS   SELECT [QuoteGroup].[QuoteGroupId], [QuoteGroup].[BuyOutPackageId], [QuoteGroup].[Description], [QuoteGroup].[ItemType], [QuoteGroup].[SelectedQuoteId], [QuoteGroup].[DueDateTime], [QuoteGroup].[TaxGroup], [QuoteGroup].[CreatedBy], [QuoteGroup].[CreatedDateTime], [QuoteGroup].[LastModifiedBy], [QuoteGroup].[LastModifiedDateTime], [QuoteGroup].[RowVersion], [Company].[Name] AS [VendorName], CONVERT(tinyint,CASE WHEN [Quote].[IsCommitted] <> 0 THEN 4 WHEN [QuoteGroup].[SelectedQuoteId] IS NOT NULL THEN 3 WHEN (SELECT COUNT(*) FROM [Secured].[Quote] WHERE [Secured].[Quote].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId] AND [Secured].[Quote].[DateReceived] IS NOT NULL)>0 THEN 2 WHEN (SELECT COUNT(*) FROM [Secured].[Quote] WHERE [Secured].[Quote].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId] AND [Secured].[Quote].[DateSent] IS NOT NULL)>0 THEN 1 ELSE 0 END) AS [Status], (SELECT COUNT(*) FROM [Secured].[Quote] WHERE [Secured].[Quote].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId] AND [Secured].[Quote].[DateSent] IS NOT NULL) AS [SentCount], (SELECT COUNT(*) FROM [Secured].[Quote] WHERE [Secured].[Quote].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId] AND [Secured].[Quote].[DateReceived] IS NOT NULL) AS [ReceivedCount], ISNULL((SELECT SUM([Amount]) FROM [Secured].[EstimateItem] WHERE [Secured].[EstimateItem].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId]),0) AS [EstimateAmount], (SELECT SUM([Amount]) FROM [Secured].[QuoteItem] WHERE [Secured].[QuoteItem].[QuoteId]=[QuoteGroup].[SelectedQuoteId]) AS [BidAmount], CASE WHEN [QuoteGroup].[SelectedQuoteId] IS NULL THEN NULL ELSE ISNULL((SELECT SUM([Amount]) FROM [Secured].[EstimateItem] WHERE [Secured].[EstimateItem].[QuoteGroupId]=[QuoteGroup].[QuoteGroupId]),0)-ISNULL((SELECT SUM([Amount]) FROM [Secured].[QuoteItem] WHERE [Secured].[QuoteItem].[QuoteId]=[QuoteGroup].[SelectedQuoteId]),0) END AS [Variance] FROM [Secured].[QuoteGroup] [QuoteGroup] LEFT OUTER JOIN [Secured].[Quote] [Quote] ON [Quote].[QuoteId]=[QuoteGroup].[SelectedQuoteId] LEFT OUTER JOIN [Secured].[Company] [Company] ON [Company].[CompanyId]=[Quote].[VendorCompanyId]";
            // The schema and view name passed here must stay in step with the CREATE VIEW text.
            // That text names its source tables with a literal [Secured] schema rather than
            // SqlMaintain.SchemaName_Secured. It also selects CreatedBy, CreatedDateTime,
            // LastModifiedBy, LastModifiedDateTime and RowVersion, which QuoteGroup.Definition
            // does not add itself, so the view depends on those columns being present on the
            // table.
            return new View("SecuredView", "QuoteGroup", sql);
        }
    }

}
