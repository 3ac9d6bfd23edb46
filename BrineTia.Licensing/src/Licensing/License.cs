/*
 * Reads, checks, stores and republishes the licence held by this server. A licence comes either
 * from an entitlement server's reply, through the XmlDocument constructor, or from the stored
 * file, through Load. Both paths share zzRead for the element values. Save writes back the kept
 * reply, so it needs a License built from a reply. ToXml builds the reply to clients from the
 * properties alone.
 */
using System;
using System.IO;
using System.Xml;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using Microsoft.Win32;

namespace BrineTia.Licensing
{
    /// <summary>
    /// The licence held by this licence server, as granted by the entitlement server. It is kept in
    /// License.xml in the folder named by HKLM\Software\BrineTia\License DataFolder, by default
    /// BrineTia\License under the common application data folder. With nothing stored the licence
    /// type is None; a stored file that cannot be read, or whose id is not the checksum of its content, gives Invalid.
    /// The file is the entitlement server's reply with its id, plus a LastUpdate attribute; the XML sent to clients is:
    /// &lt;License&gt;&lt;ClientId/&gt;&lt;RegistrationName/&gt;&lt;LicenseType/&gt;&lt;Expiration/&gt;&lt;LastUpdate/&gt;
    /// &lt;Modules&gt;&lt;Module&gt;&lt;ModuleId/&gt;&lt;SeatLimit/&gt;&lt;/Module&gt;...&lt;/Modules&gt;&lt;/License&gt;
    /// </summary>
    public class License
    {
        /// <summary>
        /// Invalid is the first member, so it is the default value of the type; the LicenseType
        /// property starts at None instead.
        /// </summary>
        public enum LicenseTypeEnum
        {
            Invalid,
            None,
            Evaluation,
            Subscription,
            Permanent
        }

        public string ClientId { get; set; } = "";
        public string RegistrationName { get; set; } = "";
        public LicenseTypeEnum LicenseType { get; set; } = LicenseTypeEnum.None;
        public DateTime Expiration { get; set; }
        public DateTime LastUpdate { get; set; }
        public SimpleCollection<LicenseModule> Modules { get; } = new SimpleCollection<LicenseModule>();
        /// <summary>
        /// The reply as received; Save writes it back. It is set only by the XmlDocument
        /// constructor.
        /// </summary>
        private XmlDocument mResponse;

        public License()
        {
        }

        /// <summary>
        /// The licence granted in an entitlement server's reply; it counts as updated now.
        /// </summary>
        public License(XmlDocument response)
        {
            zzRead(response.DocumentElement);
            // Replaces any LastUpdate element read by zzRead.
            LastUpdate = DateTime.Now;
            mResponse = response;
        }

        public void Load()
        {
            string fileName = zzFileName();
            try
            {
                // A missing file leaves every property at its initial value, so the licence type
                // stays None.
                if (!File.Exists(fileName))
                    return;
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                zzRead(doc.DocumentElement);
                // The stored time comes from the root's attribute that Save writes; a missing
                // attribute gives DateTime.MinValue.
                LastUpdate = zzDate(XMLHelper.GetAttribute(doc.DocumentElement, "LastUpdate", ""));
                // The checksum is the SHA-1 of the root's inner XML encrypted with this key text.
                // InnerXml leaves out the root's own attributes, so the id and LastUpdate
                // attributes do not change it.
                if (Encryption.GetSha1HashCode(Encryption.EncryptString(doc.DocumentElement.InnerXml, "<ENCRYPTION_KEY>")) != XMLHelper.GetAttribute(doc.DocumentElement, "id", ""))
                    LicenseType = LicenseTypeEnum.Invalid;
            }
            catch (Exception exc)
            {
                // The error is logged and not rethrown; values read before the failure stay set.
                Logging.LogException(exc, "fileName", fileName);
                LicenseType = LicenseTypeEnum.Invalid;
            }
        }

        public void Save()
        {
            string fileName = zzFileName();
            try
            {
                // Creates the licence folder on first save; nothing is done if it exists.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // Stored as an attribute, outside the inner XML that the id covers.
                mResponse.DocumentElement.SetAttribute("LastUpdate", XmlConvert.ToString(LastUpdate, "yyyy-MM-ddTHH:mm:ss"));
                mResponse.Save(fileName);
            }
            catch (Exception exc)
            {
                throw Logging.LogException(exc, "fileName", fileName);
            }
        }

        public XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<License></License>");
            XMLHelper.AddElement(doc.DocumentElement, "ClientId", ClientId);
            XMLHelper.AddElement(doc.DocumentElement, "RegistrationName", RegistrationName);
            XMLHelper.AddElement(doc.DocumentElement, "LicenseType", LicenseType.ToString());
            // Expiration is sent as a date only, while LastUpdate keeps its time to the second.
            XMLHelper.AddElement(doc.DocumentElement, "Expiration", XmlConvert.ToString(Expiration, "yyyy-MM-dd"));
            XMLHelper.AddElement(doc.DocumentElement, "LastUpdate", XmlConvert.ToString(LastUpdate, "yyyy-MM-ddTHH:mm:ss"));
            XmlElement modules = XMLHelper.AddElement(doc.DocumentElement, "Modules");
            foreach (LicenseModule module in Modules)
            {
                XmlElement moduleElement = XMLHelper.AddElement(modules, "Module");
                XMLHelper.AddElement(moduleElement, "ModuleId", module.ModuleId);
                XMLHelper.AddElement(moduleElement, "SeatLimit", module.SeatLimit.ToString());
            }
            return doc;
        }

        private void zzRead(XmlElement root)
        {
            ClientId = XMLHelper.GetElementText(root, "ClientId", "");
            RegistrationName = XMLHelper.GetElementText(root, "RegistrationName", "");
            // Invalid is passed as the default value for text that does not name a member of the
            // enum.
            LicenseType = SafeCast.ToEnum(XMLHelper.GetElementText(root, "LicenseType", ""), LicenseTypeEnum.Invalid);
            Expiration = zzDate(XMLHelper.GetElementText(root, "Expiration", ""));
            LastUpdate = zzDate(XMLHelper.GetElementText(root, "LastUpdate", ""));
            // Cleared so that a second read does not keep the modules of an earlier one.
            Modules.Clear();
            foreach (XmlElement moduleElement in root.SelectNodes("Modules/Module"))
            {
                LicenseModule module = new LicenseModule();
                module.ModuleId = XMLHelper.GetElementText(moduleElement, "ModuleId", "");
                // A missing or unreadable seat limit is read with 0 as the default.
                module.SeatLimit = SafeCast.ToInt32(XMLHelper.GetElementText(moduleElement, "SeatLimit", ""), 0);
                Modules.Add(module, module.ModuleId);
            }
        }

        private static DateTime zzDate(string text)
        {
            // An empty text gives DateTime.MinValue. Unspecified mode applies no time zone
            // conversion, so the value keeps its written clock time.
            return text == "" ? DateTime.MinValue : XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified);
        }

        private static string zzFileName()
        {
            string defaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrineTia", "License");
            // The registry value, when present, overrides the default folder; it is read again on
            // every call.
            string folder = RegistryHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, @"Software\BrineTia\License", "DataFolder", defaultFolder, RegistryView.Default);
            return Path.Combine(folder, "License.xml");
        }
    }
}
