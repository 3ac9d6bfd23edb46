/*
 * Manages buyout packages through the shared mDatabase handle. It validates a package and fills in
 * its defaults, pulls an estimate with its phases, items and companies from the external
 * estimating system into local rows, then groups unassigned items into quote groups and seeds
 * vendor quotes. Imports find and update rows by source id, so running one again refreshes
 * existing rows instead of adding copies. ImportEstimate depends on its order: the estimate row
 * supplies the EstimateId, companies and phases must be stored before items so item ids resolve,
 * and quote groups must exist before quotes are made for them. Moving or deleting items resets the
 * quotes of the affected groups, copying a package rebuilds its tree parent-first through an IDMap
 * of old to new ids, and deleting a package's children runs leaf rows first.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using Table = BrineTia.BuyOut.Core.Data.ExternalSchema;

namespace BrineTia.BuyOut.Core.Controllers
{
  /// <summary>
  /// Most methods wrap their body in try/catch and rethrow what Logging.LogException returns,
  /// passing key arguments and, where SQL is built, the statement text, so a failure is logged with
  /// its context before it reaches the caller.
  /// </summary>
  public class BuyOutPackageController: ControllerBase<BuyOutPackage>
  {
    /// <summary>
    /// Builds a "Name &lt;address&gt;" string for the package's sender. The contact is used first,
    /// and the company's name and address replace both parts only when the address is still empty
    /// after the contact step. A contact with name N and address E gives "N &lt;E&gt;", no contact
    /// and a company C at address F gives "C &lt;F&gt;", and with neither the result is "
    /// &lt;&gt;".
    /// </summary>
    public String GetFromEmailAddress(BuyOutPackage package)
    {
      try
      {
        Company company = zzReadCompany(package.FromCompanyId);
        CompanyContact contact = zzReadContact(package.FromContactId);

        String fromName = "";
        String from = "";

        if (contact != null)
        {
          fromName = contact.Name;
          from = contact.EmailAddress;
        }

        if (company != null)
        {
          // The test is on the address, not the name, so a contact that has a name but an empty
          // address is replaced wholesale by the company, name included.
          if (from == "")
          {
            fromName = company.Name;
            from = company.EmailAddress;
          }
        }

        return fromName + " <" + from + ">";
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// A null id returns null without touching the database, which lets GetFromEmailAddress handle
    /// a package whose sender company was never set.
    /// </summary>
    private Company zzReadCompany(long? companyId)
    {
      try
      {
        if (companyId == null) return null;
        
        return mDatabase.Companies.SafeRead(companyId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Same null short-circuit as zzReadCompany, applied to the sender contact.
    /// </summary>
    private CompanyContact zzReadContact(long? contactId)
    {
      try
      {
        if (contactId == null) return null;
        
        return mDatabase.CompanyContacts.SafeRead(contactId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    public BuyOutPackageController(Database db) : base(db) { }

    /// <summary>
    /// Returns the distinct unit-of-measure values across the whole EstimateItem table, not limited
    /// to one package, sorted by the database. Table and column names come from mDatabase.TableSQL
    /// and ColumnSQL rather than literals.
    /// </summary>
    public List<String> GetUnitsOfMeasure()
    {
      // sql is declared outside the try so the catch block can attach whatever text had been built
      // to the log entry; the same pattern recurs in the other query methods below.
      String sql = "";

      try
      {
        sql = "SELECT DISTINCT " + mDatabase.ColumnSQL("EstimateItem", "UnitOfMeasure") +
              " FROM " + mDatabase.TableSQL("EstimateItem") +
              " ORDER BY " + mDatabase.ColumnSQL("EstimateItem", "UnitOfMeasure");

        List<String> units = new List<String>();

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read()) units.Add((String)reader[0]);
        }

        return units;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "sql", sql);
      }
    }

    /// <summary>
    /// Lists the packages in one folder, passing folderId through as given, null included, and
    /// sorting by Description.
    /// </summary>
    public List<BuyOutPackage> Query(long? folderId)
    {
      return Query(new Filter[] { new Filter(BuyOutPackage.Fields.FolderId, folderId) },
                   BuyOutPackage.Fields.Description);
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure throws: a non-empty name, an existing
    /// folder, a name unique within that folder, and a known tax group. Only after these pass are
    /// defaults from GeneralSettings written into the model, so Validate changes a new model as
    /// well as checking it. The default step tests model.IsNew; the isNew argument itself is used
    /// only in the log entry.
    /// </summary>
    public override void Validate(BuyOutPackage model, Boolean isNew)
    {
      try
      {
        // require a name
        if (model.Description == "") 
          throw new DataRequiredPropertyException(
            "Please provide a name for the BuyOut Package.", 
            BuyOutPackage.Fields.Description);

        // check folder
        BuyOutPackageFolder folder = null;

        // Exists fills folder through its out parameter; the duplicate-name message below uses
        // that folder's description, or "root" when the package has no folder.
        if (model.FolderId != null)
        {
          if (!mDatabase.BuyOutPackageFolders.Exists(out folder, model.FolderId))
            throw new DataValidationException(
              "Folder does not exist.", 
              BuyOutPackage.Fields.FolderId);
        }
        
        // require unique name for folder
        if (NameExists(model.Description, model.FolderId, model.BuyOutPackageId))
          throw new DataValidationException("There is already a BuyOut Package with this name in the " + 
                                            (folder == null ? "root" : Str.Quote(folder.Description, '\'')) + " folder.", 
                                            BuyOutPackage.Fields.Description);

        // check tax group
        if (model.DefaultTaxGroup != "")
        {
          // An empty tax group is accepted; a non-empty one must be recognised by the operations
          // system, and the exception names no property because its second argument is empty.
          if (!mDatabase.OperationsSystem.IsValidTaxGroup(model.DefaultTaxGroup))
            throw new DataValidationException(Str.Quote(model.DefaultTaxGroup, '\'') + 
                                              " is not a valid tax group.", "");
        }

        if (model.IsNew)
        {
          // set defaults
          GeneralSettings settings = mDatabase.GeneralSettings.SafeRead();
          
          // Without a GeneralSettings row the new package is accepted with no defaults, because
          // this return leaves before any of the assignments below.
          if (settings == null) return;

          // Company, contact and address type are copied as a set and only when no sender company
          // was chosen, so a package that names its own company keeps its own contact too.
          if (model.FromCompanyId == null)
          {
            model.FromCompanyId = settings.DefaultFromCompanyId;
            model.FromContactId = settings.DefaultFromContactId;
            model.FromAddressType = settings.DefaultFromAddressType;
          }

          // A QuoteDueDays of 0 counts as unset. DefaultDueDays is converted to a 16-bit value
          // with 0 as the fallback, and the due time is copied alongside it.
          if (model.QuoteDueDays == 0)
          {
            model.QuoteDueDays = SafeCast.ToInt16(settings.DefaultDueDays, 0);
            model.QuoteDueTime = settings.DefaultDueTime;
          }

          // Unlike the fields above, the two rounding flags are copied from settings for every new
          // package, overwriting anything already on the model.
          model.RoundBuyOutQuantities = settings.RoundBuyOutQuantities;
          model.RoundEstimateQuantities = settings.RoundEstimateQuantities;
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "isNew", isNew);
      }
    }

    public Boolean NameExists(String name, long? folderID, long existingId = 0)
    {
      String sql = "SELECT " +
                    mDatabase.ColumnSQL("BuyOutPackage", "BuyOutPackageId") + 
                   " FROM " + 
                    mDatabase.TableSQL("BuyOutPackage") +
                   " WHERE UPPER(" + 
                    mDatabase.ColumnSQL("BuyOutPackage", "Description") + ")=" +
                   "@name AND " +
                    mDatabase.ColumnSQL("BuyOutPackage", "FolderId") + (
                   folderID != null ? 
                    "=" + folderID.ToString()
                  : " IS NULL") +
                   (existingId != 0 ? 
                    " AND " + mDatabase.ColumnSQL("BuyOutPackage", "BuyOutPackageId") + "<>" + existingId.ToString()
                  : "");
      
      SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
      cmd.Parameters.AddWithValue("@name", name.ToUpper());

      using (SqlDataReader reader = cmd.ExecuteReader())
      {
        // Read returns true as soon as one matching row exists, so the number of duplicates is
        // never counted.
        return reader.Read();
      }
    }

    /// <summary>
    /// Pulls one estimate from the estimating system and merges it into the package. The type flags
    /// and the extra WBS field and value go to QueryEstimate, whose DataSet holds the Estimate,
    /// EstimatePhase, EstimateItem, Company, CompanyAddress and CompanyContact tables that the
    /// helpers below read by name. After the raw import, quote groups and quotes are generated for
    /// the new items, and OnEstimatesChanged runs last.
    /// </summary>
    public void ImportEstimate(BuyOutPackage buyOutPackage, 
                               String sourceEstimateId, 
                               String jobNumber,
                               Boolean importLabor, 
                               Boolean importMaterial, 
                               Boolean importSubcontract, 
                               Boolean importEquipment, 
                               Boolean importOther,
                               String extraWBSField,
                               String extraWBSValue)
    {
      try
      {
        DataSet data = mDatabase.EstimatingSystem.QueryEstimate(sourceEstimateId, 
                                                                importLabor,
                                                                importMaterial,
                                                                importSubcontract,
                                                                importEquipment,
                                                                importOther,
                                                                extraWBSField,
                                                                extraWBSValue);

        // The estimate row is written first because phases and items are stored under its
        // EstimateId.
        Estimate estimate = zzImportEstimate(data, buyOutPackage, sourceEstimateId, jobNumber);

        // zzImportItems fills this map from estimating source id to local item id; Dictionary.Add
        // throws on a repeated source id, which aborts the import through the catch below.
        Dictionary<String, long> itemIds = new Dictionary<String, long>();

        // Companies are stored before items because zzImportItems looks up each item's CompanyId
        // by its estimating company id, and phases before items because each item's PhaseId is
        // found by phase code; reordering these calls would leave those ids unresolved.
        zzImportCompanies(SourceTypeEnum.Estimating, data, true);
        zzImportPhases(data, estimate.EstimateId);
        zzImportItems(data, buyOutPackage, estimate.EstimateId, itemIds, jobNumber);

        // Grouping runs after items are saved so that the query in zzAutoCreateQuoteGroups sees
        // the newly imported, still ungrouped items; both quote steps that follow read the group
        // ids it assigns.
        AutoCreateQuoteGroups(buyOutPackage.BuyOutPackageId);

        // if preselected vendors were imported 
        // create quotes for preselected vendors
        CreateQuotesForPreselectedVendors(buyOutPackage.BuyOutPackageId);
        CreateQuotesFromStoredPricing(buyOutPackage.BuyOutPackageId);

        // Reached only when every step above succeeded; an exception anywhere earlier skips this
        // notification.
        buyOutPackage.OnEstimatesChanged();
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "sourceEstimateId", sourceEstimateId, 
                                      "jobNumber", jobNumber,
                                      "importLabor", importLabor,
                                      "importMaterial", importMaterial,
                                      "importSubcontract", importSubcontract,
                                      "importEquipment", importEquipment,
                                      "importOther", importOther,
                                      "extraWBSField", extraWBSField,
                                      "extraWBSValue", extraWBSValue);
      }
    }

    /// <summary>
    /// Finds the package's estimate by its estimating id or starts a new one, overwrites name,
    /// estimator and job number from the first row of the Estimate table, and saves it. Only
    /// Rows[0] is read, so the table must hold at least one row.
    /// </summary>
    private Estimate zzImportEstimate(DataSet data, 
                                      BuyOutPackage buyOutPackage, 
                                      String sourceEstimateId,
                                      String jobNumber)
    {
      try
      {
        DataTable table = data.Tables["Estimate"];
        DataRow row = table.Rows[0];

        Estimate estimate = mDatabase.Estimates.Find(buyOutPackage.BuyOutPackageId, sourceEstimateId);
      
        if (estimate == null) 
          estimate = new Estimate();

        estimate.BuyOutPackageId = buyOutPackage.BuyOutPackageId;
        estimate.EstimatingId = sourceEstimateId;
        estimate.Name = SafeCast.ToString(row[Table.Estimate.Fields.Name]);
        estimate.Estimator = SafeCast.ToString(row[Table.Estimate.Fields.Estimator]);
        
        // A job number from the caller takes precedence; an empty string means the source
        // estimate's own job number is kept.
        if (jobNumber != "")
          estimate.JobNumber = jobNumber;
        else
          estimate.JobNumber = SafeCast.ToString(row[Table.Estimate.Fields.JobNumber]);
        
        mDatabase.Estimates.CreateOrUpdate(estimate);

        return estimate;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "sourceEstimateId", sourceEstimateId);
      }
    }

    /// <summary>
    /// Imports the phase tree starting from a blank EstimatePhase that stands for the root: rows
    /// whose ParentPhaseCode text equals that blank phase's PhaseCode become top-level phases.
    /// </summary>
    private void zzImportPhases(DataSet data, long estimateId)
    {
      try
      {
        DataTable phaseTable = data.Tables["EstimatePhase"];

        zzImportPhasesEx(phaseTable, new EstimatePhase(), estimateId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "estimateId", estimateId);
      }
    }

    /// <summary>
    /// Depth-first import of one level of the phase tree. Each child is found or created by its
    /// source id, saved, and only then used as the parent of the next call, because the save gives
    /// it the PhaseId its own children need. For codes A and A.1, with A.1 naming A as parent, A is
    /// saved first and A.1 then takes A's PhaseId. Parents are matched by the exact text of
    /// ParentPhaseCode.
    /// </summary>
    private void zzImportPhasesEx(DataTable phaseTable, EstimatePhase parentPhase, long estimateId)
    {
      IEnumerable<DataRow> childRows = phaseTable.Rows.Cast<DataRow>().Where((d) => d["ParentPhaseCode"].ToString() == parentPhase.PhaseCode);

      foreach (DataRow row in childRows)
      {
        try
        {         
          EstimatePhase phase = mDatabase.EstimatePhases.Find(estimateId, SafeCast.ToString(row[Table.EstimatePhase.Fields.SourceId]));
        
          if (phase == null)  
            phase = new EstimatePhase();

          phase.EstimateId = estimateId;
          phase.PhaseCode = SafeCast.ToString(row[Table.EstimatePhase.Fields.PhaseCode]);
          phase.Description = SafeCast.ToString(row[Table.EstimatePhase.Fields.Description]);
          
          // The root placeholder is never saved, so a parent PhaseId of 0 marks it and its
          // children are stored with no parent.
          if (parentPhase.PhaseId == 0)
            phase.ParentPhaseId = null;
          else
            phase.ParentPhaseId = parentPhase.PhaseId;
          
          phase.EstimatingId = SafeCast.ToString(row[Table.EstimatePhase.Fields.SourceId]);
          
          mDatabase.EstimatePhases.CreateOrUpdate(phase);
          
          // recurse into subphases of this phase
          zzImportPhasesEx(phaseTable, phase, estimateId);
        }
        catch (Exception e)
        {
          throw Logging.LogException(e, "estimateId", estimateId);
        }
      }
    }

    /// <summary>
    /// Imports one vendor from the operations system and writes it; for any other source type
    /// nothing is queried and null is returned.
    /// </summary>
    public Company ImportVendor(SourceTypeEnum sourceType, String companyId)
    {
      switch (sourceType)
      {
        case SourceTypeEnum.Operations:
          DataSet data = mDatabase.OperationsSystem.QueryVendor(companyId);
          return zzImportCompanies(sourceType, data, true);
        default:
          return null;
      }
    }

    /// <summary>
    /// Builds Company objects from either source without writing them: writeToDatabase is false, so
    /// addresses get temporary ids and nothing is created or updated. Unknown source types return
    /// null.
    /// </summary>
    public Company ReadCompany(SourceTypeEnum sourceType, String companyId)
    {
      DataSet data;

      switch (sourceType)
      {
        case SourceTypeEnum.Estimating:
          data = mDatabase.EstimatingSystem.QueryCompany(companyId);
          break;
        case SourceTypeEnum.Operations:
          data = mDatabase.OperationsSystem.QueryCompany(companyId);
          break;
        default:
          return null;
      }

      return zzImportCompanies(sourceType, data, false);
    }

    /// <summary>
    /// Same lookup as ReadCompany but with the default writeToDatabase of true, so the company, its
    /// addresses and its contacts are created or updated.
    /// </summary>
    public Company ImportCompany(SourceTypeEnum sourceType, String companyId)
    {
      DataSet data;

      switch (sourceType)
      {
        case SourceTypeEnum.Estimating:
          data = mDatabase.EstimatingSystem.QueryCompany(companyId);
          break;
        case SourceTypeEnum.Operations:
          data = mDatabase.OperationsSystem.QueryCompany(companyId);
          break;
        default:
          return null;
      }

      return zzImportCompanies(sourceType, data);
    }

    /// <summary>
    /// Merges each row of the Company table, with its addresses and contacts, into local rows
    /// matched by source type and source id. When writeToDatabase is false the objects are only
    /// filled in memory. The return value is the company from the last row processed, or null when
    /// the table is empty, so callers that need one specific company pass a data set holding just
    /// that company.
    /// </summary>
    private Company zzImportCompanies(SourceTypeEnum sourceType, DataSet data, 
      Boolean writeToDatabase = true)
    {
      try
      {
        Company company = null;

        DataTable companyTable = data.Tables["Company"];

        foreach (DataRow companyRow in companyTable.Rows)
        {
          // find or create company object
          company = mDatabase.Companies.Find(sourceType, SafeCast.ToString(companyRow[Table.Company.Fields.SourceId]));
          
          if (company == null)
            company = new Company();

          // set or update company properties
          company.Name = SafeCast.ToString(companyRow[Table.Company.Fields.Name]);
          company.SortAs = SafeCast.ToString(companyRow[Table.Company.Fields.SortAs]);
          company.Region = SafeCast.ToString(companyRow[Table.Company.Fields.Region]);
          company.Location = SafeCast.ToString(companyRow[Table.Company.Fields.Location]);
          company.PrimaryPhone = SafeCast.ToString(companyRow[Table.Company.Fields.PrimaryPhone]);
          company.OtherPhone = SafeCast.ToString(companyRow[Table.Company.Fields.OtherPhone]);
          company.PrimaryFax = SafeCast.ToString(companyRow[Table.Company.Fields.PrimaryFax]);
          company.EmailAddress = SafeCast.ToString(companyRow[Table.Company.Fields.EmailAddress]);
          company.WebAddress = SafeCast.ToString(companyRow[Table.Company.Fields.WebAddress]);
          company.IsMinorityBusiness = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsMinorityBusiness]);
          company.IsWomenBusiness = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsWomenBusiness]);
          company.IsSmallBusiness = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsSmallBusiness]);
          company.IsDisadvantagedBusiness = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsDisadvantagedBusiness]);
          company.IsVeteranBusiness = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsVeteranBusiness]);
          company.IsInactive = SafeCast.ToBoolean(companyRow[Table.Company.Fields.IsInactive]);

          // add vendor number for operations system import
          if (sourceType == SourceTypeEnum.Operations)
            company.VendorNumber = SafeCast.ToString(companyRow[Table.Company.Fields.VendorNumber]);

          // The source id goes to the property of the current source, so one local company can
          // carry both an estimating and an operations id after imports from each.
          switch (sourceType)
          {
            case SourceTypeEnum.Estimating:
              company.EstimatingId = SafeCast.ToString(companyRow[Table.Company.Fields.SourceId]);
              break;
            case SourceTypeEnum.Operations:
              company.OperationsId = SafeCast.ToString(companyRow[Table.Company.Fields.SourceId]);
              break;
          }

          // write company object to database
          if (writeToDatabase)
            mDatabase.Companies.CreateOrUpdate(company);
          
          // import company addresses
          DataTable addressTable = data.Tables["CompanyAddress"];

          // Address rows belong to this company when their SourceCompanyId equals the company's id
          // in the current source, compared ignoring case; the contact filter further down uses ==
          // and so is case-sensitive. The company was saved just above because addresses are
          // stored with its CompanyId.
          IEnumerable<DataRow> addressRows = addressTable.Rows.Cast<DataRow>().Where((a) => SafeCast.ToString(a[Table.CompanyAddress.Fields.SourceCompanyId]).Equals(sourceType == SourceTypeEnum.Estimating ? company.EstimatingId : company.OperationsId, StringComparison.CurrentCultureIgnoreCase));

          Boolean needsUpdating = false;

          // When nothing is written, addresses get ids 1, 2, 3 and so on in row order so the
          // preferred-address fields still point somewhere; with three addresses where the second
          // is the shipping one, ShippingAddressId becomes 2.
          int tempID = 0;

          foreach (DataRow addressRow in addressRows)
          {
            // find or create address
            CompanyAddress address = mDatabase.CompanyAddresses.Find(sourceType, company.CompanyId, 
                                       SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.SourceId]));
            
            if (address == null) 
              address = new CompanyAddress();
          
            // set or update address properties
            address.CompanyId = company.CompanyId;
            address.Address1 = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.Address1]);
            address.Address2 = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.Address2]);
            address.Address3 = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.Address3]);
            address.Address4 = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.Address4]);
            address.City = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.City]);
            address.StateOrProvince = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.StateOrProvince]);
            address.PostalCode = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.PostalCode]);
            address.Country = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.Country]);
            
            switch (sourceType)
            {
              case SourceTypeEnum.Estimating:
                address.EstimatingId = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.SourceId]);
                break;
              case SourceTypeEnum.Operations:
                address.OperationsId = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.SourceId]);
                break;
            }

            company.Addresses.Add(address);

            // write address object to database
            if (writeToDatabase)
              mDatabase.CompanyAddresses.CreateOrUpdate(address);
            else
              address.AddressId = ++tempID;
              
            // assign preferred addresses
            String sourceAddressId = SafeCast.ToString(addressRow[Table.CompanyAddress.Fields.SourceId]);

            // Each address is compared with all four preferred-address source ids independently,
            // so one address can become shipping, remittance, street and other address at once.
            if (sourceAddressId == SafeCast.ToString(companyRow[Table.Company.Fields.SourceShippingAddressId]))
            {
              company.ShippingAddressId = address.AddressId;
              needsUpdating = true;
            }

            if (sourceAddressId == SafeCast.ToString(companyRow[Table.Company.Fields.SourceRemittanceAddressId]))
            {
              company.RemittanceAddressId = address.AddressId;
              needsUpdating = true;
            }

            if (sourceAddressId == SafeCast.ToString(companyRow[Table.Company.Fields.SourceStreetAddressId]))
            {
              company.StreetAddressId = address.AddressId;
              needsUpdating = true;
            }

            if (sourceAddressId == SafeCast.ToString(companyRow[Table.Company.Fields.SourceOtherAddressId]))
            {
              company.OtherAddressId = address.AddressId;
              needsUpdating = true;
            }
          }

          // The company was written before its addresses had ids, so a second Update stores the
          // preferred-address ids; it is skipped when no address matched.
          if (writeToDatabase)
          {
            if (needsUpdating)    // updating is optional if no address assignments were made
              mDatabase.Companies.Update(company);        // update company after assigning preferred addresses
          }

          // import company contacts
          long? primaryContactId = null;

          DataTable contactTable = data.Tables["CompanyContact"];

          // Contacts are handled after the address pass so that a contact's AddressId can resolve
          // to an address stored moments earlier.
          IEnumerable<DataRow> contactRows = contactTable.Rows.Cast<DataRow>().Where((c) => SafeCast.ToString(c[Table.CompanyContact.Fields.SourceCompanyId]) == (sourceType == SourceTypeEnum.Estimating ? company.EstimatingId : company.OperationsId));

          foreach (DataRow contactRow in contactRows)
          {
            // find or create contact
            CompanyContact contact = mDatabase.CompanyContacts.Find(sourceType, company.CompanyId, 
                                       SafeCast.ToString(contactRow[Table.CompanyContact.Fields.SourceId]));
            
            if (contact == null) 
              contact = new CompanyContact();

            // set or update contact properties
            contact.CompanyId = company.CompanyId;
            contact.Name = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.Name]);
            contact.SortAs = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.SortAs]);
            contact.JobTitle = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.JobTitle]);
            contact.Department = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.Department]);
            contact.BusinessPhone = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.BusinessPhone]);
            contact.BusinessFax = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.BusinessFax]);
            contact.BusinessPhoneExtension = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.BusinessPhoneExtension]);
            contact.MobilePhone = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.MobilePhone]);
            contact.OtherPhone1 = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.OtherPhone1]);
            contact.OtherPhone2 = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.OtherPhone2]);
            contact.OtherPhone3 = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.OtherPhone3]);
            contact.EmailAddress = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.EmailAddress]);
            contact.WebAddress = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.WebAddress]);
            contact.IsInactive = SafeCast.ToBoolean(contactRow[Table.CompanyContact.Fields.IsInactive]);
            
            switch (sourceType)
            {
              case SourceTypeEnum.Estimating:
                contact.EstimatingId = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.SourceId]);
                break;
              case SourceTypeEnum.Operations:
                contact.OperationsId = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.SourceId]);
                break;
            }

            contact.Notes = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.Notes]);

            String sourceContactAddressId = SafeCast.ToString(contactRow[Table.CompanyContact.Fields.SourceAddressId]);

            // A contact's address is resolved through the database by its source address id, so in
            // read-only mode it finds only addresses stored by an earlier import, and when nothing
            // is found AddressId keeps its previous value.
            if (sourceContactAddressId != "")
            {
              CompanyAddress address = mDatabase.CompanyAddresses.Find(sourceType, company.CompanyId, sourceContactAddressId);

              if (address != null)
                contact.AddressId = address.AddressId;
            }
        
            company.Contacts.Add(contact);

            // write contact object to database
            if (writeToDatabase)
              mDatabase.CompanyContacts.CreateOrUpdate(contact);

            // The primary contact is matched on the contact's id from the current source type.
            // If no contact matches, the primary contact is cleared.
            if ((sourceType == SourceTypeEnum.Estimating ? contact.EstimatingId : contact.OperationsId) == SafeCast.ToString(companyRow[Table.Company.Fields.PrimaryContactId]))
              primaryContactId = contact.ContactId;
          }

          // primaryContactId holds the last contact whose source id matched the company row's
          // PrimaryContactId, or null. The company is updated only when that differs from what it
          // holds, so a change in the source, including losing the primary contact, costs one
          // extra write.
          if (company.PrimaryContactId != primaryContactId)
          {
            company.PrimaryContactId = primaryContactId;

            if (writeToDatabase)
              mDatabase.Companies.Update(company);
          }
        }

        return company;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Merges each EstimateItem row into a local item matched by estimate and source id. Units and
    /// UnitPrice are rounded to 4 decimals and Amount to 2, so 1234.56789 becomes 1234.5679 as
    /// units and 1234.57 as an amount. Companies and phases from the same data set must already be
    /// stored, because the item's CompanyId and PhaseId are looked up from them.
    /// </summary>
    private void zzImportItems(DataSet data, BuyOutPackage package, long estimateId, Dictionary<String, long> estimateItemIds, String jobNumber)
    {
      try
      {
        // Tax groups imported during this call, keyed by code, so a code shared by many items is
        // fetched from the operations system once.
        Dictionary<String, TaxGroup> taxGroups = new Dictionary<String, TaxGroup>();

        DataTable table = data.Tables["EstimateItem"];

        foreach (DataRow row in table.Rows)
        {      
          EstimateItem item = mDatabase.EstimateItems.Find(estimateId, SafeCast.ToString(row["SourceId"]));
        
          if (item == null) 
            item = new EstimateItem();

          item.EstimateId = estimateId;
          item.PhaseId = mDatabase.EstimatePhases.GetPhaseId(estimateId, SafeCast.ToString(row[Table.EstimateItem.Fields.PhaseCode]));
          item.ItemNumber = SafeCast.ToString(row[Table.EstimateItem.Fields.ItemNumber]);
          item.ItemType = mDatabase.EstimateItems.ToEstimateItemType(SafeCast.ToString(row[Table.EstimateItem.Fields.ItemType]));
          item.Description = SafeCast.ToString(row[Table.EstimateItem.Fields.Description]);
          item.OrderDescription = SafeCast.ToString(row[Table.EstimateItem.Fields.OrderDescription]);
          item.Units = Math.Round(SafeCast.ToDouble(row[Table.EstimateItem.Fields.Units]), 4);
          item.UnitOfMeasure = SafeCast.ToString(row[Table.EstimateItem.Fields.UnitOfMeasure]);
          item.UnitPrice = Math.Round(SafeCast.ToDouble(row[Table.EstimateItem.Fields.UnitPrice]), 4);
          item.Amount = Math.Round(SafeCast.ToDouble(row[Table.EstimateItem.Fields.Amount]), 2);
          item.IsLumpSum = SafeCast.ToBoolean(row[Table.EstimateItem.Fields.IsLumpSum]);
          item.PriceUpdateCode = SafeCast.ToString(row[Table.EstimateItem.Fields.PriceUpdateCode]);
          
          // A lump-sum item also keeps its imported Amount as LumpSumAmount.
          if (item.IsLumpSum)
            item.LumpSumAmount = item.Amount;

          item.BomClass = SafeCast.ToString(row[Table.EstimateItem.Fields.BomClass]);
          item.BomPosition = SafeCast.ToInt32(row[Table.EstimateItem.Fields.BomPosition]);
          item.BomDescription = SafeCast.ToString(row[Table.EstimateItem.Fields.BomDescription]);
          item.TakeoffUnitName = SafeCast.ToString(row[Table.EstimateItem.Fields.TakeoffUnitName]);
          item.TakeoffQuantity = SafeCast.ToSingle(row[Table.EstimateItem.Fields.TakeoffQuantity]);
          item.ConversionFactor = SafeCast.ToSingle(row[Table.EstimateItem.Fields.ConversionFactor]);

          // The job stored on the item is the jobNumber argument as passed, while the tax-group
          // lookup below reads the job from the row itself.
          item.JobCostJob = jobNumber;
          item.JobCostExtra = SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostExtra]);
          item.JobCostCode = SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostCode]);
          item.JobCostCategory = SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostCategory]);

          item.ApplySalesTax = SafeCast.ToBoolean(row[Table.EstimateItem.Fields.ApplySalesTax]);

          // The vendor is resolved by estimating company id; when one is found, its operations id
          // is fetched and fed to the tax lookup, otherwise an empty string is passed.
          item.CompanyId = mDatabase.Companies.GetId(SourceTypeEnum.Estimating, SafeCast.ToString(row[Table.EstimateItem.Fields.SourceCompanyId]));

          String operationsCompanyId = "";
          if (item.CompanyId != null) 
          {
            operationsCompanyId = SafeCast.ToString(mDatabase.Companies.Lookup(item.CompanyId, Table.Company.Fields.OperationsId));
          }

          item.TaxGroup = mDatabase.OperationsSystem.RetrieveTaxGroup(SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostJob]), 
                                                                      SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostExtra]), 
                                                                      SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostCode]), 
                                                                      SafeCast.ToString(row[Table.EstimateItem.Fields.JobCostCategory]),
                                                                      operationsCompanyId);

          // Tax group fallback chain: first the operations system's answer for the item's job-cost
          // fields and vendor, then the package default, then the operations system default. Each
          // step runs only if the value so far is empty after trimming.
          if (SafeCast.ToString(item.TaxGroup).Trim() == "")
            item.TaxGroup = package.DefaultTaxGroup;

          if (SafeCast.ToString(item.TaxGroup).Trim() == "")
            item.TaxGroup = mDatabase.OperationsSystem.DefaultTaxGroup;

          zzImportTaxGroup(item.TaxGroup, taxGroups);

          item.OneTimeItem = (Boolean) false;
          item.RoundDirection = mDatabase.EstimateItems.ToRoundDirection(SafeCast.ToString(row[Table.EstimateItem.Fields.RoundDirection]));
          item.RoundUnit = SafeCast.ToDecimal(row[Table.EstimateItem.Fields.RoundUnit]);
          item.ModelName = SafeCast.ToString(row[Table.EstimateItem.Fields.ModelName]);
          item.AssemblyName = SafeCast.ToString(row[Table.EstimateItem.Fields.AssemblyName]);
          item.AlternateName = SafeCast.ToString(row[Table.EstimateItem.Fields.AlternateName]);
          item.Location = SafeCast.ToString(row[Table.EstimateItem.Fields.Location]);

          item.Wbs01 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs01]);
          item.Wbs02 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs02]);
          item.Wbs03 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs03]);
          item.Wbs04 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs04]);
          item.Wbs05 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs05]);
          item.Wbs06 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs06]);
          item.Wbs07 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs07]);
          item.Wbs08 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs08]);
          item.Wbs09 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs09]);
          item.Wbs10 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs10]);
          item.Wbs11 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs11]);
          item.Wbs12 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs12]);
          item.Wbs13 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs13]);
          item.Wbs14 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs14]);
          item.Wbs15 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs15]);
          item.Wbs16 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs16]);
          item.Wbs17 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs17]);
          item.Wbs18 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs18]);
          item.Wbs19 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs19]);
          item.Wbs20 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs20]);
          item.Wbs21 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs21]);
          item.Wbs22 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs22]);
          item.Wbs23 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs23]);
          item.Wbs24 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs24]);
          item.Wbs25 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs25]);
          item.Wbs26 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs26]);
          item.Wbs27 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs27]);
          item.Wbs28 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs28]);
          item.Wbs29 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs29]);
          item.Wbs30 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs30]);
          item.Wbs31 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs31]);
          item.Wbs32 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs32]);
          item.Wbs33 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs33]);
          item.Wbs34 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs34]);
          item.Wbs35 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs35]);
          item.Wbs36 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs36]);
          item.Wbs37 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs37]);
          item.Wbs38 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs38]);
          item.Wbs39 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs39]);
          item.Wbs40 = SafeCast.ToString(row[Table.EstimateItem.Fields.Wbs40]);

          item.EstimatingId = SafeCast.ToString(row[Table.EstimateItem.Fields.SourceId]);
          item.Notes = SafeCast.ToString(row[Table.EstimateItem.Fields.Notes]);

          mDatabase.EstimateItems.CreateOrUpdate(item, false);

          // Records source id to local id for the caller; a repeated source id in the table makes
          // Add throw.
          estimateItemIds.Add(item.EstimatingId, item.ItemId);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "estimateId", estimateId);
      }
    }

    /// <summary>
    /// Copies one tax group's description and rate from the operations system into the local
    /// TaxGroup table, matched by code. A null or empty code, a code already in the cache, or a
    /// code for which the operations system returns no rows leaves everything unchanged. Only
    /// stored codes enter the cache, so an unknown code is queried again each time it appears.
    /// </summary>
    private void zzImportTaxGroup(String taxGroup, Dictionary<String, TaxGroup> taxGroups = null)
    {
      if ((taxGroup ?? "") == "") return;

      // have we already imported this tax group?
      if (taxGroups != null)
      {
        if (taxGroups.ContainsKey(taxGroup)) return;
      }

      // get corresponding tax group from operations system
      DataTable taxGroupTable = mDatabase.OperationsSystem.QueryTaxGroup(taxGroup);

      if (taxGroupTable == null) return;

      // Rows[0] below needs at least one row, so an empty result ends here as quietly as a null
      // one.
      if (taxGroupTable.Rows.Count == 0) return;

      // find or create tax group by code
      TaxGroup taxGroupObject = mDatabase.TaxGroups.Find(new Filter(nameof(TaxGroup.TaxGroupCode), taxGroup));
      
      if (taxGroupObject == null)
        taxGroupObject = new TaxGroup();

      // set or update tax group properties
      DataRow taxGroupRow = taxGroupTable.Rows[0];

      // Only the first row of the result is used; the code stored is the one passed in, not a
      // value from the row.
      taxGroupObject.TaxGroupCode = taxGroup;
      taxGroupObject.Description = SafeCast.ToString(taxGroupRow[Table.TaxGroup.Fields.Description]);
      taxGroupObject.Percent = SafeCast.ToDouble(taxGroupRow[Table.TaxGroup.Fields.Rate]);

      mDatabase.TaxGroups.CreateOrUpdate(taxGroupObject);

      // keep track of which tax groups we've imported
      if (taxGroups != null) taxGroups.Add(taxGroup, taxGroupObject);
    }

    /// <summary>
    /// Treats null, DBNull and whitespace-only text as blank; any other value, including 0 or
    /// false, counts as non-blank because only its string form is tested.
    /// </summary>
    private Boolean zzIsNonBlankValue(object value)
    {
      if (value == null) return false;

      if (value == DBNull.Value) return false;

      if (value.ToString().Trim() == "") return false;

      return true;
    }

    /// <summary>
    /// Loads the item grid for one view and package into a DataSet named Items. The Items table is
    /// always loaded; the Details table is loaded only when combineItems is set, and then the two
    /// are linked by _ROWKEY.
    /// </summary>
    public DataSet QueryItemData(ItemView view, long buyOutPackageId, String additionalFilter = "", Boolean combineItems = false)
    {
      try
      {
        DataSet data = new DataSet("Items");

        zzQueryItems(data, view, buyOutPackageId, additionalFilter, combineItems);
        zzQueryDetails(data, view, buyOutPackageId, additionalFilter, combineItems);

        if (combineItems)
        {
          // The relation can only be added when both tables exist, hence the combineItems test. By
          // ADO.NET defaults, adding it also creates a unique constraint on the parent _ROWKEY
          // column and a foreign key on the child, so duplicate parent keys or detail rows without
          // a parent row make Add throw.
          data.Relations.Add("RowKeys", data.Tables["Items"].Columns["_ROWKEY"],
                             data.Tables["Details"].Columns["_ROWKEY"]);
        }

        return data;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, 
                                      "additionalFilter", additionalFilter,
                                      "combineItems", combineItems);
      }
    }

    /// <summary>
    /// Loads the quote-group rows for a view; the command text comes from ItemViews and is copied
    /// into sql for the log.
    /// </summary>
    public DataTable QueryGroups(ItemView view, long buyOutPackageId)
    {
      String sql = "";

      try
      {
        DataTable groups = new DataTable("Groups");

        SqlCommand cmd = mDatabase.ItemViews.GroupQueryCommand(view, buyOutPackageId);
        // The command joins whatever transaction is open on the connection; SqlClient refuses to
        // run a command on a connection with a pending local transaction unless the command's
        // Transaction is set to it.
        cmd.Transaction = mDatabase.CurrentTransaction;

        sql = cmd.CommandText;

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          groups.Load(reader);
        }

        return groups;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, "sql", sql);
      }
    }

    /// <summary>
    /// Runs the item query built by ItemViews into a table named Items, then sets each column's
    /// ReadOnly flag. rowKey and additionalFilter are passed unchanged to the command builder.
    /// </summary>
    private void zzQueryItems(DataSet ds, ItemView view, long buyOutPackageId, String additionalFilter, Boolean combineItems, String rowKey = "")
    {
      String sql = "";

      try
      {
        DataTable table = new DataTable("Items");

        SqlCommand cmd = mDatabase.ItemViews.ItemQueryCommand(view, buyOutPackageId, additionalFilter, combineItems, rowKey);
        cmd.Transaction = mDatabase.CurrentTransaction;

        sql = cmd.CommandText;

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          table.Load(reader);
        }

        // DataTable.Load gives each column a Caption equal to its name, so the switch matches
        // result column names. The listed columns stay writable so the grid can edit them and
        // _ROWVERSION can be refreshed after a save; every other column, including any added to a
        // view later, becomes read-only.
        foreach (DataColumn column in table.Columns)
        {
          switch(column.Caption)
          {
            case "EstimateItem_Description":
            case "EstimateItem_Units":
            case "EstimateItem_UnitOfMeasure":
            case "EstimateItem_UnitPrice":
            case "EstimateItem_Amount":
            case "EstimateItem_JobCostJob":
            case "EstimateItem_JobCostExtra":
            case "EstimateItem_JobCostCode":
            case "EstimateItem_JobCostCategory":
            case "EstimateItem_TaxGroup":
            case "EstimateItem_Notes":
            case "QuoteGroup_Description":
            case "_ROWVERSION":
              column.ReadOnly = false;
              break;
            default:
              column.ReadOnly = true;
              break;
          }
        }

        ds.Tables.Add(table);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, 
                                      "additionalFilter", additionalFilter,
                                      "combineItems", combineItems, 
                                      "sql", sql);
      }
    }

    /// <summary>
    /// Loads the Details table used when items are combined; with combineItems false it returns
    /// before building any command, so callers can call it unconditionally.
    /// </summary>
    private void zzQueryDetails(DataSet ds, ItemView view, long buyOutPackageId, String additionalFilter, Boolean combineItems, String rowKey = "")
    {
      String sql = "";

      try
      {
        if (!combineItems) return;

        DataTable table = new DataTable("Details");

        SqlCommand cmd = mDatabase.ItemViews.ItemDetailCommand(view, buyOutPackageId, additionalFilter, rowKey);
        cmd.Transaction = mDatabase.CurrentTransaction;

        sql = cmd.CommandText;

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          table.Load(reader);
        }

        ds.Tables.Add(table);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId,
                                      "additionalFilter", additionalFilter,
                                      "combineItems", combineItems,
                                      "sql", sql);
      }
    }

    /// <summary>
    /// Single-item form; the id is stored with an empty string value because only the dictionary
    /// keys are used.
    /// </summary>
    public DataSet QueryFreshItemData(ItemView view, long buyOutPackageId, String rowKey, Boolean combineItems,
                                      long itemId)
    {
      Dictionary<long, String> items = new Dictionary<long, String>();

      items.Add(itemId, "");

      return QueryFreshItemData(view, buyOutPackageId, rowKey, combineItems, items);
    }

    /// <summary>
    /// Reloads selected rows after edits by turning their ids into an extra filter on the item and
    /// detail queries. Unlike QueryItemData, this result gets no RowKeys relation.
    /// </summary>
    public DataSet QueryFreshItemData(ItemView view, long buyOutPackageId, String rowKey, Boolean combineItems,
                                      Dictionary<long, String> itemList)
    {
      String sql = "";

      try
      {
        List<String> ids = new List<String>();

        foreach (KeyValuePair<long, String> item in itemList) ids.Add(item.Key.ToString());

        // For ids 5, 9 and 12 the filter is [EstimateItem].[ItemId] IN (5,9,12); the ids are
        // numeric dictionary keys, and at least one is needed for the IN list to be valid SQL.
        sql = Str.Enclose("EstimateItem", "[]") + "." +
              Str.Enclose("ItemId", "[]") + " IN (" + String.Join(",", ids) + ")";

        DataSet data = new DataSet("Items");

        zzQueryItems(data, view, buyOutPackageId, sql, combineItems, rowKey);
        zzQueryDetails(data, view, buyOutPackageId, sql, combineItems, rowKey);

        return data;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId,
                                      "rowKey", rowKey,
                                      "combineItems", combineItems,
                                      "itemFilter", sql);
      }
    }

    /// <summary>
    /// Edits one field of an estimate item with optimistic concurrency: the stored RowVersion must
    /// equal the caller's, otherwise an update-conflict exception carrying the current item is
    /// thrown. A missing item throws not-found.
    /// </summary>
    public void UpdateItemField(long buyOutPackageId, String fieldName, object value, long itemId, String rowVersion)
    { 
      try
      {
        EstimateItem item = mDatabase.EstimateItems.Read(itemId);

        if (item == null)
          throw new DataEntityNotFoundException();

        if (item.RowVersion != rowVersion)
          throw new DataEntityUpdateConflictException<EstimateItem>(item);

        // Changing Units or UnitPrice recomputes Amount and turns lump sum off, so Units 10 with
        // UnitPrice 2.5 gives Amount 25. Setting Amount switches the item to lump sum and stores
        // the value in LumpSumAmount, leaving Amount as it was. Any other field name goes through
        // SetProperty.
        switch (fieldName)
        {
          case EstimateItem.Fields.Units:
            item.Units = SafeCast.ToDouble(value);
            item.Amount = item.Units * item.UnitPrice;
            item.IsLumpSum = false;
            break;
          case EstimateItem.Fields.UnitPrice:
            item.UnitPrice = SafeCast.ToDouble(value);
            item.Amount = item.Units * item.UnitPrice;
            item.IsLumpSum = false;
            break;
          case EstimateItem.Fields.Amount:
            item.IsLumpSum = true;
            item.LumpSumAmount = SafeCast.ToDouble(value);
            break;
          default:
            item.SetProperty(fieldName, value);
            break;
        }

        mDatabase.EstimateItems.Update(item);

        rowVersion = item.RowVersion;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Assigns several items to a named quote group, or takes them out of their groups when the
    /// name is empty. Validation, which may ask the user to confirm through OnConfirmingAction,
    /// runs before the transaction; a refusal returns with nothing changed. Each dictionary value
    /// is that item's row version.
    /// </summary>
    public void AssignQuoteGroup(long buyOutPackageId, 
                                 String quoteGroupName, 
                                 String rowKey, 
                                 Dictionary<long, String> items)
    { 
      try 
      {
        if (!zzValidateQuoteGroupAction(buyOutPackageId, quoteGroupName, items)) return;

        // All items are moved inside one transaction, so one stale row version or item-type
        // mismatch rolls back the whole batch.
        mDatabase.BeginTransaction();

        foreach (KeyValuePair<long, String> item in items)
          zzAssignQuoteGroup(buyOutPackageId, quoteGroupName, item.Key, item.Value);

        mDatabase.CommitTransaction();
      }
      catch (Exception e)
      {
        mDatabase.RollBackTransaction();

        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Decides whether items may join a group in its current status: a committed group throws, a
    /// group with a selected vendor, received pricing or sent requests needs the user's
    /// confirmation, and any other status passes. Clearing sent and received dates and the selected
    /// quote after a confirmed move is done later in zzAssignQuoteGroup.
    /// </summary>
    private Boolean zzValidateQuoteGroupAssignment(BuyOutPackage buyOutPackage, QuoteGroup newQuoteGroup)
    {
      try
      {
        switch (newQuoteGroup.Status)
        {
          case QuoteGroup.QuoteGroupStatusEnum.Committed:
            throw new DataValidationException("New items cannot be assigned to a Quote Group that is committed.", "");
          case QuoteGroup.QuoteGroupStatusEnum.Selected:
            return OnConfirmingAction(buyOutPackage, "A vendor has already been selected for the " +
                   Str.Quote(newQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you assign another item to the quote group now, the vendor will be unselected " +
                   "and the quote group status will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          case QuoteGroup.QuoteGroupStatusEnum.Received:
            return OnConfirmingAction(buyOutPackage, "Pricing data has been received from vendors " +
                   "for the " + Str.Quote(newQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you assign another item to the quote group now, the status of the quotes will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          case QuoteGroup.QuoteGroupStatusEnum.Sent:
            return OnConfirmingAction(buyOutPackage, "Requests for pricing have already been sent " +
                   "for the " + Str.Quote(newQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you assign another item to the quote group now, the status of the quotes will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          default:
            return true;
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Same status rules as zzValidateQuoteGroupAssignment, applied to the group an item is
    /// leaving, with wording for removal.
    /// </summary>
    private Boolean zzValidateQuoteGroupUnassignment(BuyOutPackage buyOutPackage, QuoteGroup existingQuoteGroup)
    {
      try
      {
        switch (existingQuoteGroup.Status)
        {
          case QuoteGroup.QuoteGroupStatusEnum.Committed:
            throw new DataValidationException("Items cannot be removed from a quote group that has been committed.", "");
          case QuoteGroup.QuoteGroupStatusEnum.Selected:
            return OnConfirmingAction(buyOutPackage, "A vendor has already been selected for the " +
                    Str.Quote(existingQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you remove an item from this quote group now, the vendor will be unselected " +
                   "and the quote group status will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          case QuoteGroup.QuoteGroupStatusEnum.Received:
            return OnConfirmingAction(buyOutPackage, "Pricing data has been received from vendors " +
                   "for the " + Str.Quote(existingQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you remove an item from the quote group now, the status of the quote group will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          case QuoteGroup.QuoteGroupStatusEnum.Sent:
            return OnConfirmingAction(buyOutPackage, "Requests for pricing have already been sent " +
                   "for the " + Str.Quote(existingQuoteGroup.Description, '\'') + " quote group.\r\n\r\n" +
                   "If you remove an item from the quote group now, the status of the quote group will be changed back to 'New'.\r\n\r\n" +
                   "Do you want to continue?");
          default:
            return true;
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Runs the checks for a move or removal once per group rather than once per item. The target
    /// group, if it exists, gets the assignment check, and each distinct current group of the
    /// listed items gets the unassignment check. For five items in groups A, A, B, A and B the user
    /// sees at most two removal prompts. The first refusal returns false.
    /// </summary>
    private Boolean zzValidateQuoteGroupAction(long buyOutPackageId, String quoteGroupName, Dictionary<long, String> itemList)
    {
      try
      {
        Dictionary<long, long> checkedGroups = new Dictionary<long, long>();

        BuyOutPackage buyOutPackage = mDatabase.BuyOutPackages.Read(buyOutPackageId);

        // check new quote group
        if (quoteGroupName != "")
        {
          // An empty name means removal, as DeleteItems passes, and a name with no matching group
          // means a new group will be created, so neither case gets an assignment check.
          QuoteGroup newQuoteGroup = mDatabase.QuoteGroups.FullFind(buyOutPackageId, quoteGroupName);

          if (newQuoteGroup != null)
          {
            if (!zzValidateQuoteGroupAssignment(buyOutPackage, newQuoteGroup))
              return false;
          }
        }

        // check existing quote groups and validate unassignment
        foreach (KeyValuePair<long, String> pair in itemList)
        {
          EstimateItem i = mDatabase.EstimateItems.Read(pair.Key);

          if (i.QuoteGroupId != null)
          {
            if (!checkedGroups.ContainsKey((long) i.QuoteGroupId))
            {
              QuoteGroup existingQuoteGroup = mDatabase.QuoteGroups.FullRead(i.QuoteGroupId);

              if (!zzValidateQuoteGroupUnassignment(buyOutPackage, existingQuoteGroup))
                  return false;

              checkedGroups.Add((long) i.QuoteGroupId, (long) i.QuoteGroupId);
            }
          }
        }

        return true;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, "quoteGroupName", quoteGroupName);
      }
    }

    /// <summary>
    /// Single-item move without its own transaction; it runs in whatever transaction the caller has
    /// open.
    /// </summary>
    public void AssignQuoteGroup(long buyOutPackageId, String quoteGroupName, long itemId, String rowVersion)
    {
      Dictionary<long, String> items = new Dictionary<long, String>();

      items.Add(itemId, rowVersion);

      if (!zzValidateQuoteGroupAction(buyOutPackageId, quoteGroupName, items)) return;

      zzAssignQuoteGroup(buyOutPackageId, quoteGroupName, itemId, rowVersion);
    }

    /// <summary>
    /// Resolves a name to a group id for an item of the given type. A blank or whitespace name
    /// yields null, which clears the item's group. An existing group of another item type throws; a
    /// name not found creates a new group of the item's type.
    /// </summary>
    private long? zzGetOrCreateQuoteGroupId(String quoteGroupName, long buyOutPackageId, EstimateItemTypeEnum itemType)
    {
      try
      {
        if (quoteGroupName.Trim() == "") return null;

        QuoteGroup quoteGroup = mDatabase.QuoteGroups.Find(buyOutPackageId, quoteGroupName);

        if (quoteGroup != null) 
        {
          if (quoteGroup.ItemType != itemType)
            throw new DataValidationException(itemType.ToString() + " item cannot be assigned to a " +
            quoteGroup.ItemType.ToString() + " quote group." +
            "  Select a " + itemType.ToString() + " quote group or create a new " + itemType.ToString() +
            " quote group with a different name.", "");

          return quoteGroup.QuoteGroupId;
        }

        // not found - create new
        quoteGroup = new QuoteGroup() { BuyOutPackageId = buyOutPackageId, 
                                        ItemType = itemType, 
                                        Description = quoteGroupName };

        mDatabase.QuoteGroups.Create(quoteGroup);

        return quoteGroup.QuoteGroupId;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupName", quoteGroupName, "buyOutPackageId", buyOutPackageId, 
                                      "itemType", itemType);
      }
    }

    /// <summary>
    /// Reads an item and rejects it when missing or when its RowVersion differs from the caller's,
    /// so moves and deletes work from the version the caller last saw.
    /// </summary>
    private EstimateItem zzReadItem(long itemId, String rowVersion)
    {
      try
      {
        EstimateItem item = mDatabase.EstimateItems.Read(itemId);

        if (item == null)
          throw new DataEntityNotFoundException();

        if (item.RowVersion != rowVersion)
          throw new DataEntityUpdateConflictException<EstimateItem>(item);

        return item;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "itemId", itemId, "rowVersion", rowVersion);
      }
    }

    /// <summary>
    /// Moves one item to the group named by quoteGroupName and does nothing if the group is
    /// unchanged. Otherwise both the old and the new group have their quotes' sent and received
    /// dates cleared, any quote items for this item deleted and their selected quote cleared, since
    /// the set of items being priced changes on both sides. Subscribers are notified only after the
    /// item is saved so they read the new assignment.
    /// </summary>
    private void zzAssignQuoteGroup(long buyOutPackageId, String quoteGroupName, long itemId, String rowVersion)
    {
      try 
      {
        // read item and validate row version
        EstimateItem item = zzReadItem(itemId, rowVersion);

        // get or create quote group ID
        long? groupId = zzGetOrCreateQuoteGroupId(quoteGroupName, buyOutPackageId, item.ItemType);

        // if the item is already assigned to this quote group - then we're done
        if (item.QuoteGroupId == groupId) return;

        // remember existing quote group ID
        long? existingQuoteGroupId = item.QuoteGroupId;

        // unassign quotes if this is changing
        zzUnassignQuotes(existingQuoteGroupId, itemId);
        zzUnassignQuotes(groupId, itemId);

        // clear the selected quote of both quote groups
        zzUnassignQuoteGroup(existingQuoteGroupId);
        zzUnassignQuoteGroup(groupId);

        // assign the item to the quote group
        item.QuoteGroupId = groupId;

        // The item is saved only after both groups are reset, so a failure during a reset leaves
        // it in its old group.
        mDatabase.EstimateItems.Update(item);

        // notify subscribers of quote groups of change
        zzNotifyQuoteGroupSubscribers(existingQuoteGroupId);
        zzNotifyQuoteGroupSubscribers(groupId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Notification failures are logged but not rethrown, so the item update that came before
    /// stands.
    /// </summary>
    private void zzNotifyQuoteGroupSubscribers(long? quoteGroupId)
    {
      try
      {
        if (quoteGroupId == null) return;

        mDatabase.QuoteGroups.OnUpdated(this, quoteGroupId);
      }
      catch (Exception e)
      {
        Logging.LogException(e, "quoteGroupId", quoteGroupId);
      }
    }

    /// <summary>
    /// A null group means the item had or gets no group and there is nothing to reset. Otherwise
    /// the group's quotes are reset, then only this item's quote items are deleted.
    /// </summary>
    private void zzUnassignQuotes(long? quoteGroupId, long itemId)
    {
      try
      {
        if (quoteGroupId == null) return;

        zzResetQuotes(quoteGroupId.Value);
        zzRemoveQuoteItems(quoteGroupId.Value, itemId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupId", quoteGroupId, "itemId", itemId);
      }
    }

    /// <summary>
    /// Clears which quote was selected for the group and saves it.
    /// </summary>
    private void zzUnassignQuoteGroup(long? quoteGroupId)
    {
      try
      {
        if (quoteGroupId == null) return;

        // clear the selected quote of the quote group
        QuoteGroup group = mDatabase.QuoteGroups.Read(quoteGroupId);
        group.SelectedQuoteId = null;
        mDatabase.QuoteGroups.Update(group);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupId", quoteGroupId);
      }
    }

    /// <summary>
    /// Clears DateSent and DateReceived on each quote returned for the group, one update per quote.
    /// </summary>
    private void zzResetQuotes(long quoteGroupId)
    {
      try
      {
        List<Quote> quotes = mDatabase.Quotes.Query(quoteGroupId);

        foreach (Quote quote in quotes)
        {
          quote.DateSent = null;
          quote.DateReceived = null;
          mDatabase.Quotes.Update(quote);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupId", quoteGroupId);
      }
    }

    /// <summary>
    /// Deletes the quote items that tie this estimate item to each quote of the group; quote items
    /// for other items stay.
    /// </summary>
    private void zzRemoveQuoteItems(long quoteGroupId, long itemId)
    {
      try
      {  
        List<Quote> quotes = mDatabase.Quotes.Query(quoteGroupId);

        foreach (Quote quote in quotes)
        {
          List<QuoteItem> quoteItems = mDatabase.QuoteItems.Query(quote.QuoteId, itemId);

          foreach (QuoteItem quoteItem in quoteItems)
            mDatabase.QuoteItems.Delete(quoteItem, false);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupId", quoteGroupId, "itemId", itemId);
      }
    }

    /// <summary>
    /// Copies a package with its quote groups, quotes, estimates, phases, items and quote items
    /// into a new package in toFolderId under packageName. IDMap records each source object against
    /// its copy so child rows can have their foreign keys translated. The order follows those
    /// lookups: groups and their quotes come before estimates because items carry a QuoteGroupId,
    /// and quote items come last because they need both new quote ids and new item ids.
    /// </summary>
    public BuyOutPackage CopyBuyoutPackage(long fromPackageId, long? toFolderId, String packageName)
    { 
      try 
      {
        IDMap map = new IDMap();

        BuyOutPackage fromPackage = Read(fromPackageId);

        BuyOutPackage toPackage = fromPackage.Clone();
        toPackage.FolderId = toFolderId;
        toPackage.Description = packageName;

        mDatabase.BuyOutPackages.Create(toPackage);

        // add mapping for package
        map.Add(fromPackage, toPackage);

        zzCopyBOPkgQuoteGroups(fromPackage, map);
        zzCopyBOPkgEstimates(fromPackage, map);
        zzCopyBOPkgQuoteItems(fromPackage, map);

        return toPackage;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "fromPackageId", fromPackageId, "toFolderId", toFolderId, "packageName", packageName);
      }
    }

    /// <summary>
    /// Each group is cloned onto the new package, recorded in the map, and its quotes are copied
    /// straight away so they can look up the group's new id.
    /// </summary>
    private void zzCopyBOPkgQuoteGroups(BuyOutPackage sourcePkg, IDMap map)
    {
      try
      {
        List<QuoteGroup> sourceGroups = mDatabase.QuoteGroups.Query(sourcePkg.BuyOutPackageId);

        foreach (QuoteGroup sourceGroup in sourceGroups)
        {
          QuoteGroup targetGroup = sourceGroup.Clone();
          targetGroup.BuyOutPackageId = map.NewIdFor<BuyOutPackage>(sourceGroup.BuyOutPackageId);

          mDatabase.QuoteGroups.Create(targetGroup);

          // add mapping for quote group
          map.Add(sourceGroup, targetGroup);

          zzCopyBOPkgQuotes(sourceGroup, map);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Quotes are cloned onto the copied group and recorded in the map for the later quote-item
    /// pass.
    /// </summary>
    private void zzCopyBOPkgQuotes(QuoteGroup sourceQuoteGroup, IDMap map)
    {
      try
      {
        List<Quote> sourceQuotes = mDatabase.Quotes.Query(sourceQuoteGroup.QuoteGroupId);

        foreach (Quote sourceQuote in sourceQuotes)
        {
          Quote targetQuote = sourceQuote.Clone();
          targetQuote.QuoteGroupId = map.NewIdFor<QuoteGroup>(sourceQuote.QuoteGroupId);

          mDatabase.Quotes.Create(targetQuote);

          // add mapping for quote
          map.Add(sourceQuote, targetQuote);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Each estimate is copied with its phases before its items, since item PhaseId is translated
    /// through the map.
    /// </summary>
    private void zzCopyBOPkgEstimates(BuyOutPackage sourcePkg, IDMap map)
    {
      try
      {
        List<Estimate> sourceEstimates = mDatabase.Estimates.Query(sourcePkg.BuyOutPackageId);

        foreach (Estimate sourceEstimate in sourceEstimates)
        {
          Estimate targetEstimate = sourceEstimate.Clone();
          targetEstimate.BuyOutPackageId = map.NewIdFor<BuyOutPackage>(sourceEstimate.BuyOutPackageId);

          mDatabase.Estimates.Create(targetEstimate);

          // add mapping for estimate
          map.Add(sourceEstimate, targetEstimate);

          zzCopyBOPkgEstimatePhases(sourceEstimate, map);
          zzCopyBOPkgEstimateItems(sourceEstimate, map);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Copies the phase tree from the top level (parentPhaseId null) downward. A phase is created
    /// and mapped before its children are fetched, so NewNullableIdFor can translate each child's
    /// ParentPhaseId; for a phase A with child A.1, A's copy is in the map when A.1 is cloned.
    /// </summary>
    private void zzCopyBOPkgEstimatePhases(Estimate sourceEst, IDMap map, long? parentPhaseId = null)
    {
      try
      {
        List<EstimatePhase> sourcePhases = mDatabase.EstimatePhases.Query(sourceEst.EstimateId, parentPhaseId);

        foreach (EstimatePhase sourcePhase in sourcePhases)
        {
          EstimatePhase targetPhase = sourcePhase.Clone();
          targetPhase.EstimateId = map.NewIdFor<Estimate>(sourcePhase.EstimateId);
          targetPhase.ParentPhaseId = map.NewNullableIdFor<EstimatePhase>(sourcePhase.ParentPhaseId);

          mDatabase.EstimatePhases.Create(targetPhase);

          // add mapping for phase
          map.Add(sourcePhase, targetPhase);

          // recursively copy child phases
          // so that child phase targetId is in the map
          zzCopyBOPkgEstimatePhases(sourceEst, map, sourcePhase.PhaseId);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "parentPhaseId", parentPhaseId);
      }
    }

    /// <summary>
    /// Items are read in ItemId order; PhaseId goes through NewIdFor, so the item's phase must
    /// already be copied, while the optional quote group goes through NewNullableIdFor.
    /// </summary>
    private void zzCopyBOPkgEstimateItems(Estimate sourceEst, IDMap map)
    {
      try
      {
        List<EstimateItem> sourceItems = mDatabase.EstimateItems.Query(new Filter(EstimateItem.Fields.EstimateId, sourceEst.EstimateId), EstimateItem.Fields.ItemId);

        foreach (EstimateItem sourceItem in sourceItems)
        {
          EstimateItem targetItem = sourceItem.Clone();
          targetItem.EstimateId = map.NewIdFor<Estimate>(sourceItem.EstimateId);
          targetItem.PhaseId = map.NewIdFor<EstimatePhase>(sourceItem.PhaseId);
          targetItem.QuoteGroupId = map.NewNullableIdFor<QuoteGroup>(sourceItem.QuoteGroupId);

          mDatabase.EstimateItems.Create(targetItem);

          // add mapping for item
          map.Add(sourceItem, targetItem);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Reads the source groups and quotes again to reach their quote items; by now each quote and
    /// item they refer to has an entry in the map.
    /// </summary>
    private void zzCopyBOPkgQuoteItems(BuyOutPackage sourcePkg, IDMap map)
    {
      try
      {
        List<QuoteGroup> sourceGroups = mDatabase.QuoteGroups.Query(sourcePkg.BuyOutPackageId);

        foreach (QuoteGroup sourceGroup in sourceGroups)
        {
          List<Quote> sourceQuotes = mDatabase.Quotes.Query(sourceGroup.QuoteGroupId);

          foreach (Quote sourceQuote in sourceQuotes)
          {
            zzCopyBOPkgQuoteItemsEx(sourceQuote, map);
          }
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    private void zzCopyBOPkgQuoteItemsEx(Quote sourceQuote, IDMap map)
    {
      try
      {
        List<QuoteItem> sourceItems = mDatabase.QuoteItems.Query(new Filter(QuoteItem.Fields.QuoteId, sourceQuote.QuoteId),
                                                                 "QuoteItemId");

        foreach (QuoteItem sourceItem in sourceItems)
        {
          QuoteItem targetItem = sourceItem.Clone();
          targetItem.ItemId = map.NewIdFor<EstimateItem>(sourceItem.ItemId);
          targetItem.QuoteId = map.NewIdFor<Quote>(sourceItem.QuoteId);

          mDatabase.QuoteItems.Create(targetItem);

          // add mapping for quote item
          map.Add(sourceItem, targetItem);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Removes the package's dependent rows leaf tables first: quote items, which point at quotes
    /// and items, then estimates with their items and phases, then quote groups with their quotes.
    /// This order keeps any row from being removed while a row still waiting for deletion points at
    /// it.
    /// </summary>
    protected override void DeleteChildren(BuyOutPackage model)
    {
      try
      {
        zzDeleteQuoteItems(model);
        zzDeleteEstimates(model);
        zzDeleteQuoteGroups(model);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Each group's quotes are deleted before the group itself.
    /// </summary>
    private void zzDeleteQuoteGroups(BuyOutPackage pkg)
    {
      try
      {
        List<QuoteGroup> quoteGroups = mDatabase.QuoteGroups.Query(pkg.BuyOutPackageId);

        foreach (QuoteGroup quoteGroup in quoteGroups)
        {
          zzDeleteQuotes(quoteGroup);
          mDatabase.QuoteGroups.Delete(quoteGroup, false);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    private void zzDeleteQuotes(QuoteGroup quoteGroup)
    {
      try
      {
        List<Quote> quotes = mDatabase.Quotes.Query(quoteGroup.QuoteGroupId);

        foreach (Quote quote in quotes)
          mDatabase.Quotes.Delete(quote, false);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    private void zzDeleteEstimates(BuyOutPackage pkg)
    {
      try
      {
        List<Estimate> estimates = mDatabase.Estimates.Query(pkg.BuyOutPackageId);

        foreach (Estimate estimate in estimates)
        {
          // Items are deleted before the phases and the estimate they belong to.
          List<EstimateItem> estimateItems = mDatabase.EstimateItems.Query(estimate.EstimateId, false);

          foreach (EstimateItem estimateItem in estimateItems)
            mDatabase.EstimateItems.Delete(estimateItem, false);

          zzDeleteEstimatePhases(estimate);

          mDatabase.Estimates.Delete(estimate, false);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Post-order recursion: a phase's subphases are deleted before the phase, starting from the
    /// top-level phases when parentPhaseId is null.
    /// </summary>
    private void zzDeleteEstimatePhases(Estimate estimate, long? parentPhaseId = null)
    {
      try
      {
        List<EstimatePhase> estimatePhases = mDatabase.EstimatePhases.Query(estimate.EstimateId, parentPhaseId);

        foreach (EstimatePhase estimatePhase in estimatePhases)
        {
          zzDeleteEstimatePhases(estimate, estimatePhase.PhaseId);
          mDatabase.EstimatePhases.Delete(estimatePhase, false);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    private void zzDeleteQuoteItems(BuyOutPackage pkg)
    {
      // Delete all quote items for quote groups within this buyout package
      try
      {
        List<QuoteGroup> quoteGroups = mDatabase.QuoteGroups.Query(pkg.BuyOutPackageId);

        foreach (QuoteGroup quoteGroup in quoteGroups)
        {
          List<Quote> quotes = mDatabase.Quotes.Query(quoteGroup.QuoteGroupId);

          foreach (Quote quote in quotes)
            zzDeleteQuoteItemsEx(quote);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    private void zzDeleteQuoteItemsEx(Quote quote)
    {
      try
      {
        List<QuoteItem> quoteItems = mDatabase.QuoteItems.Query(new Filter(QuoteItem.Fields.QuoteId, quote.QuoteId),
                                                                "QuoteItemId");

        foreach (QuoteItem quoteItem in quoteItems)
          mDatabase.QuoteItems.Delete(quoteItem, false);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Deletes several items after the same checks a removal from their groups gets; they are
    /// processed in one transaction and rolled back together on failure.
    /// </summary>
    public void DeleteItems(long buyOutPackageId, String rowKey, Dictionary<long, String> items)
    { 
      try
      {
        // validate if item(s) are part of a quote group
        if (!zzValidateQuoteGroupAction(buyOutPackageId, "", items)) return;

        mDatabase.BeginTransaction();

        foreach (KeyValuePair<long, String> item in items)
          zzDeleteItem(buyOutPackageId, item.Key, item.Value);

        mDatabase.CommitTransaction();
      }
      catch (Exception e)
      {
        mDatabase.RollBackTransaction();

        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Single-item form with no transaction of its own.
    /// </summary>
    public void DeleteItems(long buyOutPackageId, long itemId, String rowVersion)
    {
      Dictionary<long, String> items = new Dictionary<long, String>();

      items.Add(itemId, rowVersion);

      if (!zzValidateQuoteGroupAction(buyOutPackageId, "", items)) return;

      zzDeleteItem(buyOutPackageId, itemId, rowVersion);
    }

    /// <summary>
    /// The item row is kept: it leaves its group, is flagged IsDeleted and saved. Its former group
    /// has its quotes reset, this item's quote items deleted and its selected quote cleared, just
    /// as when the item moves to another group.
    /// </summary>
    private void zzDeleteItem(long buyOutPackageId, long itemId, String rowVersion)
    { 
      try
      {
        // read item and validate row version
        EstimateItem item = zzReadItem(itemId, rowVersion);

        // remember existing quote group ID
        long? quoteGroupId = item.QuoteGroupId;

        // unassign quotes
        zzUnassignQuotes(quoteGroupId, itemId);

        // clear the selected quote of the quote group
        zzUnassignQuoteGroup(quoteGroupId);

        // remove the item from the quote group and mark it deleted
        item.QuoteGroupId = null;
        item.IsDeleted = true;

        mDatabase.EstimateItems.Update(item);

        // notify subscribers of quote group of change
        zzNotifyQuoteGroupSubscribers(quoteGroupId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// Reads the package's rows from the BuyoutPackageSummary view, one per item type and category,
    /// into a BuyoutPackageSummaryValues collection.
    /// </summary>
    public BuyoutPackageSummaryValues GetSummary(long buyoutPackageId)
    {
      String sql = "";

      try
      {
        sql = "SELECT * FROM [SecuredView].[BuyoutPackageSummary] WHERE [BuyOutPackageId]=" + buyoutPackageId.ToString();
       
        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
        BuyoutPackageSummaryValues summaries = new BuyoutPackageSummaryValues();

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read()) 
          {
            // These are direct unboxing casts: ItemCount must come back as a 32-bit int,
            // ItemAmount as a double, and ItemType and Category as the underlying types of their
            // enums, or an InvalidCastException is thrown.
            summaries.AddValue((EstimateItemTypeEnum) reader["ItemType"],
                               (BuyoutPackageSummaryValue.SummaryCategoryEnum) reader["Category"],
                               (int) reader["ItemCount"],
                               (double) reader["ItemAmount"]);
          }
        }

        return summaries;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "sql", sql);
      }
    }

    // Auto create quote groups
    public void AutoCreateQuoteGroups(long buyoutPackageId)
    {
      // Runs the grouping step for each item type whose import-default setting is on, with that
      // type's assignment list. The choice follows the settings flags, not the types the last
      // import included, and AssignPreSelectedOnly applies to every type.
      try
      {
        GeneralSettings settings = mDatabase.GeneralSettings.Read();

        if (settings.ImportLaborDefault)
          zzAutoCreateQuoteGroups(buyoutPackageId, EstimateItemTypeEnum.Labor, settings.LaborQuoteGroupAssignment, settings.AssignPreSelectedOnly);

        if (settings.ImportMaterialDefault)
          zzAutoCreateQuoteGroups(buyoutPackageId, EstimateItemTypeEnum.Material, settings.MaterialQuoteGroupAssignment, settings.AssignPreSelectedOnly);

        if (settings.ImportSubcontractDefault)
          zzAutoCreateQuoteGroups(buyoutPackageId, EstimateItemTypeEnum.Subcontract, settings.SubcontractQuoteGroupAssignment, settings.AssignPreSelectedOnly);

        if (settings.ImportEquipmentDefault)
          zzAutoCreateQuoteGroups(buyoutPackageId, EstimateItemTypeEnum.Equipment, settings.EquipmentQuoteGroupAssignment, settings.AssignPreSelectedOnly);

        if (settings.ImportOtherDefault)
          zzAutoCreateQuoteGroups(buyoutPackageId, EstimateItemTypeEnum.Other, settings.OtherQuoteGroupAssignment, settings.AssignPreSelectedOnly);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId);
      }
    }

    /// <summary>
    /// Assigns this package's ungrouped items of one type to auto-created groups. groupAssignment
    /// is a comma-separated list naming columns of the query below, such as "PhaseCode,Vendor", and
    /// an empty list does nothing. Items with the same values in those columns end up in the same
    /// group.
    /// </summary>
    private void zzAutoCreateQuoteGroups(long buyoutPackageId, 
                                         EstimateItemTypeEnum itemType,
                                         String groupAssignment,
                                         Boolean assignPreselectedOnly)
    {
      String sql = "";

      try
      {
        if (groupAssignment == "") return;

        // The aliases here are the names groupAssignment may use. GroupPhaseCode is the code of
        // the item's parent phase through the second join on EstimatePhase, and Vendor is the
        // company name; the outer joins leave these null when the item has no vendor or its phase
        // has no parent.
        sql = "SELECT " + 
          "[Item].[ItemId] AS [ItemId], " +
          "[Phase].[PhaseCode] AS [PhaseCode], " +
          "[GroupPhase].[PhaseCode] AS [GroupPhaseCode], " +
          "[Item].[BomClass] AS [BomClass], " +
          "[Item].[BomDescription] AS [BomDescription], " +
          "[Item].[ModelName] AS [ModelName], " +
          "[Item].[AssemblyName] AS [AssemblyName], " +
          "[Item].[Location] AS [Location], " +
          "[Vendor].[Name] AS [Vendor], " +
          "[Item].[Wbs01] AS [Wbs01], " +
          "[Item].[Wbs02] AS [Wbs02], " +
          "[Item].[Wbs03] AS [Wbs03], " +
          "[Item].[Wbs04] AS [Wbs04], " +
          "[Item].[Wbs05] AS [Wbs05], " +
          "[Item].[Wbs06] AS [Wbs06], " +
          "[Item].[Wbs07] AS [Wbs07], " +
          "[Item].[Wbs08] AS [Wbs08], " +
          "[Item].[Wbs09] AS [Wbs09], " +
          "[Item].[Wbs10] AS [Wbs10], " +
          "[Item].[Wbs11] AS [Wbs11], " +
          "[Item].[Wbs12] AS [Wbs12], " +
          "[Item].[Wbs13] AS [Wbs13], " +
          "[Item].[Wbs14] AS [Wbs14], " +
          "[Item].[Wbs15] AS [Wbs15], " +
          "[Item].[Wbs16] AS [Wbs16], " +
          "[Item].[Wbs17] AS [Wbs17], " +
          "[Item].[Wbs18] AS [Wbs18], " +
          "[Item].[Wbs19] AS [Wbs19], " +
          "[Item].[Wbs20] AS [Wbs20], " +
          "[Item].[Wbs21] AS [Wbs21], " +
          "[Item].[Wbs22] AS [Wbs22], " +
          "[Item].[Wbs23] AS [Wbs23], " +
          "[Item].[Wbs24] AS [Wbs24], " +
          "[Item].[Wbs25] AS [Wbs25], " +
          "[Item].[Wbs26] AS [Wbs26], " +
          "[Item].[Wbs27] AS [Wbs27], " +
          "[Item].[Wbs28] AS [Wbs28], " +
          "[Item].[Wbs29] AS [Wbs29], " +
          "[Item].[Wbs30] AS [Wbs30], " +
          "[Item].[Wbs31] AS [Wbs31], " +
          "[Item].[Wbs32] AS [Wbs32], " +
          "[Item].[Wbs33] AS [Wbs33], " +
          "[Item].[Wbs34] AS [Wbs34], " +
          "[Item].[Wbs35] AS [Wbs35], " +
          "[Item].[Wbs36] AS [Wbs36], " +
          "[Item].[Wbs37] AS [Wbs37], " +
          "[Item].[Wbs38] AS [Wbs38], " +
          "[Item].[Wbs39] AS [Wbs39], " +
          "[Item].[Wbs40] AS [Wbs40] " +
          "FROM " +
          "[Secured].[EstimateItem] AS [Item] " +
          "LEFT OUTER JOIN " +
          "[Secured].[Estimate] ON [Estimate].[EstimateId]=[Item].[EstimateId] " +
          "LEFT OUTER JOIN " +
          "[Secured].[Company] AS [Vendor] ON [Vendor].[CompanyId]=[Item].[CompanyId] " +
          "LEFT OUTER JOIN " +
          "[Secured].[EstimatePhase] AS [Phase] ON [Phase].[PhaseId]=[Item].[PhaseId] " +
          "LEFT OUTER JOIN " +
          "[Secured].[EstimatePhase] AS [GroupPhase] ON [GroupPhase].[PhaseId]=[Phase].[ParentPhaseId] " +
          "WHERE " +
          "[Estimate].[BuyOutPackageId]=" + buyoutPackageId.ToString() + " AND " +
          "[Item].[ItemType]=" + ((byte)itemType).ToString() + " AND " +
          "[Item].[QuoteGroupId] IS NULL";

        // With AssignPreSelectedOnly, items without a vendor are left ungrouped.
        if (assignPreselectedOnly) sql += " AND [Item].[CompanyId] IS NOT NULL";

        // Auto-created groups are loaded once and the same dictionary is passed for every item, so
        // a group created for one item is reused by later items with the same values.
        Dictionary<String, QuoteGroup> existingQuoteGroups = zzGetExistingQuoteGroups(buyoutPackageId, itemType);

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
        DataTable itemTable = new DataTable();

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          itemTable.Load(reader);
        }

        // Entries are used exactly as written and must match an alias with no surrounding spaces,
        // or the row lookup throws; empty entries from doubled or trailing commas are skipped
        // later.
        List<String> codes = groupAssignment.Split(',').ToList();

        foreach (DataRow item in itemTable.Rows)
          zzAutoCreateQuoteGroup(buyoutPackageId, itemType, item, codes, existingQuoteGroups);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "itemType", itemType,
                                   "groupAssignment", groupAssignment,
                                   "sql", sql);
      }
    }

    /// <summary>
    /// Builds the group description for one item from the chosen columns, joined with ", "; with
    /// codes PhaseCode and Vendor and values 100 and V it is "100, V". If any chosen column is
    /// empty for this item, including a null from an outer join, the item is left without a group.
    /// </summary>
    private void zzAutoCreateQuoteGroup(long buyoutPackageId, 
                                        EstimateItemTypeEnum itemType, 
                                        DataRow item, 
                                        List<String> codes, 
                                        Dictionary<String, QuoteGroup> existingQuoteGroups)
    {
      String quoteGroupDesc = "";
      String hash = "";
      long itemId = 0;

      try
      { 
        // Generate quote group description
        List<String> values = new List<string>();

        foreach (String code in codes)
        {
          if (code != "")
          {
            String value = item[code].ToString();
            // Returning here skips only this item; the loop in zzAutoCreateQuoteGroups goes on
            // with the rest.
            if (value == "") return; // if we're unable to generate a subgroup - dont create a quote group
            values.Add(item[code].ToString());
          }
        }

        quoteGroupDesc = String.Join(", ", values);

        // Generate quote group hash
        SHA256 algorithm = SHA256.Create();

        // The group key is the SHA-256 of the description's ASCII bytes written as 64 lowercase
        // hex characters and stored in the group's Source. It is taken before any " (n)" suffix is
        // added, so it still identifies the value combination after the description is renamed for
        // uniqueness.
        StringBuilder hasher = new StringBuilder();

        foreach (byte b in algorithm.ComputeHash(Encoding.ASCII.GetBytes(quoteGroupDesc)))
          hasher.Append(b.ToString("X2"));
          
        hash = hasher.ToString().ToLower();

        // lookup quote group in local list by hash
        if (!existingQuoteGroups.ContainsKey(hash))
        {
          // check if desc is unique
          quoteGroupDesc = zzGetUniqueQuoteGroupDesc(buyoutPackageId, quoteGroupDesc);

          // A new group is created only when no auto-created group of this type in the package has
          // the key; its description is first made unique because the name lookup covers all
          // groups of the package, whatever their type.
          QuoteGroup quoteGroup = new QuoteGroup();
          quoteGroup.BuyOutPackageId = buyoutPackageId;
          quoteGroup.Description = quoteGroupDesc;
          quoteGroup.ItemType = itemType;
          quoteGroup.Source = hash;

          mDatabase.QuoteGroups.Create(quoteGroup);
          
          existingQuoteGroups.Add(quoteGroup.Source, quoteGroup);
        }

        // get cached quote group from local list
        QuoteGroup group = existingQuoteGroups[hash];

        // assign quote group to item
        itemId = (long) item["ItemId"];

        // The item is re-read and saved on its own; the ItemId cast above requires the column to
        // be a 64-bit integer.
        EstimateItem estItem = mDatabase.EstimateItems.Read(itemId);
        estItem.QuoteGroupId = group.QuoteGroupId;

        mDatabase.EstimateItems.Update(estItem);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "itemType", itemType,
                                   "quoteGroupDesc", quoteGroupDesc, "hash", hash, "itemId", itemId);
      }
    }

    /// <summary>
    /// Appends " (2)", " (3)" and so on until no group in the package has the name, with one lookup
    /// per attempt. If "100, V" and "100, V (2)" exist the result is "100, V (3)"; a free name is
    /// returned unchanged.
    /// </summary>
    private String zzGetUniqueQuoteGroupDesc(long buyOutPackageId, String desc)
    {
      int seq = 1;

      while (true)
      {
        String name = desc + (seq > 1 ? " (" + seq.ToString() + ")" : "");

        QuoteGroup existing = mDatabase.QuoteGroups.Find(buyOutPackageId, name);

        if (existing == null) return name;

        seq++;
      }
    }

    /// <summary>
    /// Indexes the package's groups of one item type by Source. Groups with a null or empty Source,
    /// such as those made by zzGetOrCreateQuoteGroupId, are left out, so auto-grouping does not
    /// reuse them even when their description matches. Two groups with the same Source make Add
    /// throw.
    /// </summary>
    private Dictionary<String, QuoteGroup> zzGetExistingQuoteGroups(long buyoutPackageId, EstimateItemTypeEnum itemType)
    {
      try
      {
        List<QuoteGroup> groups = mDatabase.QuoteGroups.Query(buyoutPackageId, itemType);
        Dictionary<String, QuoteGroup> quoteGroups = new Dictionary<String, QuoteGroup>();

        foreach (QuoteGroup group in groups)
        {
          if ((group.Source ?? "") != "")
            quoteGroups.Add(group.Source, group);
        }

        return quoteGroups;
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "itemType", itemType);
      }
    }

    /// <summary>
    /// When KeepPreselectedVendors is on, creates a quote for each distinct pair of quote group and
    /// vendor found on the package's items and fills it with quote items. A package that cannot be
    /// read is skipped. The pricing effective date is passed on as is, and zzCreateQuoteItem uses
    /// today when it is null.
    /// </summary>
    public void CreateQuotesForPreselectedVendors(long buyoutPackageId)
    {
      String sql = "";

      try
      {
        GeneralSettings settings = mDatabase.GeneralSettings.Read();

        // Create PreSelected Vendor Quotes
        if (settings.KeepPreselectedVendors == false) return;

        // Read the buyout package pricing effective date
        // to lookup vendor prices on create VendorQuote new
        BuyOutPackage buyOutPackage = mDatabase.BuyOutPackages.SafeRead(buyoutPackageId);

        if (buyOutPackage == null) return;

        sql = "SELECT DISTINCT " +
                "[Item].[QuoteGroupId], [Item].[CompanyId] " +
              "FROM "+ 
                "[Secured].[EstimateItem] AS [Item]" +
              "LEFT OUTER JOIN " +
                "[Secured].[Estimate] AS [Estimate] ON [Estimate].[EstimateId]=[Item].[EstimateId] "+
              "WHERE " +
                "[Estimate].[BuyOutPackageId]=" + buyoutPackageId.ToString() + " AND " +
                "[Item].[QuoteGroupId] IS NOT NULL AND [Item].[CompanyId] IS NOT NULL";

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
        DataTable dataTable = new DataTable();

        using (SqlDataReader reader = cmd.ExecuteReader())
          dataTable.Load(reader);

        // Both id columns are unboxed directly as long, so they must come back as 64-bit integers.
        foreach (DataRow dr in dataTable.Rows)
          zzCreateQuote((long)dr["QuoteGroupId"], (long)dr["CompanyId"], buyOutPackage.PricingEffectiveDate);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "sql", sql);
      }
    }

    /// <summary>
    /// Finds or creates the quote for one group and vendor, then offers each item returned for the
    /// group to zzCreateQuoteItem, not just the items preselected for this vendor; that method
    /// decides which become quote items.
    /// </summary>
    private void zzCreateQuote(long quoteGroupId, long companyId, DateTime? pricingEffectiveDate)
    {
      try
      {
        Quote quote = mDatabase.Quotes.Find(quoteGroupId, companyId);

        if (quote == null)
        {
          quote = new Quote();
          quote.QuoteGroupId = quoteGroupId;
          quote.VendorCompanyId = companyId;

          mDatabase.Quotes.Create(quote);
        }

        List<EstimateItem> groupItems = mDatabase.EstimateItems.Query(quoteGroupId);

        foreach (EstimateItem groupItem in groupItems)
          zzCreateQuoteItem(groupItem, quote, pricingEffectiveDate);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "quoteGroupId", quoteGroupId, "companyId", companyId);
      }
    }

    /// <summary>
    /// Adds at most one quote item per item on a quote; an existing one is left as it is, so
    /// repeating an import neither duplicates nor overwrites entered prices. The vendor's catalog
    /// price is looked up by vendor, phase code, item number, type, unit of measure and effective
    /// date, defaulting to today.
    /// </summary>
    private void zzCreateQuoteItem(EstimateItem estItem, Quote quote, DateTime? pricingEffectiveDate)
    {
      try
      {
        QuoteItem quoteItem = mDatabase.QuoteItems.Find(new Filter(QuoteItem.Fields.QuoteId, quote.QuoteId),
                                                        new Filter(QuoteItem.Fields.ItemId, estItem.ItemId));

        if (quoteItem != null) return;

        // lookup pricing
        EstimatePhase phase = mDatabase.EstimatePhases.Read(estItem.PhaseId);

        VendorItem vendorItem = mDatabase.VendorItems.GetPrice(quote.VendorCompanyId, phase.PhaseCode,
                                                               estItem.ItemNumber, estItem.ItemType, 
                                                               estItem.UnitOfMeasure, 
                                                               pricingEffectiveDate ?? DateTime.Today);

        // check if the Estimate Item was assigned to this vendor
        // assign the values in estimate item to the quote.
        if (estItem.CompanyId == quote.VendorCompanyId)
        {
          // For an item preselected for this vendor, the estimate's own units, unit of measure,
          // price, amount and lump-sum flag are copied, and the catalog supplies only part number
          // and description when found.
          quoteItem = new QuoteItem();
          quoteItem.QuoteId = quote.QuoteId;
          quoteItem.ItemId = estItem.ItemId;
          quoteItem.Units = estItem.Units;
          quoteItem.UnitOfMeasure = estItem.UnitOfMeasure;
          quoteItem.UnitPrice = estItem.UnitPrice;
          quoteItem.Amount = estItem.Amount;
          quoteItem.IsLumpSum = estItem.IsLumpSum;
          
          if (vendorItem != null)
          {
            quoteItem.VendorPartNumber = vendorItem.VendorPartNumber;
            quoteItem.VendorDescription = vendorItem.VendorDescription;
          }

          mDatabase.QuoteItems.Create(quoteItem);
        }
        else if (vendorItem != null) // read from VendorItem
        {
          // For any other vendor a quote item comes only from a catalog price: the vendor's unit
          // of measure and unit price are used with the estimate's units, and Amount is their
          // product with nulls counted as 0, so 40 units at 3.25 give 130. With no catalog price
          // no quote item is added.
          quoteItem = new QuoteItem();
          quoteItem.QuoteId = quote.QuoteId;
          quoteItem.ItemId = estItem.ItemId;
          quoteItem.Units = estItem.Units;
          quoteItem.UnitOfMeasure = vendorItem.VendorUnitOfMeasure;
          quoteItem.UnitPrice = vendorItem.UnitPrice;
          quoteItem.Amount = (quoteItem.Units ?? 0) * (quoteItem.UnitPrice ?? 0);
          quoteItem.IsLumpSum = false;
          quoteItem.VendorPartNumber = vendorItem.VendorPartNumber;
          quoteItem.VendorDescription = vendorItem.VendorDescription;
          mDatabase.QuoteItems.Create(quoteItem);
        }
      }
      catch (Exception e)
      {
        throw Logging.LogException(e);
      }
    }

    /// <summary>
    /// When CreateQuotesBasedOnStoredPricing is on, creates quotes for every vendor that has a
    /// price valid on the package's effective date for some grouped item in the package. An item
    /// reaches a vendor price through its phase code to a standard phase, then item number and type
    /// to a standard item, then unit of measure to a vendor item.
    /// </summary>
    public void CreateQuotesFromStoredPricing(long buyoutPackageId)
    {
      String sql = "";

      try
      {
        GeneralSettings settings = mDatabase.GeneralSettings.Read();

        // Create Quotes from StoredPricing
        if (settings.CreateQuotesBasedOnStoredPricing == false) return;

        BuyOutPackage buyOutPackage = Read(buyoutPackageId);

        // Today is used when the package has no effective date; the resolved value also goes to
        // zzCreateQuote so item prices are looked up for the same day.
        DateTime pricingEffectiveDate = (buyOutPackage.PricingEffectiveDate ?? DateTime.Today);

        // Codes, numbers and units are compared after trimming both sides, so padding differences
        // do not block a match. The date window is inclusive, a null FromDate or ToDate leaves
        // that side open, and the date is written as an ODBC {d 'yyyy-MM-dd'} literal.
        sql = "SELECT DISTINCT " +
                "[Item].[QuoteGroupId], "+
                "[VendorItem].[VendorId] " +
              "FROM " + 
                "[Secured].[EstimateItem] AS [Item] " + 
              "INNER JOIN " +
                "[Secured].[Estimate] AS[Estimate] " +
                "ON [Estimate].[EstimateId]=[Item].[EstimateId] " +
              "INNER JOIN " + 
                "[Secured].[EstimatePhase] AS[Phase] " +
                "ON [Phase].[PhaseId]=[Item].[PhaseId] " +
              "INNER JOIN " + 
                "[Secured].[StandardPhase] AS[StandardPhase] " +
                "ON LTRIM(RTRIM([StandardPhase].[PhaseCode]))=LTRIM(RTRIM([Phase].[PhaseCode])) " +
              "INNER JOIN " +
                "[Secured].[StandardItem] AS[StandardItem] " +
                "ON [StandardItem].[StandardPhaseId]=[StandardPhase].[StandardPhaseId] " +
                "AND LTRIM(RTRIM([StandardItem].[ItemNumber]))=LTRIM(RTRIM([Item].[ItemNumber])) " +
                "AND  [StandardItem].[ItemType]=[Item].[ItemType] " +
              "INNER JOIN " +
                "[Secured].[VendorItem] AS [VendorItem] " +
                "ON [VendorItem].[StandardItemId]= [StandardItem].[StandardItemId] " +
                "AND LTRIM(RTRIM([VendorItem].[VendorUnitOfMeasure]))=LTRIM(RTRIM([Item].[UnitOfMeasure])) " +
              "WHERE " + 
               "[Estimate].[BuyOutPackageId]=" + buyoutPackageId.ToString() + " AND " +
                "[Item].[QuoteGroupId] IS NOT NULL "+
                "AND ([VendorItem].[FromDate] IS NULL OR [VendorItem].[FromDate]<={d '" + pricingEffectiveDate.ToString("yyyy-MM-dd") + "'}) "+
                "AND ([VendorItem].[ToDate] IS NULL OR [VendorItem].[ToDate]>={d '" + pricingEffectiveDate.ToString("yyyy-MM-dd") + "'})";

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);
        DataTable dataTable = new DataTable();

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          dataTable.Load(reader);
        }

        // VendorId is passed where zzCreateQuote expects the vendor company id.
        foreach (DataRow dr in dataTable.Rows)
          zzCreateQuote((long)dr["QuoteGroupId"], (long)dr["VendorId"], pricingEffectiveDate);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "sql", sql);
      }
    }

    /// <summary>
    /// Re-imports from the estimating system the package's sender, client, engineer and architect
    /// companies, then every vendor company holding a quote in one of the package's groups. Each
    /// re-import overwrites the local company, address and contact fields as zzImportCompanies
    /// does.
    /// </summary>
    public void RefreshCompanies(long buyoutPackageId)
    {
      String sql = "";

      try
      {
        sql = "SELECT DISTINCT " + 
               "[VendorCompanyId], [EstimatingId] " + 
              "FROM " + 
               "[Secured].[Quote] AS [Quote] " + 
              "LEFT OUTER JOIN " + 
               "[Secured].[QuoteGroup] AS [QuoteGroup] ON [QuoteGroup].[QuoteGroupId]=[Quote].[QuoteGroupId] " + 
              "LEFT OUTER JOIN " +
               "[Secured].[Company] AS [Company] ON " +
               "[Company].[CompanyId]=[Quote].[VendorCompanyId] " +
               "WHERE [QuoteGroup].[BuyOutPackageId]=" + buyoutPackageId.ToString();

        List<String> estimatingIds = new List<String>();

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);

        // Vendors are collected by estimating id; DISTINCT applies to the vendor id and estimating
        // id pair, so a vendor quoting in several groups is listed once.
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read()) estimatingIds.Add(SafeCast.ToString(reader["EstimatingId"]));
        }

        BuyOutPackage bp = SafeRead(buyoutPackageId);

        if (bp != null)
        {
          zzReImportCompany(bp.FromCompanyId);
          zzReImportCompany(bp.ClientCompanyId);
          zzReImportCompany(bp.EngineerCompanyId);
          zzReImportCompany(bp.ArchitectCompanyId);
        }

        foreach (String estimatingId in estimatingIds)
          ImportCompany(SourceTypeEnum.Estimating, estimatingId);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "sql", sql);
      }
    }

    /// <summary>
    /// Skips ids that are null or no longer resolve to a company, and re-imports the rest by their
    /// stored estimating id.
    /// </summary>
    private void zzReImportCompany(long? companyId)
    {
      if (companyId == null) return;

      Company c = mDatabase.Companies.SafeRead(companyId.Value);

      if (c == null) return;

      ImportCompany(SourceTypeEnum.Estimating, c.EstimatingId);
    }

    /// <summary>
    /// Refreshes the local description and rate of each distinct tax group code used by the
    /// package's items. No cache is passed, but DISTINCT already limits each code to one lookup,
    /// and empty or null codes are skipped inside zzImportTaxGroup.
    /// </summary>
    public void RefreshTaxGroups(long buyoutPackageId)
    {
      String sql = "";

      try
      {
        sql = "SELECT DISTINCT [TaxGroup] FROM " +
              "[Secured].[EstimateItem] AS [EstimateItem] " +
              "LEFT OUTER JOIN " +
              "[Secured].[Estimate] AS [Estimate] ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId] " +
              "WHERE [Estimate].[BuyOutPackageId]=" + buyoutPackageId.ToString();

        List<String> taxGroups = new List<string>();

        SqlCommand cmd = new SqlCommand(sql, mDatabase.Connection);

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read()) taxGroups.Add(SafeCast.ToString(reader["TaxGroup"]));
        }

        foreach (String taxGroup in taxGroups) zzImportTaxGroup(taxGroup);
      }
      catch (Exception e)
      {
        throw Logging.LogException(e, "buyoutPackageId", buyoutPackageId, "sql", sql);
      }
    }
  }
}
