// Stand-in for the XML interface of Sage 100 Contractor (Sage.SMB.API.IMBXML), a host program that can't
// be had here. It takes an MBXML request, checks each SubcontractAddRq and PurchaseOrderAddRq against the
// company database on the SQL Server named by SetDataSource (vendor, job, phase, cost code, cost type, tax
// district, a free and short enough number), inserts the commitment and its lines there and answers with
// the new record number as ObjectID, or with an error status on the response, as the program does.
namespace Sage.SMB.API {

  using System;
  using System.Collections.Generic;
  using System.Data.SqlClient;
  using System.Globalization;
  using System.Xml;

  public class IMBXML {

    private const string ApiNamespace = "http://sage100contractor.com/api";

    // Status codes of the responses: 0 is success.
    private const int StatusNotInitialized = 1;
    private const int StatusInvalidRequest = 2;
    private const int StatusLoginFailed = 500;
    private const int StatusTooLong = 3070;
    private const int StatusInUse = 3100;
    private const int StatusNotFound = 3120;
    private const int StatusRequired = 3130;
    private const int StatusUnsupported = 3200;
    private const int StatusNotProcessed = 3231;

    private bool mInitialized = false;
    private bool mEnabled = false;
    private string mServer = "";

    public IMBXML() {}

    public int IntializeAPI() {
      mInitialized = true;
      return 0;
    }

    public int DeIntializeAPI() {
      mEnabled = false;
      mInitialized = false;
      return 0;
    }

    public int SetDataSource(string server) {
      if (!mInitialized) { return StatusNotInitialized; }
      mServer = server ?? "";
      return 0;
    }

    public int EnableRequests() {
      if (!mInitialized || mServer == "") { return StatusNotInitialized; }
      mEnabled = true;
      return 0;
    }

    public int DisableRequests() {
      mEnabled = false;
      return 0;
    }

    /// <summary>
    /// Runs the requests of one MBXML document as the session's user of the session's company and
    /// returns the MBXML response document.
    /// </summary>
    public string submitXML(string xml, string password) {

      XmlDocument response = new XmlDocument();
      XmlElement root = response.CreateElement("api", "MBXML", ApiNamespace);
      response.AppendChild(root);

      try {

        if (!mEnabled) { throw new StatusException(StatusNotInitialized, "The API is not initialized or requests are not enabled."); }

        XmlDocument request = new XmlDocument();
        try {
          request.LoadXml(xml);
        } catch (XmlException e) {
          throw new StatusException(StatusInvalidRequest, "The request is not well-formed XML: " + e.Message);
        }

        XmlElement session = request.DocumentElement["MBXMLSessionRq"];
        XmlElement messages = request.DocumentElement["MBXMLMsgsRq"];
        if (request.DocumentElement.LocalName != "MBXML" || session == null || messages == null) {
          throw new StatusException(StatusInvalidRequest, "The request has no MBXMLSessionRq or MBXMLMsgsRq.");
        }

        using (SqlConnection connection = zzOpenCompany(zzText(session, "Company"), zzText(session, "User"), password)) {

          XmlElement results = (XmlElement)root.AppendChild(response.CreateElement("MBXMLMsgsRs"));
          results.SetAttribute("messageSetID", messages.GetAttribute("messageSetID"));
          bool stopOnError = (messages.GetAttribute("onError") == "stopOnError");
          bool stopped = false;

          foreach (XmlNode node in messages.ChildNodes) {

            XmlElement rq = node as XmlElement;
            if (rq == null) { continue; }

            string name = (rq.Name.EndsWith("Rq") ? rq.Name.Substring(0, rq.Name.Length - 2) : rq.Name);
            XmlElement rs = (XmlElement)results.AppendChild(response.CreateElement(name + "Rs"));
            rs.SetAttribute("requestID", rq.GetAttribute("requestID"));

            if (stopped) {
              zzSetStatus(rs, StatusNotProcessed, "The request was not processed because an earlier request failed.");
              continue;
            }

            try {

              long objectId;
              if (rq.Name == "SubcontractAddRq") {
                objectId = zzRunInTransaction(connection, rq, zzAddSubcontract);
              } else if (rq.Name == "PurchaseOrderAddRq") {
                objectId = zzRunInTransaction(connection, rq, zzAddPurchaseOrder);
              } else {
                throw new StatusException(StatusUnsupported, "The request " + rq.Name + " is not supported.");
              }

              zzSetStatus(rs, 0, "Status OK");
              XmlElement objectRef = (XmlElement)rs.AppendChild(response.CreateElement("ObjectRef"));
              objectRef.AppendChild(response.CreateElement("ObjectID")).InnerText = objectId.ToString(CultureInfo.InvariantCulture);

            } catch (StatusException e) {
              zzSetStatus(rs, e.StatusCode, e.Message);
              stopped = stopOnError;
            }

          }

        }

        zzSetStatus(root, 0, "Status OK");

      } catch (StatusException e) {
        zzSetStatus(root, e.StatusCode, e.Message);
      }

      return response.OuterXml;

    }

