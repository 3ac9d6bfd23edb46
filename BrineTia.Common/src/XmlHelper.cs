using System;
using System.Xml;
using System.Xml.Xsl;

namespace BrineTia.Common
{
    /// <summary>
    /// Helpers over System.Xml DOM nodes. Failures are logged and rethrown, except in GetAttribute,
    /// which falls back to the default.
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// Adds an element to the specified parent Node.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="elementName"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static XmlElement AddElement(XmlNode parent, string elementName, string content = "")
        {
            try
            {
                // The element is created through the parent's OwnerDocument so it belongs to the
                // same document. parent must be a node inside a document, not the XmlDocument
                // itself, whose OwnerDocument is null.
                XmlElement childNode = parent.OwnerDocument.CreateElement(elementName);
                // Empty content leaves the element with no text node.
                if (content != "")
                    childNode.InnerText = content;
                parent.AppendChild(childNode);
                return childNode;
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "elementName", elementName,
                    "content", content);
            }
        }

        /// <summary>
        /// Gets an attribute value from an element node.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attributeName"></param>
        /// <param name="defaultValue"></param>
        public static string GetAttribute(XmlElement node, string attributeName, string defaultValue = "")
        {
            try
            {
                string rValue = node.GetAttribute(attributeName);
                // Missing and whitespace-only attributes both return defaultValue. A non-blank
                // value is returned untrimmed.
                return rValue.Trim() != "" ? rValue : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns the element with the specified name within the given parent node. If it doesn't
        /// exist, the element is added as a child to the parentNode.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="elementName"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static XmlElement GetElement(XmlNode parent, string elementName, string content = "")
        {
            try
            {
                // elementName is evaluated as XPath relative to parent, and the first match is
                // taken. The cast throws when the match is not an element, for example an
                // attribute path.
                XmlElement rValue = (XmlElement)parent.SelectSingleNode(elementName);
                if (rValue == null)
                    rValue = AddElement(parent, elementName, content);
                return rValue;
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "elementName", elementName,
                    "content", content);
            }
        }

        /// <summary>
        /// Returns the value of an element or defaultValue if it doesn't exist.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="xPath"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string GetElementText(XmlNode parent, string xPath, string defaultValue = "")
        {
            try
            {
                // Only the first match is read, and InnerText joins the text of all its
                // descendants.
                XmlElement rValue = (XmlElement)parent.SelectSingleNode(xPath);
                if (rValue == null)
                    return defaultValue;
                return rValue.InnerText;
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "xPath", xPath,
                    "defaultValue", defaultValue);
            }
        }

        /// <summary>
        /// Sets the value of an element.
        /// Optionally, xPath can contain the path of an element from any desendant
        /// of the specified parent node.
        /// Missing elements along the path are created.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="xPath"></param>
        /// <param name="value"></param>
        public static void SetElementText(XmlNode parent, string xPath, string value)
        {
            try
            {
                // Resolved one segment at a time: "A/B/C" finds or creates A, then B under it,
                // then C. The path must be relative and every segment a plain element name,
                // because a missing segment is created with its text as the element name.
                string[] xPathParts = xPath.Split('/');

                XmlNode currentNode = parent;
                foreach (string xPathPart in xPathParts)
                {
                    XmlNode descendantNode = currentNode.SelectSingleNode(xPathPart);
                    if (descendantNode == null)
                        descendantNode = AddElement(currentNode, xPathPart);
                    currentNode = descendantNode;
                }
                // Setting InnerText replaces any existing children of the target.
                currentNode.InnerText = value;
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "xPath", xPath,
                    "value", value);
            }
        }

        /// <summary>
        /// Transforms the document into text using the specified XSL file.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xslfile"></param>
        /// <returns></returns>
        public static string Transform(XmlDocument doc, string xslfile)
        {
            try
            {
                // The stylesheet is loaded and compiled on each call. Repeated transforms can load
                // it once and use the overload that takes an XslCompiledTransform.
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(xslfile);
                return Transform(doc, xslt);
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "xslfile", xslfile);
            }
        }

        /// <summary>
        /// Transforms the document into text using the specified XSL transform.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="xslt"></param>
        /// <returns></returns>
        public static string Transform(XmlDocument doc, XslCompiledTransform xslt)
        {
            try
            {
                // The DOM is serialised with OuterXml and read back, so the transform works from
                // the document's current text form.
                using (var formattedXml = XmlReader.Create(new System.IO.StringReader(doc.OuterXml)))
                using (var transformXslOutput = new System.IO.StringWriter())
                {
                    // The argument list is empty, so xsl:param values keep their stylesheet
                    // defaults.
                    xslt.Transform(formattedXml, new XsltArgumentList(), transformXslOutput);
                    return transformXslOutput.ToString();
                }
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc);
            }
        }
    }
}
