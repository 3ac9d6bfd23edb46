/*
 * Supplies the request-for-quote templates, attachment names and subject for the shared quote
 * email flow, and stamps the send date on uncommitted quotes after each accepted send.
 */
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Data;
using System;

namespace BrineTia.BuyOut.Core.Email
{
    public class RequestForQuoteEmail : QuoteEmailBase
    {
        const string LineReturn = "\r\n";
        const string DblLineReturn = LineReturn + LineReturn;

        public RequestForQuoteEmail(Database db, SendOptionsModel sendOptions) : base(db, sendOptions)
        { }

        protected override void zzAfterEmailSent(Quote quote)
        {
            // Committed quotes keep their existing DateSent; the date is set before the base
            // method writes the note.
            if (!quote.IsCommitted)
                quote.DateSent = DateTime.Now;
            base.zzAfterEmailSent(quote);
        }

        protected override string HTMLTemplate => "RFQEmail_HTML";
        protected override string PlainTextTemplate => "RFQEmail_PlainText";
        protected override string zzAttachmentFileName => "RequestForQuote.xlsx";
        protected override string zzAttachmentTemplate => "RequestForQuoteTemplate.xltx";
        protected override string zzSubject => "Request For Quote";
    }
}