    #region Requests

    private delegate long RequestHandler(SqlConnection connection, SqlTransaction transaction, XmlElement rq);

    /// <summary>
    /// A request is written whole or not at all.
    /// </summary>
    private long zzRunInTransaction(SqlConnection connection, XmlElement rq, RequestHandler handler) {

      using (SqlTransaction transaction = connection.BeginTransaction()) {
        try {
          long objectId = handler(connection, transaction, rq);
          transaction.Commit();
          return objectId;
        } catch (SqlException e) {
          transaction.Rollback();
          throw new StatusException(StatusInvalidRequest, "The record could not be saved: " + e.Message);
        } catch {
          transaction.Rollback();
          throw;
        }
      }

    }

    private long zzAddSubcontract(SqlConnection connection, SqlTransaction transaction, XmlElement rq) {

      string number = zzText(rq, "SubcontractNumber");
      long? vendor = zzCheckHeader(connection, transaction, rq, "subcon", "ctcnum", "Subcontract", number);
      long recnum = zzNextRecordNumber(connection, transaction, "subcon");
      if (number == "") { number = recnum.ToString(CultureInfo.InvariantCulture); }

      zzExecute(connection, transaction,
        "INSERT INTO [dbo].[subcon] ([recnum],[ctcnum],[vndnum],[jobnum],[phsnum],[dscrpt],[slstax],[status],[cntdte],[ctcamt]) " +
        "VALUES (@recnum,@ctcnum,@vndnum,@jobnum,@phsnum,@dscrpt,@slstax,@status,@cntdte,0)",
        "@recnum", recnum, "@ctcnum", number, "@vndnum", vendor, "@jobnum", zzRef(rq, "JobRef"), "@phsnum", zzRef(rq, "PhaseRef"),
        "@dscrpt", zzText(rq, "Desc"), "@slstax", zzRef(rq, "SalesTaxDistrictRef"), "@status", zzInt(rq, "ContractStatus", 1),
        "@cntdte", zzDate(rq, "ContractDate", DateTime.Today));

      int line = 0;
      decimal total = 0;
      foreach (XmlElement lineRq in rq.SelectNodes("SubcontractLineAdd")) {
        decimal amount = zzDecimal(lineRq, "Amount");
        zzExecute(connection, transaction,
          "INSERT INTO [dbo].[sbcgln] ([recnum],[linnum],[dscrpt],[cstcde],[csttyp],[ctcamt],[usrdf1],[ntetxt]) " +
          "VALUES (@recnum,@linnum,@dscrpt,@cstcde,@csttyp,@ctcamt,@usrdf1,@ntetxt)",
          "@recnum", recnum, "@linnum", ++line, "@dscrpt", zzText(lineRq, "Desc"),
          "@cstcde", zzCheckCostCode(connection, transaction, lineRq), "@csttyp", zzCheckCostType(connection, transaction, lineRq),
          "@ctcamt", amount, "@usrdf1", zzText(lineRq, "UserDefined1"), "@ntetxt", zzText(lineRq, "Memo"));
        total += amount;
      }

      zzExecute(connection, transaction, "UPDATE [dbo].[subcon] SET [ctcamt]=@ctcamt WHERE [recnum]=@recnum", "@ctcamt", total, "@recnum", recnum);
      return recnum;

    }

