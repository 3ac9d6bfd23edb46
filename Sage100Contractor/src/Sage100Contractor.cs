/*
 * Connects the application to a contractor accounting database: it answers lookups for companies,
 * jobs, cost codes, categories and tax groups as DataTables and DataSets, and creates purchase
 * orders and subcontracts through API.ObjectCreator. Every query goes through the shared
 * mConnection, so OpenDatabase must succeed before any query and CloseDatabase releases it.
 * Company ids carry a table prefix, 'actpay.' for vendors and 'reccln.' for customers, which
 * selects the table each company query reads. Commitment creation validates each row through those
 * queries, may generate its id from CommitmentOptions in Settings, creates it through the API and
 * writes the outcome back onto the row.
 */
namespace BrineTia.BuyOut.PlugIns {

  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Text;

  using BrineTia.Common;
  using BrineTia.Common.Diagnostics;
  using BrineTia.Common.SQLServer;
  using BuyOut.Core;
  using BuyOut.Core.PlugIns;
  using BuyOut.Core.Controllers;

  /// <summary>
  /// Implements the OperationsPlugInBase contract. The two option fields are filled lazily from
  /// Settings. mConnection stays null until OpenDatabase succeeds and becomes null again after a
  /// successful CloseDatabase.
  /// </summary>
  public class Sage100Contractor : OperationsPlugInBase {

    /// <summary>
    /// Cached options for subcontract numbering; null until the SubcontractOptions property is
    /// first read.
    /// </summary>
    private CommitmentOptions mSubcontractOptions;
    /// <summary>
    /// Cached options for purchase order numbering; null until the PurchaseOrderOptions property is
    /// first read.
    /// </summary>
    private CommitmentOptions mPurchaseOrderOptions;
    /// <summary>
    /// Shared by every query method; assigned only when OpenDatabase opens a connection and cleared
    /// by CloseDatabase after a successful Close.
    /// </summary>
    private SqlConnection mConnection = null;

    /// <summary>
    /// Signature shared by zzAddCostCodeQuery and zzAddCategoryQuery, which zzQueryCodes calls once
    /// per source table. Each call appends one SELECT to unionParts, and jobField names the column
    /// of that table that holds the job number.
    /// </summary>
    private delegate void Delegate_CodeQuery(List<string> unionParts, long jobNumber, string tableName, string jobField = "jobnum");

    public Sage100Contractor() {}

    public override string TypeGUID { get { return "ECAC75AC-939E-4C17-A0D0-2EF6270A9662"; } }

    public override string Name { get { return "Sage 100 Contractor";} }

    /// <summary>
    /// Reads an extended property of databaseName on the server of masterDB through SQLHelper and
    /// returns true only when it equals the expected database-type text. Any error during the read
    /// is logged and yields false instead of propagating.
    /// </summary>
    public static bool IsSage100ContractorDatabase(SqlConnection masterDB, string databaseName) {
      try {

        return (SQLHelper.GetDatabaseProperty(masterDB.DataSource, databaseName, "Sage.Common.DatabaseType", "") == "Sage100Contractor");

      } catch (Exception e) {
        Logging.LogException(e, "databaseName", databaseName);
        return false;
      }
    }

    #region AssemblyResolve

    /// <summary>
    /// Resolves an assembly the runtime failed to bind by loading a DLL with the same simple name
    /// from the accounting program folder. Returning null leaves the bind failure to the runtime.
    /// </summary>
    public override Assembly AssemblyResolve(ResolveEventArgs args) {

      //This handler is called only when the common language runtime tries to bind to the assembly and fails.

      //Extract the simple assembly name.
      string[] fullName = args.Name.Split(new Char[] {','});
      string asmName = fullName[0];

      // Missing assemblies are resolved from the accounting program's install folder by simple
      // name, ignoring version and culture; SAGE100CONTRACTOR_FOLDER names another folder.
      string filename = Path.Combine(Environment.GetEnvironmentVariable("SAGE100CONTRACTOR_FOLDER") ?? @"C:\Program Files (x86)\Sage\Sage 100 Contractor SQL", asmName + ".dll");
      if (File.Exists(filename)) {
        // LoadFile loads that exact path, so whatever version sits in the folder is used,
        // regardless of the version the caller requested.
        Assembly asm = Assembly.LoadFile(filename);
        return asm;
      } else {
        return null;
      }

    }

    #endregion

    #region Basic Operations

    /// <summary>
    /// Closes and forgets the shared connection. A null or already closed connection is left as it
    /// is. A failure while closing is logged and swallowed, which leaves mConnection still set.
    /// </summary>
    public override void CloseDatabase() {

      try {
        if (mConnection == null) {return;}
        if (mConnection.State == ConnectionState.Closed) {return;}
        mConnection.Close();
        // Cleared only after a successful Close, so queries issued afterwards have no connection
        // until OpenDatabase runs again.
        mConnection = null;

      } catch (Exception e) {
        Logging.LogException(e);
      }

    }

    /// <summary>
    /// Looks up a commitment id in the purchase order table (ordnum) or the subcontract table
    /// (ctcnum) and returns whether any row matches. Only these two commitment types have a query.
    /// </summary>
    public override bool CommitmentExists(string commitmentId, CommitmentTypeEnum commitmentType) {

      string sql = "";

      try {

        switch (commitmentType) {
          case CommitmentTypeEnum.PurchaseOrder:
            sql = "SELECT [recnum] FROM [dbo].[pchord] WHERE [ordnum]=@OrderNum";
            break;
          case CommitmentTypeEnum.Subcontract:
            sql = "SELECT [recnum] FROM [dbo].[subcon] WHERE [ctcnum]=@OrderNum";
            break;
        }

        SqlCommand qry = new SqlCommand(sql, mConnection);
        // The parameter is declared varchar(20), matching the 20-character limit that
        // ValidateCommitmentId and zzIsCommitmentValid enforce on ids.
        qry.Parameters.Add("OrderNum", SqlDbType.VarChar, 20).Value = commitmentId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "commitmentId", commitmentId, "commitmentType", commitmentType, "sql", sql);
      }

    }

    /// <summary>
    /// Valid when QueryTaxGroup returns at least one row. A non-numeric group makes QueryTaxGroup
    /// return null, which counts as invalid here.
    /// </summary>
    public override bool IsValidTaxGroup(string taxGroup) {
      DataTable table = QueryTaxGroup(taxGroup);
      return (table != null && table.Rows.Count > 0);
    }

    /// <summary>
    /// Trims and parses the job number to a long, then reads recnum of that job back and compares;
    /// the result is true only when the fetched value equals the parsed number. Non-numeric input
    /// throws from Convert and is logged and rethrown rather than answered with false.
    /// </summary>
    public override bool JobExists(string jobNumber) {

      try {

        long jobId = Convert.ToInt64(jobNumber.Trim());
        return (SafeCast.ToInt64(zzQueryJobField(jobId, "recnum")) == jobId);

      } catch (Exception e) {
        throw Logging.LogException(e, "jobNumber", jobNumber);
      }

    }

    /// <summary>
    /// Returns one column of the actrec row whose recnum matches, or null when no row matches.
    /// fieldName is placed into the SQL text directly, so callers pass fixed column names such as
    /// recnum or jobnme.
    /// </summary>
    private object zzQueryJobField(long jobNumber, string fieldName) {

      string sql = "";

      try {

        sql = "SELECT "+fieldName+" FROM [dbo].[actrec] WHERE [recnum]=@Job";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.Add("@Job", SqlDbType.BigInt);
        qry.Parameters["@Job"].Value = jobNumber;

        using (SqlDataReader reader = qry.ExecuteReader()) {

          if (reader.Read()) {
            return reader[fieldName];
          } else {
            return null;
          }

        }

      } catch (Exception e) {
        throw Logging.LogException(e, "jobNumber", jobNumber, "sql", sql);
      }

    }

    /// <summary>
    /// Obtains credentials through OnAuthenticating and tries to open a connection until one opens.
    /// A successful open assigns mConnection and returns at once, leaving cancel unchanged.
    /// </summary>
    public override void OpenDatabase(ref bool cancel) {

      bool ok = false; //result
      // The loop below runs only while ok is false. If this first call sets ok to true, no
      // connection is attempted and that value is copied into cancel.
      OnAuthenticating(ref ok);

      //Loop until we either log in successfully or the user cancels the attempt.
      while (!ok) {

        try {

          // A fresh connection string is built on every pass, so credentials changed by
          // OnAuthenticating take effect on the retry.
          SqlConnection conn = new SqlConnection(zzConnectionString());
          conn.Open();
          // Assigned only after Open succeeds, so a failed attempt leaves the previous value of
          // mConnection untouched.
          mConnection = conn;

        } catch (Exception e) when (e.Message.ToLower().Contains("login failed for user") && !e.Message.ToLower().Contains("trigger execution")) {
          //This gets thrown when the database credentials are incorrect.  Prompt the user to change the database credentials.
          // NOTE: The check for "trigger execution" is made because that is returned by Sage 100 Contractor instead of the "Login failed for user" message when authorization fails.
          OnAuthenticating(ref ok);
          // Retries with whatever credentials OnAuthenticating left. If it set ok to true, the
          // while condition ends the loop instead of retrying.
          continue;  // try again

        } catch (Exception e) when (e.Message.ToLower().Contains("login failed for user") && e.Message.ToLower().Contains("trigger execution")) {
          //This gets thrown when this application is not yet authorized to contact the Sage 100 Contractor SQL Server.
          throw new Exception("Login failed because this application is not yet authorized to access your Sage 100 Contractor SQL Server.  To resolve this, open \"Database Administrator\" (under the \"Sage 100 Contractor\" program group), click \"Advanced Settings\", then \"Advanced SQL Server Settings\", then click the \"Edit Approvals\" button.  In the list of applications, confirm that \"Buyout\" is listed and checked.  Consult product documentation for more information.", e);

        } catch (Exception e) {
          //Unexpected error.
          throw Logging.LogException(e);
        }

        //If we get to here, it means the attempt succeeded, and therefore the database is now open.
        return;  //done

      }
      // Reached only when OnAuthenticating sets ok to true. The caller then sees cancel as true,
      // and this call has not assigned mConnection.
      cancel = ok;

    }

