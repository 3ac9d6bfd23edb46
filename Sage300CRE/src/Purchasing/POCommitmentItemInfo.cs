/*
 * Holds one commitment line and writes it as a "CI" CSV row or as an XML orderdetail element.
 * POCommitmentInfo supplies the context: the header's CommitmentId for the CSV row, and for XML
 * the header object, the parent order element and a 1-based line number. Most string setters trim
 * their input, and quantities and money are doubles. In CSV a zero amount becomes an empty column,
 * while the XML path writes every number with a plain ToString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.Purchasing {
	public class POCommitmentItemInfo {

		private string mDescription;
		private DateTime? mDeliveryDate;
		private string mScopeOfWork;
		private string mJob;
		private string mExtra;
		private string mCostCode;
		private string mCategory;
		private string mTaxGroup;
		/// <summary>
		/// Tax, Units, UnitCost and Amount default to 0, which the CSV row writes as empty columns.
		/// </summary>
		private double mTax;
		private double mUnits;
		private double mUnitCost;
		private string mUnitOfMeasure;
		private double mAmount;
		private string mItemCode;

		public string Description {
			get {
				return mDescription;
			}
			set {
				// Trimming means assigning null throws a NullReferenceException.
				mDescription = value.Trim();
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

		public string ScopeOfWork {
			get {
				return mScopeOfWork;
			}
			set {
				mScopeOfWork = value.Trim();
			}
		}

		public string Job {
			get {
				return mJob;
			}
			set {
				mJob = value.Trim();
			}
		}

		public string Extra {
			get {
				return mExtra;
			}
			set {
				mExtra = value.Trim();
			}
		}

		public string CostCode {
			get {
				return mCostCode;
			}
			set {
				mCostCode = value.Trim();
			}
		}

		public string Category {
			get {
				return mCategory;
			}
			set {
				mCategory = value.Trim();
			}
		}

		public string TaxGroup {
			get {
				return mTaxGroup;
			}
			set {
				mTaxGroup = value.Trim();
			}
		}

		public double Tax {
			get {
				return mTax;
			}
			set {
				mTax = value;
			}
		}

		public double Units {
			get {
				return mUnits;
			}
			set {
				mUnits = value;
			}
		}

		public double UnitCost {
			get {
				return mUnitCost;
			}
			set {
				mUnitCost = value;
			}
		}

		public string UnitOfMeasure {
			get {
				return mUnitOfMeasure;
			}
			set {
				mUnitOfMeasure = value.Trim();
			}
		}

		public double Amount {
			get {
				return mAmount;
			}
			set {
				mAmount = value;
			}
		}

		public string ItemCode {
			get {
				return mItemCode;
			}
			set {
				// Unlike the other strings here, this value is stored as given, without trimming,
				// and null is accepted.
				mItemCode = value;
			}
		}

		/// <summary>
		/// The caller passes commitmentId so this row names the same commitment as the header row
		/// above it.
		/// </summary>
		public string GetCSVText(string commitmentId) {
			List<string> parts = new List<string>();
			parts.Add("CI");
			parts.Add(TextValues.QuotedText(commitmentId));
			parts.Add("");  // Line Number
			parts.Add(TextValues.QuotedText(Description, 30));
			parts.Add("");  // Configuration Code
			parts.Add(TextValues.DateText(DeliveryDate));
			// The CSV cut lengths are 30 for the description, 380 for scope of work and 10 for the
			// unit of measure; job, extra, cost code, category and tax group are not cut.
			parts.Add(TextValues.QuotedText(ScopeOfWork, 380));
			parts.Add(TextValues.QuotedText(Job));
			parts.Add(TextValues.QuotedText(Extra));
			parts.Add(TextValues.QuotedText(CostCode));
			parts.Add(TextValues.QuotedText(Category));
			parts.Add(TextValues.QuotedText(TaxGroup));
			parts.Add(TextValues.AmountText(Tax));
			// Units and UnitCost use 4 decimals, while Tax and Amount use 2: Units 3 and UnitCost
			// 12.5 give 3.0000 and 12.5000.
			parts.Add(TextValues.AmountText(Units, 4));
			parts.Add(TextValues.AmountText(UnitCost, 4));
			parts.Add(TextValues.QuotedText(UnitOfMeasure, 10));
			parts.Add(TextValues.AmountText(Amount));
			parts.Add("");  // AmountDisposition
			parts.Add("");  // RetainageExempt
			parts.Add("");  // Tax Amount Disposition
			parts.Add(TextValues.QuotedText(ItemCode));
			// Empty trailing columns are removed, so with no item code the row stops at Amount, or
			// earlier if that is zero too; "CI" in parts[0] stops the loop.
			while (parts[parts.Count - 1] == "")
				parts.RemoveAt(parts.Count - 1);
			return String.Join(",", parts);
		}

		/// <summary>
		/// Only po.CommitmentId is read from the header object.
		/// </summary>
		public void AddXMLNode(POCommitmentInfo po, int itemNo, XmlElement order) {
			XmlElement orderDetail = XMLHelper.AddElement(order, "orderdetail");
			XMLHelper.AddElement(orderDetail, "Dponumber", po.CommitmentId);
			// Here the line number comes from the caller, while the CSV row leaves it empty.
			XMLHelper.AddElement(orderDetail, "Dpoline", itemNo.ToString());
			XMLHelper.AddElement(orderDetail, "Dshortdescription", Description);
			XMLHelper.AddElement(orderDetail, "Ddeliverydate", DeliveryDate.HasValue ? DeliveryDate.Value.ToShortDateString() : "");
			// Scope of work fills the long description element.
			XMLHelper.AddElement(orderDetail, "Ddescription", ScopeOfWork);
			XMLHelper.AddElement(orderDetail, "Djob", Job);
			XMLHelper.AddElement(orderDetail, "Dextra", Extra);
			XMLHelper.AddElement(orderDetail, "Dcostcode", CostCode);
			XMLHelper.AddElement(orderDetail, "Dcategory", Category);
			XMLHelper.AddElement(orderDetail, "Ditemcode", ItemCode);
			// Numbers are written without rounding in the current culture's format, and zero
			// appears as "0" rather than being left empty.
			XMLHelper.AddElement(orderDetail, "Dtaxamount", Tax.ToString());
			XMLHelper.AddElement(orderDetail, "Dtaxgroup", TaxGroup);
			XMLHelper.AddElement(orderDetail, "Dorigqtyordered", Units.ToString());
			XMLHelper.AddElement(orderDetail, "Dunitrate", UnitCost.ToString());
			XMLHelper.AddElement(orderDetail, "Dunitofmeasure", UnitOfMeasure);
			XMLHelper.AddElement(orderDetail, "Dorigextendedvalue", Amount.ToString());
		}

	}
}