    private long zzAddPurchaseOrder(SqlConnection connection, SqlTransaction transaction, XmlElement rq) {

      string number = zzText(rq, "PurchaseOrderNumber");
      long? vendor = zzCheckHeader(connection, transaction, rq, "pchord", "ordnum", "Purchase order", number);
      long recnum = zzNextRecordNumber(connection, transaction, "pchord");
      if (number == "") { number = recnum.ToString(CultureInfo.InvariantCulture); }

      zzExecute(connection, transaction,
        "INSERT INTO [dbo].[pchord] ([recnum],[ordnum],[vndnum],[jobnum],[phsnum],[dscrpt],[slstax],[status],[orddte],[deldte],[addrs1],[addrs2],[ctynme],[state_],[zipcde],[pchttl]) " +
        "VALUES (@recnum,@ordnum,@vndnum,@jobnum,@phsnum,@dscrpt,@slstax,@status,@orddte,@deldte,@addrs1,@addrs2,@ctynme,@state_,@zipcde,0)",
        "@recnum", recnum, "@ordnum", number, "@vndnum", vendor, "@jobnum", zzRef(rq, "JobRef"), "@phsnum", zzRef(rq, "PhaseRef"),
        "@dscrpt", zzText(rq, "Desc"), "@slstax", zzRef(rq, "SalesTaxDistrictRef"), "@status", zzInt(rq, "PurchaseOrderStatus", 1),
        "@orddte", zzDate(rq, "OrderDate", DateTime.Today), "@deldte", zzDate(rq, "DeliveryDate", null),
        "@addrs1", zzText(rq, "Address1"), "@addrs2", zzText(rq, "Address2"), "@ctynme", zzText(rq, "City"),
        "@state_", zzText(rq, "State"), "@zipcde", zzText(rq, "PostalCode"));

      int line = 0;
      decimal total = 0;
      foreach (XmlElement lineRq in rq.SelectNodes("PurchaseOrderLineAdd")) {
        decimal quantity = zzDecimal(lineRq, "Quantity");
        decimal price = zzDecimal(lineRq, "UnitPrice");
        decimal amount = Math.Round(quantity * price, 2);
        zzExecute(connection, transaction,
          "INSERT INTO [dbo].[pcorln] ([recnum],[linnum],[dscrpt],[cstcde],[csttyp],[unitnm],[qtyord],[untprc],[extttl]) " +
          "VALUES (@recnum,@linnum,@dscrpt,@cstcde,@csttyp,@unitnm,@qtyord,@untprc,@extttl)",
          "@recnum", recnum, "@linnum", ++line, "@dscrpt", zzText(lineRq, "Desc"),
          "@cstcde", zzCheckCostCode(connection, transaction, lineRq), "@csttyp", zzCheckCostType(connection, transaction, lineRq),
          "@unitnm", zzText(lineRq, "Unit"), "@qtyord", quantity, "@untprc", price, "@extttl", amount);
        total += amount;
      }

      zzExecute(connection, transaction, "UPDATE [dbo].[pchord] SET [pchttl]=@pchttl WHERE [recnum]=@recnum", "@pchttl", total, "@recnum", recnum);
      return recnum;

    }