    /// <summary>
    /// Retrieves connection string for connecting to SQL Server.
    /// </summary>
    /// <returns>Connection string.</returns>
    private string zzConnectionString() {

      // get server and database from stored value
      string server, database;
      // DatabaseIdentifier holds 'server;database'; for example, 'srv01;jobs' gives DataSource
      // srv01 and InitialCatalog jobs. With no semicolon, tokens[1] throws
      // IndexOutOfRangeException.
      string[] tokens = DatabaseIdentifier.Split(';');
      server = tokens[0];
      database = tokens[1];

      // init connection string
      SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder();
      conStr.DataSource = server;
      conStr.InitialCatalog = database;
      // ApplicationName and WorkstationID travel with the login and appear in the server's session
      // information for this connection.
      conStr.ApplicationName = "Buyout.WindowsClient";
      conStr.WorkstationID = Environment.MachineName;

      // add user name and password (if login)
      if (UserName != "") {
        // A non-empty UserName switches to SQL Server authentication with UserName and Password.
        // An empty one uses the Windows account of the running process.
        conStr.UserID = UserName;
        conStr.Password = Password;
        conStr.IntegratedSecurity = false;
      }
      else {
        conStr.IntegratedSecurity = true; // windows login auth
      }

      // return as string
      return conStr.ToString();

    }

    #endregion

    #region Companies (Customers/Vendors)

    /// <summary>
    /// Builds a DataSet for one company id with three tables in fixed order: Company,
    /// CompanyAddress and CompanyContact. The 'actpay.' prefix selects the vendor table and
    /// anything else selects the customer table. An id that matches no row gives empty tables
    /// rather than an error.
    /// </summary>
    public override DataSet QueryCompany(string companyId) {

      try {

        DataSet data = new DataSet();
        zzQueryCompany(data, companyId);
        zzQueryCompanyAddresses(data, companyId);
        zzQueryCompanyContacts(data, companyId);
        return data;

      } catch (Exception e) {
        throw Logging.LogException(e, "companyId", companyId);
      }

    }

    /// <summary>
    /// Loads the Company table. Ids are compared as the computed text 'actpay.'+recnum or
    /// 'reccln.'+recnum, so 'actpay.42' matches vendor row 42, while 'actpay.042' matches nothing.
    /// </summary>
    private void zzQueryCompany(DataSet data, string companyId) {

      string sql = "";

      try {

        // StartsWith only picks the branch and is case-sensitive; the WHERE clause still needs the
        // whole id to match exactly.
        if (companyId.StartsWith("actpay")) {

          // Vendor rows point all four address ids and PrimaryContactId at the company id itself,
          // because the vendor's single address and single contact are given that same id by
          // zzQueryCompanyAddresses and zzQueryCompanyContacts. OtherPhone takes the cell phone,
          // else the pager, else the home phone. minsts values 1, 2 and 3 set the minority, women
          // and veteran flags respectively, and the other flags are fixed at 0.
          sql =
            "SELECT \r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceId", "[]") + ",\r\n" +
            "  [vndnme] AS " + Str.Enclose("Name", "[]") + ",\r\n" +
            "  [shtnme] AS " + Str.Enclose("SortAs", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("Region", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("Location", "[]") + ",\r\n" +
            "  [phnnum] AS " + Str.Enclose("PrimaryPhone", "[]") + ",\r\n" +
            "  IIF([cllphn] <> '', [cllphn], IIF([pagnum] <> '', [pagnum], [homphn])) AS " + Str.Enclose("OtherPhone", "[]") + ",\r\n" +
            "  [faxnum] AS " + Str.Enclose("PrimaryFax", "[]") + ",\r\n" +
            "  [e_mail] AS " + Str.Enclose("EmailAddress", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("WebAddress", "[]") + ",\r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceShippingAddressId", "[]") + ",\r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceRemittanceAddressId", "[]") + ",\r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceStreetAddressId", "[]") + ",\r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceOtherAddressId", "[]") + ",\r\n" +
            "  IIF([minsts]=1,1,0) AS " + Str.Enclose("IsMinorityBusiness", "[]") + ",\r\n" +
            "  IIF([minsts]=2,1,0) AS " + Str.Enclose("IsWomenBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsSmallBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsDisadvantagedBusiness", "[]") + ",\r\n" +
            "  IIF([minsts]=3,1,0) AS " + Str.Enclose("IsVeteranBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsInactive", "[]") + ",\r\n" +
            "  [recnum] AS " + Str.Enclose("VendorNumber", "[]") + ",\r\n" +
            " 'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("PrimaryContactId", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("Notes", "[]") + " \r\n" +
            "FROM \r\n  [dbo].[actpay]" +
            "WHERE \r\n" +
            "  'actpay.'+CONVERT(varchar,[recnum])=@CompanyId";

        }
        else {

          // Customer rows expose two address ids, with '.Shipping' and '.Billing' suffixes,
          // matching the SourceIds produced by zzQueryCompanyAddresses. The street and other
          // address ids are left blank, and OtherPhone takes the cell phone, else the pager. No
          // PrimaryContactId is selected here; it is added after loading.
          sql =
            "SELECT \r\n" +
            "  'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceId", "[]") + ",\r\n" +
            "  [clnnme] AS " + Str.Enclose("Name", "[]") + ",\r\n" +
            "  [shtnme] AS " + Str.Enclose("SortAs", "[]") + ",\r\n" +
            "  [region] AS " + Str.Enclose("Region", "[]") + ",\r\n" +
            "  [maploc] AS " + Str.Enclose("Location", "[]") + ",\r\n" +
            "  [phnnum] AS " + Str.Enclose("PrimaryPhone", "[]") + ",\r\n" +
            "  IIF([cllphn] <> '', [cllphn], [pagnum]) AS " + Str.Enclose("OtherPhone", "[]") + ",\r\n" +
            "  [faxnum] AS " + Str.Enclose("PrimaryFax", "[]") + ",\r\n" +
            "  [e_mail] AS " + Str.Enclose("EmailAddress", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("WebAddress", "[]") + ",\r\n" +
            "  'reccln.'+CONVERT(varchar,[recnum])+'.Shipping' AS " + Str.Enclose("SourceShippingAddressId", "[]") + ",\r\n" +
            "  'reccln.'+CONVERT(varchar,[recnum])+'.Billing' AS " + Str.Enclose("SourceRemittanceAddressId", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("SourceStreetAddressId", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("SourceOtherAddressId", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsMinorityBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsWomenBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsSmallBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsDisadvantagedBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsVeteranBusiness", "[]") + ",\r\n" +
            "  0 AS " + Str.Enclose("IsInactive", "[]") + ",\r\n" +
            "  '' AS " + Str.Enclose("VendorNumber", "[]") + "\r\n" +
            "FROM \r\n  [dbo].[reccln]" +
            "WHERE \r\n" +
            "  'reccln.'+CONVERT(varchar,[recnum])=@CompanyId";

        }

        // Tables.Add by name throws when the DataSet already holds a Company table, so each
        // DataSet passed in must be filled only once.
        DataTable table = data.Tables.Add("Company");

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.AddWithValue("@CompanyId", companyId);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

        // A customer's primary contact is its first contact (the contacts query's SourceId).
        if (!companyId.StartsWith("actpay")) {
          // An expression column that the DataTable computes from SourceId; for example,
          // 'reccln.7' gives 'reccln.7.1'. It is present even when the first contact name is blank
          // and zzQueryCompanyContacts returns no '.1' row.
          table.Columns.Add("PrimaryContactId", typeof(string), "SourceId + '.1'");
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "companyId", companyId, "sql", sql);
      }

    }

    /// <summary>
    /// Loads CompanyAddress. A vendor has at most one address row, with SourceId equal to the
    /// company id. A customer has up to two, shipping then billing, combined with UNION ALL. A row
    /// is produced only when one of its address, city, state or postal code fields is non-empty, so
    /// an all-blank address yields no row even though the Company row still references its id.
    /// </summary>
    private void zzQueryCompanyAddresses(DataSet data, string companyId) {

      string sql = "";

      try {

        if (companyId.StartsWith("actpay")) {

          sql =
            "SELECT " +
            "'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "[addrs1] AS " + Str.Enclose("Address1", "[]") + ", " +
            "[addrs2] AS " + Str.Enclose("Address2", "[]") + ", " +
            "'' AS " + Str.Enclose("Address3", "[]") + ", " +
            "'' AS " + Str.Enclose("Address4", "[]") + ", " +
            "[ctynme] AS " + Str.Enclose("City", "[]") + ", " +
            "[state_] AS " + Str.Enclose("StateOrProvince", "[]") + ", " +
            "[zipcde] AS " + Str.Enclose("PostalCode", "[]") + ", " +
            "'' AS " + Str.Enclose("Country", "[]") + " " +
            "FROM [dbo].[actpay] " +
            "WHERE 'actpay.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ([addrs1]<>'' OR [addrs2]<>'' OR [ctynme]<>'' OR [state_]<>'' OR [zipcde]<>'')";

        }
        else {

          sql =
            "SELECT " +
            "'reccln.'+CONVERT(varchar,[recnum])+'.Shipping' AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "[shpad1] AS " + Str.Enclose("Address1", "[]") + ", " +
            "[shpad2] AS " + Str.Enclose("Address2", "[]") + ", " +
            "'' AS " + Str.Enclose("Address3", "[]") + ", " +
            "'' AS " + Str.Enclose("Address4", "[]") + ", " +
            "[shpcty] AS " + Str.Enclose("City", "[]") + ", " +
            "[shpste] AS " + Str.Enclose("StateOrProvince", "[]") + ", " +
            "[shpzip] AS " + Str.Enclose("PostalCode", "[]") + ", " +
            "'' AS " + Str.Enclose("Country", "[]") + " " +
            "FROM [dbo].[reccln] " +
            "WHERE 'reccln.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ([shpad1]<>'' OR [shpad2]<>'' OR [shpcty]<>'' OR [shpste]<>'' OR [shpzip]<>'') " +
            "UNION ALL " +
            "SELECT " +
            "'reccln.'+CONVERT(varchar,[recnum])+'.Billing' AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "[bilad1] AS " + Str.Enclose("Address1", "[]") + ", " +
            "[bilad2] AS " + Str.Enclose("Address2", "[]") + ", " +
            "'' AS " + Str.Enclose("Address3", "[]") + ", " +
            "'' AS " + Str.Enclose("Address4", "[]") + ", " +
            "[bilcty] AS " + Str.Enclose("City", "[]") + ", " +
            "[bilste] AS " + Str.Enclose("StateOrProvince", "[]") + ", " +
            "[bilzip] AS " + Str.Enclose("PostalCode", "[]") + ", " +
            "'' AS " + Str.Enclose("Country", "[]") + " " +
            "FROM [dbo].[reccln] " +
            "WHERE 'reccln.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ([bilad1]<>'' OR [bilad2]<>'' OR [bilcty]<>'' OR [bilste]<>'' OR [bilzip]<>'')";

        }

        DataTable table = data.Tables.Add("CompanyAddress");

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.AddWithValue("@CompanyId", companyId);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "companyId", companyId, "sql", sql);
      }

    }

