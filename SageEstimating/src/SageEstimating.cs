/*
 * Reads estimates, branch catalogs, companies and work-breakdown values from three SQL Server
 * databases on one server and returns them to the host as catalog trees, DataTables and DataSets.
 * OpenDatabase must run first: it splits DatabaseIdentifier into a server name and three database
 * names and opens the estimates, address-book and standard-item connections that the query methods
 * use, and CloseDatabase closes and clears them. QueryEstimate fills one DataSet in a fixed
 * sequence: the estimate row, its phases with parent links, the item lines of each chosen cost
 * category joined with UNION ALL, and then the companies those items reference along with their
 * addresses and contacts. Branch rows are read on first use and kept in mBranches, so catalog
 * building filters them in memory. The static Is...Database checks let the Get...Databases methods
 * list only databases that carry a version property and a complete set of marker tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer;

using Core = BrineTia.BuyOut.Core.PlugIns;


	namespace BrineTia.BuyOut.PlugIns {
		/// <summary>
		/// Plug-in built on the host's estimating base class; every query method expects the
		/// connections opened by OpenDatabase.
		/// </summary>
		public class SageEstimating : Core::EstimatingPlugInBase {
			/// <summary>
			/// Connection to the estimates database, used by the catalog, estimate, phase, item,
			/// job-number and WBS queries; null before OpenDatabase and after CloseDatabase.
			/// </summary>
			SqlConnection mEstimatesDB;
			/// <summary>
			/// Connection to the address-book database, used for the company list and for company,
			/// address and contact lookups.
			/// </summary>
			SqlConnection mAddressBookDB;
			/// <summary>
			/// Connection to the standard-item database, opened from the fourth part of
			/// DatabaseIdentifier.
			/// </summary>
			SqlConnection mStandardItemDB;
			/// <summary>
			/// Branch rows filled by zzBranches on first use; once filled they are kept across
			/// CloseDatabase and OpenDatabase calls.
			/// </summary>
			DataTable mBranches;
			public SageEstimating() : base() { }

		#region EstimatingPlugIn Members
			/// <summary>
			/// Fixed identifier string the host uses for this plug-in type.
			/// </summary>
			public override string TypeGUID {
				get { return "09EE86F7-8E31-41A9-8D6E-A772B87C0671"; }
			}

			public override string Name {
				get { return "Sage Estimating"; }
			}

			/// <summary>
			/// Lists the databases on serverName that pass IsEstimatingDatabase; the empty strings
			/// are handed to SQLHelper as they are.
			/// </summary>
			public SimpleCollection<string> GetEstimateDatabases(string serverName) {
				return SQLHelper.GetDatabaseList(serverName, IsEstimatingDatabase, "", "", "");
			}

			/// <summary>
			/// Same listing as GetEstimateDatabases, filtered by IsAddressBookDatabase.
			/// </summary>
			public SimpleCollection<string> GetAddressBookDatabases(string serverName) {
				return SQLHelper.GetDatabaseList(serverName, IsAddressBookDatabase, "", "", "");
			}

			/// <summary>
			/// Same listing as GetEstimateDatabases, filtered by IsItemDatabase.
			/// </summary>
			public SimpleCollection<string> GetStandardItemDatabases(string serverName) {
				return SQLHelper.GetDatabaseList(serverName, IsItemDatabase, "", "", "");
			}

			/// <summary>
			/// Accepts a database only when it has the version property and all five marker tables
			/// in the dbo schema.
			/// </summary>
			public static bool IsEstimatingDatabase(SqlConnection masterDB, string databaseName) {
				return zzIsEstimatingDbType(masterDB, databaseName, "dbo", "Estimate", "_ProjectInfo", "WbsValue", "Model", "Alternate");
			}

			/// <summary>
			/// Accepts a database only when it has the version property and all four address-book
			/// marker tables in dbo.
			/// </summary>
			public static bool IsAddressBookDatabase(SqlConnection masterDB, string databaseName) {
				return zzIsEstimatingDbType(masterDB, databaseName, "dbo", "Company", "CompanyTrade", "Person", "Trade");
			}

			/// <summary>
			/// Accepts a database only when it has the version property and all four item marker
			/// tables in dbo.
			/// </summary>
			public static bool IsItemDatabase(SqlConnection masterDB, string databaseName) {
				return zzIsEstimatingDbType(masterDB, databaseName, "dbo", "ItemTable", "ItemTableDetail", "Assembly", "CrewDetail");
			}

			/// <summary>
			/// Two-stage test: the database must first carry a non-empty value for the version
			/// property, and then the count of INFORMATION_SCHEMA.TABLES rows whose name is in
			/// markerTables must equal markerTables.Length. For example, with four markers of which
			/// only three exist, COUNT(*) returns 3, not 4, and the result is false. Any exception
			/// is logged with the database name and schema and turned into false, so the check
			/// itself never throws.
			/// </summary>
			static bool zzIsEstimatingDbType(SqlConnection masterDB, string databaseName, string tableSchema, params string[] markerTables) {
				try {
					// A database without the version property is rejected before any table query
					// runs on it.
					if(SQLHelper.GetDatabaseProperty(masterDB.DataSource, databaseName, "Sage.Estimating.SQL.DatabaseVersion", "") == "") {
						return false;
					}

					var names = new List<string>();
					// Each marker is wrapped in single quotes to form the IN list, e.g.
					// 'Company','Person'.
					foreach(string table in markerTables) names.Add(@"'" + table + @"'");
					// The database name is placed in brackets with any ] doubled, so the
					// three-part INFORMATION_SCHEMA reference resolves against that database while
					// the command itself runs on masterDB.
					var sql = @"SELECT COUNT(*) AS [KeyTableCount] FROM [" + databaseName.Replace("]", "]]") + @"].[INFORMATION_SCHEMA].[TABLES] WHERE [TABLE_SCHEMA]='" + tableSchema + @"' AND [TABLE_NAME] IN (" + string.Join(",", names) + ")";
					var cmd = new SqlCommand(sql, masterDB);
					using(var rsr = cmd.ExecuteReader()) {
						if(!rsr.Read()) return false;
						// COUNT(*) comes back as int; equality with the marker count means every
						// marker exists, because table names within one schema are unique.
						return ((int)rsr[0] == markerTables.Length);
					}
				}
				catch(Exception ex) {
					Logging.LogException(ex, nameof(databaseName), databaseName, nameof(tableSchema), tableSchema);
					return false;
				}
			}

			/// <summary>
			/// DatabaseIdentifier is read as server;estimates;addressBook;items. Missing trailing
			/// parts leave their names empty, and the matching connection is still opened, with an
			/// empty database name. For example, "SRV;Est" opens the estimates database Est on SRV
			/// and passes an empty name for the other two.
			/// </summary>
			public override void OpenDatabase() {
				var serverName = "";
				var estimatesDbName = "";
				var addressBookDbName = "";
				var stdItemsDbName = "";

				try {
					// Split always yields at least one element for a non-null string, so the later
					// length checks only guard parts two to four; a null identifier throws here
					// and is logged with the still-empty names.
					var idparts = DatabaseIdentifier.Split(';');
					if(idparts.Count() >= 1) serverName = idparts[0];
					if(idparts.Count() >= 2) estimatesDbName = idparts[1];
					mEstimatesDB = SQLHelper.OpenConnection(serverName, estimatesDbName, "", "", "");

					if(idparts.Count() >= 3) addressBookDbName = idparts[2];
					mAddressBookDB = SQLHelper.OpenConnection(serverName, addressBookDbName, "", "", "");

					if(idparts.Count() >= 4) stdItemsDbName = idparts[3];
					mStandardItemDB = SQLHelper.OpenConnection(serverName, stdItemsDbName, "", "", "");
				}
				catch(Exception ex) {
					// Logs the four names as parsed so far and throws the exception that
					// LogException returns.
					throw Logging.LogException(ex, nameof(serverName), serverName, nameof(estimatesDbName), estimatesDbName, nameof(addressBookDbName), addressBookDbName, nameof(stdItemsDbName), stdItemsDbName);
				}
			}

			/// <summary>
			/// Closes the three connections in turn; if one close throws, the later connections are
			/// left as they were and the error is logged and thrown.
			/// </summary>
			public override void CloseDatabase() {
				try {
					zzCloseDatabase(ref mEstimatesDB);
					zzCloseDatabase(ref mAddressBookDB);
					zzCloseDatabase(ref mStandardItemDB);
				}
				catch(Exception ex) {
					throw Logging.LogException(ex);
				}
			}

			/// <summary>
			/// Takes the field by ref so it can set it to null, which lets OpenDatabase create
			/// fresh connections later and makes a second CloseDatabase call stop at the null
			/// check.
			/// </summary>
			void zzCloseDatabase(ref SqlConnection db) {
				if(db == null) return;
				if(db.State != ConnectionState.Closed) db.Close();
				db = null;
			}

			/// <summary>
			/// The root Catalog has an empty ID, which the helpers read as "no parent": top-level
			/// branches are those with a null ParentBranchID and root estimates those with a null
			/// BranchId. Sub-branches are filled recursively before the root's own estimates are
			/// added.
			/// </summary>
			public Catalog GetEstimateCatalog() {
				// All estimates
				var branch = new Catalog("", "All Estimates", true);
				zzGetCatalogBranch(branch);
				zzGetCatalogEstimates(branch);
				return branch;
			}

			void zzGetCatalogBranch(Catalog parentBranch) {
				var filter = "";
				try {
					// Filter for DataTable.Select; for branch ID 5 it reads [BranchType]=2 AND
					// [ParentBranchID] = '5', and for the root it uses IS NULL instead.
					filter = @"[BranchType]=2 AND [ParentBranchID]" + (parentBranch.ID == "" ? " IS NULL" : " = '" + parentBranch.ID + "'");

					// Filters the cached branch table in memory, so the recursion below adds no
					// branch queries after the first load.
					var data = zzBranches().Select(filter);
					// IsExpanded is cast straight to bool, so a DBNull in that column throws and
					// is logged with the filter.
					foreach(var row in data) parentBranch.SubBranches.Add(new Catalog(row["ID"].ToString(), row["Name"].ToString(), (bool)row["IsExpanded"]));

					// Each child gets its own sub-branches and then its estimates, so the tree is
					// filled depth first.
					foreach(var branch in parentBranch.SubBranches) {
						zzGetCatalogBranch(branch);
						zzGetCatalogEstimates(branch);
					}
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(filter), filter);
				}
			}

			void zzGetCatalogEstimates(Catalog parentBranch) {
				var sql = "";
				try {
					sql = @"
                SELECT
                    [EstimateId],
                    [Name]
                FROM
                    [dbo].[Estimate]
                WHERE
                    [BranchId]" + (parentBranch.ID == "" ? " IS NULL" : "=@BranchId") + @"
                ORDER BY
                    [Name]";

					var cmd = new SqlCommand(sql, mEstimatesDB);
					// The parameter is only added when the SQL text contains @BranchId; a null ID
					// also reaches this line and is sent as an empty string.
					if(parentBranch.ID != "") cmd.Parameters.AddWithValue("@BranchId", parentBranch.ID ?? "");
					using(var rsr = cmd.ExecuteReader()) {
						while(rsr.Read()) {
							parentBranch.Estimates.Add(new CatalogEstimate((int)rsr["EstimateId"], rsr["Name"].ToString()));
						}
					}
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(sql), sql);
				}
			}

			/// <summary>
			/// Runs the stored procedure with MaxCount set to 2 and maps each row to a
			/// CatalogEstimate. Unlike the catalog methods, failures are logged and give an empty
			/// list instead of throwing.
			/// </summary>
			public List<CatalogEstimate> GetEstimatesMRU() {
				var commandName = "Security.Estimate_SELECT_ByMru";
				try {
					var cmd = new SqlCommand(commandName, mEstimatesDB);
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add("MaxCount", SqlDbType.Int);
					cmd.Parameters["MaxCount"].Value = 2;

					var data = new List<CatalogEstimate>();
					using(var rsr = cmd.ExecuteReader()) {
						while(rsr.Read()) {
							data.Add(new CatalogEstimate((int)rsr["EstimateId"], rsr["Name"].ToString()));
						}
					}

					return data;
				}
				catch(Exception ex) {
					Logging.LogException(ex, "sql", commandName);
					return new List<CatalogEstimate>();
				}
			}

			/// <summary>
			/// Loads the branch rows through a stored procedure with BranchType 2 on the first call
			/// and returns the cached table on later ones, including every recursive
			/// zzGetCatalogBranch call.
			/// </summary>
			DataTable zzBranches() {
				try {
					if(mBranches == null) {
						var cmd = new SqlCommand("Security.Branch_SELECT", mEstimatesDB);
						cmd.CommandType = CommandType.StoredProcedure;
						cmd.Parameters.Add("BranchType", SqlDbType.Int);
						cmd.Parameters["BranchType"].Value = 2;
						using(var rsr = cmd.ExecuteReader()) {
							// mBranches is set only after ExecuteReader returns, so a failed query
							// leaves it null and the next call queries again.
							mBranches = new DataTable();
							mBranches.Load(rsr);
						}
					}
					return mBranches;
				}
				catch(Exception ex) {
					throw Logging.LogException(ex);
				}
			}

			/// <summary>
			/// Returns every active company in the address book, one row each, ordered by name.
			/// Each CASE for address, city, state and postal code picks from the first address
			/// reference that is set, in the order shipping, remittance, street, other; because all
			/// four CASEs use the same order, the fields always come from one address and are not
			/// mixed. For example, a company with only street and other addresses shows its street
			/// address.
			/// </summary>
			public override DataTable QueryCompanies() {
				var sql = "";

				try {
					sql = $@"SELECT  
  UPPER(CONVERT(nvarchar(36),Company.CompanyId)) AS SourceId,  
  Company.Name,  
  CASE 
    WHEN Company.ShippingAddressId IS NOT NULL THEN ShipAddr.Address 
    WHEN Company.RemittanceAddressId IS NOT NULL Then APAddr.Address 
    WHEN Company.StreetAddressId IS NOT NULL THEN StreetAddr.Address 
    WHEN Company.OtherAddressId IS NOT NULL THEN OtherAddr.Address 
  END AS Address, 
  CASE 
    WHEN Company.ShippingAddressId IS NOT NULL THEN ShipAddr.City 
    WHEN Company.RemittanceAddressId IS NOT NULL Then APAddr.City 
    WHEN Company.StreetAddressId IS NOT NULL THEN StreetAddr.City 
    WHEN Company.OtherAddressId IS NOT NULL THEN OtherAddr.City 
  END AS City, 
  CASE 
    WHEN Company.ShippingAddressId IS NOT NULL THEN ShipAddr.State 
    WHEN Company.RemittanceAddressId IS NOT NULL Then APAddr.State 
    WHEN Company.StreetAddressId IS NOT NULL THEN StreetAddr.State 
    WHEN Company.OtherAddressId IS NOT NULL THEN OtherAddr.State 
  END AS State, 
  CASE 
    WHEN Company.ShippingAddressId IS NOT NULL THEN ShipAddr.PostalCode 
    WHEN Company.RemittanceAddressId IS NOT NULL Then APAddr.PostalCode 
    WHEN Company.StreetAddressId IS NOT NULL THEN StreetAddr.PostalCode 
    WHEN Company.OtherAddressId IS NOT NULL THEN OtherAddr.PostalCode 
  END AS PostalCode, 
  Company.PrimaryPhone AS Phone  
FROM  
  dbo.Company Company  
  LEFT OUTER JOIN dbo.Address ShipAddr ON ShipAddr.AddressId = Company.ShippingAddressId  
  LEFT OUTER JOIN dbo.Address APAddr ON APAddr.AddressId = Company.RemittanceAddressId  
  LEFT OUTER JOIN dbo.Address StreetAddr ON StreetAddr.AddressId = Company.StreetAddressId   
  LEFT OUTER JOIN dbo.Address OtherAddr ON OtherAddr.AddressId = Company.OtherAddressId  
WHERE   
  Company.IsInactive = 0  
ORDER BY   
  Company.Name  
";

					var data = new DataTable();

					// This list runs on the address-book connection, not the estimates one.
					var cmd = new SqlCommand(sql, mAddressBookDB);
					using(var rsr = cmd.ExecuteReader()) {
						data.Load(rsr);
					}

					return data;
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(sql), sql);
				}
			}

			/// <summary>
			/// estimateId must be an integer in text form: Convert.ToInt32 throws on other text and
			/// turns null into 0. The helpers add, in this sequence, the tables Estimate,
			/// EstimatePhase, EstimateItem, Company, CompanyAddress and CompanyContact to the same
			/// DataSet, and any failure is logged with all arguments and thrown.
			/// </summary>
			public override DataSet QueryEstimate(string estimateId, bool includeLabor, bool includeMaterial, bool includeSubcontract, bool includeEquipment, bool includeOther, string extraWBSField, string extraWBSValue) {
				try {
					var data = new DataSet();
					int id = Convert.ToInt32(estimateId);

					zzQueryEstimate(data, id);
					zzQueryEstimatePhases(data, id);
					zzQueryEstimateItems(data, id, includeLabor, includeMaterial, includeSubcontract, includeEquipment, includeOther, extraWBSField, extraWBSValue);
					zzQueryEstimateCompanies(data, id);

					return data;
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(estimateId), estimateId, nameof(includeLabor), includeLabor, nameof(includeMaterial), includeMaterial, nameof(includeSubcontract), includeSubcontract, nameof(includeEquipment), includeEquipment, nameof(includeOther), includeOther, nameof(extraWBSField), extraWBSField, nameof(extraWBSValue), extraWBSValue);
				}
			}

			/// <summary>
			/// Produces a one-row table holding the id as text in SourceId, the name, and the job
			/// number and estimator from the cover page. The LEFT JOIN keeps the estimate when it
			/// has no cover page row, leaving nulls in those two columns; the id is an int, so it
			/// is written into the SQL text directly.
			/// </summary>
			void zzQueryEstimate(DataSet data, int id) {
				var sql = "";

				try {
					sql = "SELECT CONVERT(nvarchar,[Estimate].[EstimateId]) AS " + Str.Enclose("SourceId") + ", [Estimate].[Name] AS " + Str.Enclose("Name") + ", [CoverPage].[JobCostJobNumber] AS " + Str.Enclose("JobNumber") + ", [CoverPage].[Estimator] AS " + Str.Enclose("Estimator") +
							" FROM [dbo].[Estimate] [Estimate] LEFT OUTER JOIN [dbo].[_CoverPage] [CoverPage] ON [CoverPage].[EstimateId]=[Estimate].[EstimateId] WHERE [Estimate].[EstimateId]=" + id.ToString();

					var table = new DataTable("Estimate");

					var cmd = new SqlCommand(sql, mEstimatesDB);
					using(var rsr = cmd.ExecuteReader()) {
						table.Load(rsr);
					}

					// Tables are added under their constructor names, which is how callers find
					// them in the DataSet.
					data.Tables.Add(table);
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(id), id, nameof(sql), sql);
				}
			}

			/// <summary>
			/// For a non-group phase, ParentPhaseCode is the largest group phase code below its own
			/// in the same estimate, by string comparison: with group codes 01 and 03 and phase 02,
			/// the parent is 01. Group phases get ''. The int ParentPhaseId is then filled in
			/// memory from those codes.
			/// </summary>
			void zzQueryEstimatePhases(DataSet data, int id) {
				string sql = "";

				try {
					sql = "SELECT CONVERT(nvarchar,[p].[PhaseId]) AS " + Str.Enclose("SourceId") + ", [p].[PhaseCode] AS " + Str.Enclose("PhaseCode") + ", [p].[Description] AS " + Str.Enclose("Description") + ", CASE WHEN [p].[IsGroup]=1 THEN '' WHEN [p].[IsGroup]=0 THEN (SELECT MAX([PhaseCode]) FROM [dbo].[Phase] WHERE [EstimateId]=" + id.ToString() + " AND [PhaseCode]<[p].[PhaseCode] AND [IsGroup]=1) END AS " +
						  Str.Enclose("ParentPhaseCode") + " FROM [dbo].[Phase] [p]" +
						  "WHERE [p].[EstimateId]=" + id.ToString() + " ORDER BY [p].[PhaseCode]";

					var cmd = new SqlCommand(sql, mEstimatesDB);

					var table = new DataTable("EstimatePhase");
					using(var rsr = cmd.ExecuteReader()) {
						table.Load(rsr);
					}

					// Added after Load because the query does not return it; it stays DBNull
					// wherever no parent is found.
					table.Columns.Add("ParentPhaseId", typeof(int));
					// Copy copies the columns of the table and all of its rows.
					var table2 = table.Copy();
					// Each row looks up its ParentPhaseCode among the copied rows; for a group
					// phase the code is '', which matches only a phase whose own code is empty.
					foreach(DataRow row in table.Rows) {
						var parentRows = table2.Select("PhaseCode=" + row["ParentPhaseCode"].ToString().Quote('\''));
						// With no match the row keeps DBNull; with several matches the first one
						// is used.
						if(parentRows.Length == 0) continue;

						row.BeginEdit();
						row["ParentPhaseId"] = parentRows[0]["SourceId"];
						row.EndEdit();
					}

					data.Tables.Add(table);
				}
				catch(Exception ex) {
					throw Logging.LogException(ex, nameof(id), id, nameof(sql), sql);
				}
			}

			/// <summary>
			/// Builds one SELECT for a cost category whose item columns share the prefix pfx (Lab,
			/// Mat, Sub, Eqp or Oth). The {pfx} placeholders become the prefix and {cat} its first
			/// letter, which is appended to ItemId so SourceId stays distinct across the unioned
			/// categories; item 17 in Mat gives SourceId '17M' and ItemType 'M'.
			/// </summary>
			string zzCategorySelect(long id, string pfx, string extraWBSField, string extraWBSValue) {
				var abbr = pfx.Substring(0, 1);

				var companyRef = "";
				// Only material and subcontract rows carry a company id; the other categories put
				// NULL in SourceCompanyId.
				switch(pfx) {
					case "Mat": companyRef = "UPPER(CONVERT(nvarchar(36),[Item].[VendorCompanyId]))"; break;
					case "Sub": companyRef = "UPPER(CONVERT(nvarchar(36),[Item].[SubcontractorCompanyId]))"; break;
					default: companyRef = "NULL"; break;
				}

				// JobCostExtra is '' when no extra WBS field is chosen, the quoted extraWBSValue
				// when a value is given, and otherwise the field's own column expression, so each
				// item shows its own value; for example, field [Item].[Wbs03] with an empty value
				// puts each item's Wbs03 into JobCostExtra.
				var wbs = "''";
				if(extraWBSField != "") {
					if(extraWBSValue != "") wbs = extraWBSValue.Quote('\'');
					else {
						// Because the field text goes into the SQL as it is, anything other than
						// Location or a name that zzWbsSequence knows throws ArgumentException.
						if(extraWBSField != "[Item].[Location]" && zzWbsSequence(extraWBSField) == "") throw new ArgumentException("Unknown WBS field.", nameof(extraWBSField));
						wbs = extraWBSField;
					}
				}

			// Units = TakeoffQuantity × waste factor × conversion. The waste factor is 1 when
			// {pfx}UseWaste is 0, else 1 + WastePercent/100. Conversion applies only when the
			// factor is non-zero and the order unit (the takeoff unit when null) differs from the
			// takeoff unit: 'M' multiplies by the factor, any other value divides. Example: 100
			// takeoff, 10% waste, factor 2, 'M', different unit gives 100 × 1.1 × 2 = 220. Bom
			// columns are real only for Mat, ApplySalesTax is 0 for Lab, and rows whose
			// {pfx}Amount is 0 are left out.
			var sql = @"SELECT CONVERT(nvarchar,[Item].[ItemId])+'{cat}' AS " + Str.Enclose("SourceId") + ", [Item].[PhaseCode] AS " + Str.Enclose("PhaseCode") + ", [Item].[ItemCode] AS " + Str.Enclose("ItemNumber") + ", '{cat}' AS " + Str.Enclose("ItemType") + ", [Item].[Description] AS " + Str.Enclose("Description") +
			          ", [Item].[BomDescription] AS " + Str.Enclose("OrderDescription") + ", [Item].[TakeoffQuantity] * (CASE WHEN [Item].[{pfx}UseWaste] = 0 THEN 1 ELSE 1+(CONVERT(float,[Item].[WastePercent])/100) END) * (CASE WHEN [Item].[{pfx}ConversionFactor]<>0 AND [Item].[TakeoffUnitName] <> CASE WHEN [Item].[{pfx}OrderUnitName] IS NULL THEN [Item].[TakeoffUnitName] ELSE [Item].[{pfx}OrderUnitName] END THEN CASE WHEN [Item].[{pfx}MultDiv] = 'M' THEN [Item].[{pfx}ConversionFactor] ELSE (1/[Item].[{pfx}ConversionFactor]) END ELSE 1 END) AS " +
			          Str.Enclose("Units") + ", CASE WHEN [Item].[{pfx}OrderUnitName] IS NULL THEN [Item].[TakeoffUnitName] ELSE [Item].[{pfx}OrderUnitName] END AS " + Str.Enclose("UnitOfMeasure") + ", [Item].[{pfx}Price] AS " + Str.Enclose("UnitPrice") +
			          ", [Item].[{pfx}Amount] AS " + Str.Enclose("Amount") + ", [Item].[{pfx}Lump] AS " + Str.Enclose("IsLumpSum") + ", [Item].[PriceUpdateCode] AS " + Str.Enclose("PriceUpdateCode") + ", " + (pfx == "Mat" ? "[Item].[BomClass]" : "''") + " AS " + Str.Enclose("BomClass") +
			          ", " + (pfx == "Mat" ? "[Item].[BomPosition]" : "0") + " AS " + Str.Enclose("BomPosition") + ", " + (pfx == "Mat" ? "[Item].[BomDescription]" : "''") + " AS " + Str.Enclose("BomDescription") + ", [Item].[TakeoffUnitName] AS " +
			          Str.Enclose("TakeoffUnitName") + ", [Item].[TakeoffQuantity] AS " + Str.Enclose("TakeoffQuantity") + ", [Item].[{pfx}ConversionFactor] AS " + Str.Enclose("ConversionFactor") + ", [CoverPage].[JobCostJobNumber] AS " +
			          Str.Enclose("JobCostJob") + ", " + wbs + " AS " + Str.Enclose("JobCostExtra") + ", [Item].[{pfx}JcCostCode] AS " + Str.Enclose("JobCostCode") + ", [Item].[{pfx}JcCategory] AS " + Str.Enclose("JobCostCategory") + ", [Item].[{pfx}RoundDirection] AS " +
			          Str.Enclose("RoundDirection") + ", [Item].[{pfx}RoundUnit] AS " + Str.Enclose("RoundUnit") + ", " + companyRef + " AS " + Str.Enclose("SourceCompanyId") +
			          ", " + (pfx != "Lab" ? "[Item].[{pfx}IsTaxable]" : "0") + " AS " + Str.Enclose("ApplySalesTax") + ", '' AS " + Str.Enclose("Notes") + ", [Subcategory].[Description] AS " + Str.Enclose("Subcategory") +
			          ", [Item].[ModelName] AS " + Str.Enclose("ModelName") + ", [Assembly].[Name] AS " + Str.Enclose("AssemblyName") + ", [Alternate].[Name] AS " + Str.Enclose("AlternateName") + ", [Item].[Location] AS " + Str.Enclose("Location") +
			          ", [Item].[Wbs01] AS " + Str.Enclose("Wbs01") + ", [Item].[Wbs02] AS " + Str.Enclose("Wbs02") + ", [Item].[Wbs03] AS " + Str.Enclose("Wbs03") + ", [Item].[Wbs04] AS " +
			          Str.Enclose("Wbs04") + ", [Item].[Wbs05] AS " + Str.Enclose("Wbs05") + ", [Item].[Wbs06] AS " + Str.Enclose("Wbs06") + ", [Item].[Wbs07] AS " + Str.Enclose("Wbs07") + ", [Item].[Wbs08] AS " + Str.Enclose("Wbs08") +
			          ", [Item].[Wbs09] AS " + Str.Enclose("Wbs09") + ", [Item].[Wbs10] AS " + Str.Enclose("Wbs10") + ", [Item].[Wbs11] AS " + Str.Enclose("Wbs11") + ", [Item].[Wbs12] AS " + Str.Enclose("Wbs12") + ", [Item].[Wbs13] AS " +
			          Str.Enclose("Wbs13") + ", [Item].[Wbs14] AS " + Str.Enclose("Wbs14") + ", [Item].[Wbs15] AS " + Str.Enclose("Wbs15") + ", [Item].[Wbs16] AS " + Str.Enclose("Wbs16") + ", [Item].[Wbs17] AS " + Str.Enclose("Wbs17") +
			          ", [Item].[Wbs18] AS " + Str.Enclose("Wbs18") + ", [Item].[Wbs19] AS " + Str.Enclose("Wbs19") + ", [Item].[Wbs20] AS " + Str.Enclose("Wbs20") + ", [Item].[Wbs21] AS " + Str.Enclose("Wbs21") + ", [Item].[Wbs22] AS " +
			          Str.Enclose("Wbs22") + ", [Item].[Wbs23] AS " + Str.Enclose("Wbs23") + ", [Item].[Wbs24] AS " + Str.Enclose("Wbs24") + ", [Item].[Wbs25] AS " + Str.Enclose("Wbs25") + ", [Item].[Wbs26] AS " + Str.Enclose("Wbs26") +
			          ", [Item].[Wbs27] AS " + Str.Enclose("Wbs27") + ", [Item].[Wbs28] AS " + Str.Enclose("Wbs28") + ", [Item].[Wbs29] AS " + Str.Enclose("Wbs29") + ", [Item].[Wbs30] AS " + Str.Enclose("Wbs30") + ", [Item].[Wbs31] AS " +
			          Str.Enclose("Wbs31") + ", [Item].[Wbs32] AS " + Str.Enclose("Wbs32") + ", [Item].[Wbs33] AS " + Str.Enclose("Wbs33") + ", [Item].[Wbs34] AS " + Str.Enclose("Wbs34") + ", [Item].[Wbs35] AS " + Str.Enclose("Wbs35") +
			          ", [Item].[Wbs36] AS " + Str.Enclose("Wbs36") + ", [Item].[Wbs37] AS " + Str.Enclose("Wbs37") + ", [Item].[Wbs38] AS " + Str.Enclose("Wbs38") + ", [Item].[Wbs39] AS " + Str.Enclose("Wbs39") + ", [Item].[Wbs40] AS " +
			          Str.Enclose("Wbs40") + " FROM [dbo].[Item] [Item] LEFT OUTER JOIN [dbo].[_CoverPage] [CoverPage] ON [CoverPage].[EstimateId]=[Item].[EstimateId] LEFT OUTER JOIN [dbo].[Assembly] [Assembly] ON [Assembly].[AssemblyId]=[Item].[AssemblyId] " +
			          "LEFT OUTER JOIN [dbo].[Alternate] [Alternate] ON [Alternate].[AlternateId]=[Item].[AlternateId] LEFT OUTER JOIN [dbo].[Subcategory] [Subcategory] ON [Subcategory].[SubcategoryId]=[Item].[{pfx}SubcategoryId] WHERE [Item].[EstimateId]=" +
			          id.ToString() + " AND [{pfx}Amount]<>0 ";

			// Every category yields the same columns in the same order, with literals such as ''
			// or 0 where a category lacks a column, which the UNION ALL in zzQueryEstimateItems
			// needs. Placeholders are replaced only after the whole text is joined, so Lab becomes
			// L, Mat M, Sub S, Eqp E and Oth O.
			return sql.Replace("{pfx}", pfx).Replace("{cat}", pfx.Substring(0, 1));
		}

		/// <summary>
		/// Each enabled flag adds one category SELECT, and UNION ALL keeps every row from each.
		/// With every flag false the text is only the ORDER BY clause, the query fails, and the
		/// error is logged and thrown.
		/// </summary>
		void zzQueryEstimateItems(DataSet data, int id, bool includeLabor, bool includeMaterial, bool includeSubcontract, bool includeEquipment, bool includeOther,
						   string extraWBSField, string extraWBSValue) {
			var sql = "";

			try {
				var cats = new List<string>();
				if(includeLabor) cats.Add(zzCategorySelect(id, "Lab", extraWBSField, extraWBSValue));
				if(includeMaterial) cats.Add(zzCategorySelect(id, "Mat", extraWBSField, extraWBSValue));
				if(includeSubcontract) cats.Add(zzCategorySelect(id, "Sub", extraWBSField, extraWBSValue));
				if(includeEquipment) cats.Add(zzCategorySelect(id, "Eqp", extraWBSField, extraWBSValue));
				if(includeOther) cats.Add(zzCategorySelect(id, "Oth", extraWBSField, extraWBSValue));

				// Column ordinals are used because one ORDER BY applies to the whole union.
				sql = string.Join(" UNION ALL ", cats) + " ORDER BY 3,4,5"; // Force sorting by item number, item type, description
				var table = new DataTable("EstimateItem");
				var cmd = new SqlCommand(sql, mEstimatesDB);

				using(var rsr = cmd.ExecuteReader()) {
					table.Load(rsr);
				}

				data.Tables.Add(table);
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(sql), sql, nameof(id), id, nameof(includeLabor), includeLabor, nameof(includeMaterial), includeMaterial, nameof(includeSubcontract), includeSubcontract, nameof(includeEquipment), includeEquipment, nameof(includeOther), includeOther, nameof(extraWBSField), extraWBSField, nameof(extraWBSValue), extraWBSValue);
			}
		}

		/// <summary>
		/// Creates the three company tables and prepares the three parameterised commands once,
		/// then, for each distinct company id that the estimate's items reference, fills the
		/// company row, its four addresses and its contacts. Only after all companies are read does
		/// it add each contact's own address, tagged with the contact's company id.
		/// </summary>
		void zzQueryEstimateCompanies(DataSet data, int id) {
			try {
				zzInitCompanyDataTable(data);
				zzInitCompanyAddressDataTable(data);
				zzInitCompanyContactDataTable(data);
				var cmdComapny = zzInitCompanyQueryCmd();
				var cmdAddress = zzInitCompanyAddressQueryCmd();
				var cmdContacts = zzInitCompanyContactQueryCmd();

				var companyIds = zzQueryEstimateCompanyIds(id);
				foreach(string companyId in companyIds) zzQueryCompany(data, companyId, cmdComapny, cmdAddress, cmdContacts);

				foreach(DataRow contact in data.Tables["CompanyContact"].Rows) {
					zzQueryAddress(data.Tables["CompanyAddress"], cmdAddress, contact["SourceCompanyId"].ToString(), contact["SourceAddressId"]);
				}
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(id), id);
			}
		}

		/// <summary>
		/// Collects the vendor ids of items with non-zero MatAmount and the subcontractor ids of
		/// items with non-zero SubAmount. UNION removes duplicates, so a company in both roles
		/// appears once; the ids are uppercased GUID text to match the UPPER comparison in the
		/// company and contact commands.
		/// </summary>
		List<string> zzQueryEstimateCompanyIds(int id) {
			var sql = "";

			try {
				sql = "SELECT DISTINCT UPPER(CONVERT(nvarchar(36),[VendorCompanyId])) AS [VendorCompanyId] FROM [dbo].[Item] WHERE [EstimateId]=" + id.ToString() + " AND [MatAmount]<>0 AND [VendorCompanyId] IS NOT NULL " +
					  "UNION SELECT DISTINCT UPPER(CONVERT(varchar(36),[SubcontractorCompanyId])) AS [VendorCompanyId] FROM [dbo].[Item] WHERE [EstimateId]=" + id.ToString() + " AND [SubAmount]<>0 AND [SubcontractorCompanyId] IS NOT NULL";

				var ret = new List<string>();
				var cmd = new SqlCommand(sql, mEstimatesDB);
				using(var rsr = cmd.ExecuteReader()) {
					while(rsr.Read()) ret.Add(rsr[0].ToString());
				}

				return ret;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(id), id, nameof(sql), sql);
			}
		}

		SqlCommand zzInitCompanyQueryCmd() {
			var sql = "";

			try {
				sql = "SELECT UPPER(CONVERT(nvarchar(36),[c].[CompanyId])) AS " + Str.Enclose("SourceId") + ", [c].[Name] AS " + Str.Enclose("Name") + ", [c].[SortAs] AS " + Str.Enclose("SortAs") + ", [r].[Name] AS " + Str.Enclose("Region") + ", [c].[Location] AS " + Str.Enclose("Location") + ", [c].[PrimaryPhone] AS " +
					Str.Enclose("PrimaryPhone") + ", [c].[OtherPhone] AS " + Str.Enclose("OtherPhone") + ", [c].[PrimaryFax] AS " + Str.Enclose("PrimaryFax") + ", [c].[EmailAddress] AS " + Str.Enclose("EmailAddress") + ", [c].[WebAddress] AS " + Str.Enclose("WebAddress") +
					", CONVERT(nvarchar,[c].[ShippingAddressId]) AS " + Str.Enclose("SourceShippingAddressId") + ", CONVERT(nvarchar,[c].[RemittanceAddressId]) AS " + Str.Enclose("SourceRemittanceAddressId") + ", CONVERT(nvarchar,[c].[StreetAddressId]) AS " + Str.Enclose("SourceStreetAddressId") + ", CONVERT(nvarchar,[c].[OtherAddressId]) AS " + Str.Enclose("SourceOtherAddressId") + ", [c].[IsMinorityBusinessEnterprise] AS " + Str.Enclose("IsMinorityBusiness") +
					", [c].[IsWomenBusinessEnterprise] AS " + Str.Enclose("IsWomenBusiness") + ", [c].[IsSmallBusinessEnterprise] AS " + Str.Enclose("IsSmallBusiness") + ", [c].[IsDisadvantagedBusinessEnterprise] AS " + Str.Enclose("IsDisadvantagedBusiness") + ", [c].[IsVeteranBusinessEnterprise] AS " + Str.Enclose("IsVeteranBusiness") + ", [c].[IsInactive] AS " +
					Str.Enclose("IsInactive") + ", '' AS " + Str.Enclose("VendorNumber") + ", (SELECT TOP 1 UPPER([p].[PersonId]) FROM [dbo].[Person] AS [p] WHERE [p].[CompanyId]=[c].[CompanyId] AND [p].[IsPrimaryEstimatingContact]=1) " +
					"AS " + Str.Enclose("PrimaryContactId") + ", [c].[Note] AS " + Str.Enclose("Notes") + " FROM [dbo].[Company] [c] LEFT OUTER JOIN [dbo].[Region] [r] ON [r].[RegionId]=[c].[RegionId] WHERE UPPER(CONVERT(nvarchar(36),[c].[CompanyId]))=@CompanyId";

				var cmd = new SqlCommand(sql, mAddressBookDB);
				cmd.Parameters.Add("CompanyId", SqlDbType.VarChar, 50);
				return cmd;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(sql), sql);
			}
		}

		/// <summary>
		/// Looks up one address by its int id; all street lines come back in one field, which
		/// zzQueryAddress splits into up to four lines.
		/// </summary>
		SqlCommand zzInitCompanyAddressQueryCmd() {
			var sql = "";

			try {
				sql = "SELECT [AddressId] AS " + Str.Enclose("SourceId") + ", [Address] AS " + Str.Enclose("Address1") + ", '' AS " + Str.Enclose("Address2") + ", [City] AS " + Str.Enclose("City") + ", [State] AS " + Str.Enclose("StateOrProvince") +
					", [PostalCode] AS " + Str.Enclose("PostalCode") + ", [Country] AS " + Str.Enclose("Country") + " FROM [dbo].[Address] WHERE [AddressId]=@AddressId";

				var cmd = new SqlCommand(sql, mAddressBookDB);
				cmd.Parameters.Add("AddressId", SqlDbType.Int);
				return cmd;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(sql), sql);
			}
		}

		/// <summary>
		/// Returns every person of one company, active or not; the aliases match the CompanyContact
		/// column names so DataTable.Load fills them by name.
		/// </summary>
		SqlCommand zzInitCompanyContactQueryCmd() {
			var sql = "";

			try {
				sql = "SELECT UPPER(CONVERT(nvarchar(36),[PersonId])) AS " + Str.Enclose("SourceId") + ", UPPER(CONVERT(nvarchar(36),[CompanyId])) AS " + Str.Enclose("SourceCompanyId") + ", [PersonAddressId] AS " + Str.Enclose("SourceAddressId") + ", [Name] AS " +
					Str.Enclose("Name") + ", [SortAs] AS " + Str.Enclose("SortAs") + ", [JobTitle] AS " + Str.Enclose("JobTitle") + ", [Department] AS " + Str.Enclose("Department") + ", [BusinessPhone] AS " + Str.Enclose("BusinessPhone") +
					", [BusinessFax] AS " + Str.Enclose("BusinessFax") + ", [BusinessPhoneExtension] AS " + Str.Enclose("BusinessPhoneExtension") + ", [MobilePhone] AS " + Str.Enclose("MobilePhone") + ", [OtherPhone1] AS " + Str.Enclose("OtherPhone1") + ", [OtherPhone2] AS " +
					Str.Enclose("OtherPhone2") + ", [OtherPhone3] AS " + Str.Enclose("OtherPhone3") + ", [EmailAddress] AS " + Str.Enclose("EmailAddress") + ", [WebAddress] AS " + Str.Enclose("WebAddress") + ", [IsInactive] AS " +
					Str.Enclose("IsInactive") + ", [Note] AS " + Str.Enclose("Notes") + " FROM [dbo].[Person] WHERE UPPER(CONVERT(nvarchar(36),[CompanyId]))=@CompanyId";

				var cmd = new SqlCommand(sql, mAddressBookDB);
				cmd.Parameters.Add("CompanyId", SqlDbType.NVarChar, 50);
				return cmd;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(sql), sql);
			}
		}

		/// <summary>
		/// An id that matches no company returns before any address or contact is read. Otherwise
		/// each Company column is copied by name from the reader, so every column created in
		/// zzInitCompanyDataTable needs a matching alias in the company query or the indexer
		/// throws.
		/// </summary>
		void zzQueryCompany(DataSet data, string companyId, SqlCommand cmdCompany, SqlCommand cmdAddress, SqlCommand cmdContacts) {
			try {
				cmdCompany.Parameters["CompanyId"].Value = companyId;
				DataRow row;

				using(var rsr = cmdCompany.ExecuteReader()) {
					if(!rsr.Read()) return;

					// Rows.Add() with no values first adds an empty row; its fields are then set
					// in place from the reader.
					row = data.Tables["Company"].Rows.Add();
					foreach(DataColumn column in data.Tables["Company"].Columns) row[column.ColumnName] = rsr[column.ColumnName];
				}

				var addressTable = data.Tables["CompanyAddress"];
				// All four address references are passed on; null or 0 references are skipped
				// inside zzQueryAddress.
				zzQueryAddress(addressTable, cmdAddress, companyId, row["SourceShippingAddressId"]);
				zzQueryAddress(addressTable, cmdAddress, companyId, row["SourceRemittanceAddressId"]);
				zzQueryAddress(addressTable, cmdAddress, companyId, row["SourceStreetAddressId"]);
				zzQueryAddress(addressTable, cmdAddress, companyId, row["SourceOtherAddressId"]);

				zzQueryContacts(data.Tables["CompanyContact"], cmdContacts, companyId);
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(companyId), companyId);
			}
		}

		/// <summary>
		/// Adds at most one row. The stored address text has its line feeds removed and is split on
		/// carriage returns into up to four lines, so "line A\r\nline B" becomes Address1 "line A"
		/// and Address2 "line B"; parts past the fourth are dropped.
		/// </summary>
		void zzQueryAddress(DataTable addressTable, SqlCommand cmd, string companyId, object addressId) {
			try {
				// Null references, from the company columns or a contact without an address, add
				// nothing.
				if(addressId == DBNull.Value) return;
				// The reference arrives as text from the Company or CompanyContact table;
				// Convert.ToInt32 parses it, and text that is not a number throws.
				int addrRef = Convert.ToInt32(addressId);
				if(addrRef == 0) return;

				cmd.Parameters["AddressId"].Value = addrRef;

				using(var rsr = cmd.ExecuteReader()) {
					if(rsr.Read()) {
						var row = addressTable.Rows.Add();
						var addr = SafeCast.ToString(rsr["Address1"], "").Replace("\n", "");
						var addrParts = addr.Split('\r');
						if(addrParts.Length >= 1) row["Address1"] = addrParts[0];
						if(addrParts.Length >= 2) row["Address2"] = addrParts[1];
						if(addrParts.Length >= 3) row["Address3"] = addrParts[2];
						if(addrParts.Length >= 4) row["Address4"] = addrParts[3];
						row["City"] = rsr["City"];
						row["StateOrProvince"] = rsr["StateOrProvince"];
						row["PostalCode"] = rsr["PostalCode"];
						row["Country"] = rsr["Country"];
						// SourceId keeps the value passed in, so it matches the Source...AddressId
						// text in the row that referred to it.
						row["SourceId"] = addressId;
						// Links the address back to its company row; contact addresses use the
						// contact's company id.
						row["SourceCompanyId"] = companyId;
					}
				}
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(companyId), companyId, nameof(addressId), addressId);
			}
		}

		/// <summary>
		/// Load appends this company's people to the shared contact table, which grows across all
		/// companies of one call.
		/// </summary>
		void zzQueryContacts(DataTable contactsTable, SqlCommand cmdContacts, string companyId) {
			try {
				cmdContacts.Parameters["CompanyId"].Value = companyId;

				using(var rsr = cmdContacts.ExecuteReader()) {
					contactsTable.Load(rsr);
				}
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(companyId), companyId);
			}

		}

		/// <summary>
		/// These names are read back one by one in zzQueryCompany, so each must match an alias in
		/// zzInitCompanyQueryCmd.
		/// </summary>
		void zzInitCompanyDataTable(DataSet data) {
			var table = new DataTable("Company");
			table.Columns.Add("SourceId", typeof(string));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("SortAs", typeof(string));
			table.Columns.Add("Region", typeof(string));
			table.Columns.Add("Location", typeof(string));
			table.Columns.Add("PrimaryPhone", typeof(string));
			table.Columns.Add("OtherPhone", typeof(string));
			table.Columns.Add("PrimaryFax", typeof(string));
			table.Columns.Add("EmailAddress", typeof(string));
			table.Columns.Add("WebAddress", typeof(string));
			table.Columns.Add("SourceShippingAddressId", typeof(string));
			table.Columns.Add("SourceRemittanceAddressId", typeof(string));
			table.Columns.Add("SourceStreetAddressId", typeof(string));
			table.Columns.Add("SourceOtherAddressId", typeof(string));
			table.Columns.Add("IsMinorityBusiness", typeof(bool));
			table.Columns.Add("IsWomenBusiness", typeof(bool));
			table.Columns.Add("IsSmallBusiness", typeof(bool));
			table.Columns.Add("IsDisadvantagedBusiness", typeof(bool));
			table.Columns.Add("IsVeteranBusiness", typeof(bool));
			table.Columns.Add("IsInactive", typeof(bool));
			table.Columns.Add("Notes", typeof(string));
			table.Columns.Add("VendorNumber", typeof(string));
			table.Columns.Add("PrimaryContactId", typeof(string));

			data.Tables.Add(table);
		}

		/// <summary>
		/// Address1 to Address4 hold the lines split by zzQueryAddress; SourceCompanyId ties each
		/// address to its company.
		/// </summary>
		void zzInitCompanyAddressDataTable(DataSet data) {
			var table = new DataTable("CompanyAddress");
			table.Columns.Add("SourceId", typeof(string));
			table.Columns.Add("Address1", typeof(string));
			table.Columns.Add("Address2", typeof(string));
			table.Columns.Add("Address3", typeof(string));
			table.Columns.Add("Address4", typeof(string));
			table.Columns.Add("City", typeof(string));
			table.Columns.Add("StateOrProvince", typeof(string));
			table.Columns.Add("PostalCode", typeof(string));
			table.Columns.Add("Country", typeof(string));
			table.Columns.Add("SourceCompanyId", typeof(string));

			data.Tables.Add(table);
		}

		/// <summary>
		/// The columns mirror the aliases in zzInitCompanyContactQueryCmd so Load fills them by
		/// name.
		/// </summary>
		void zzInitCompanyContactDataTable(DataSet data) {
			var table = new DataTable("CompanyContact");
			table.Columns.Add("SourceId", typeof(string));
			table.Columns.Add("SourceCompanyId", typeof(string));
			table.Columns.Add("SourceAddressId", typeof(string));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("SortAs", typeof(string));
			table.Columns.Add("JobTitle", typeof(string));
			table.Columns.Add("Department", typeof(string));
			table.Columns.Add("BusinessPhone", typeof(string));
			table.Columns.Add("BusinessFax", typeof(string));
			table.Columns.Add("BusinessPhoneExtension", typeof(string));
			table.Columns.Add("MobilePhone", typeof(string));
			table.Columns.Add("OtherPhone1", typeof(string));
			table.Columns.Add("OtherPhone2", typeof(string));
			table.Columns.Add("OtherPhone3", typeof(string));
			table.Columns.Add("EmailAddress", typeof(string));
			table.Columns.Add("WebAddress", typeof(string));
			table.Columns.Add("IsInactive", typeof(bool));
			table.Columns.Add("Notes", typeof(string));

			data.Tables.Add(table);
		}

		/// <summary>
		/// Same flow as zzQueryEstimateCompanies, for one id given by the caller, which must be
		/// uppercase GUID text to match the UPPER comparison. An unknown id returns the three
		/// tables with no rows.
		/// </summary>
		public override DataSet QueryCompany(string companyId) {
			try {
				var data = new DataSet();

				zzInitCompanyDataTable(data);
				zzInitCompanyAddressDataTable(data);
				zzInitCompanyContactDataTable(data);
				var cmdComapny = zzInitCompanyQueryCmd();
				var cmdAddress = zzInitCompanyAddressQueryCmd();
				var cmdContacts = zzInitCompanyContactQueryCmd();

				zzQueryCompany(data, companyId, cmdComapny, cmdAddress, cmdContacts);

				foreach(DataRow contact in data.Tables["CompanyContact"].Rows) {
					zzQueryAddress(data.Tables["CompanyAddress"], cmdAddress, contact["SourceCompanyId"].ToString(), contact["SourceAddressId"]);
				}

				return data;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(companyId), companyId);
			}
		}

		/// <summary>
		/// Returns the trimmed job number from the estimate's cover page, or "" when no cover page
		/// row exists.
		/// </summary>
		public override string QueryEstimateJobNumber(string estimateId) {
			var sql = "";
			try {
				sql = @"SELECT JobCostJobNumber FROM [dbo].[_CoverPage] WHERE [EstimateId]=@EstId";
				var cmd = new SqlCommand(sql, mEstimatesDB);
				cmd.Parameters.Add("@EstId", SqlDbType.Int);
				cmd.Parameters["@EstId"].Value = SafeCast.ToInt32(estimateId, 0);
				using(var rsr = cmd.ExecuteReader()) {
					if(rsr.Read()) return SafeCast.ToString(rsr["JobCostJobNumber"], "").Trim();
					else return "";
				}
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(estimateId), estimateId);
			}
		}

		/// <summary>
		/// Returns Location first, then one entry per WBS definition with key '[Item].[Wbs' + the
		/// two-digit WbsIndex+1 + ']' and its description, or 'Wbs Code n' when the description is
		/// blank. For example, WbsIndex 2 with an empty description gives key [Item].[Wbs03] and
		/// text 'Wbs Code 3'. These keys are the field values zzCategorySelect and QueryWbsValues
		/// accept.
		/// </summary>
		public override List<KeyedTextItem<string>> QueryWbsFields(string estimateId) {
			var sql = "";

			try {
				sql = @"SELECT 
	                    '[Item].[Wbs' + FORMAT([WbsIndex]+1,'00') + ']' AS [WbsField],
                        CASE
	                        WHEN [Description] = '' THEN 'Wbs Code ' + FORMAT([WbsIndex]+1,'0')
	                        ELSE [Description]
	                    END AS [Description]
                        FROM [dbo].[WbsDefinition] 
                        WHERE [EstimateId]=@EstimateId ORDER BY [WbsIndex]";

				var ret = new List<KeyedTextItem<string>>();
				ret.Add(new KeyedTextItem<string>("[Item].[Location]", "Location"));

				var cmd = new SqlCommand(sql, mEstimatesDB);
				// A null id is sent as DBNull, which matches no rows, so only the Location entry
				// is returned.
				cmd.Parameters.AddWithValue("@EstimateId", (object)estimateId ?? DBNull.Value);
				using(var rsr = cmd.ExecuteReader()) {
					while(rsr.Read()) ret.Add(new KeyedTextItem<string>(SafeCast.ToString(rsr["WbsField"], ""), SafeCast.ToString(rsr["Description"], "")));
				}

				return ret;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(estimateId), estimateId, nameof(sql), sql);
			}
		}

		/// <summary>
		/// Location values come straight from the estimate's items, distinct and non-empty; any
		/// other field is mapped through zzWbsSequence to the code stored in WbsValue.Sequence, so
		/// [Item].[Wbs02] queries Sequence 'b'. An unknown field maps to an empty code.
		/// </summary>
		public override List<string> QueryWbsValues(string estimateId, string wbsField) {
			var sql = "";

			try {
				if(wbsField == "[Item].[Location]") sql = "SELECT DISTINCT [Location] AS [Value] FROM [dbo].[Item] WHERE [EstimateId]=@EstimateId AND [Location]<>'' ORDER BY [Location]";
				else sql = "SELECT [Value] FROM [dbo].[WbsValue] WHERE [EstimateId]=@EstimateId AND [Sequence]=" + zzWbsSequence(wbsField).Quote('\'');

				var ret = new List<string>();
				var cmd = new SqlCommand(sql, mEstimatesDB);
				cmd.Parameters.AddWithValue("@EstimateId", (object)estimateId ?? DBNull.Value);
				using(var rsr = cmd.ExecuteReader()) {
					while(rsr.Read()) ret.Add(SafeCast.ToString(rsr["Value"], ""));
				}

				return ret;
			}
			catch(Exception ex) {
				throw Logging.LogException(ex, nameof(estimateId), estimateId, nameof(wbsField), wbsField, nameof(sql), sql);
			}
		}

		/// <summary>
		/// Maps each of the forty WBS column expressions to the one-character code kept in
		/// WbsValue.Sequence. The codes do not run in plain alphabetical steps, so they must be
		/// looked up here rather than computed. Any other text returns "", which zzCategorySelect
		/// treats as an unknown field.
		/// </summary>
		string zzWbsSequence(string wbsField) {
			switch(wbsField) {
				case "[Item].[Wbs01]": return "a";
				case "[Item].[Wbs02]": return "b";
				case "[Item].[Wbs03]": return "c";
				case "[Item].[Wbs04]": return "d";
				case "[Item].[Wbs05]": return "e";
				case "[Item].[Wbs06]": return "f";
				case "[Item].[Wbs07]": return "g";
				case "[Item].[Wbs08]": return "h";
				case "[Item].[Wbs09]": return "i";
				case "[Item].[Wbs10]": return "j";
				case "[Item].[Wbs11]": return "k";
				case "[Item].[Wbs12]": return "l";
				case "[Item].[Wbs13]": return "m";
				case "[Item].[Wbs14]": return "n";
				case "[Item].[Wbs15]": return "o";
				case "[Item].[Wbs16]": return "p";
				case "[Item].[Wbs17]": return "r";
				case "[Item].[Wbs18]": return "s";
				case "[Item].[Wbs19]": return "u";
				case "[Item].[Wbs20]": return "v";
				case "[Item].[Wbs21]": return "w";
				case "[Item].[Wbs22]": return "x";
				case "[Item].[Wbs23]": return "y";
				case "[Item].[Wbs24]": return "{";
				case "[Item].[Wbs25]": return "|";
				case "[Item].[Wbs26]": return "}";
				case "[Item].[Wbs27]": return "~";
				case "[Item].[Wbs28]": return "1";
				case "[Item].[Wbs29]": return "2";
				case "[Item].[Wbs30]": return "3";
				case "[Item].[Wbs31]": return "4";
				case "[Item].[Wbs32]": return "5";
				case "[Item].[Wbs33]": return "6";
				case "[Item].[Wbs34]": return "7";
				case "[Item].[Wbs35]": return "8";
				case "[Item].[Wbs36]": return "9";
				case "[Item].[Wbs37]": return ":";
				case "[Item].[Wbs38]": return ";";
				case "[Item].[Wbs39]": return "<";
				case "[Item].[Wbs40]": return "=";
				default: return "";
			}
		}

		#endregion
	}
}