    /// <summary>
    /// Checks the number and the references every commitment carries and returns the vendor.
    /// </summary>
    private long? zzCheckHeader(SqlConnection connection, SqlTransaction transaction, XmlElement rq, string table, string numberColumn, string kind, string number) {

      if (number.Length > 20) {
        throw new StatusException(StatusTooLong, kind + " number \"" + number + "\" is longer than 20 characters.");
      }
      if (number != "" && zzExists(connection, transaction, "SELECT [recnum] FROM [dbo].[" + table + "] WHERE [" + numberColumn + "]=@Value", number)) {
        throw new StatusException(StatusInUse, kind + " number \"" + number + "\" is already in use.");
      }

      long? vendor = zzRef(rq, "VendorRef");
      if (!vendor.HasValue) {
        throw new StatusException(StatusRequired, "A vendor is required.");
      }
      zzCheckExists(connection, transaction, "SELECT [recnum] FROM [dbo].[actpay] WHERE [recnum]=@Value", vendor.Value, "Vendor");

      long? job = zzRef(rq, "JobRef");
      if (job.HasValue) {
        zzCheckExists(connection, transaction, "SELECT [recnum] FROM [dbo].[actrec] WHERE [recnum]=@Value", job.Value, "Job");
      }

      // Phase 0 stands for no phase.
      long? phase = zzRef(rq, "PhaseRef");
      if (phase.HasValue && phase.Value != 0) {
        if (!job.HasValue) {
          throw new StatusException(StatusRequired, "A phase needs a job.");
        }
        if (!zzExists(connection, transaction, "SELECT [recnum] FROM [dbo].[jobphs] WHERE [recnum]=@Job AND [phsnum]=@Value", phase.Value, "@Job", job.Value)) {
          throw new StatusException(StatusNotFound, "Phase " + phase.Value + " of job " + job.Value + " was not found.");
        }
      }

      long? district = zzRef(rq, "SalesTaxDistrictRef");
      if (district.HasValue && district.Value != 0) {
        zzCheckExists(connection, transaction, "SELECT [recnum] FROM [dbo].[taxdst] WHERE [recnum]=@Value", district.Value, "Sales tax district");
      }

      return vendor;

    }

