/*
 * Base class for objects sent through ObjectCreator. Subclasses override ToXML to emit their
 * add-request element, and ObjectCreator stores the returned ID in ObjectId. ObjectTypeName
 * supplies the prefix used to find the response element.
 */
using System;
using System.Globalization;
using System.Xml;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.PlugIns.API
{
	public class ObjectInfoBase
	{
		private string mObjectId;

		public virtual string ToXML(int requestId)
		{
			// The base returns an empty string, so submitting a bare ObjectInfoBase sends an empty
			// message set.
			return "";
		}

		public virtual string ObjectId
		{
			get
			{
				return mObjectId;
			}
			set
			{
				mObjectId = value;
			}
		}

		public virtual string ObjectTypeName
		{
			get
			{
				string name = this.GetType().Name;
				// SubcontractInfo yields Subcontract, matching the SubcontractAddRs element that
				// ObjectCreator looks for.
				if (name.EndsWith("Info")) name = Str.Left(name, name.Length - 4);
				return name;
			}
		}

		protected XmlElement zzAddObjectRef(XmlElement parent, string elementName, object refID)
		{
			XmlElement refElement = XMLHelper.AddElement(parent, elementName, "");
			// Returns the inner ObjectID element, not the wrapper. Invariant formatting keeps the
			// ID's text independent of the machine's culture.
			return XMLHelper.AddElement(refElement, "ObjectID", Convert.ToString(refID, CultureInfo.InvariantCulture));
		}
	}
}
