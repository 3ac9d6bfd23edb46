/*
 * Sends create requests to the Sage 100 Contractor XML API and reads back the new object's ID. The
 * constructor only stores connection settings. Connect must succeed before CreateObject, because
 * it creates and initializes the late-bound API object. CreateObject wraps an object's own request
 * XML in a session envelope naming the company and user, then submits it with the password. It
 * passes the response to zzGetReturnedObjectId, which checks both status levels and returns the ID
 * stored on the object. Disconnect or Dispose releases the API object. Every failure is logged
 * with context and rethrown.
 */
using System;
using System.Text;
using System.Xml;
using Sage.SMB.API;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.PlugIns.API
{
	public class ObjectCreator : IDisposable
	{
		private string mServer;
		private string mDatabase;
		private string mUser;
		private string mPassword;
		// Bound late: on Mono, a field typed IMBXML makes loading this class (as when the host scans
		// the plug-in's types) need Sage's assembly before the plug-in resolves it from Sage's folder.
		private dynamic mAPI;
		/// <summary>
		/// Pre-incremented as each request is built, so the first request carries 1. The same value
		/// is used to find that request's AddRs element in the response.
		/// </summary>
		private int mRequestId = 0;

		public ObjectCreator(string serverInstance, string databaseName, string userName, string password)
		{
			mServer = serverInstance;
			mDatabase = databaseName;
			mUser = userName;
			mPassword = password;
		}

		/// <summary>
		/// The three calls run in order: initialize, set data source, enable requests. A nonzero
		/// return code from any of them stops the sequence with an exception.
		/// </summary>
		public void Connect()
		{
			int returnCode = 0;

			try
			{
				mAPI = new IMBXML();
				returnCode = mAPI.IntializeAPI();
				if (returnCode != 0) throw new Exception("Sage 100 Contractor API initialization returned code " + returnCode.ToString());

				returnCode = mAPI.SetDataSource(mServer);
				if (returnCode != 0) throw new Exception("Sage 100 Contractor API returned code " + returnCode.ToString() + " when attempting to set the data source to: " + mServer);

				returnCode = mAPI.EnableRequests();
				if (returnCode != 0) throw new Exception("Sage 100 Contractor API returned code " + returnCode.ToString() + " when attempting to enable requests.");
			}
			catch (Exception ex)
			{
				// returnCode holds the code of the last step that returned, or 0 if the failure
				// happened before any step returned.
				throw Logging.LogException(ex, "mServer", mServer, "returnCode", returnCode);
			}
		}

		/// <summary>
		/// Requests are disabled before the API is deinitialized. Clearing mAPI turns any later
		/// call into a no-op.
		/// </summary>
		public void Disconnect()
		{
			if (mAPI != null )
			{
				mAPI.DisableRequests();
				mAPI.DeIntializeAPI();
				mAPI = null;
			}
		}

		public void CreateObject(ObjectInfoBase obj)
		{
			string requestXmlStr = "";

			try
			{
				StringBuilder xmlBuilder = new StringBuilder();
				xmlBuilder.Append("<api:MBXML xmlns:api=\"http://sage100contractor.com/api\">");
				xmlBuilder.Append("<MBXMLSessionRq>");
				// SecurityElement.Escape replaces <, >, &, quotes and apostrophes, so database and
				// user names cannot break the envelope markup.
				xmlBuilder.Append("<Company>" + System.Security.SecurityElement.Escape(mDatabase) + "</Company>");
				xmlBuilder.Append("<User>" + System.Security.SecurityElement.Escape(mUser) + "</User>");
				xmlBuilder.Append("</MBXMLSessionRq>");
				xmlBuilder.Append("<MBXMLMsgsRq messageSetID=\"1\" onError=\"continueOnError\">");
				// The incremented ID is written into the object's request element and then reused
				// below to locate the matching response.
				xmlBuilder.Append(obj.ToXML(++mRequestId));
				xmlBuilder.Append("</MBXMLMsgsRq>");
				xmlBuilder.Append("</api:MBXML>");

				requestXmlStr = xmlBuilder.ToString();
				// The password goes to submitXML as a separate argument, not inside the request
				// XML.
				string xmlStr = mAPI.submitXML(requestXmlStr, mPassword);
				// A response that is empty or only whitespace is rejected before any XML parsing.
				if (xmlStr.Trim() == "") throw new Exception("Invalid Sage 100 Contractor API XML request.");

				obj.ObjectId = zzGetReturnedObjectId(xmlStr, obj.ObjectTypeName, mRequestId);
			}
			catch (Exception ex)
			{
				// String.Replace throws on an empty search string, so masking runs only when a
				// password is set.
				throw Logging.LogException(ex, "requestXmlStr", mPassword.Length > 0 ? requestXmlStr.Replace(mPassword, "(not-logged)") : requestXmlStr);
			}
		}

		private string zzGetReturnedObjectId(string response, string objectType, int requestId)
		{
			string statusCode = "";

			try
			{
				XmlDocument responseXml = new XmlDocument();
				responseXml.LoadXml(response);
				XmlElement responseElement = responseXml.DocumentElement;
				// A root without statusCode defaults to "0" and counts as success. The add
				// response below defaults to "" instead, so a missing status there is a failure.
				statusCode = XMLHelper.GetAttribute(responseElement, "statusCode", "0");
				if (statusCode != "0") throw new Sage100ContractorAPIException(responseElement);

				XmlElement addRsElement = (XmlElement)responseElement.SelectSingleNode("MBXMLMsgsRs/" + objectType + "AddRs[@requestID=\"" + requestId.ToString() + "\"]");
				if (addRsElement == null) throw new Sage100ContractorAPIException("No response node was received for the request.");

				statusCode = XMLHelper.GetAttribute(addRsElement, "statusCode", "");
				if (statusCode != "0") throw new Sage100ContractorAPIException(addRsElement);

				XmlElement refIdElement = (XmlElement)addRsElement.SelectSingleNode("ObjectRef/ObjectID");
				if (refIdElement == null) throw new Exception("Sage 100 Contractor API did not return a node containing the ID for the " + objectType + " created.");

				string objectId = refIdElement.InnerText;
				if (objectId.Trim() == "") throw new Exception("Sage 100 Contractor API did not return an ID for the " + objectType + " created.");

				return objectId;
			}
			catch (Exception ex)
			{
				throw Logging.LogException(ex, "response", response, "objectType", objectType, "requestId", requestId, "statusCode", statusCode);
			}
		}

		private bool disposedValue = false;

		/// <summary>
		/// disposedValue lets only the first call act. It disables requests and drops mAPI, after
		/// which Disconnect does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (! disposedValue)
			{
				if (disposing)
				{
					if (mAPI != null) mAPI.DisableRequests();
					mAPI = null;
				}

				disposedValue = true;
			}
		}

		/// <summary>
		/// This is an explicit interface implementation, so it is reachable only through an
		/// IDisposable reference, such as a using statement.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose(true);
		}
	}
}
