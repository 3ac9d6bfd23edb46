/*
 * Builds one email per quote in the send options, sends them through SendGrid one at a time, and
 * records each outcome on the quote and in its notes. SendEmailsAsync first prepares every
 * message, rendering both bodies from the quote's XML through XSL files beside the assembly and
 * optionally attaching a generated Excel workbook and extra files, then sends them in order.
 * Subclasses pick templates, subject and attachment names through the virtual properties and can
 * extend the after-send step. Status changes reach the ProgressChanged event through a
 * Progress<Quote>.
 */
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Excel;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace BrineTia.BuyOut.Core.Email
{
    public class QuoteEmailBase
    {
        protected Database mDb;
        protected SendOptionsModel mSendOptions;

        public event EventHandler<Quote> ProgressChanged;
        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so a failing handler cannot
        /// interrupt the send loop.
        /// </summary>
        protected virtual void OnProgressChanged(object sender, Quote quote)
        {
            try
            {
                ProgressChanged?.Invoke(sender, quote);
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, nameof(ProgressChanged), ProgressChanged);
            }
        }

        /// <summary>
        /// A new list is built from the dictionary values on every read, so adding to or removing
        /// from it leaves the send options unchanged.
        /// </summary>
        public List<Quote> Quotes => mSendOptions.Quotes.Values.ToList();

        public QuoteEmailBase(Database db, SendOptionsModel sendOptions)
        {
            mDb = db;
            mSendOptions = sendOptions;
        }

        /// <summary>
        /// Collects one message for a missing sender and one for each quote without an address, and
        /// fills each quote's subject, sender and recipient so they can be shown before sending.
        /// </summary>
        public bool HasValidateEmailAddresses(out List<string> informationMessages)
        {
            try
            {
                informationMessages = new List<string>();

                // The sender is taken from the package of the first quote's group only; an empty
                // Quotes dictionary makes First throw, which is logged and rethrown.
                QuoteGroup quoteGroup = mDb.QuoteGroups.SafeRead(mSendOptions.Quotes.First().Value.QuoteGroupId);
                BuyOutPackage package = mDb.BuyOutPackages.SafeRead(quoteGroup.BuyOutPackageId);

                EmailAddress fromAddress = mDb.Companies.GetEmailAddress(package.FromCompanyId, package.FromContactId);
                if (fromAddress.Email == "")
                    informationMessages.Add("No sender email specified for 'Your Company' identified in the Buyout Package options.");

                foreach (var quote in mSendOptions.Quotes.Values)
                {
                    EmailAddress toAddress = mDb.Quotes.GetEmailAddress(quote);
                    if (toAddress.Email == "")
                        informationMessages.Add($"No email address for {quote.VendorName} under Quote Group {quote.QuoteGroupDescription.Quote('\'')}.");

                    quote.EmailSubject = zzSubject;
                    quote.EmailSender = $"{fromAddress.Name} <{fromAddress.Email}>";
                    if (toAddress.Email != "")
                        quote.EmailRecipient = $"{toAddress.Name} <{toAddress.Email}>";
                }

                // True only when no messages were collected; the quote fields are updated either
                // way.
                return informationMessages.Count == 0;
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        public async Task SendEmailsAsync()
        {
            try
            {
                // Every message is built before any is sent, so a template, workbook or attachment
                // failure ends the run with nothing sent.
                List<QuoteEmailModel> quoteEmails = zzPrepareEmails();

                // Progress<T> raises its event on the synchronization context captured here, with
                // the Progress object as sender.
                var progress = new Progress<Quote>();
                progress.ProgressChanged += OnProgressChanged;
                // Sends run one after another; zzSendEmailAsync catches each failure itself, so
                // later quotes still go out.
                foreach (var quoteEmail in quoteEmails)
                    await zzSendEmailAsync(quoteEmail, progress);
            }
            catch(Exception ex)
            {
                throw Logging.LogException(ex);
            }
        }

        private class QuoteEmailModel
        {
            public Quote Quote { get; set; }
            public SendGridMessage Message { get; set; }
        }

        protected virtual string zzSubject => "";

        /// <summary>
        /// Builds one SendGrid message per quote and overwrites the quote's email fields with what
        /// will be sent.
        /// </summary>
        private List<QuoteEmailModel> zzPrepareEmails()
        {
            List<QuoteEmailModel> ret = new List<QuoteEmailModel>();

            foreach (var quote in mSendOptions.Quotes.Values)
            {
                XmlDocument quoteXML = mDb.Quotes.GetQuoteXML(quote);
                QuoteGroup quoteGroup = mDb.QuoteGroups.SafeRead(quote.QuoteGroupId);
                BuyOutPackage package = mDb.BuyOutPackages.SafeRead(quoteGroup.BuyOutPackageId);


                // Here the sender is the address typed into the send options, not the package
                // contact used by the validation pass.
                EmailAddress from = BrineTia.Common.Email.StringToEmailAddress(mSendOptions.FromAddress);
                EmailAddress to = mDb.Quotes.GetEmailAddress(quote);
                // With the Excel method both bodies use the "_WithAttachment" template variants.
                string plainText = zzPlainTextContent(quoteXML, mSendOptions.Method == SendMethodEnum.SendViaEmailAsExcel);
                string htmlText = zzHTMLContent(quoteXML, mSendOptions.Method == SendMethodEnum.SendViaEmailAsExcel);

                SendGridMessage msg = MailHelper.CreateSingleEmail(from, to, zzSubject, plainText, htmlText);
                // Cc and Bcc strings are split into address lists only when non-empty, and the
                // same strings are copied to every quote.
                if (mSendOptions.CcAddress != "")
                    msg.AddCcs(BrineTia.Common.Email.StringToEmailAddressList(mSendOptions.CcAddress));
                if (mSendOptions.BccAddress != "")
                    msg.AddBccs(BrineTia.Common.Email.StringToEmailAddressList(mSendOptions.BccAddress));
                if (mSendOptions.Method == SendMethodEnum.SendViaEmailAsExcel)
                    zzAttachExcelDoc(msg, quote);
                if(mSendOptions.Attachments != null)
                {
                    foreach (string f in mSendOptions.Attachments)
                        zzAttachFile(msg, f);
                }

                quote.EmailSubject = zzSubject;
                quote.EmailSender = $"{from.Name} <{from.Email}>";
                quote.EmailRecipient = $"{to.Name} <{to.Email}>";
                quote.EmailCc = mSendOptions.CcAddress;
                quote.EmailBcc = mSendOptions.BccAddress;

                ret.Add(new QuoteEmailModel
                {
                    Quote = quote,
                    Message = msg
                });
            }

            return ret;
        }

        private async Task zzSendEmailAsync(QuoteEmailModel quoteEmail, IProgress<Quote> progress)
        {
            try
            {
                SendGridClient client = BrineTia.Common.Email.CreateClient("***REMOVED***");
                
                quoteEmail.Quote.EmailStatus = "Sending";
                progress.Report(quoteEmail.Quote);

                Response response = await client.SendEmailAsync(quoteEmail.Message);
                // Only 202 Accepted counts as sent; any other status is recorded as a failure with
                // no retry.
                if (response.StatusCode == HttpStatusCode.Accepted)
                {
                    // This runs before the status becomes Sent, so if it throws the catch below
                    // marks the quote Error even though the message was accepted.
                    zzAfterEmailSent(quoteEmail.Quote);
                    quoteEmail.Quote.EmailStatus = "Sent";
                }
                else
                {
                    quoteEmail.Quote.EmailStatus = $"Failed: {response.StatusCode.ToString()}";
                }
                progress.Report(quoteEmail.Quote);
            }
            catch(Exception ex)
            {
                Logging.LogException(ex);
                quoteEmail.Quote.EmailStatus = $"Error: {ex.Message}";
                progress.Report(quoteEmail.Quote);
            }
        }

        /// <summary>
        /// Appends a sent-email entry to the quote's notes and saves it through UpdateNotes.
        /// </summary>
        protected virtual void zzAfterEmailSent(Quote quote)
        {
            string notes = quote.Notes;
            // Existing notes get a blank line before the new entry; for example "Called vendor" is
            // followed by two line breaks, then date, time, user, "Sent Email" and the From, To,
            // optional Cc and Bcc, and Subject lines.
            if ((notes ?? "") != "")
                notes += "\r\n\r\n";
            notes += $"{DateTime.Now.ToLongDateString()} at {DateTime.Now.ToShortTimeString()}, {Environment.UserName}" +
                        $"\r\nSent Email\r\nFrom: {quote.EmailSender}\r\nTo: {quote.EmailRecipient}\r\n";
            if (quote.EmailCc != "")
                notes += $"Cc: {quote.EmailCc}\r\n";
            if (quote.EmailBcc != "")
                notes += $"Bcc: {quote.EmailBcc}\r\n";
            notes += $"Subject: {zzSubject}";
            mDb.Quotes.UpdateNotes(quote, notes);
        }

        protected virtual string HTMLTemplate => "";
        protected virtual string PlainTextTemplate => "";
        private string zzPlainTextContent(XmlDocument doc, bool withAttachment)
        {
            return zzTransform(doc, PlainTextTemplate, withAttachment);
        }
        private string zzHTMLContent(XmlDocument doc, bool withAttachment)
        {
            return zzTransform(doc, HTMLTemplate, withAttachment);
        }

        private string zzTransform(XmlDocument doc, string template, bool withAttachment)
        {
            try
            {
                // For example template "RFQEmail_HTML" with an attachment resolves to the Email
                // folder's RFQEmail_HTML_WithAttachment.xsl next to the assembly.
                string fileName = Path.Combine(AssemblyDirectory, "Email", $"{template}{(withAttachment ? "_WithAttachment" :  "")}.xsl");
                return XMLHelper.Transform(doc, fileName);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, nameof(template), template);
            }
        }

        protected virtual string zzAttachmentFileName => "";
        protected virtual string zzAttachmentTemplate => "";
        /// <summary>
        /// Renders the quote's XML into the subclass's workbook template and attaches it
        /// base64-encoded under zzAttachmentFileName.
        /// </summary>
        private void zzAttachExcelDoc(SendGridMessage msg, Quote quote)
        {
            string tempFile = "";
            try
            {
                // GetTempFileName creates an empty file whose path CreateWorkbook then fills.
                tempFile = Path.GetTempFileName();
                QuoteWorkbook workbook = new QuoteWorkbook(zzAttachmentTemplate);
                workbook.CreateWorkbook(mDb.Quotes.GetQuoteXML(quote), tempFile);
                byte[] bytes = File.ReadAllBytes(tempFile);
                String file = Convert.ToBase64String(bytes);
                msg.AddAttachment(zzAttachmentFileName, file);
            }
            catch(Exception ex)
            {
                throw Logging.LogException(ex, nameof(tempFile), tempFile);
            }
        }

        /// <summary>
        /// Attaches a file from disk under its bare file name; a missing or unreadable file
        /// rethrows and stops the whole preparation.
        /// </summary>
        private void zzAttachFile(SendGridMessage msg, string fileName)
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(fileName);
                String file = Convert.ToBase64String(bytes);
                msg.AddAttachment(Path.GetFileName(fileName), file);
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, nameof(fileName), fileName);
            }
        }

        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
    }
}
