/*
 * Supplies the purchase-order variant of a quote email. It derives from QuoteEmailBase and only
 * overrides the subject, the plain-text and HTML template names, the attachment file name and the
 * Excel template used to build the attachment.
 */
using BrineTia.BuyOut.Core.Excel;
using BrineTia.BuyOut.Core.Models;
using DataSet=System.Data.DataSet;
using XMLHelper=BrineTia.Common.XMLHelper;
using Data=BrineTia.BuyOut.Core.Data;

namespace BrineTia.BuyOut.Core.Email
{
	public class PurchaseOrderEmail : QuoteEmailBase
	{
		const string LineReturn = "\r\n";
		const string DblLineReturn = "\r\n\r\n";
		
		protected override string zzSubject
		{ get { return "Purchase Order"; } }

		protected override string PlainTextTemplate
		{ get { return "POEmail_PlainText"; } }

		protected override string HTMLTemplate
		{ get { return "POEmail_HTML"; } }
		
		protected override string zzAttachmentFileName
		{ get { return "PurchaseOrder.xlsx"; } }
		
		protected override string zzAttachmentTemplate
		{ get { return "PurchaseOrderTemplate.xltx"; } }
		
		/// <summary>
		/// Holds no state of its own; both arguments go straight to the base constructor.
		/// </summary>
		public PurchaseOrderEmail(Data.Database db, SendOptionsModel sendOptions)
			: base(db, sendOptions)
		{ }
	}
}
