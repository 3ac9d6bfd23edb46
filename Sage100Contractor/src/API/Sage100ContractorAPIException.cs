using System;
using System.Xml;
using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.API
{
	/// <summary>
	/// A request refused by the Sage 100 Contractor API.
	/// </summary>
	public class Sage100ContractorAPIException : Exception
	{
		public Sage100ContractorAPIException(string message) : base(message)
		{
		}

		/// <summary>
		/// The message names the statusCode and statusMessage attributes of a response element.
		/// </summary>
		public Sage100ContractorAPIException(XmlElement responseElement)
			: base("Sage 100 Contractor API status " + XMLHelper.GetAttribute(responseElement, "statusCode", "") + ": " + XMLHelper.GetAttribute(responseElement, "statusMessage", ""))
		{
		}
	}
}
