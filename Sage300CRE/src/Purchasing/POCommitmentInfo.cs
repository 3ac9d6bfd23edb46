/*
 * Builds one purchase-order commitment and writes it out as CSV import text or as an XML "order"
 * element. The properties hold the header data: string setters trim their input, and dates stay
 * nullable so a missing date becomes an empty value. GetCSVText writes a "C" header row, then asks
 * each item in Items for its "CI" row, passing the header's CommitmentId so every row points back
 * to the header. AddXMLNode adds an order element to a caller-supplied document, and each item
 * then adds its own orderdetail child, numbered from 1. The TextValues helpers format and truncate
 * the CSV fields; the XML path writes values untruncated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

using BrineTia.BuyOut.PlugIns.Sage300CRETypes;

using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.Purchasing {
	/// <summary>
	/// Header of one commitment; its line items live in Items.
	/// </summary>
	public class POCommitmentInfo {

		private string mCommitmentId;
		private string mDescription;
		private string mVendorId;
		/// <summary>
		/// Null dates become an empty CSV column and an empty XML element.
		/// </summary>
		private DateTime? mDate;
		private string mToAddress1;
		private string mToAddress2;
		private string mToCity;
		private string mToState;
		private string mToPostalCode;
		private string mShipAddress1;
		private string mShipAddress2;
		private string mShipCity;
		private string mShipState;
		private string mShipPostalCode;
		private string mItemCode;
		private DateTime? mDeliveryDate;

		public string CommitmentId {
			get {
				return mCommitmentId;
			}
			set {
				// Every string setter in this class trims its value, so assigning null throws a
				// NullReferenceException; callers must pass a string, even an empty one.
				mCommitmentId = value.Trim();
			}
		}

		public string Description {
			get {
				return mDescription;
			}
			set {
				mDescription = value.Trim();
			}
		}

		public string VendorId {
			get {
				return mVendorId;
			}
			set {
				mVendorId = value.Trim();
			}
		}

		public DateTime? Date {
			get {
				return mDate;
			}
			set {
				mDate = value;
			}
		}

		//Mailing Address
		public string ToAddress1 {
			get {
				return mToAddress1;
			}
			set {
				mToAddress1 = value.Trim();
			}
		}

		public string ToAddress2 {
			get {
				return mToAddress2;
			}
			set {
				mToAddress2 = value.Trim();
			}
		}

		public string ToCity {
			get {
				return mToCity;
			}
			set {
				mToCity = value.Trim();
			}
		}

		public string ToState {
			get {
				return mToState;
			}
			set {
				mToState = value.Trim();
			}
		}

		public string ToPostalCode {
			get {
				return mToPostalCode;
			}
			set {
				mToPostalCode = value.Trim();
			}
		}

		//Ship Address
		public string ShipAddress1 {
			get {
				return mShipAddress1;
			}
			set {
				mShipAddress1 = value.Trim();
			}
		}

		public string ShipAddress2 {
			get {
				return mShipAddress2;
			}
			set {
				mShipAddress2 = value.Trim();
			}
		}

		public string ShipCity {
			get {
				return mShipCity;
			}
			set {
				mShipCity = value.Trim();
			}
		}

		public string ShipState {
			get {
				return mShipState;
			}
			set {
				mShipState = value.Trim();
			}
		}

		public string ShipPostalCode {
			get {
				return mShipPostalCode;
			}
			set {
				mShipPostalCode = value.Trim();
			}
		}

		public string ItemCode {
			get {
				return mItemCode;
			}
			set {
				mItemCode = value.Trim();
			}
		}

		public DateTime? DeliveryDate {
			get {
				return mDeliveryDate;
			}
			set {
				mDeliveryDate = value;
			}
		}

		/// <summary>
		/// Get-only and created empty, so callers add lines to this list directly; list order sets
		/// both the CSV row order and the XML line numbers.
		/// </summary>
		public List<POCommitmentItemInfo> Items {
			get;
		} = new List<POCommitmentItemInfo>();

		/// <summary>
		/// With no items the result is just the header row; rows are joined by CRLF with no newline
		/// after the last one.
		/// </summary>
		public string GetCSVText() {
			List<string> parts = new List<string>();
			parts.Add(zzHeaderText());
			foreach (POCommitmentItemInfo item in Items)
				parts.Add(item.GetCSVText(CommitmentId));
			return String.Join("\r\n", parts);
		}

		/// <summary>
		/// Column positions are fixed, so unused columns still get an empty entry to keep later
		/// values in their place.
		/// </summary>
		private string zzHeaderText() {
			List<string> parts = new List<string>();
			parts.Add("C");
			parts.Add(TextValues.QuotedText(CommitmentId));
			parts.Add("");    // Vendor PO Number
			// Free-text and address fields are cut to 30, 15, 4 or 10 characters before quoting;
			// CommitmentId and VendorId are not cut.
			parts.Add(TextValues.QuotedText(Description, 30));
			parts.Add(TextValues.QuotedText(VendorId));
			parts.Add(TextValues.DateText(Date));
			parts.Add(""); // Contact
			parts.Add(""); // Buyer
			parts.Add(""); // Terms
			parts.Add(""); // Shipping Code
			parts.Add(TextValues.QuotedText(ToAddress1, 30));
			parts.Add(TextValues.QuotedText(ToAddress2, 30));
			parts.Add(TextValues.QuotedText(ToCity, 15));
			parts.Add(TextValues.QuotedText(ToState, 4));
			parts.Add(TextValues.QuotedText(ToPostalCode, 10));
			parts.Add(TextValues.QuotedText(ShipAddress1, 30));
			parts.Add(TextValues.QuotedText(ShipAddress2, 30));
			parts.Add(TextValues.QuotedText(ShipCity, 15));
			parts.Add(TextValues.QuotedText(ShipState, 4));
			parts.Add(TextValues.QuotedText(ShipPostalCode, 10));
			parts.Add(TextValues.QuotedText(ItemCode, 15));   // Ship To Code
			parts.Add("");	// Change Order Number
			parts.Add("");	// Post Sequence
			parts.Add("");	// Status
			parts.Add("");	// MRFIFlag
			parts.Add(TextValues.DateText(DeliveryDate));
			// Trailing empty columns are dropped, so a header with no delivery date and no ship-to
			// code ends at the last filled field; parts[0] is always "C", so the loop can never
			// empty the list.
			while (parts[parts.Count - 1] == "")
				parts.RemoveAt(parts.Count - 1);
			return String.Join(",", parts);
		}

		public string AddXMLNode(XmlDocument doc) {

			// The order is attached under the document's existing root, so doc must already have a
			// root element.
			XmlElement order = XMLHelper.AddElement(doc.DocumentElement, "order");
			XMLHelper.AddElement(order, "Hponumber", CommitmentId);
			XMLHelper.AddElement(order, "Hpodesc", Description);
			XMLHelper.AddElement(order, "Hsupplier", VendorId);
			// ToShortDateString follows the current culture's date format.
			XMLHelper.AddElement(order, "Hpodate", Date.HasValue ? Date.Value.ToShortDateString() : "");
			XMLHelper.AddElement(order, "Hsupadd1", ToAddress1);
			XMLHelper.AddElement(order, "Hsupadd2", ToAddress2);
			XMLHelper.AddElement(order, "Hsupadd3", ToCity);
			XMLHelper.AddElement(order, "Hsupaddstate", ToState);
			XMLHelper.AddElement(order, "Hsupaddzip", ToPostalCode);
			XMLHelper.AddElement(order, "Hjobadd1", ShipAddress1);
			XMLHelper.AddElement(order, "Hjobadd2", ShipAddress2);
			XMLHelper.AddElement(order, "Hjobadd3", ShipCity);
			XMLHelper.AddElement(order, "Hjobstate", ShipState);
			XMLHelper.AddElement(order, "Hjobzip", ShipPostalCode);

			// Line numbers start at 1: the first item gets Dpoline 1.
			for (int index = 0; index < Items.Count; index++)
				Items[index].AddXMLNode(this, index + 1, order);
			// Returns the whole document, so after a second call on the same document the text
			// also holds the earlier orders.
			return doc.OuterXml;
		}
	}
}
