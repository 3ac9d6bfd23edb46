/*
 * Describes a subcontract and serializes it as a SubcontractAddRq element for
 * ObjectCreator.CreateObject. ToXML stamps the request ID, writes the header fields in a fixed
 * order, then adds one SubcontractAttachmentAdd per attachment and one SubcontractLineAdd per line
 * item. Most optional header fields are skipped when they are null, equal to "", zero or false.
 * ContractStatus and ContractDate are always written. SubcontractLineInfo carries the per-line
 * values that ToXML reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.PlugIns.API
{
	public class SubcontractInfo : ObjectInfoBase
	{
		public string SubcontractNumber { get; set; }
		public long? CostDivisionId { get; set; }
		public long? VendorId { get; set; }
		public long? JobId { get; set; }
		public long? PhaseId { get; set; }
		public string Description { get; set; }
		public long? SalesTaxDistrictId { get; set; }
		public string UserDefined1 { get; set; }
		public string UserDefined2 { get; set; }
		/// <summary>
		/// The numeric values are what gets sent; ToXML casts the status to int, so Current is
		/// written as 4.
		/// </summary>
		public enum StatusEnum
		{
			Bid = 1,
			Refused = 2,
			Contract = 3,
			Current = 4,
			Complete = 5,
			Closed = 6
		}
		public StatusEnum ContractStatus { get; set; }
		public long? ContractTypeId { get; set; }
		public double RetentionAmount { get; set; }
		public double BidBondAmount { get; set; }
		public double PerformanceBondAmount { get; set; }
		public DateTime? ApprovedDate { get; set; }
		public DateTime ContractDate { get; set; }
		public DateTime? OriginalBeginningDate { get; set; }
		public DateTime? OriginalEndingDate { get; set; }
		public DateTime? BeginningDate { get; set; }
		public DateTime? SubstantialCompletionDate { get; set; }
		public DateTime? CompletedDate { get; set; }
		public bool InHotList { get; set; }
		public bool IgnoreForPayments { get; set; }
		public bool LockEdit { get; set; }
		public string Memo { get; set; }
		/// <summary>
		/// Both lists start empty, so ToXML's loops simply add no children when nothing was added.
		/// </summary>
		public List<AttachmentInfo> Attachments = new List<AttachmentInfo>();
		public List<SubcontractLineInfo> LineItems = new List<SubcontractLineInfo>();

		public override string ToXML(int requestId)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<SubcontractAddRq></SubcontractAddRq>");
			// This attribute must match the requestId that ObjectCreator later uses in its XPath
			// to find the SubcontractAddRs response.
			xmlDoc.DocumentElement.SetAttribute("requestID", requestId.ToString());

			XmlElement root = xmlDoc.DocumentElement;
			// Only an exact empty string leaves the element out; any other value is passed to
			// AddElement.
			if (this.SubcontractNumber != "") XMLHelper.AddElement(root, "SubcontractNumber", this.SubcontractNumber);
			if (this.CostDivisionId.HasValue) zzAddObjectRef(root, "CostDivisionRef", this.CostDivisionId.Value);
			if (this.VendorId.HasValue) zzAddObjectRef(root, "VendorRef", this.VendorId.Value);
			if (this.JobId.HasValue) zzAddObjectRef(root, "JobRef", this.JobId.Value);
			if (this.PhaseId.HasValue) zzAddObjectRef(root, "PhaseRef", this.PhaseId.Value);
			if (this.Description != "") XMLHelper.AddElement(root, "Desc", this.Description);
			if (this.SalesTaxDistrictId.HasValue) zzAddObjectRef(root, "SalesTaxDistrictRef", this.SalesTaxDistrictId.Value);
			if (this.UserDefined1 != "") XMLHelper.AddElement(root, "UserDefined1", this.UserDefined1);
			if (this.UserDefined2 != "") XMLHelper.AddElement(root, "UserDefined2", this.UserDefined2);
			// Always written, even when no status was set, as the integer value of the enum.
			XMLHelper.AddElement(root, "ContractStatus", ((int)this.ContractStatus).ToString());
			if (this.ContractTypeId.HasValue) zzAddObjectRef(root, "ContractTypeRef", this.ContractTypeId.Value);
			// These amounts use the invariant number format, so the decimal separator is always
			// a period.
			if (this.RetentionAmount != 0) XMLHelper.AddElement(root, "RetentionAmount", this.RetentionAmount.ToString(CultureInfo.InvariantCulture));
			if (this.BidBondAmount != 0) XMLHelper.AddElement(root, "BidBondAmount", this.BidBondAmount.ToString(CultureInfo.InvariantCulture));
			if (this.PerformanceBondAmount != 0) XMLHelper.AddElement(root, "PerformanceBondAmount", this.PerformanceBondAmount.ToString(CultureInfo.InvariantCulture));
			// Dates use a four-digit year, two-digit month and two-digit day separated by hyphens,
			// with no time part.
			if (this.ApprovedDate.HasValue) XMLHelper.AddElement(root, "ApprovedDate", this.ApprovedDate.Value.ToString("yyyy-MM-dd"));
			// ContractDate is not nullable, so this element is always present.
			XMLHelper.AddElement(root, "ContractDate", this.ContractDate.ToString("yyyy-MM-dd"));
			if (this.OriginalBeginningDate.HasValue) XMLHelper.AddElement(root, "OriginalBeginningDate", this.OriginalBeginningDate.Value.ToString("yyyy-MM-dd"));
			if (this.OriginalEndingDate.HasValue) XMLHelper.AddElement(root, "OriginalEndingDate", this.OriginalEndingDate.Value.ToString("yyyy-MM-dd"));
			if (this.BeginningDate.HasValue) XMLHelper.AddElement(root, "BeginningDate", this.BeginningDate.Value.ToString("yyyy-MM-dd"));
			if (this.SubstantialCompletionDate.HasValue) XMLHelper.AddElement(root, "SubstantialCompletionDate", this.SubstantialCompletionDate.Value.ToString("yyyy-MM-dd"));
			if (this.CompletedDate.HasValue) XMLHelper.AddElement(root, "CompletedDate", this.CompletedDate.Value.ToString("yyyy-MM-dd"));
			// Flags are sent as "1" only when true; a false flag produces no element at all.
			if (this.InHotList) XMLHelper.AddElement(root, "InHotList", "1");
			if (this.IgnoreForPayments) XMLHelper.AddElement(root, "IgnoreForPayments", "1");
			if (this.LockEdit) XMLHelper.AddElement(root, "LockEdit", "1");
			if (this.Memo != "") XMLHelper.AddElement(root, "Memo", this.Memo);

			// Attachment children follow all header fields and precede line items, in list order.
			foreach (AttachmentInfo attachment in this.Attachments)
			{
				XmlElement addAttachmentElement = XMLHelper.AddElement(root, "SubcontractAttachmentAdd", "");
				// DocumentDesc is written for every attachment, even when empty. Copies is skipped
				// when zero.
				XMLHelper.AddElement(addAttachmentElement, "DocumentDesc", attachment.DocumentDescription);
				if (attachment.Copies != 0) XMLHelper.AddElement(addAttachmentElement, "Copies", attachment.Copies.ToString());
				// The returned flag is written as "Y", unlike the header flags, which use "1".
				if (attachment.IsAttachmentsReturned) XMLHelper.AddElement(addAttachmentElement, "IsAttachmentReturned", "Y");
				if (attachment.Memo != "") XMLHelper.AddElement(addAttachmentElement, "Memo", attachment.Memo);
			}

			foreach (SubcontractLineInfo lineItem in this.LineItems)
			{
				// Line children follow the attachments, one per line item, in list order.
				XmlElement addLineItemElement = XMLHelper.AddElement(root, "SubcontractLineAdd", "");
				// Desc is written for every line. Cost references, Amount, UserDefined1 and Memo
				// are optional.
				XMLHelper.AddElement(addLineItemElement, "Desc", lineItem.Description);
				if (lineItem.CostCodeId.HasValue) zzAddObjectRef(addLineItemElement, "CostCodeRef", lineItem.CostCodeId.Value);
				if (lineItem.CostTypeId.HasValue) zzAddObjectRef(addLineItemElement, "CostTypeRef", lineItem.CostTypeId.Value);
				// Amount uses the invariant format like the header amounts, and a zero amount is
				// omitted.
				if (lineItem.Amount != 0) XMLHelper.AddElement(addLineItemElement, "Amount", lineItem.Amount.ToString(CultureInfo.InvariantCulture));
				if (lineItem.UserDefined1 != "") XMLHelper.AddElement(addLineItemElement, "UserDefined1", lineItem.UserDefined1);
				if (lineItem.Memo != "") XMLHelper.AddElement(addLineItemElement, "Memo", lineItem.Memo);
			}

			// Only the root element's markup is returned, with no XML declaration, so CreateObject
			// can splice it directly into its envelope.
			return root.OuterXml;
		}
	}

	/// <summary>
	/// One line of a subcontract, read only by SubcontractInfo.ToXML.
	/// </summary>
	public class SubcontractLineInfo
	{
		public string Description { get; set; }
		/// <summary>
		/// Formatted through Convert.ToString with the invariant culture, so a whole value such as
		/// 12 is sent as "12".
		/// </summary>
		public double? CostCodeId { get; set; }
		public long? CostTypeId { get; set; }
		public double Amount { get; set; }
		public string UserDefined1 { get; set; }
		public string Memo { get; set; }
	}
}
