/*
 * Exposes commitment ID and line-combining options stored as child elements of one XmlElement.
 * Each getter reads and parses the element text on every call through XMLHelper and SafeCast, and
 * each setter writes the value back as text, so nothing is cached.
 */
using System.Xml;
using BrineTia.Common;
namespace BrineTia.BuyOut.PlugIns
{
    public class CommitmentOptions
    {
        /// <summary>
        /// The caller's element is held by reference, so setters change the caller's XML directly.
        /// </summary>
        private XmlElement mData;
        public CommitmentOptions(XmlElement data)
        {
            mData = data;
        }
        public bool SageAssignedIds
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "SageAssignedIds", "false"), false); }
            // bool.ToString writes "True" or "False".
            set { XMLHelper.SetElementText(mData, "SageAssignedIds", value.ToString()); }
        }
        public bool CombineItems
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "CombineItems", "false"), false); }
            set { XMLHelper.SetElementText(mData, "CombineItems", value.ToString()); }
        }

        public bool IncludeJobNumber
        {
            // Unlike the other flags, this one passes "true" to GetElementText. The stored element
            // name differs from the property name.
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "IncludeJobInId", "true"), false); }
            set { XMLHelper.SetElementText(mData, "IncludeJobInId", value.ToString()); }
        }

        public int DigitsInSequence
        {
            // Stored under "DigitsInIdSequence".
            get { return SafeCast.ToInt32(XMLHelper.GetElementText(mData, "DigitsInIdSequence", "4"), 0); }
            set { XMLHelper.SetElementText(mData, "DigitsInIdSequence", value.ToString()); }
        }

        public string Prefix
        {
            get { return SafeCast.ToString(XMLHelper.GetElementText(mData, "Prefix", ""), ""); }
            set { XMLHelper.SetElementText(mData, "Prefix", value.ToString()); }
        }


        public string SeparatorChar
        {
            // Stored under "IdSeparatorChar" and passes "-" to GetElementText.
            get { return SafeCast.ToString(XMLHelper.GetElementText(mData, "IdSeparatorChar", "-"), ""); }
            set { XMLHelper.SetElementText(mData, "IdSeparatorChar", value.ToString()); }
        }

    }
}