    /// <summary>
    /// Loads CompanyContact. A vendor yields one contact whose SourceId is the company id, and only
    /// when contct is non-blank. A customer yields up to three contacts from the contct, contc2 and
    /// contc3 column groups, with SourceIds ending in '.1', '.2' and '.3' and each present only
    /// when its name is non-blank.
    /// </summary>
    private void zzQueryCompanyContacts(DataSet data, string companyId) {

      string sql = "";

      try {

        if (companyId.StartsWith("actpay")) {

          sql =
            "SELECT " +
            "'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "'actpay.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceAddressId", "[]") + ", " +
            "[contct] AS " + Str.Enclose("Name", "[]") + ", " +
            "'' AS " + Str.Enclose("SortAs", "[]") + ", " +
            "'' AS " + Str.Enclose("JobTitle", "[]") + ", " +
            "'' AS " + Str.Enclose("Department", "[]") + ", " +
            "[phnnum] AS " + Str.Enclose("BusinessPhone", "[]") + ", " +
            "[faxnum] AS " + Str.Enclose("BusinessFax", "[]") + ", " +
            "'' AS " + Str.Enclose("BusinessPhoneExtension", "[]") + ", " +
            "[cllphn] AS " + Str.Enclose("MobilePhone", "[]") + ", " +
            "[homphn] AS " + Str.Enclose("OtherPhone1", "[]") + ", " +
            "[pagnum] AS " + Str.Enclose("OtherPhone2", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone3", "[]") + ", " +
            "[e_mail] AS " + Str.Enclose("EmailAddress", "[]") + ", " +
            "'' AS " + Str.Enclose("WebAddress", "[]") + ", " +
            "0 AS " + Str.Enclose("IsInactive", "[]") + ", " +
            "'' AS " + Str.Enclose("Notes", "[]") + " " +
            "FROM [dbo].[actpay] " +
            "WHERE 'actpay.'+CONVERT(varchar,[recnum])=@CompanyId " + 
            "AND ISNULL([contct],'')<>''";

        }
        else {

          // Each customer contact folds its extension into BusinessPhone: phone '5550100' with
          // extension '12' becomes '5550100 x12', and an empty extension leaves the phone
          // unchanged. As a result, BusinessPhoneExtension is selected as a blank string in this
          // branch.
          sql =
            "SELECT " +
            "'reccln.'+CONVERT(varchar,[recnum])+'.1' AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "'' AS " + Str.Enclose("SourceAddressId", "[]") + ", " +
            "[contct] AS " + Str.Enclose("Name", "[]") + ", " +
            "'' AS " + Str.Enclose("SortAs", "[]") + ", " +
            "[cntds1] AS " + Str.Enclose("JobTitle", "[]") + ", " +
            "'' AS " + Str.Enclose("Department", "[]") + ", " +
            "[phnnum] + IIF([phnext]<>'',' x'+[phnext],'') AS " + Str.Enclose("BusinessPhone", "[]") + ", " +
            "[faxnum] AS " + Str.Enclose("BusinessFax", "[]") + ", " +
            "'' AS " + Str.Enclose("BusinessPhoneExtension", "[]") + ", " +
            "[cllphn] AS " + Str.Enclose("MobilePhone", "[]") + ", " +
            "[pagnum] AS " + Str.Enclose("OtherPhone1", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone2", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone3", "[]") + ", " +
            "[e_mail] AS " + Str.Enclose("EmailAddress", "[]") + ", " +
            "'' AS " + Str.Enclose("WebAddress", "[]") + ", " +
            "0 AS " + Str.Enclose("IsInactive", "[]") + ", " +
            "'' AS " + Str.Enclose("Notes", "[]") + " " +
            "FROM [dbo].[reccln] " +
            "WHERE 'reccln.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ISNULL([contct],'')<>'' " +
            "UNION ALL " +
            "SELECT " +
            "'reccln.'+CONVERT(varchar,[recnum])+'.2' AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "'' AS " + Str.Enclose("SourceAddressId", "[]") + ", " +
            "[contc2] AS " + Str.Enclose("Name", "[]") + ", " +
            "'' AS " + Str.Enclose("SortAs", "[]") + ", " +
            "[cntds2] AS " + Str.Enclose("JobTitle", "[]") + ", " +
            "'' AS " + Str.Enclose("Department", "[]") + ", " +
            "[phn002] + IIF([phext2]<>'',' x'+[phext2],'') AS " + Str.Enclose("BusinessPhone", "[]") + ", " +
            "[fax002] AS " + Str.Enclose("BusinessFax", "[]") + ", " +
            "'' AS " + Str.Enclose("BusinessPhoneExtension", "[]") + ", " +
            "[cell02] AS " + Str.Enclose("MobilePhone", "[]") + ", " +
            "[pagr02] AS " + Str.Enclose("OtherPhone1", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone2", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone3", "[]") + ", " +
            "[email2] AS " + Str.Enclose("EmailAddress", "[]") + ", " +
            "'' AS " + Str.Enclose("WebAddress", "[]") + ", " +
            "0 AS " + Str.Enclose("IsInactive", "[]") + ", " +
            "'' AS " + Str.Enclose("Notes", "[]") + " " +
            "FROM [dbo].[reccln] " +
            "WHERE 'reccln.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ISNULL([contc2],'')<>'' " +
            "UNION ALL " +
            "SELECT " +
            "'reccln.'+CONVERT(varchar,[recnum])+'.3' AS " + Str.Enclose("SourceId", "[]") + ", " +
            "'reccln.'+CONVERT(varchar,[recnum]) AS " + Str.Enclose("SourceCompanyId", "[]") + ", " +
            "'' AS " + Str.Enclose("SourceAddressId", "[]") + ", " +
            "[contc3] AS " + Str.Enclose("Name", "[]") + ", " +
            "'' AS " + Str.Enclose("SortAs", "[]") + ", " +
            "[cntds3] AS " + Str.Enclose("JobTitle", "[]") + ", " +
            "'' AS " + Str.Enclose("Department", "[]") + ", " +
            "[phn003] + IIF([phext3]<>'',' x'+[phext3],'') AS " + Str.Enclose("BusinessPhone", "[]") + ", " +
            "[fax003] AS " + Str.Enclose("BusinessFax", "[]") + ", " +
            "'' AS " + Str.Enclose("BusinessPhoneExtension", "[]") + ", " +
            "[cell03] AS " + Str.Enclose("MobilePhone", "[]") + ", " +
            "[pagr03] AS " + Str.Enclose("OtherPhone1", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone2", "[]") + ", " +
            "'' AS " + Str.Enclose("OtherPhone3", "[]") + ", " +
            "[email3] AS " + Str.Enclose("EmailAddress", "[]") + ", " +
            "'' AS " + Str.Enclose("WebAddress", "[]") + ", " +
            "0 AS " + Str.Enclose("IsInactive", "[]") + ", " +
            "'' AS " + Str.Enclose("Notes", "[]") + " " +
            "FROM [dbo].[reccln] " +
            "WHERE 'reccln.'+CONVERT(varchar,[recnum])=@CompanyId " +
            "AND ISNULL([contc3],'')<>''";

        }

        DataTable table = data.Tables.Add("CompanyContact");

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.AddWithValue("@CompanyId", companyId);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "companyId", companyId, "sql", sql);
      }

    }

    #endregion

    #region Customers

    /// <summary>
    /// Lists all customers ordered by name, with ids in the 'reccln.' form that QueryCompany
    /// accepts. The two billing address lines are joined with ', ' only when the second line is
    /// non-empty.
    /// </summary>
    public override DataTable QueryCustomers() {

      string sql = "";

      try {

        sql = "SELECT 'reccln.'+CONVERT(varchar,[recnum]) AS CompanyId, [clnnme] AS Name, [bilad1] + IIF([bilad2]<>'',', '+[bilad2],'') AS Address, [bilcty] AS City, [bilste] AS State, [bilzip] AS PostalCode, [phnnum] AS Phone FROM [dbo].[reccln] ORDER BY [clnnme]";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = new DataTable();
          table.Load(reader);
          return table;
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    #endregion

    #region Jobs

    /// <summary>
    /// Parses the job number once and fills six tables in order: Job, JobExtra, JobCostCode,
    /// JobCategory, JobStandardCostCode and JobStandardCategory. The first four are limited to this
    /// job; the last two list every cost code and category. A non-numeric job number throws from
    /// Convert and is logged and rethrown.
    /// </summary>
    public override DataSet QueryJob(string jobNumber) {

      try {

        long jobId = Convert.ToInt64(jobNumber);

        DataSet data = new DataSet();
        zzQueryJob(data, jobId);
        zzQueryExtras(data, jobId);
        zzQueryCodes(data, "JobCostCode", jobId, zzAddCostCodeQuery);
        zzQueryCodes(data, "JobCategory", jobId, zzAddCategoryQuery);
        zzQueryStandardCostCodes(data);
        zzQueryStandardCategories(data);
        return data;

      } catch (Exception e) {
        throw Logging.LogException(e, "jobNumber", jobNumber);
      }

    }

    /// <summary>
    /// Loads the job header row, or an empty Job table when no job has that recnum. The job number
    /// enters the SQL as the decimal text of the long.
    /// </summary>
    private void zzQueryJob(DataSet data, long jobNumber) {

      string sql = "";

      try {

        sql = "SELECT [recnum] AS JobNumber, [jobnme] AS Description, [addrs1] AS Address1, [addrs2] AS Address2, [ctynme] AS City, [state_] AS StateOrProvince, [zipcde] AS PostalCode, '' AS Country FROM [dbo].[actrec] WHERE recnum=" + jobNumber.ToString();

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = data.Tables.Add("Job");
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "jobNumber", jobNumber, "sql", sql);
      }

    }

    /// <summary>
    /// Loads the extras of the job from jobphs, keyed by the job's recnum and ordered by phsnum.
    /// The address columns are selected as blanks so that this table carries the same address
    /// columns as Job.
    /// </summary>
    private void zzQueryExtras(DataSet data, long jobNumber) {

      string sql = "";

      try {

        sql = "SELECT [phsnum] AS Extra, [phsnme] AS Description, '' AS Address1, '' AS Address2, '' AS City, '' AS StateOrProvince, '' AS PostalCode, '' AS Country FROM [dbo].[jobphs] WHERE [recnum]=" + jobNumber.ToString() + " ORDER BY [phsnum]";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = data.Tables.Add("JobExtra");
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "jobNumber", jobNumber, "sql", sql);
      }

    }

    /// <summary>
    /// Gathers the distinct extra and cost code combinations, or extra, cost code and category
    /// combinations, that appear in the job's data. It asks qryMethod for one SELECT per source
    /// table and joins them. Each table is paired with the column that holds the job number in it:
    /// recnum for some tables, jobnum for others.
    /// </summary>
    private void zzQueryCodes(DataSet data, string dataTableName, long jobNumber, Delegate_CodeQuery qryMethod) {

      string sql = "";

      try {

        List<string> unionParts = new List<string>();
        qryMethod(unionParts, jobNumber, "bdglin", "recnum");
        qryMethod(unionParts, jobNumber, "cscpln", "recnum");
        qryMethod(unionParts, jobNumber, "dlypyr", "jobnum");
        qryMethod(unionParts, jobNumber, "hrcpln", "recnum");
        qryMethod(unionParts, jobNumber, "jobcst", "jobnum");
        qryMethod(unionParts, jobNumber, "prplin", "recnum");
        qryMethod(unionParts, jobNumber, "rcapjb", "jobnum");
        qryMethod(unionParts, jobNumber, "rcarjb", "jobnum");
        qryMethod(unionParts, jobNumber, "rccjob", "jobnum");
        qryMethod(unionParts, jobNumber, "tkflin", "recnum");
        qryMethod(unionParts, jobNumber, "tmcdln", "jobnum");
        qryMethod(unionParts, jobNumber, "uncpln", "recnum");
        // UNION, unlike UNION ALL, removes duplicates across tables, so a combination used in
        // several tables appears once. ORDER BY 1,2,3 sorts by Extra, then CostCode, then the
        // third column, which is Description for cost codes and Category for categories. All parts
        // from one qryMethod have the same column count, which UNION requires.
        sql = string.Join(" UNION ", unionParts)+" ORDER BY 1,2,3";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = data.Tables.Add(dataTableName);
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    /// <summary>
    /// Appends a SELECT of distinct Extra and CostCode pairs from tableName for the job, with the
    /// code's name taken from cstcde. The LEFT OUTER JOIN keeps codes that have no cstcde row,
    /// giving them a null Description, and rows missing an extra or a code are dropped. tableName
    /// and jobField go into the SQL as bracketed identifiers, so they come only from the fixed list
    /// in zzQueryCodes.
    /// </summary>
    private void zzAddCostCodeQuery(List <string> unionParts, long jobNumber, string tableName, string jobField="jobnum") {

      string sql = 
        "SELECT DISTINCT " +
        "[" + tableName + "].[phsnum] AS " + Str.Enclose("Extra", "[]") + ", " +
        "[" + tableName + "].[cstcde] AS " + Str.Enclose("CostCode", "[]") + ", " +
        "[CostCode].[cdenme] AS " + Str.Enclose("Description", "[]") + " " +
        "FROM [dbo].[" + tableName + "] AS [" + tableName + "] " +
        "LEFT OUTER JOIN [dbo].[cstcde] AS [CostCode] ON [CostCode].[recnum]=[" + tableName + "].[cstcde] " +
        "WHERE [" + tableName + "].[" + jobField + "]=" + jobNumber.ToString() + " " +
        "AND [" + tableName + "].[" + jobField + "] IS NOT NULL " +
        "AND [" + tableName + "].[phsnum] IS NOT NULL " +
        "AND [" + tableName + "].[cstcde] IS NOT NULL";

      unionParts.Add(sql);

    }

    /// <summary>
    /// Works like zzAddCostCodeQuery but adds csttyp as Category, joins the category table for its
    /// name, and also drops rows whose category is null. Each part therefore has four columns
    /// instead of three.
    /// </summary>
    private void zzAddCategoryQuery(List<string> unionParts, long jobNumber, string tableName, string jobField="jobnum") {

      string sql =
        "SELECT DISTINCT " +
        "[" + tableName + "].[phsnum] AS " + Str.Enclose("Extra", "[]") + ", " +
        "[" + tableName + "].[cstcde] AS " + Str.Enclose("CostCode", "[]") + ", " +
        "[" + tableName + "].[csttyp] AS " + Str.Enclose("Category", "[]") + ", " +
        "[Category].[typnme] AS " + Str.Enclose("Description", "[]") + " " +
        "FROM [dbo].[" + tableName + "] AS [" + tableName + "] " +
        "LEFT OUTER JOIN [dbo].[csttyp] AS [Category] ON [Category].[recnum]=[" + tableName + "].[csttyp] " +
        "WHERE [" + tableName + "].[" + jobField + "]=" + jobNumber.ToString() + " " +
        "AND [" + tableName + "].[" + jobField + "] IS NOT NULL " +
        "AND [" + tableName + "].[phsnum] IS NOT NULL " +
        "AND [" + tableName + "].[cstcde] IS NOT NULL " +
        "AND [" + tableName + "].[csttyp] IS NOT NULL";

      unionParts.Add(sql);

    }

    // no relevancy-based filtering
    private void zzQueryStandardCostCodes(DataSet data) {

      string sql = "";

      try {

        // Returns every cost code ordered by number, whatever job QueryJob was asked for.
        sql = "SELECT [recnum] AS " + Str.Enclose("CostCode", "[]") + ", [cdenme] AS " + Str.Enclose("Description", "[]") + " FROM [dbo].[cstcde] ORDER BY [recnum]";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = data.Tables.Add("JobStandardCostCode");
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    // no relevancy-based filtering
    private void zzQueryStandardCategories(DataSet data) {

      string sql = "";

      try {

        // Returns every category ordered by number, with the same Category and Description column
        // names that JobCategory uses.
        sql = "SELECT [recnum] AS " + Str.Enclose("Category", "[]") + ", [typnme] AS " + Str.Enclose("Description", "[]") + " FROM [dbo].[csttyp] ORDER BY [recnum]";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = data.Tables.Add("JobStandardCategory");
          table.Load(reader);
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    /// <summary>
    /// Returns the job name. Any failure, including a non-numeric job number, is logged and
    /// answered with null; unlike JobExists, nothing is rethrown.
    /// </summary>
    public override string QueryJobName(string jobNumber) {

      try {

        long jobId = Convert.ToInt64(jobNumber);
        return SafeCast.ToString(zzQueryJobField(jobId, "jobnme"));

      } catch (Exception e) {
        Logging.LogException(e, "jobNumber", jobNumber);
        return null;
      }

    }

    #endregion

    #region Tax Groups

    /// <summary>
    /// Returns the district name for a numeric tax group. A blank group gives an empty string, and
    /// so does a group with no matching district. A non-numeric group throws from Convert and is
    /// logged and rethrown.
    /// </summary>
    public override string QueryTaxGroupName(string taxGroup) {

      // perform query
      string sql = "";
      try {

        // init - validate
        if (taxGroup.Trim() == "") { return "";}

        long taxGroupId = Convert.ToInt64(taxGroup);

        // create query
        sql = "SELECT [dstnme] AS [District Name] FROM [dbo].[taxdst] WHERE [recnum]=" + taxGroupId.ToString();

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (reader.Read()) {
            return SafeCast.ToString(reader["dstnme"]);
          } else {
            return "";
          }
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "taxGroup", taxGroup, "sql", sql);
      }

    }

    /// <summary>
    /// Returns a table with Tax Group, Description and Rate for the group, which is empty when no
    /// district matches. Text that does not parse as a long gives null instead, and IsValidTaxGroup
    /// relies on that null.
    /// </summary>
    public override DataTable QueryTaxGroup(string taxGroup) {

      // perform query
      string sql = "";
      try {

        long taxGroupId = 0;
        if (!long.TryParse(taxGroup, out taxGroupId)) { return null; }

        // create query
        sql = "SELECT [recnum] AS [Tax Group], [dstnme] AS [Description], [sumrte] AS [Rate] FROM [dbo].[taxdst] WHERE [recnum]=" + taxGroupId.ToString();

        // open data table
        DataTable table = new DataTable();

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

        // return datatable
        return table;

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    /// <summary>
    /// Lists every tax district ordered by name, with the same column names as QueryTaxGroup but
    /// without Rate.
    /// </summary>
    public override DataTable QueryTaxGroups() {

      // perform query
      string sql = "";
      try {

        // create query
        sql = "SELECT [recnum] AS [Tax Group], [dstnme] AS [Description] FROM [dbo].[taxdst] ORDER BY [dstnme]";

        // open data table
        DataTable table = new DataTable();

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

        // return datatable
        return table;

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    #endregion

    #region Vendors
    /// <summary>
    /// Vendors and customers share QueryCompany. A vendor id is expected in 'actpay.&lt;recnum&gt;'
    /// form, whose prefix selects the vendor table.
    /// </summary>
    public override DataSet QueryVendor(string companyId) {
      return QueryCompany(companyId);
    }

    /// <summary>
    /// Lists all vendors ordered by name. CompanyId is the prefixed form that QueryVendor accepts,
    /// and Vendor is the bare record number.
    /// </summary>
    public override DataTable QueryVendors() {

      string sql = "";

      try {

        sql = "SELECT 'actpay.'+CONVERT(varchar,[recnum]) AS [CompanyId], [recnum] AS [Vendor], [vndnme] AS [Name], [addrs1] + IIF([addrs2]<>'',', '+[addrs2],'') AS [Address], [ctynme] AS [City], [state_] AS [State], [zipcde] AS [PostalCode], [phnnum] AS [Phone] FROM [dbo].[actpay] ORDER BY [vndnme]";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          DataTable table = new DataTable();
          table.Load(reader);
          return table;
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    #endregion

    #region Utility

    /// <summary>
    /// Chooses the tax group for a line from the job and the vendor. The job's slstax is read
    /// first, and only when it is non-zero is it replaced by the vendor's taxdst. A positive result
    /// is returned as text and anything else as an empty string; extra, costCode and category are
    /// only logged. Example: job tax 3 with vendor tax 5 gives '5'; job tax 0 gives '' without
    /// reading the vendor; job tax 3 with vendor tax 0 gives ''.
    /// </summary>
    public override string RetrieveTaxGroup(string job, string extra, string costCode, string category, string vendorCompanyId) {

      try {

        // get job tax group
        long jobId = Convert.ToInt64(job);
        long result = zzRetrieveTaxGroupFromJob(jobId);

        // get vendor tax group
        if (result != 0) {
          // vendorCompanyId arrives in 'actpay.<recnum>' form; removing the prefix leaves the
          // number, so 'actpay.42' gives 42.
          long vendorId = Convert.ToInt64(vendorCompanyId.Replace("actpay.", ""));
          result = zzRetrieveTaxGroupFromVendor(vendorId);
        }

        // return as string
        if (result > 0) {
          return result.ToString();
        }
        else {
          return "";
        }

      } catch (Exception e) {
        // Any failure, including a non-numeric job or vendor, is logged and reported as no tax
        // group rather than thrown.
        Logging.LogException(e, "job", job, "extra", extra, "costCode", costCode, "category", category, "vendorCompanyId", vendorCompanyId);
        return "";
      }

    }

    /// <summary>
    /// Returns the job's slstax, or 0 when the job is missing or the query fails. Failures are
    /// logged, not thrown, so callers see 0 in both cases.
    /// </summary>
    private long zzRetrieveTaxGroupFromJob(long job) {

      string sql = "";

      try {

        // fetch tax group for job
        sql = "SELECT [slstax] FROM [dbo].[actrec] WHERE [recnum]=" + job.ToString();

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (reader.Read()) {
            return SafeCast.ToInt64(reader["slstax"]);
          }
          else {
            return 0;
          }
        }

      } catch (Exception e) {
        Logging.LogException(e, "job", job, "sql", sql);
        return 0;
      }

    }

    /// <summary>
    /// Returns the vendor's taxdst, with the same rule as zzRetrieveTaxGroupFromJob: 0 when the
    /// vendor is missing or the query fails.
    /// </summary>
    private long zzRetrieveTaxGroupFromVendor(long vendor) {

      string sql = "";

      try {

        // fetch tax group for vendor
        sql = "SELECT [taxdst] FROM [dbo].[actpay] WHERE [recnum]=" + vendor.ToString();

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (reader.Read()) {
            return SafeCast.ToInt64(reader["taxdst"]);
          }
          else {
            return 0;
          }
        }

      } catch (Exception e) {
        Logging.LogException(e, "vendor", vendor, "sql", sql);
        return 0;
      }

    }

    #endregion

    #region Properties

    /// <summary>
    /// Stored as element text under the Settings document and read as false when the element is
    /// absent. zzAssignCommitmentID reads it for every commitment to decide whether ids are
    /// generated or must already be entered.
    /// </summary>
    public override bool SystemAssignedCommitmentIds {
      get {
        return SafeCast.ToBoolean(XMLHelper.GetElementText(Settings.DocumentElement, "SystemAssignedCommitmentIds", "false"));
      }
      set {
        XMLHelper.SetElementText(Settings.DocumentElement, "SystemAssignedCommitmentIds", value.ToString());
      }
    }

    #endregion

    #region ValidateCommitmentId

    /// <summary>
    /// Rejects ids that are blank, or longer than 20 characters, after trimming. The 20 matches the
    /// varchar(20) parameter used by CommitmentExists.
    /// </summary>
    public override void ValidateCommitmentId(string commitmentId, CommitmentTypeEnum commitmentType) {

      if (commitmentId.Trim() == "") {
        throw new DataValidationException("Commitment ID is missing.", "CommitmentId");
      }
      if (commitmentId.Trim().Length > 20) {
        throw new DataValidationException("Commitment ID is too long.", "CommitmentId");
      }

    }

    #endregion

    #region Job List
    /// <summary>
    /// Lists job numbers and names ordered by number, leaving out rows whose status is 6.
    /// </summary>
    public DataTable QueryJobList() {

      string sql = "";

      try {

        // init
        DataTable table = new DataTable();
        sql = "SELECT [recnum] AS [Job], [jobnme] AS [Description] FROM [dbo].[actrec] WHERE [status]<>6 ORDER BY [recnum]";

        // open query
        SqlCommand qry = new SqlCommand(sql, mConnection);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          table.Load(reader);
        }

        return table;

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }

    #endregion

    #region CommitmentOptions
    /// <summary>
    /// Built on first read from the SubcontractOptions element of Settings and then cached, so
    /// later changes to that element are not seen by this instance.
    /// </summary>
    public CommitmentOptions SubcontractOptions {
      get {
        if (mSubcontractOptions == null) {
          mSubcontractOptions = new CommitmentOptions(XMLHelper.GetElement(Settings.DocumentElement, "SubcontractOptions", ""));
        }
        return mSubcontractOptions;
      }
    }

    /// <summary>
    /// Same lazy, cached construction as SubcontractOptions, from the PurchaseOrderOptions element.
    /// </summary>
    public CommitmentOptions PurchaseOrderOptions {
      get {
        if (mPurchaseOrderOptions == null) {
          mPurchaseOrderOptions = new CommitmentOptions(XMLHelper.GetElement(Settings.DocumentElement, "PurchaseOrderOptions", ""));
        }
        return mPurchaseOrderOptions;
      }
    }
    #endregion

    #region CreateCommitments

    // eventual entry point in Payables posting process
    public override void CreateCommitments(DataSet commitmentData, out List<string> informationMessages) {

      // Creates every row of the Commitment table through the accounting API and collects report
      // lines for the caller. Validation inside zzCreateCommitment still queries through
      // mConnection, so the database must be open as well as the API session.
      string server = "";
      string database = "";

      try {

        // parse plugin creds
        string[] tokens = DatabaseIdentifier.Split(';');
        // Same 'server;database' split as zzConnectionString; the API session uses the plug-in's
        // UserName and Password.
        server = tokens[0];
        database = tokens[1];

        // use sage api
        using (API.ObjectCreator contractor = new API.ObjectCreator(server, database, UserName, Password)) {
          // Debug.Print is compiled only into debug builds, so this line does nothing in a release
          // build.
          Debug.Print(BrineTia.Common.ApplicationInfo.EntryAssemblyName());

          // connect to contractor for commitment creation
          contractor.Connect();

          // create commitments
          List<string> informationMessagesList = new List<string>();
          DataTable commitments = commitmentData.Tables["Commitment"];
          foreach (DataRow commitment in commitments.Rows) {
            // Rows are processed in table order and all share informationMessagesList, so report
            // lines appear in the same order as the rows. Each row's own status columns record
            // whether it was created.
            zzCreateCommitment(contractor, commitment, informationMessagesList);
          }

          // copy to output
          informationMessages = informationMessagesList;

          // disconnect from contractor
          contractor.Disconnect();
        }

      } catch (Exception e) {
        // The password itself is never logged, only whether it is blank or non-blank.
        throw Logging.LogException(e, "server", server, "database", database, "UserName", UserName, "Password", Password != "" ? "(non-blank)" : "(blank)");
      }

    }


    /// <summary>
    /// Processes one commitment row: assigns or checks its id, validates the header and detail
    /// rows, then creates a purchase order or a subcontract. The id is assigned before validation,
    /// so a generated id is also checked for length and duplicates. Any type other than
    /// PurchaseOrder goes down the subcontract path.
    /// </summary>
    private void zzCreateCommitment(API.ObjectCreator creator, DataRow data, List<string> infoMessages) {

      // vars
      CommitmentTypeEnum commitmentType = CommitmentTypeEnum.PurchaseOrder;
      string commitmentId = "";

      try {

        // blank line
        if (infoMessages.Count > 0) {
          // Separates each commitment's report lines from those of the previous commitment with an
          // empty line; the first commitment gets none.
          infoMessages.Add("");
        }

        // assign commitment ID
        commitmentType = SafeCast.ToEnum<CommitmentTypeEnum>(data["CommitmentType"]);
        zzAssignCommitmentID(commitmentType, data);
        // Read after zzAssignCommitmentID, so it holds the generated id when ids are system
        // assigned. The cast requires a string value in the row.
        commitmentId = (string)data["CommitmentID"];

        // get commitment details
        DataRow[] details = data.GetChildRows("_QuoteId");

        // validate
        if (!zzIsCommitmentValid(commitmentType, commitmentId, data, details, infoMessages)) { return; }

        // create PO or Subcontract
        if (commitmentType == CommitmentTypeEnum.PurchaseOrder) {
          // create purchase order header, and details
          zzCreatePurchaseOrderCommitment(creator, commitmentId, data, infoMessages);
        }
        else {
          // create subcontract header, and details
          zzCreateSubcontractCommitment(creator, commitmentId, data, infoMessages);
        }

      }
      catch (Exception e) {
        // A failure here is logged and recorded on the row, so one bad commitment does not stop the
        // others in the same batch from being created.
        zzUpdateCommitmentStatus(data, false, e.Message);
        // zzCreatePurchaseOrderCommitment and zzCreateSubcontractCommitment set this same status
        // and add a report line before rethrowing. A failure from id assignment reaches the row
        // only through the status set above, with no report line.
        Logging.LogException(e, "commitmentId", commitmentId, "commitmentType", commitmentType);
      }

    }

    /// <summary>
    /// Writes both outcome columns in one edit. A success sets _ErrorMessage to an empty string.
    /// </summary>
    private void zzUpdateCommitmentStatus(DataRow data, bool success, string errorMessage = "") {
      data.BeginEdit();
      data["_SuccessfullyCreated"] = success;
      data["_ErrorMessage"] = errorMessage;
      data.EndEdit();
    }

    /// <summary>
    /// Collects every problem in the header and detail rows rather than stopping at the first one.
    /// It then reports them indented eight spaces under the commitment and marks the row with a
    /// general message. Returns true only when no error was found. Example: a 21-character id plus
    /// an unknown vendor give two indented lines and false.
    /// </summary>
    private bool zzIsCommitmentValid(CommitmentTypeEnum commitmentType, string commitmentId, DataRow commitmentData, DataRow[] itemData, List<string> infoMessages) {

      try {

        List<string> errors = new List<string>();

        // validate commitment ID
        if (commitmentId.Length > 20) {
          // An over-long id skips the existence check, so at most one id error is reported.
          errors.Add(commitmentType.ToString() + " ID is too long: " + commitmentId);
        }
        else if (CommitmentExists(commitmentId, commitmentType)) {
          errors.Add(commitmentType.ToString() + " already exists: " + commitmentId);
        }

        // validate vendor
        long vendorId;
        // The vendor must parse as a long and exist in the vendor table; a non-numeric vendor
        // skips the database lookup.
        string vendorIdStr = SafeCast.ToString(commitmentData["Vendor"]);
        if (!long.TryParse(vendorIdStr, out vendorId)) {
          errors.Add("Vendor Id is not valid: " + vendorIdStr);
        }
        else if (!VendorExists(vendorId)) {
          errors.Add("Vendor not found: " + vendorId.ToString());
        }

        // validate date
        DateTime date1;
        string dateText = SafeCast.ToString(commitmentData["Date"]);
        // DateTime.TryParse uses the current culture, so date text is read in the machine's date
        // format.
        if (!DateTime.TryParse(dateText, out date1)) {
          errors.Add("Invalid Order Date: " + dateText);
        }

        // loop on details
        foreach (DataRow itemRow in itemData) {
          // Each detail row appends its own errors to the same list, so a commitment with three
          // bad lines lists all of them.
          zzValidateItem(itemRow, errors);
        }

        // report
        if (errors.Count > 0) {
          zzUpdateCommitmentStatus(commitmentData, false, "Invalid field values.");
          foreach (string error in errors) {
            infoMessages.Add(new string(' ', 8) + error);
          }
        }

        // return result
        return (errors.Count == 0);

      }
      catch (Exception e) {
        throw Logging.LogException(e, "commitmentType", commitmentType, "commitmentId", commitmentId);
      }

    }

    /// <summary>
    /// Checks one detail row. The extra is validated only when the job is valid, because its
    /// existence is checked within that job.
    /// </summary>
    private void zzValidateItem(DataRow item, List<string> errors) {

      try {

        // check job
        long jobId = 0;
        if (zzValidateJob(SafeCast.ToString(item["Job"]).Trim(), errors, ref jobId)) {
          zzValidatePhase(jobId, SafeCast.ToString(item["Extra"]).Trim(), errors);
        }

        // check cost code
        zzValidateCostCode(SafeCast.ToString(item["CostCode"]).Trim(), errors);

        // check category
        zzValidateCostType(SafeCast.ToString(item["Category"]).Trim(), errors);

        // check tax group
        zzValidateTaxDist(SafeCast.ToString(item["TaxGroup"]).Trim(), errors);

      }
      catch (Exception e) {
        throw Logging.LogException(e);
      }

    }

    /// <summary>
    /// Returns true and sets jobId only when the text is non-empty, parses as a long and names an
    /// existing job. Each failed step adds one error and skips the later steps. JobExists parses
    /// the text again, and database errors it rethrows propagate out of validation.
    /// </summary>
    private bool zzValidateJob(string jobIdStr, List<string> errors, ref long jobId) {

      // check presence
      if (jobIdStr.Trim() == "") {
        errors.Add("Job Id is required.");
        return false;
      }

      // check format
      if (!long.TryParse(jobIdStr, out jobId)) {
        errors.Add("Job Id is not valid: " + jobIdStr);
        return false;
      }

      // check exists
      if (!JobExists(jobIdStr)) {
        errors.Add("Job not found: " + jobIdStr);
        return false;
      }

      // ok
      return true;

    }

    /// <summary>
    /// A blank extra becomes '0'. Phase 0 means no extra, so it passes without a lookup. Any other
    /// number must exist as a phsnum for this job's recnum in jobphs.
    /// </summary>
    private void zzValidatePhase(long jobId, string phaseIdStr, List<string> errors) {

      // init -- null handling
      if (phaseIdStr == "") { phaseIdStr = "0"; }

      // check format
      long phaseId;
      if (!long.TryParse(phaseIdStr, out phaseId)) {
        // error
        errors.Add("Phase Id is not valid: " + phaseIdStr);
      }
      else {
        // done
        if (phaseId == 0) { return; }
        // check exists
        if (!zzPhaseExists(jobId, phaseId)) {
          errors.Add("Phase not found: " + phaseId.ToString());
        }
      }

    }

    /// <summary>
    /// Cost codes are parsed as decimal to match the decimal parameter of zzCostCodeExists, so
    /// '12.500' is accepted and looked up as 12.5.
    /// </summary>
    private void zzValidateCostCode(string costCodeIdStr, List<string> errors) {

      // check presence
      if (costCodeIdStr == "") {
        // error
        errors.Add("Cost Code is required.");
      }
      else {

        // check format
        decimal costCodeId;
        if (!decimal.TryParse(costCodeIdStr, out costCodeId)) {
          // error
          errors.Add("Cost Code is not valid: " + costCodeIdStr);
        }
        else {

          // check exists in db
          if (!zzCostCodeExists(costCodeId)) {
            errors.Add("Cost Code not found: " + costCodeIdStr);
          }

        }

      }

    }

    /// <summary>
    /// Maps common category spellings to the category ids '1' to '9'. Matching ignores case, spaces
    /// and hyphens, so 'mat', 'Material' and '1-M' all give '1', and 'User Def Type 7' gives '7'.
    /// Text that matches no case is returned exactly as passed in, not normalized: '4' stays '4',
    /// and 'xyz' stays 'xyz' for the caller to reject.
    /// </summary>
    private string zzTranslateCostType(string costTypeIdStr) {

      switch (costTypeIdStr.ToUpper().Replace(" ", "").Replace("-", "")) {
        // Material
        case "M":
        case "MAT":
        case "MATERIAL":
        case "1M":
          return "1";
        // Labor
        case "L":
        case "LAB":
        case "LABOR":
        case "2L":
          return "2";
        // Equipment
        case "E":
        case "EQP":
        case "EQU":
        case "EQUIPMENT":
        case "3E":
          return "3";
        // Subcontract
        case "S":
        case "SUB":
        case "SUBCONTRACT":
        case "4S":
          return "4";
        // Other
        case "O":
        case "OTH":
        case "OTHER":
        case "5O":
          return "5";
        // User Defined
        case "U6":
        case "USER6":
        case "USERDEFTYPE6":
        case "6U":
          return "6";
        case "U7":
        case "USER7":
        case "USERDEFTYPE7":
        case "7U":
          return "7";
        case "U8":
        case "USER8":
        case "USERDEFTYPE8":
        case "8U":
          return "8";
        case "U9":
        case "USER9":
        case "USERDEFTYPE9":
        case "9U":
          return "9";
      }

      return costTypeIdStr;

    }

    /// <summary>
    /// A category is required. It is translated by zzTranslateCostType, must fit in a byte, and
    /// must exist in csttyp. For example, '300' fails byte.TryParse and is reported as not valid
    /// rather than not found.
    /// </summary>
    private void zzValidateCostType(string costTypeIdStr, List<string> errors) {

      // check presence
      if (costTypeIdStr == "") {
        // error
        errors.Add("Cost Type is required.");
      }
      else {

        // translate
        costTypeIdStr = zzTranslateCostType(costTypeIdStr);

        // check format
        byte costTypeId;
        if (!byte.TryParse(costTypeIdStr, out costTypeId)) {
          // error
          errors.Add("Cost Type is not valid: " + costTypeIdStr);
        }
        else {

          // check exists in db
          if (!zzCostTypeExists(costTypeId)) {
            errors.Add("Cost Type not found: " + costTypeIdStr);
          }

        }

      }

    }

    /// <summary>
    /// A blank or '0' tax district means none and passes. Other text must parse as an int and exist
    /// in taxdst. Only the exact text '0' short-circuits, so '00' still parses to 0 and is looked
    /// up.
    /// </summary>
    private void zzValidateTaxDist(string taxDstIdStr, List<string> errors) {

      // init -- null handling
      if (taxDstIdStr == "") { taxDstIdStr = "0"; }

      // check for 0
      if (taxDstIdStr == "0") { return; }

      // check format
      int taxDstId = 0;
      if (!int.TryParse(taxDstIdStr, out taxDstId)) {
        // error
        errors.Add("Invalid Tax District: " + taxDstIdStr);
      }
      else {

        // check exists in db
        if (!zzTaxDistExists(taxDstId)) {
          errors.Add("Tax Dist not found: " + taxDstId);
        }

      }

    }

    // verify phase
    private bool zzPhaseExists(long jobId, long phaseId) {

      string sql = "";

      try {
        // Matches on the job and phase pair, both passed as bigint parameters, so the same phase
        // number under another job is not found.
        sql = "SELECT [recnum],[phsnum] FROM [dbo].[jobphs] WHERE [recnum]=@Job AND [phsnum]=@Phase";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.Add("Job", SqlDbType.BigInt).Value = jobId;
        qry.Parameters.Add("Phase", SqlDbType.BigInt).Value = phaseId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "jobId", jobId, "phaseId", phaseId, "sql", sql);
      }

    }

    // verify cost code
    private bool zzCostCodeExists(decimal costCodeId) {

      string sql = "";

      try {
        // get db value
        sql = "SELECT [recnum] FROM [dbo].[cstcde] WHERE [recnum]=@CostCodeId";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        // The decimal parameter makes the comparison with recnum numeric, so differences in
        // trailing zeros of the text do not matter.
        qry.Parameters.Add("CostCodeId", SqlDbType.Decimal).Value = costCodeId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "costCodeId", costCodeId, "sql", sql);
      }

    }

    // verify cost type
    private bool zzCostTypeExists(byte costTypeId) {

      string sql = "";

      try {
        // get db value
        sql = "SELECT [recnum] FROM [dbo].[csttyp] WHERE [recnum]=@CostTypeId";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        // TinyInt covers the byte range that zzValidateCostType enforces before calling.
        qry.Parameters.Add("CostTypeId", SqlDbType.TinyInt).Value = costTypeId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      }
      catch (Exception e) {
        throw Logging.LogException(e, "costTypeId", costTypeId, "sql", sql);
      }

    }

    // verify tax dist
    private bool zzTaxDistExists(int taxDistId) {

      string sql = "";

      try {
        // get db value
        sql = "SELECT [recnum] FROM [dbo].[taxdst] WHERE [recnum]=@TaxDistId";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.Add("TaxDistId", SqlDbType.Int).Value = taxDistId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      }
      catch (Exception e) {
        throw Logging.LogException(e, "taxDistId", taxDistId, "sql", sql);
      }

    }

    // verify vendor
    public bool VendorExists(long vendorId) {

      // True when actpay has a row with this recnum. It takes the bare number, not the 'actpay.'
      // form used by QueryVendor.
      string sql = "";

      try {
        // get db value
        sql = "SELECT [recnum] FROM [dbo].[actpay] WHERE [recnum]=@VendorId";

        SqlCommand qry = new SqlCommand(sql, mConnection);
        qry.Parameters.Add("VendorId", SqlDbType.BigInt).Value = vendorId;

        using (SqlDataReader reader = qry.ExecuteReader()) {
          return reader.Read();
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "vendorId", vendorId, "sql", sql);
      }

    }

    /// <summary>
    /// Builds the purchase order header from the commitment row and adds one line per child row of
    /// the _QuoteId relation. It then creates the order through the API and reads the order number
    /// stored for the new record back into CommitmentID. The reported total is the sum of the child
    /// rows' Amount values, not quantity times price, formatted as currency for the current
    /// culture.
    /// </summary>
    private void zzCreatePurchaseOrderCommitment(API.ObjectCreator creator, string commitmentId, DataRow data, List<string> infoMessages) {

      try {

        // create purchase order
        API.PurchaseOrderInfo po = new API.PurchaseOrderInfo();   // Header
        zzPopulatePurchaseOrderProperties(po, data);

        // create purchase order items (detail)
        DataRow[] quoteIds = data.GetChildRows("_QuoteId");
        double amount = 0;
        foreach(DataRow quoteId in quoteIds) {
          zzCreatePurchaseOrderItem(po, quoteId);
          amount += SafeCast.ToDouble(quoteId["Amount"]);
        }

        // commit PO
        creator.CreateObject(po);

        // track commitment ID
        data.BeginEdit();
        // po.ObjectId is looked up as the recnum of pchord, which gives the number actually
        // stored, including one the accounting system assigned when the id was left empty.
        commitmentId = zzLookupPurchaseOrderNumber(SafeCast.ToInt64(po.ObjectId));
        data["CommitmentID"] = commitmentId;
        data.EndEdit();

        // report
        infoMessages.Add("Created Purchase Order " + commitmentId + " with vendor " + po.VendorId + " for " + amount.ToString("c"));

        // report
        zzUpdateCommitmentStatus(data, true);

      } catch (Exception e) {
        zzUpdateCommitmentStatus(data, false, e.Message);
        infoMessages.Add("Failed to create Purchase Order " + commitmentId + ": " + e.Message);
        // Rethrown after the row and report are updated, so zzCreateCommitment logs it again and
        // moves on to the next commitment.
        throw Logging.LogException(e, "commitmentId", commitmentId);
      }

    }

    /// <summary>
    /// Adds one order line from a detail row and fills header fields that are still unset from that
    /// row. Job and phase come from the first detail row processed. Tax group and delivery date
    /// come from the first row where each is non-blank, so later rows with a different job do not
    /// change the header.
    /// </summary>
    private void zzCreatePurchaseOrderItem(API.PurchaseOrderInfo commitment, DataRow data) {

      try {

        // job
        if (!commitment.JobId.HasValue) {
          // Convert.ToInt64 would throw on a blank job, but validation has already required a
          // valid job on every row.
          commitment.JobId = Convert.ToInt64(data["Job"]);
        }

        // phase
        if (!commitment.PhaseId.HasValue) {
          // zzPhase turns a blank extra into 0, so the header always gets a phase value from the
          // first row.
          commitment.PhaseId = zzPhase(SafeCast.ToString(data["Extra"]));
        }

        // tax group
        if (!commitment.SalesTaxDistrictId.HasValue && !Utility.IsBlank(data["TaxGroup"])) { 
          commitment.SalesTaxDistrictId = Convert.ToInt64(data["TaxGroup"]);
        }

        // supplier promised date
        if (!commitment.DeliveryDate.HasValue && !Utility.IsBlank(data["DeliveryDate"])) {
          commitment.DeliveryDate = SafeCast.ToDate(data["DeliveryDate"]);
        }

        API.PurchaseOrderLineInfo po = new API.PurchaseOrderLineInfo();           // Detail Lines
        po.CostCodeId = Convert.ToDouble(data["CostCode"]);
        // The category text goes through the same translation used in validation, so 'Labor'
        // becomes category 2 here as well.
        po.CostTypeId = Convert.ToInt64(zzTranslateCostType(SafeCast.ToString(data["Category"])));
        // The line description is passed through Left with 75, and the unit through Left with 6,
        // before they reach the API line.
        po.Description = SafeCast.ToString(data["Description"]).Trim().Left(75);
        // Quantity and unit price are rounded to four decimals; for example, 2.123456 becomes
        // 2.1235.
        po.Quantity = Math.Round(Convert.ToDouble(data["Units"]), 4);
        po.UnitPrice = Math.Round(Convert.ToDouble(data["UnitCost"]), 4);
        po.Unit = SafeCast.ToString(data["UnitDescription"]).Trim().Left(6);
        commitment.LineItems.Add(po);

      } catch (Exception e) {
        throw Logging.LogException(e);
      }

    }

    /// <summary>
    /// A null or blank extra means phase 0; any other text must be an integer, or Convert throws.
    /// </summary>
    private long zzPhase(string phaseText) {

      if ((phaseText ?? "") == "") {
        return 0;
      } else {
        return Convert.ToInt64(phaseText);
      }

    }

    // populate PO properties
    private void zzPopulatePurchaseOrderProperties(API.PurchaseOrderInfo commitment, DataRow data) {

      try {

        commitment.Reference = SafeCast.ToString(data["CommitmentID"]);       // Reference = Commitment ID
        // The header description is bounded with Left to 50, shorter than the 75 used for lines.
        commitment.Description = SafeCast.ToString(data["Description"]).Trim().Left(50);
        commitment.VendorId = Convert.ToInt64(data["Vendor"]);           // vendor id, or 0 for misc vendor
        // Convert.ToDateTime accepts either the DateTime set by zzAssignCommitmentID or date text
        // that validation has already parsed.
        commitment.OrderDate = Convert.ToDateTime(data["Date"]);
        commitment.Address1 = SafeCast.ToString(data["ToAddress1"]).Trim();
        commitment.Address2 = SafeCast.ToString(data["ToAddress2"]).Trim();
        commitment.City = SafeCast.ToString(data["ToCity"]).Trim();
        commitment.State = SafeCast.ToString(data["ToState"]).Trim();
        commitment.PostalCode = SafeCast.ToString(data["ToZIPCode"]).Trim();
        // Every purchase order created here starts in the Open status.
        commitment.PurchaseOrderStatus = API.PurchaseOrderInfo.StatusEnum.Open;

      }
      catch (Exception e) {
        throw Logging.LogException(e);
      }

    }

    /// <summary>
    /// When ids are not system assigned, the row must already carry an id and is left unchanged.
    /// Otherwise a new id is generated from the first detail row's job, and the row's Date is reset
    /// to today. The generated-id path needs at least one detail row, because it reads itemRows[0].
    /// </summary>
    private void zzAssignCommitmentID(CommitmentTypeEnum commitmentType, DataRow data) {

      try {

        // exit if not as per system setting
        if (!SystemAssignedCommitmentIds) {
          if (Utility.IsBlank(data["CommitmentID"])) {
            // This exception reaches zzCreateCommitment, which records the failure with this
            // message on the row.
            throw new DataValidationException("Commitment for vendor " + SafeCast.ToString(data["Vendor"]) + " was not created because no commitment Id was entered.", "");
          }
          return;
        }

        // get commitment child rows
        DataRow[] itemRows = data.GetChildRows("_QuoteId");

        // get job number from detail
        string job = SafeCast.ToString(itemRows[0]["Job"]);

        // get next commitment Id from jobSettings
        string commitmentId = zzNextCommitmentId(job, commitmentType);

        // update commitment data
        data.BeginEdit();
        data["CommitmentID"] = commitmentId;
        data["Date"] = DateTime.Today;
        data.EndEdit();

      } catch (Exception e) {
        throw Logging.LogException(e, "commitmentType", commitmentType);
      }

    }

    /// <summary>
    /// Returns the next id for the job: the prefix plus a zero-padded sequence one above the
    /// highest existing one. It returns an empty string when the options leave numbering to the
    /// accounting system. Example: prefix 'P1024-' with four digits and a highest existing id of
    /// 'P1024-0012' gives 'P1024-0013'. When zzGetHighestCommitmentSequence returns 0, the result
    /// ends in '0001'.
    /// </summary>
    private string zzNextCommitmentId(string job, CommitmentTypeEnum commitmentType) {

      string prefix = "";
      int lastSequence = 0;

      try {

        // get all commitments settings
        CommitmentOptions settings = (commitmentType == CommitmentTypeEnum.Subcontract ? SubcontractOptions : PurchaseOrderOptions);

        // check Sage assigned ids
        if (settings.SageAssignedIds) { return ""; }

        // init for job
        prefix = zzCommitmentPrefix(job, settings);
        // Existing ids are found only when their sequence has DigitsInSequence characters after
        // the prefix, because the query reads exactly that many.
        lastSequence = zzGetHighestCommitmentSequence(commitmentType, prefix, settings.DigitsInSequence);

        // combine results into new commitment
        return prefix + (lastSequence + 1).ToString(new string('0', settings.DigitsInSequence));

      } catch (Exception e) {
        throw Logging.LogException(e, "job", job, "prefix", prefix, "lastSeq", lastSequence);
      }

    }

    /// <summary>
    /// Joins Prefix, then the job number when IncludeJobNumber is set, then SeparatorChar. For
    /// example, Prefix 'P', job '1024' and separator '-' give 'P1024-', or 'P-' without the job.
    /// </summary>
    private string zzCommitmentPrefix(string job, CommitmentOptions settings) {

      try {

        StringBuilder result = new StringBuilder();
        result.Append(settings.Prefix);
        if (settings.IncludeJobNumber) {
          result.Append(job);
        }
        result.Append(settings.SeparatorChar);
        return result.ToString();

      }
      catch (Exception e) {
        throw Logging.LogException(e, "job", job);
      }

    }

    // get last commitment Id for current settings
    private int zzGetHighestCommitmentSequence(CommitmentTypeEnum commitmentType, string prefix, int digits) {

      string sql = "";
      string sourceTable = "";
      string commitmentColumn = "";

      try {

        // determine query
        if (commitmentType == CommitmentTypeEnum.Subcontract) {
          sourceTable = "subcon";
          commitmentColumn = "ctcnum";
        } else {
          sourceTable = "pchord";
          commitmentColumn = "ordnum";
        }

        // build query
        sql = "SELECT MAX(SUBSTRING([" + commitmentColumn + "], " + (prefix.Length + 1).ToString() + ", " + digits.ToString() + ")) AS LastSequence ";
        sql += "FROM [dbo].[" + sourceTable + "] ";
        sql += "WHERE LEFT([" + commitmentColumn + "], " + prefix.Length.ToString() + ") = @Prefix ";
        sql += "AND SUBSTRING([" + commitmentColumn + "]," + (prefix.Length + 1).ToString() + "," + digits.ToString() + ") BETWEEN " + Str.Quote(new string('0',digits), '\'') + " AND " + Str.Quote(new string('9',digits), '\'');

        // setup query
        SqlCommand qry = new SqlCommand(sql, mConnection);
        // Only the prefix is a parameter; the lengths and the zero and nine bounds are built into
        // the text from integers.
        qry.Parameters.AddWithValue("@Prefix", prefix);

        // execute query
        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (!reader.Read()) {
            return 0;
          }
          // MAX compares text, and fixed-width zero-padded sequences sort as text in numeric
          // order; for example, '0012' is above '0009'.
          return SafeCast.ToInt32(reader["LastSequence"]);
        }

      }
      catch (Exception e) {
        throw Logging.LogException(e, "commitmentType", commitmentType, "prefix", prefix, "digits", digits, "table", sourceTable, "column", commitmentColumn, "sql", sql);
      }

    }

    /// <summary>
    /// Mirrors zzCreatePurchaseOrderCommitment for subcontracts: the header comes from the row,
    /// there is one line per _QuoteId child, and creation goes through the API. Afterwards ctcnum
    /// is read back by record number into CommitmentID. Failures mark the row, add a report line
    /// and are rethrown.
    /// </summary>
    private void zzCreateSubcontractCommitment(API.ObjectCreator creator, string commitmentId, DataRow data, List<string> infoMessages) {

      try {

        // create subcontract
        API.SubcontractInfo commitment = new API.SubcontractInfo();   // Header
        zzPopulateSubcontractProperties(commitment, data);

        // create subcontract items (detail)
        DataRow[] quoteIds = data.GetChildRows("_QuoteId");
        double amount = 0;
        foreach (DataRow quoteId in quoteIds) {
          zzCreateSubcontractItem(commitment, quoteId);
          amount += SafeCast.ToDouble(quoteId["Amount"]);
        }

        // commit subcontract
        creator.CreateObject(commitment);
        data.BeginEdit();
        // The number is read back after creation, as the accounting system may have assigned it.
        commitmentId = zzLookupSubcontractNumber(SafeCast.ToInt64(commitment.ObjectId));
        data["CommitmentID"] = commitmentId;
        data.EndEdit();

        // report
        infoMessages.Add("Created Subcontract " + commitmentId + " with vendor " + commitment.VendorId + " for " + amount.ToString("c"));

        // report
        zzUpdateCommitmentStatus(data, true);

      }
      catch (Exception e) {
        zzUpdateCommitmentStatus(data, false, e.Message);
        infoMessages.Add("Failed to create Subcontract " + commitmentId + ": " + e.Message);
        throw Logging.LogException(e, "commitmentId", commitmentId);
      }

    }

    /// <summary>
    /// SubcontractNumber receives the row's CommitmentID, which is empty when numbering is left to
    /// the accounting system. Every subcontract is created with the Contract status.
    /// </summary>
    private void zzPopulateSubcontractProperties(API.SubcontractInfo commitment, DataRow data) {

      try {

        commitment.SubcontractNumber = SafeCast.ToString(data["CommitmentID"]);       // Reference = Commitment ID
        commitment.Description = SafeCast.ToString(data["Description"]).Trim().Left(50);
        commitment.VendorId = Convert.ToInt64(data["Vendor"]);           // vendor id, or 0 for misc vendor
        commitment.ContractDate = Convert.ToDateTime(data["Date"]);
        commitment.ContractStatus = API.SubcontractInfo.StatusEnum.Contract;

      }
      catch (Exception e) {
        throw Logging.LogException(e);
      }

    }

    /// <summary>
    /// Adds one subcontract line carrying only cost code, category, description and amount, with no
    /// quantity or unit. Job, phase and tax group are taken from the first row where each is
    /// non-blank. Unlike the purchase order path, a blank extra leaves PhaseId unset instead of 0.
    /// </summary>
    private void zzCreateSubcontractItem(API.SubcontractInfo commitment, DataRow data) {

      try {

        // job
        if (!commitment.JobId.HasValue && !Utility.IsBlank(data["Job"])) {
          commitment.JobId = Convert.ToInt64(data["Job"]);
        }

        // phase
        if (!commitment.PhaseId.HasValue && !Utility.IsBlank(data["Extra"])) {
          commitment.PhaseId = Convert.ToInt64(data["Extra"]);
        }

        // tax group
        if (!commitment.SalesTaxDistrictId.HasValue && !Utility.IsBlank(data["TaxGroup"])) {
          commitment.SalesTaxDistrictId = Convert.ToInt64(data["TaxGroup"]);
        }

        API.SubcontractLineInfo po = new API.SubcontractLineInfo();      // Detail Lines
        po.CostCodeId = Convert.ToDouble(data["CostCode"]);
        po.CostTypeId = Convert.ToInt64(zzTranslateCostType(SafeCast.ToString(data["Category"])));
        po.Description = SafeCast.ToString(data["Description"]).Trim().Left(75);
        // The line amount is the row's Amount, the same value that is summed for the report total.
        po.Amount = Convert.ToDouble(data["Amount"]);
        commitment.LineItems.Add(po);

      }
      catch (Exception e) {
        throw Logging.LogException(e);
      }

    }

    #endregion

    #region Config
    /// <summary>
    /// Returns the record number of the most recently inserted job, by insdte, as text, or the
    /// literal '[JobNumber]' when there are no jobs. The cast to long requires recnum to come back
    /// as a 64-bit integer.
    /// </summary>
    public string GetExampleJob() {

      string sql = "";

      try {

        sql = "SELECT TOP 1 [recnum] FROM dbo.actrec ORDER BY insdte DESC";

        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (reader.Read()) {
            long val = (long)reader["recnum"];
            return val.ToString();
          } else {
            return "[JobNumber]";
          }
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "sql", sql);
      }

    }
    #endregion

    /// <summary>
    /// Reads the ordnum of the purchase order with this record number, or an empty string when no
    /// row has it.
    /// </summary>
    public string zzLookupPurchaseOrderNumber(long poId) {
      return (string)zzLookupTableValue("pchord", "ordnum", "recnum", poId, "");
    }

    /// <summary>
    /// Reads the ctcnum of the subcontract with this record number, or an empty string when no row
    /// has it.
    /// </summary>
    public string zzLookupSubcontractNumber(long subId) {
      return (string)zzLookupTableValue("subcon", "ctcnum", "recnum", subId, "");
    }

    // lookup db table value
    public object zzLookupTableValue(string table, string column, string keyColumn, object id, object defaultValue = null) {

      string sql = "";

      try {

        // Builds a single-value lookup with bracketed table and column names. A string id is
        // quoted with single quotes; any other id is inserted with ToString, so 42 gives WHERE
        // [recnum]=42. Returns the first row's value, or defaultValue when no row matches.
        sql = "SELECT " + Str.Enclose(column, "[]") + " " +
          "FROM [dbo]." + Str.Enclose(table, "[]") + " " +
          "WHERE " + Str.Enclose(keyColumn, "[]") + "=" + (id.GetType() == typeof(string) ? Str.Quote((string)id, '\'') : id.ToString());
        SqlCommand qry = new SqlCommand(sql, mConnection);

        using (SqlDataReader reader = qry.ExecuteReader()) {
          if (reader.Read()) {
            return reader[column];
          }
          else {
            return defaultValue;
          }
        }

      } catch (Exception e) {
        throw Logging.LogException(e, "table", table, "column", column, "keyColumn", keyColumn, "id", id, "defaultValue", defaultValue, "sql", sql);
      }

    }

    #region Uncommit Processing
    /// <summary>
    /// Tests to determine if a commitment can be un-committed.
    /// </summary>
    /// <param name="commitmentId">The commitment identifier.</param>
    /// <param name="commitmentType">Type of the commitment.</param>
    /// <param name="message">The message.</param>
    /// <returns>
    ///   <c>true</c> if the commitment can be un-committed; otherwise <c>false</c>.
    /// </returns>
    public override bool CanUnCommit(string commitmentId, CommitmentTypeEnum commitmentType, ref string message) {

      // if commitment does not exist in Sage 100 then BuyOut can safely uncommit it.
      if (CommitmentExists(commitmentId, commitmentType)) {
        // Uncommitting is refused while the accounting database still holds a commitment with this
        // id and type; the message tells the user to delete it there first.
        message = "Before the commitment can be uncommitted in Buyout, you must delete it in Sage 100 Contractor.";
        return false;
      }
      return true;

    }
    #endregion

    #region Properties
    public override string AddressBookCaption { get { return Name + " Vendor List"; } }
    #endregion

  }

}
