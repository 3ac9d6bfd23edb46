/*
 * Collects the details of an enhancement request, pre-fills the contact and service-provider
 * fields from the current user's registry, and emails the request as a plain-text report. The
 * constructor calls LoadDefaults, so a new instance starts with whatever SaveDefaults last stored
 * under a per-application key built from the entry assembly name. Send gathers the current log
 * file and FilesToAttach as attachments and builds the body with zzMessageBody, which uses
 * zzAddLine for each captioned field. Only if sending does not throw does Send write the user's
 * entries back with SaveDefaults. Load and save failures are logged and swallowed, and Send
 * reports a failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;
using System.IO;

namespace BrineTia.Common.Diagnostics
{
    public class EnhancementRequest
    {
        // This is a collection for files to attach to the email
        public List<string> FilesToAttach { get; set; } = new List<string>();

        /// <summary>
        /// Property initializers run before this body, so values read by LoadDefaults replace
        /// initializer defaults such as CopyServiceProvider = false.
        /// </summary>
        public EnhancementRequest() 
        {
            LoadDefaults();
        }

        ~EnhancementRequest() { }

        // Relevant information to want to report or test when fixing the bug
        public void LoadDefaults()
        {
            // Reads happen in sequence, so an exception partway through leaves every later
            // property at the value it had before the call, and the exception is only logged.
            try
            {
                //Company name is associated with a particular application
                string appPath = Path.Combine("Software","BrineTia",ApplicationInfo.EntryAssemblyName().Replace('.', '\\'));
                // appPath turns each dotted part of the entry assembly name into its own key, so
                // an assembly named A.B reads from Software\BrineTia\A\B.
                CompanyName = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, appPath, "CompanyName");

                // SaveDefaults builds the same UserInformation and ServiceProvider sub-key paths,
                // so key and value names here must stay in step with it.
                string userPath = appPath + "\\UserInformation";
                ContactName = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Name");
                PhoneNumber = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Phone");
                EmailAddress = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "Email");
                // SaveDefaults stores this value as the enum member name from ToString, so
                // renaming a ContactMethodEnum member changes what this read has to match.
                BestContactMethod = SafeCast.ToEnum<ContactMethodEnum>(RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, userPath, "BestContactMethod"),ContactMethodEnum.Unspecified);

                string spPath = appPath + "\\ServiceProvider";
                // SaveDefaults writes this flag as a DWord, and it is read back here as a bool.
                CopyServiceProvider = RegistryHelper.GetRegistryValue<bool>(RegistryHive.CurrentUser, spPath, "CopyOnCommunication", true);
                ServiceProviderCompany = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, spPath, "Company");
                ServiceProviderRepresentative = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, spPath, "Representative");
                ServiceProviderPhone = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, spPath, "Phone");
                ServiceProviderEmail = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, spPath, "Email");
                ServiceProviderRelationship = RegistryHelper.GetRegistryValue<string>(RegistryHive.CurrentUser, spPath, "Relationship");
            }
            catch (Exception ex)
            {
                Logging.LogException( ex);
            }
        }

        /// <summary>
        /// Only non-empty values are written. Clearing a field to "" therefore leaves the old
        /// registry value in place, and the next LoadDefaults brings it back. An Unspecified
        /// contact method is likewise not stored.
        /// </summary>
        public void SaveDefaults()
        {
            try
            {
                string appPath = Path.Combine("Software", "BrineTia", ApplicationInfo.EntryAssemblyName().Replace('.', '\\'));
                if (CompanyName != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, appPath, "CompanyName", CompanyName);

                string userPath = appPath + "\\UserInformation";
                if (ContactName != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userPath, "Name", ContactName);
                if (PhoneNumber != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userPath, "Phone", PhoneNumber);
                if (EmailAddress != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userPath, "Email", EmailAddress);
                if (BestContactMethod != ContactMethodEnum.Unspecified) RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, userPath, "BestContactMethod", BestContactMethod.ToString());

                string spPath = appPath + "\\ServiceProvider";
                // The copy flag is stored only when at least one of the five provider fields is
                // non-empty. With all five set to "", a changed CopyServiceProvider is not saved.
                if (ServiceProviderCompany != "" || ServiceProviderRepresentative != "" || ServiceProviderPhone != "" || ServiceProviderEmail != "" || ServiceProviderRelationship != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "CopyOnCommunication", CopyServiceProvider, RegistryValueKind.DWord);
                if (ServiceProviderCompany != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "Company", ServiceProviderCompany);
                if (ServiceProviderRepresentative != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "Representative", ServiceProviderRepresentative);
                if (ServiceProviderPhone != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "Phone", ServiceProviderPhone);
                if (ServiceProviderEmail != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "Email", ServiceProviderEmail);
                if (ServiceProviderRelationship != "") RegistryHelper.SetRegistryValue(RegistryHive.CurrentUser, spPath, "Relationship", ServiceProviderRelationship);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        // Users Information
        public string CompanyName { get; set; } 
        public string ContactName { get; set; } 
        public string PhoneNumber { get; set; } 
        public string EmailAddress { get; set; } 

        /// <summary>
        /// Unspecified is the first member, so it is also default(ContactMethodEnum), and both
        /// SaveDefaults and zzMessageBody treat it as meaning no choice.
        /// </summary>
        public enum ContactMethodEnum
        {
            Unspecified,
            Phone,
            Email
        }
        public ContactMethodEnum BestContactMethod { get; set; } = ContactMethodEnum.Unspecified;

        // For enhancements only
        public string EnhancementDescription { get; set; } 
        public string ImpactDescription { get; set; } 
        public enum ImportanceEnum
        {
            Unspecified,
            Level1Minimal,   // Request to drive stock sales, inconvenience or cosmetically annoying
            Level2Moderate,  // Request to simplify data entry or reporting, useful forms or interfaces, or a features is duplicated
            Level3High,      // Request to resolve a divergence from company policy or regulations, or an interface is being duplicated
            Level4Crucial    // Request to resolve gaps in legal, regulatory or governance, or to remedy potential violations of law, contract or GAAP.
        }
        public ImportanceEnum ImpactSeverity { get; set; } = ImportanceEnum.Unspecified;

        // Service Provider Information
        public bool CopyServiceProvider { get; set; } = false;
        public string ServiceProviderCompany { get; set; } 
        public string ServiceProviderRepresentative { get; set; } 
        public string ServiceProviderPhone { get; set; } 
        public string ServiceProviderEmail { get; set; } 
        public string ServiceProviderRelationship { get; set; } 

        /// <summary>
        /// Builds one section per group, with a bracketed header and lines indented four spaces,
        /// joined with CRLF. Sections are separated by a blank line, and a group with no lines is
        /// left out. For example, if only ContactName is "Pat", the body is "[Users
        /// Information]\r\n    Contact Name = Pat" plus the Importance section. Exceptions are
        /// logged and rethrown into Send's catch.
        /// </summary>
        private string zzMessageBody()
        {
            try
            {
                List<string> lSections = new List<string>();
                List<string> lLines = new List<string>();

                zzAddLine(lLines, "Company Name", CompanyName);
                zzAddLine(lLines, "Contact Name", ContactName);
                zzAddLine(lLines, "Phone Number", PhoneNumber);
                zzAddLine(lLines, "Email Address", EmailAddress);
                if (BestContactMethod != ContactMethodEnum.Unspecified) zzAddLine(lLines, "Best Contact Method", BestContactMethod.ToString());
                if (lLines.Count > 0) lSections.Add("[Users Information]\r\n" + string.Join("\r\n", lLines));

                lLines = new List<string>();
                zzAddLine(lLines, "Description", EnhancementDescription);
                if (lLines.Count > 0) lSections.Add("[Enhancement]\r\n" + string.Join("\r\n", lLines));

                lLines = new List<string>();
                zzAddLine(lLines, "Description", ImpactDescription);
                // Severity is added even when it is Unspecified, unlike Best Contact Method above,
                // which is skipped in that case.
                zzAddLine(lLines, "Severity", Str.TitleCaseify(ImpactSeverity.ToString()));
                if (lLines.Count > 0) lSections.Add("[Importance]\r\n" + string.Join("\r\n", lLines));

                lLines = new List<string>();
                zzAddLine(lLines, "Company Name", ServiceProviderCompany);
                zzAddLine(lLines, "Representative", ServiceProviderRepresentative);
                zzAddLine(lLines, "Phone Number", ServiceProviderPhone);
                zzAddLine(lLines, "Email Address", ServiceProviderEmail);
                zzAddLine(lLines, "Relationship", ServiceProviderRelationship);
                // The Copy On Communication line bypasses zzAddLine and appears only when at least
                // one provider line was added.
                if (lLines.Count > 0) lSections.Add("[Service Provider]\r\n    Copy On Communication: "+ (CopyServiceProvider ? "Yes":"No") + "\r\n" + string.Join("\r\n", lLines));

                lLines = new List<string>();
                // Only FilesToAttach are listed here. The log file that Send also attaches does
                // not appear in the body.
                foreach (string fileName in FilesToAttach) zzAddLine(lLines, "Attachment", fileName);
                if (lLines.Count > 0) lSections.Add("[File Attachments]\r\n" + string.Join("\r\n", lLines));

                return string.Join("\r\n\r\n", lSections);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Skips data equal to ""; otherwise appends "    caption = data". For example, ("Phone
        /// Number", "555") gives "    Phone Number = 555".
        /// </summary>
        private void zzAddLine(List<string> lines, string caption, string data)
        {
            if (data == "") return;
            lines.Add("    "+caption + " = " + data);
        }

        /// <summary>
        /// Returns true only when the send and the save both finish without an exception. Otherwise
        /// it logs the exception and returns false.
        /// </summary>
        public bool Send()
        {
            try
            {
                List<string> lAttachments = new List<string>();
                // The current log file is attached only if it exists at the moment of sending, and
                // it goes first in the attachment list.
                if (File.Exists(Logging.CurrentLogFileName())) lAttachments.Add(Logging.CurrentLogFileName());
                foreach (var fi in FilesToAttach) lAttachments.Add(fi);
                var copyTo = "";
                // A copy address is set only when CopyServiceProvider is on and
                // ServiceProviderEmail is non-empty. The display name prefers the representative
                // and falls back to the company. For example, representative R and email E give "R
                // <E>", and with neither name the bare address is used.
                if (CopyServiceProvider && ServiceProviderEmail != "")
                {
                    copyTo = ServiceProviderEmail;
                    if (ServiceProviderRepresentative != "") copyTo = ServiceProviderRepresentative + " <" + copyTo + ">";
                    else if (ServiceProviderCompany != "") copyTo = ServiceProviderCompany + " <" + copyTo + ">";
                }
                // The sender is built from ContactName and EmailAddress, while the recipient is
                // fixed. The subject combines the product name and package version, and copyTo
                // stays "" when no copy is wanted.
                Email.SendEmail(ContactName + " <" + EmailAddress + ">", "Buyout Development <development@vendor.example>", "Enhancement Request for " + ApplicationInfo.EntryAssemblyProductName() + " version " + ApplicationInfo.PackageVersion(), zzMessageBody(), "", copyTo, null, lAttachments);
                // Saving after the send means the entries are kept only for requests whose send
                // call did not throw.
                SaveDefaults();
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
                return false;
            }
        }
    }
}
