using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.API
{
	public class PurchaseOrderInfo : ObjectInfoBase
	{
		public string Reference { get; set; }
		public string Description { get; set; }
		public long? VendorId { get; set; }
		public long? JobId { get; set; }
		public long? PhaseId { get; set; }
		public long? SalesTaxDistrictId { get; set; }
		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string PostalCode { get; set; }
		public enum StatusEnum
		{
			Open = 1
		}
		public StatusEnum PurchaseOrderStatus { get; set; }
		public DateTime OrderDate { get; set; }
		public DateTime? DeliveryDate { get; set; }
		public List<PurchaseOrderLineInfo> LineItems = new List<PurchaseOrderLineInfo>();

		/// <summary>
		/// Builds the PurchaseOrderAddRq element with the given requestID, in the manner of
		/// SubcontractInfo: optional fields are written only when set.
		/// </summary>
		public override string ToXML(int requestId)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<PurchaseOrderAddRq></PurchaseOrderAddRq>");
			xmlDoc.DocumentElement.SetAttribute("requestID", requestId.ToString());

			XmlElement root = xmlDoc.DocumentElement;
			if (!string.IsNullOrEmpty(this.Reference)) XMLHelper.AddElement(root, "PurchaseOrderNumber", this.Reference);
			if (this.VendorId.HasValue) zzAddObjectRef(root, "VendorRef", this.VendorId.Value);
			if (this.JobId.HasValue) zzAddObjectRef(root, "JobRef", this.JobId.Value);
			if (this.PhaseId.HasValue) zzAddObjectRef(root, "PhaseRef", this.PhaseId.Value);
			if (!string.IsNullOrEmpty(this.Description)) XMLHelper.AddElement(root, "Desc", this.Description);
			if (this.SalesTaxDistrictId.HasValue) zzAddObjectRef(root, "SalesTaxDistrictRef", this.SalesTaxDistrictId.Value);
			if (!string.IsNullOrEmpty(this.Address1)) XMLHelper.AddElement(root, "Address1", this.Address1);
			if (!string.IsNullOrEmpty(this.Address2)) XMLHelper.AddElement(root, "Address2", this.Address2);
			if (!string.IsNullOrEmpty(this.City)) XMLHelper.AddElement(root, "City", this.City);
			if (!string.IsNullOrEmpty(this.State)) XMLHelper.AddElement(root, "State", this.State);
			if (!string.IsNullOrEmpty(this.PostalCode)) XMLHelper.AddElement(root, "PostalCode", this.PostalCode);
			XMLHelper.AddElement(root, "PurchaseOrderStatus", ((int)this.PurchaseOrderStatus).ToString());
			XMLHelper.AddElement(root, "OrderDate", this.OrderDate.ToString("yyyy-MM-dd"));
			if (this.DeliveryDate.HasValue) XMLHelper.AddElement(root, "DeliveryDate", this.DeliveryDate.Value.ToString("yyyy-MM-dd"));

			foreach (PurchaseOrderLineInfo lineItem in this.LineItems)
			{
				XmlElement addLineItemElement = XMLHelper.AddElement(root, "PurchaseOrderLineAdd", "");
				XMLHelper.AddElement(addLineItemElement, "Desc", lineItem.Description);
				if (lineItem.CostCodeId.HasValue) zzAddObjectRef(addLineItemElement, "CostCodeRef", lineItem.CostCodeId.Value);
				if (lineItem.CostTypeId.HasValue) zzAddObjectRef(addLineItemElement, "CostTypeRef", lineItem.CostTypeId.Value);
				if (!string.IsNullOrEmpty(lineItem.Unit)) XMLHelper.AddElement(addLineItemElement, "Unit", lineItem.Unit);
				XMLHelper.AddElement(addLineItemElement, "Quantity", lineItem.Quantity.ToString(CultureInfo.InvariantCulture));
				XMLHelper.AddElement(addLineItemElement, "UnitPrice", lineItem.UnitPrice.ToString(CultureInfo.InvariantCulture));
			}

			return root.OuterXml;
		}
	}

	/// <summary>
	/// One line item sent as a PurchaseOrderLineAdd child of a purchase order add request.
	/// </summary>
	public class PurchaseOrderLineInfo
	{
		public string Description { get; set; }
		public double? CostCodeId { get; set; }
		public long? CostTypeId { get; set; }
		public string Unit { get; set; }
		public double Quantity { get; set; }
		public double UnitPrice { get; set; }
	}
}
