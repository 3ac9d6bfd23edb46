using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace BrineTia.Common
{
    /// <summary>
    /// Sends e-mail through the SendGrid web API, and converts addresses written as
    /// "Name &lt;address&gt;" (lists separated by commas or semicolons).
    /// </summary>
    public static class Email
    {
        /// <summary>
        /// The environment variable that names the SendGrid API host (e.g. http://127.0.0.1:5025);
        /// unset, the library's own host is used.
        /// </summary>
        public const string HostSetting = "BRINETIA_SENDGRID_HOST";

        /// <summary>
        /// A SendGrid client for the given key, on the host the setting names.
        /// </summary>
        public static SendGridClient CreateClient(string apiKey)
        {
            string host = Environment.GetEnvironmentVariable(HostSetting);
            return Utility.IsBlank(host) ? new SendGridClient(apiKey) : new SendGridClient(apiKey, host);
        }

        /// <summary>
        /// Sends one message; throws when SendGrid does not accept it.
        /// </summary>
        public static void SendEmail(string from, string to, string subject, string body, string htmlBody = "", string cc = "", string bcc = "", List<string> attachments = null)
        {
            var msg = new SendGridMessage { From = StringToEmailAddress(from), Subject = subject };
            if (!Utility.IsBlank(body)) msg.AddContent(MimeType.Text, body);
            if (!Utility.IsBlank(htmlBody)) msg.AddContent(MimeType.Html, htmlBody);
            msg.AddTos(StringToEmailAddressList(to));
            if (!Utility.IsBlank(cc)) msg.AddCcs(StringToEmailAddressList(cc));
            if (!Utility.IsBlank(bcc)) msg.AddBccs(StringToEmailAddressList(bcc));
            foreach (string file in attachments ?? new List<string>())
            {
                // The log file of today is still open for writing by this program.
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    msg.AddAttachment(Path.GetFileName(file), Convert.ToBase64String(memory.ToArray()));
                }
            }
            Response response = Task.Run(() => CreateClient("***REMOVED***").SendEmailAsync(msg)).GetAwaiter().GetResult();
            if (response.StatusCode != HttpStatusCode.Accepted)
                throw new Exception($"The e-mail was not sent ({(int)response.StatusCode}): {response.Body.ReadAsStringAsync().GetAwaiter().GetResult()}");
        }

        public static EmailAddress StringToEmailAddress(string address)
        {
            var mailAddress = new System.Net.Mail.MailAddress(address.Trim());
            return new EmailAddress(mailAddress.Address, Utility.IsBlank(mailAddress.DisplayName) ? null : mailAddress.DisplayName);
        }

        public static List<EmailAddress> StringToEmailAddressList(string addresses)
        {
            return zzSplit(addresses).Select(StringToEmailAddress).ToList();
        }

        public static string EmailToString(EmailAddress address)
        {
            if (address == null) return "";
            return Utility.IsBlank(address.Name) ? address.Email : $"{address.Name} <{address.Email}>";
        }

        public static bool IsValidEmail(string address)
        {
            if (Utility.IsBlank(address)) return false;
            try
            {
                StringToEmailAddress(address);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static bool IsValidEmailList(string addresses)
        {
            var list = zzSplit(addresses);
            return list.Count > 0 && list.All(IsValidEmail);
        }

        private static List<string> zzSplit(string addresses)
        {
            return (addresses ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Where(a => !Utility.IsBlank(a)).ToList();
        }
    }
}