    private decimal zzCheckCostCode(SqlConnection connection, SqlTransaction transaction, XmlElement lineRq) {

      string text = zzText(zzElement(lineRq, "CostCodeRef"), "ObjectID");
      decimal costCode;
      if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out costCode)) {
        throw new StatusException(StatusRequired, "Line \"" + zzText(lineRq, "Desc") + "\" has no valid cost code: \"" + text + "\".");
      }
      zzCheckExists(connection, transaction, "SELECT [recnum] FROM [dbo].[cstcde] WHERE [recnum]=@Value", costCode, "Cost code");
      return costCode;

    }

    private long zzCheckCostType(SqlConnection connection, SqlTransaction transaction, XmlElement lineRq) {

      long? costType = zzRef(lineRq, "CostTypeRef");
      if (!costType.HasValue) {
        throw new StatusException(StatusRequired, "Line \"" + zzText(lineRq, "Desc") + "\" has no cost type.");
      }
      zzCheckExists(connection, transaction, "SELECT [recnum] FROM [dbo].[csttyp] WHERE [recnum]=@Value", costType.Value, "Cost type");
      return costType.Value;

    }

    #endregion

    #region Database

    private SqlConnection zzOpenCompany(string company, string user, string password) {

      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
      builder.DataSource = mServer;
      builder.InitialCatalog = company;
      builder.ApplicationName = "Sage 100 Contractor API";
      if (user != "") {
        builder.UserID = user;
        builder.Password = password ?? "";
      } else {
        builder.IntegratedSecurity = true;
      }

      SqlConnection connection = new SqlConnection(builder.ConnectionString);
      try {
        connection.Open();
        return connection;
      } catch (SqlException e) {
        connection.Dispose();
        throw new StatusException(StatusLoginFailed, "Unable to log in to company \"" + company + "\" as \"" + user + "\": " + e.Message);
      }

    }

    private long zzNextRecordNumber(SqlConnection connection, SqlTransaction transaction, string table) {

      using (SqlCommand command = new SqlCommand("SELECT ISNULL(MAX([recnum]),0)+1 FROM [dbo].[" + table + "]", connection, transaction)) {
        return Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture);
      }

    }

    private void zzCheckExists(SqlConnection connection, SqlTransaction transaction, string sql, object value, string what) {

      if (!zzExists(connection, transaction, sql, value)) {
        throw new StatusException(StatusNotFound, what + " " + Convert.ToString(value, CultureInfo.InvariantCulture) + " was not found.");
      }

    }

    private bool zzExists(SqlConnection connection, SqlTransaction transaction, string sql, object value, params object[] otherParameters) {

      using (SqlCommand command = zzCommand(connection, transaction, sql, otherParameters)) {
        command.Parameters.AddWithValue("@Value", value);
        using (SqlDataReader reader = command.ExecuteReader()) {
          return reader.Read();
        }
      }

    }

    private void zzExecute(SqlConnection connection, SqlTransaction transaction, string sql, params object[] parameters) {

      using (SqlCommand command = zzCommand(connection, transaction, sql, parameters)) {
        command.ExecuteNonQuery();
      }

    }

    /// <summary>
    /// parameters holds pairs of name and value; a null value is sent as NULL.
    /// </summary>
    private SqlCommand zzCommand(SqlConnection connection, SqlTransaction transaction, string sql, object[] parameters) {

      SqlCommand command = new SqlCommand(sql, connection, transaction);
      for (int i = 0; i + 1 < parameters.Length; i += 2) {
        command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
      }
      return command;

    }

    #endregion

    #region XML

    private static void zzSetStatus(XmlElement element, int statusCode, string message) {
      element.SetAttribute("statusCode", statusCode.ToString(CultureInfo.InvariantCulture));
      element.SetAttribute("statusSeverity", statusCode == 0 ? "Info" : "Error");
      element.SetAttribute("statusMessage", message);
    }

    private static XmlElement zzElement(XmlElement parent, string name) {
      return (parent == null ? null : parent[name]);
    }

    private static string zzText(XmlElement parent, string name) {
      XmlElement element = zzElement(parent, name);
      return (element == null ? "" : element.InnerText.Trim());
    }

    /// <summary>
    /// The ObjectID of an object reference such as VendorRef, or null when the reference is absent.
    /// </summary>
    private static long? zzRef(XmlElement parent, string name) {

      XmlElement element = zzElement(parent, name);
      if (element == null) { return null; }

      string text = zzText(element, "ObjectID");
      long id;
      if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) {
        throw new StatusException(StatusInvalidRequest, name + " has no valid ObjectID: \"" + text + "\".");
      }
      return id;

    }

    private static int zzInt(XmlElement parent, string name, int defaultValue) {
      string text = zzText(parent, name);
      int value;
      return (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue);
    }

    private static decimal zzDecimal(XmlElement parent, string name) {

      string text = zzText(parent, name);
      if (text == "") { return 0; }

      decimal value;
      if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
        throw new StatusException(StatusInvalidRequest, name + " is not a number: \"" + text + "\".");
      }
      return value;

    }

    private static DateTime? zzDate(XmlElement parent, string name, DateTime? defaultValue) {

      string text = zzText(parent, name);
      if (text == "") { return defaultValue; }

      DateTime value;
      if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out value)) {
        throw new StatusException(StatusInvalidRequest, name + " is not a date (yyyy-MM-dd): \"" + text + "\".");
      }
      return value;

    }

    #endregion

    /// <summary>
    /// A request refused with a status code.
    /// </summary>
    private class StatusException : Exception {

      public StatusException(int statusCode, string message) : base(message) {
        StatusCode = statusCode;
      }

      public int StatusCode { get; private set; }

    }

  }

}
