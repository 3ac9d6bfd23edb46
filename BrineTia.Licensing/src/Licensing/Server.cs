/*
 * Runs a Windows service that takes XML requests from clients over TCP, picks a handler by the
 * request's root element name, and answers with license data, a result document or an error
 * document. The license is cached in mLicense: zzLicense loads it from storage on first use.
 * SyncServer and DeauthorizeServer replace and save it, but only when the entitlement web
 * service's response passes a checksum test. Seats are tracked per module in memory; AcquireUse
 * adds sessions, ReleaseUse removes them, and a one-minute timer drops sessions whose LastRefresh
 * is 15 or more minutes old. Registry values under Software\BrineTia\License supply the port, the
 * entitlement URL and a per-machine server key, and missing values get defaults. OnStart must run
 * before any handler, since it creates the TCP server and the timer they use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Xml;
using BrineTia.Common;
using System.Linq;
using BrineTia.Common.Diagnostics;
using Microsoft.Win32;

namespace BrineTia.Licensing
{
    public class Server : ServiceBase
    {
        /// <summary>
        /// Default entitlement service base URL, used by zzEntitlementUrl when the registry has no
        /// EntitlementUrl value.
        /// </summary>
        private const string EntitlementUrl = "http://licensing.example/Online/Entitlement";
        private TCPIPServer mTCPIPServer;
        private License mLicense;
        private Timer mTimer;
        private System.ComponentModel.IContainer components = null;
        public Server()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Expires stale seats in every module. The index only advances when nothing is removed,
        /// because Remove(i) shifts later users down one place. With users A, B, C where A is
        /// stale: A goes, B moves to index 0 and is checked next at the same index. A user last
        /// refreshed 14.9 minutes ago is kept; one at exactly 15 minutes is dropped.
        /// </summary>
        private void MTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach (LicenseModule module in this.zzLicense().Modules)
            {
                for (int i = 0; i < module.CurrentUsers.Count;)
                {
                    LicenseModuleUser user = module.CurrentUsers[i];
                    if ((DateTime.Now - user.LastRefresh).TotalMinutes >= 15)
                    {
                        module.CurrentUsers.Remove(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are attached before StartListening so no incoming message finds the events
        /// unwired. Any exception is logged and swallowed, so OnStart still returns normally.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                this.mTCPIPServer = new TCPIPServer();
                this.mTCPIPServer.ClientConnected += new EventHandler<TcpConnectionEventArgs>(this.MTCPIPServer_ClientConnected);
                this.mTCPIPServer.ClientDisconnected += new EventHandler<TcpConnectionEventArgs>(this.MTCPIPServer_ClientDisconnected);
                this.mTCPIPServer.DataReceived += new EventHandler<TcpDataReceivedEventArgs>(this.MTCPIPServer_DataReceived);
                // 60000 ms makes the expiry sweep run once a minute; AutoReset keeps it repeating
                // instead of firing once.
                this.mTimer = new Timer(60000);
                this.mTimer.Elapsed += new ElapsedEventHandler(MTimer_Elapsed);
                this.mTimer.AutoReset = true;
                this.mTimer.Enabled = true;
                this.mTCPIPServer.StartListening(this.zzPortNumber());
                Logging.LogInformation("License service started");
            }
            catch (Exception ex2)
            {
                Logging.LogException(ex2, new object[] { "args", args });
            }
        }

        /// <summary>
        /// Listening stops first so no new request arrives while the timer and handlers are torn
        /// down. Removing a freshly built delegate works because delegate removal matches on target
        /// and method, not on instance.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                this.mTCPIPServer.StopListening();
                mTimer.Enabled = false;
                mTimer.Elapsed -= new ElapsedEventHandler(MTimer_Elapsed);
                mTimer = null;
                this.mTCPIPServer.ClientConnected -= new EventHandler<TcpConnectionEventArgs>(this.MTCPIPServer_ClientConnected);
                this.mTCPIPServer.ClientDisconnected -= new EventHandler<TcpConnectionEventArgs>(this.MTCPIPServer_ClientDisconnected);
                this.mTCPIPServer.DataReceived -= new EventHandler<TcpDataReceivedEventArgs>(this.MTCPIPServer_DataReceived);
                this.mTCPIPServer = null;
                // Clearing the cached license makes the next zzLicense call reload it from
                // storage.
                this.mLicense = null;
                Logging.LogInformation("License service stopped");
            }
            catch (Exception ex2)
            {
                Logging.LogException(ex2, new object[0]);
            }
        }

        /// <summary>
        /// Each message must be a whole XML document; its root element name selects the handler,
        /// and each handler sends its own reply. If LoadXml fails, action is still empty when
        /// logged, and the client gets an Error document carrying the exception message.
        /// </summary>
        private void MTCPIPServer_DataReceived(object sender, TcpDataReceivedEventArgs e)
        {
            string action = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(e.MessageText);
                action = doc.DocumentElement.Name;
                switch (action)
                {
                    case "SetRegistrationInfo":
                        this.zzSetRegistrationInfo(e.ClientNumber, doc);
                        break;
                    case "Query":
                        this.zzQueryLicense(e.ClientNumber);
                        break;
                    case "Sync":
                        this.zzSyncLicense(e.ClientNumber);
                        break;
                    case "Deauthorize":
                        this.zzDeauthorizeServer(e.ClientNumber);
                        break;
                    case "Allocate":
                        this.zzAllocateSeats(e.ClientNumber, doc);
                        break;
                    case "AcquireUse":
                        this.zzAcquireUse(e.ClientNumber, doc);
                        break;
                    case "ReleaseUse":
                        this.zzReleaseUse(e.ClientNumber, doc);
                        break;
                    default:
                        this.mTCPIPServer.SendMessage(e.ClientNumber, this.zzErrorResponse("Unknown request: " + action));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "action", action });
                this.mTCPIPServer.SendMessage(e.ClientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        private void MTCPIPServer_ClientDisconnected(object sender, TcpConnectionEventArgs e)
        {
        }

        private void MTCPIPServer_ClientConnected(object sender, TcpConnectionEventArgs e)
        {
        }

        /// <summary>
        /// Reads ClientId and RegistrationName by path from the request root and syncs with them
        /// instead of the stored values. The stored license changes only if that sync returns a
        /// verified response; missing elements become empty strings.
        /// </summary>
        private void zzSetRegistrationInfo(int clientNumber, XmlDocument doc)
        {
            string clientId = "";
            string registrationName = "";
            try
            {
                clientId = XMLHelper.GetElementText(doc, "SetRegistrationInfo/ClientId", "");
                registrationName = XMLHelper.GetElementText(doc, "SetRegistrationInfo/RegistrationName", "");
                this.zzSyncLicense(clientNumber, clientId, registrationName);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientId", clientId, "registrationName", registrationName });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        /// <summary>
        /// Syncs using the credentials of the currently cached license, loading it first if needed.
        /// </summary>
        private void zzSyncLicense(int clientNumber)
        {
            try
            {
                this.zzSyncLicense(clientNumber, this.zzLicense().ClientId, this.zzLicense().RegistrationName);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientNumber", clientNumber });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        /// <summary>
        /// Sends SyncServerRq, with the given credentials plus the server key and machine name, to
        /// the entitlement service. If no usable reply comes back, the client still gets the cached
        /// license. An Error reply is passed on as its Message. Any other reply must pass the
        /// checksum test before it becomes the new license.
        /// </summary>
        private void zzSyncLicense(int clientNumber, string clientId, string registrationName)
        {
            try
            {
                XmlDocument request = new XmlDocument();
                request.LoadXml("<SyncServerRq></SyncServerRq>");
                this.zzEntitlementServerPreOp(request, clientId, registrationName);
                XmlDocument response = new XmlDocument();
                // zzPostXMLRequest returns null on a non-OK status or any exception, so null
                // covers every failed call.
                string resultXml = zzPostXMLRequest($"{this.zzEntitlementUrl()}/SyncServer", request.OuterXml);
                if (resultXml == null)
                {
                    zzSendLicenseDataToClient(clientNumber);
                    return;
                }
                response.LoadXml(resultXml);
                if (response.DocumentElement.Name == "Error")
                {
                    this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(XMLHelper.GetElementText(response.DocumentElement, "Message", "")));
                }
                else
                {
                    // The reply is accepted only if the SHA-1 hash of its encrypted inner XML
                    // equals its id attribute. A missing id gives an empty string, which fails the
                    // comparison.
                    string checkSum = Encryption.GetSha1HashCode(Encryption.EncryptString(response.DocumentElement.InnerXml, "<ENCRYPTION_KEY>"));
                    string suppliedHash = XMLHelper.GetAttribute(response.DocumentElement, "id", "");
                    if (checkSum != suppliedHash)
                    {
                        Logging.LogInformation("Invalid license information signature received from entitlement system.  License not updated.");
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse("Invalid data received from entitlement system."));
                    }
                    else
                    {
                        // The whole response document becomes the license, which is saved so a
                        // later reload from storage sees it.
                        this.mLicense = new License(response);
                        this.mLicense.Save();
                        this.zzSendLicenseDataToClient(clientNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientId", clientId, "registrationName", registrationName });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }
        /// <summary>
        /// Asks the entitlement service to deauthorize this server, then installs and saves the
        /// verified reply as the license. Unlike sync, an unreachable service gives the client an
        /// error rather than the cached license.
        /// </summary>
        private void zzDeauthorizeServer(int clientNumber)
        {
            try
            {
                XmlDocument request = new XmlDocument();
                request.LoadXml("<DeauthorizeServerRq></DeauthorizeServerRq>");
                this.zzEntitlementServerPreOp(request);
                XmlDocument response = new XmlDocument();
                string resultXml = zzPostXMLRequest($"{this.zzEntitlementUrl()}/DeauthorizeServer", request.OuterXml);
                if (resultXml == null)
                {
                    this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse("The entitlement server could not be reached."));
                    return;
                }
                response.LoadXml(resultXml);
                if (response.DocumentElement.Name == "Error")
                {
                    this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(XMLHelper.GetElementText(response.DocumentElement, "Message", "")));
                }
                else
                {
                    string checkSum = Encryption.GetSha1HashCode(Encryption.EncryptString(response.DocumentElement.InnerXml, "<ENCRYPTION_KEY>"));
                    string suppliedHash = XMLHelper.GetAttribute(response.DocumentElement, "id", "");
                    if (checkSum != suppliedHash)
                    {
                        Logging.LogInformation("Invalid license information signature received from entitlement system.  License not updated.");
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse("Invalid data received from entitlement system."));
                    }
                    else
                    {
                        this.mLicense = new License(response);
                        this.mLicense.Save();
                        this.zzSendLicenseDataToClient(clientNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[0]);
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }
        /// <summary>
        /// Answers a client's license query, contacting the entitlement service only when needed.
        /// If ClientId or RegistrationName is blank, the local license is sent as is.
        /// </summary>
        private void zzQueryLicense(int clientNumber)
        {
            try
            {
                if (Utility.IsBlank(this.zzLicense().ClientId) || Utility.IsBlank(this.zzLicense().RegistrationName))
                {
                    this.zzSendLicenseDataToClient(clientNumber);
                    return;
                }
                bool bypassEntitlementCheck;
                switch (zzLicense().LicenseType)
                {
                    case License.LicenseTypeEnum.Invalid:
                    case License.LicenseTypeEnum.None:
                        bypassEntitlementCheck = true;
                        break;
                    default:
                        // A sync happens when the last update is 48 or more hours old, or the
                        // expiration is today or earlier. Example: updated 47 hours ago and
                        // expiring next week sends the cached data; updated 50 hours ago syncs.
                        bypassEntitlementCheck = ((DateTime.Now - zzLicense().LastUpdate).TotalHours >= 48) || (zzLicense().Expiration <= DateTime.Today);
                        break;
                }
                // A true value here means the license is synced rather than served from the cache.
                // Invalid and None types always sync.
                if (bypassEntitlementCheck)
                    this.zzSyncLicense(clientNumber);
                else
                    this.zzSendLicenseDataToClient(clientNumber);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientNumber", clientNumber });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        /// <summary>
        /// Serializes the cached license with ToXml and sends it unchanged to the client.
        /// </summary>
        private void zzSendLicenseDataToClient(int clientNumber)
        {
            try
            {
                XmlDocument doc = this.zzLicense().ToXml();
                this.mTCPIPServer.SendMessage(clientNumber, doc.OuterXml);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientNumber", clientNumber });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        /// <summary>
        /// Forwards a seat allocation for one module to the entitlement service, then syncs so the
        /// client receives the resulting license. The post's reply is not inspected; the following
        /// sync reports the service's state.
        /// </summary>
        private void zzAllocateSeats(int clientNumber, XmlDocument doc)
        {
            try
            {
                string moduleId = XMLHelper.GetElementText(doc.DocumentElement, "ModuleId", "");
                bool allAvailable = SafeCast.ToBoolean(XMLHelper.GetElementText(doc.DocumentElement, "AllAvailable", ""), false);
                // A missing or non-numeric Seats value becomes 0.
                int seats = SafeCast.ToInt32(XMLHelper.GetElementText(doc.DocumentElement, "Seats", ""), 0);
                XmlDocument request = new XmlDocument();
                request.LoadXml("<AllocateSeats></AllocateSeats>");
                this.zzEntitlementServerPreOp(request);
                XMLHelper.AddElement(request.DocumentElement, "ModuleId", moduleId);
                // AllAvailable true sends -1 in place of the seat count. Example: AllAvailable
                // false and Seats "5" sends 5.
                XMLHelper.AddElement(request.DocumentElement, "Allocation", (allAvailable ? -1 : seats).ToString());
                this.zzPostXMLRequest($"{this.zzEntitlementUrl()}/AllocateSeats", request.OuterXml);
                this.zzSyncLicense(clientNumber);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "clientNumber", clientNumber });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzErrorResponse(ex.Message));
            }
        }

        /// <summary>
        /// Builds the expiry notice shown on checkout from the whole days between Expiration and
        /// today. Notices cover expiry within ten days either way. Beyond ten days ahead, no branch
        /// matches and the empty string is returned without the "Your ..." prefix.
        /// </summary>
        private string zzExpirationMessage()
        {
            string expirationMessage = "";
            int daysToExpire = SafeCast.ToInt32((this.zzLicense().Expiration - DateTime.Today).TotalDays, 0);
            if (daysToExpire == 0)
            {
                expirationMessage = "expires at the end of today.";
            }
            else if (daysToExpire == 1)
            {
                expirationMessage = "expires tomorrow.";
            }
            else if ((daysToExpire >= 2) && (daysToExpire <= 10))
            {
                expirationMessage = "expires in " + Str.TextNum(daysToExpire) + " " + Str.PluralStr("day", daysToExpire, "") + ".";
            }
            else if (daysToExpire == -1)
            {
                expirationMessage = "expired yesterday.";
            }
            else if ((daysToExpire >= -10) && (daysToExpire <= -2))
            {
                expirationMessage = "expired " + Str.TextNum(-daysToExpire) + " days ago.";
            }
            else if (daysToExpire < -10)
            {
                expirationMessage = "expired on " + this.zzLicense().Expiration.ToLongDateString();
            }
            if (expirationMessage != "")
            {
                // Permanent licenses word the notice as a maintenance & support plan; other types
                // use the lowercased type name plus " license".
                expirationMessage = "Your " + (this.zzLicense().LicenseType == License.LicenseTypeEnum.Permanent ? "maintenance & support plan" : (this.zzLicense().LicenseType.ToString().ToLower() + " license")) + " " + expirationMessage;
            }
            return expirationMessage;
        }

        /// <summary>
        /// Only Invalid and None types fail. Those send a failed AcquireUse result with the reason;
        /// every other type returns true without sending anything.
        /// </summary>
        private bool zzIsValidLicense(int clientNumber)
        {
            string reason = "";
            switch (this.zzLicense().LicenseType)
            {
                case License.LicenseTypeEnum.Invalid:
                    reason = "License is not valid.  Please contact technical support.";
                    break;
                default:
                    return true;
                case License.LicenseTypeEnum.None:
                    reason = "No license.  Please run Buyout License Administrator.";
                    break;
            }
            this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", reason, false, false));
            return false;
        }

        /// <summary>
        /// Only Evaluation and Subscription licenses can be blocked here, and only once the
        /// expiration is strictly before today. A license expiring today still passes. On block,
        /// the client gets a failed AcquireUse result carrying the expiry notice.
        /// </summary>
        private bool zzIsExpiredTimedLicense(int clientNumber, string message)
        {
            switch (this.zzLicense().LicenseType)
            {
                case License.LicenseTypeEnum.Evaluation:
                case License.LicenseTypeEnum.Subscription:
                    if (DateTime.Compare(this.zzLicense().Expiration, DateTime.Today) < 0)
                    {
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", message, false, false));
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Looks the module up by id in the license. On a miss, it sends the failed AcquireUse
        /// reply itself, so callers just return.
        /// </summary>
        private bool zzIsValidModule(int clientNumber, string moduleId, out LicenseModule module)
        {
            if (this.zzLicense().Modules.Contains(moduleId, out module))
            {
                return true;
            }
            this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", "No such module.", false, false));
            return false;
        }

        /// <summary>
        /// Checks run in this order, each sending its own failure reply: license type, expired
        /// timed license, module, seat. A session that already holds a seat passes the seat check
        /// without counting against the limit again.
        /// </summary>
        private void zzAcquireUse(int clientNumber, XmlDocument request)
        {
            string message = "";
            try
            {
                if (!this.zzIsValidLicense(clientNumber))
                {
                    return;
                }
                message = this.zzExpirationMessage();
                if (this.zzIsExpiredTimedLicense(clientNumber, message))
                {
                    return;
                }
                LicenseModule module;
                string moduleId = XMLHelper.GetElementText(request.DocumentElement, "ModuleId", "");
                if (!this.zzIsValidModule(clientNumber, moduleId, out module))
                {
                    return;
                }
                LicenseModuleUser user;
                string sessionID = XMLHelper.GetElementText(request.DocumentElement, "SessionId", "");
                if (!module.CurrentUsers.Contains(sessionID, out user))
                {
                    // Example: SeatLimit 3 with three sessions held rejects a fourth session id,
                    // while one of the three holders asking again still succeeds.
                    if (module.CurrentUsers.Count >= module.SeatLimit)
                    {
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", "All licenses are currently in use.", false, false));
                        return;
                    }
                    else
                    {
                        user = this.zzAddLicenseModuleUser(module, request);
                    }
                }
                // A Permanent license past its expiration still checks out successfully, but the
                // upgrade flag in the reply is false.
                bool allowedAccess = true;
                if (this.zzLicense().LicenseType == License.LicenseTypeEnum.Permanent)
                {
                    if (this.zzLicense().Expiration < DateTime.Today)
                    {
                        allowedAccess = false;
                    }
                }
                this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", message, true, allowedAccess));
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "message", message });
                this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("AcquireUse", "An unexpected error occured while trying to check out a license.", false, false));
            }
        }

        /// <summary>
        /// Records a new seat holder keyed by its SessionId. WorkstationId and UserName are
        /// attributes of the request root, while SessionId is a child element. Both timestamps
        /// start at now, so the sweep keeps the seat for at least 15 minutes.
        /// </summary>
        private LicenseModuleUser zzAddLicenseModuleUser(LicenseModule module, XmlDocument request)
        {
            LicenseModuleUser user = new LicenseModuleUser();
            user.SessionID = XMLHelper.GetElementText(request.DocumentElement, "SessionId", "");
            user.CheckOutTime = DateTime.Now;
            user.LastRefresh = DateTime.Now;
            user.MachineName = XMLHelper.GetAttribute(request.DocumentElement, "WorkstationId", "");
            user.UserName = XMLHelper.GetAttribute(request.DocumentElement, "UserName", "");
            module.CurrentUsers.Add(user, user.SessionID);
            return user;
        }

        /// <summary>
        /// Frees the seat held by a session. Unlike AcquireUse, it does not check the license type
        /// or expiry. A success reply has status true and upgrade false.
        /// </summary>
        private void zzReleaseUse(int clientNumber, XmlDocument request)
        {
            try
            {
                LicenseModule module;
                string moduleId = XMLHelper.GetElementText(request.DocumentElement, "ModuleId", "");
                if (!this.zzLicense().Modules.Contains(moduleId, out module))
                {
                    this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("ReleaseUse", "No such module.", false, false));
                }
                else
                {
                    LicenseModuleUser user;
                    string sessionID = XMLHelper.GetElementText(request.DocumentElement, "SessionId", "");
                    if (!module.CurrentUsers.Contains(sessionID, out user))
                    {
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("ReleaseUse", "User requesting release of seat does not currently have a seat in use.", false, false));
                    }
                    else
                    {
                        module.CurrentUsers.Remove(sessionID);
                        this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("ReleaseUse", "Use released.", true, false));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[0]);
                this.mTCPIPServer.SendMessage(clientNumber, this.zzResultResponse("ReleaseUse", "An unexpected error occured while trying to release a license.", false, false));
            }
        }

        /// <summary>
        /// Produces a root element named after the request, with status and upgrade attributes
        /// written by bool.ToString ("True" or "False") and a Message child.
        /// </summary>
        private string zzResultResponse(string documentElementName, string message, bool statusCode = false, bool upgradeAllowed = false)
        {
            XmlDocument resultDoc = new XmlDocument();
            resultDoc.LoadXml("<" + documentElementName + "></" + documentElementName + ">");
            resultDoc.DocumentElement.SetAttribute("status", statusCode.ToString());
            resultDoc.DocumentElement.SetAttribute("upgrade", upgradeAllowed.ToString());
            XMLHelper.AddElement(resultDoc.DocumentElement, "Message", message);
            return resultDoc.OuterXml;
        }

        /// <summary>
        /// Error replies use a root named Error with a Message child. This is the shape
        /// entitlement-service errors are read from in the sync and deauthorize paths.
        /// </summary>
        private string zzErrorResponse(string message)
        {
            XmlDocument errorDoc = new XmlDocument();
            errorDoc.LoadXml("<Error></Error>");
            XMLHelper.AddElement(errorDoc.DocumentElement, "Message", message);
            return errorDoc.OuterXml;
        }

        /// <summary>
        /// POSTs the request text and returns the response body only for HTTP 200. For any other
        /// result it returns null, and exceptions are logged rather than thrown. GetResponse throws
        /// WebException for error status codes, so those reach the catch block.
        /// </summary>
        private string zzPostXMLRequest(string destinationUrl, string requestXml)
        {
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(requestXml);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(destinationUrl);
                request.ContentType = "text/xml; encoding='utf-8'";
                request.ContentLength = bytes.Length;
                request.Method = "POST";
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    Stream responseStream = response.GetResponseStream();
                    return new StreamReader(responseStream).ReadToEnd();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, new object[] { "destinationUrl", destinationUrl });
                return null;
            }
        }

        /// <summary>
        /// Fills in credentials from the cached license, loading it if needed.
        /// </summary>
        private void zzEntitlementServerPreOp(XmlDocument request)
        {
            this.zzEntitlementServerPreOp(request, this.zzLicense().ClientId, this.zzLicense().RegistrationName);
        }

        /// <summary>
        /// Appends ClientId, RegistrationName, the server key and this machine's name, in that
        /// order, to any entitlement request.
        /// </summary>
        private void zzEntitlementServerPreOp(XmlDocument request, string clientId, string registrationName)
        {
            XMLHelper.AddElement(request.DocumentElement, "ClientId", clientId);
            XMLHelper.AddElement(request.DocumentElement, "RegistrationName", registrationName);
            XMLHelper.AddElement(request.DocumentElement, "ServerKey", this.zzServerKey());
            XMLHelper.AddElement(request.DocumentElement, "ServerName", Environment.MachineName);
        }
        /// <summary>
        /// Returns this machine's server key. When it is missing or empty, a new GUID is generated
        /// and written back, so later requests reuse the same key.
        /// </summary>
        private string zzServerKey()
        {
            string key = RegistryHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, @"Software\BrineTia\License", "Key", "", RegistryView.Default);
            if (key == "")
            {
                key = Guid.NewGuid().ToString();
                RegistryHelper.SetRegistryValue(RegistryHive.LocalMachine, @"Software\BrineTia\License", "Key", key, RegistryValueKind.String, RegistryView.Default);
            }
            return key;
        }

        /// <summary>
        /// A registry EntitlementUrl value overrides the built-in default.
        /// </summary>
        private string zzEntitlementUrl()
        {
            return RegistryHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, @"Software\BrineTia\License", "EntitlementUrl", EntitlementUrl, RegistryView.Default);
        }

        /// <summary>
        /// A missing or zero Port value is replaced by the default port, which is also written back
        /// as a DWORD so later starts read it from the registry.
        /// </summary>
        private int zzPortNumber()
        {
            int port = RegistryHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, @"Software\BrineTia\License", "Port", 0, RegistryView.Default);
            if (port == 0)
            {
                port = 48980;
                RegistryHelper.SetRegistryValue(RegistryHive.LocalMachine, @"Software\BrineTia\License", "Port", port, RegistryValueKind.DWord, RegistryView.Default);
            }
            return port;
        }

        /// <summary>
        /// Loads the license from storage on first use or after OnStop cleared it; later calls
        /// return the same cached instance until sync or deauthorize replaces it.
        /// </summary>
        private License zzLicense()
        {
            if (this.mLicense == null)
            {
                this.mLicense = new License();
                this.mLicense.Load();
            }
            return this.mLicense;
        }

        /// <summary>
        /// Disposes the designer container when present, then lets ServiceBase release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service is registered and controlled under.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "Buyout License Server";
        }

    }
}
