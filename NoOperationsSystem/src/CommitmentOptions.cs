using System.Xml;
using BrineTia.Common;
namespace BrineTia.BuyOut.PlugIns
{
    /// <summary>
    /// How one kind of commitment (subcontract or purchase order) is numbered, read and written
    /// directly in the supplied XML element of the plug-in's settings.
    /// </summary>
    public class CommitmentOptions
    {
        private XmlElement mData;
        public CommitmentOptions(XmlElement data)
        {
            mData = data;
        }
        public bool AutoCommit
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "AutoCommit", "true"), false); }
            set { XMLHelper.SetElementText(mData, "AutoCommit", value.ToString()); }
        }
        public bool CombineItems
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "CombineItems", "true"), false); }
            set { XMLHelper.SetElementText(mData, "CombineItems", value.ToString()); }
        }

        /// <summary>
        /// True when a commitment keeps the Id it carries from its quote; false when the plug-in
        /// numbers it from Prefix and NextNumber.
        /// </summary>
        public bool AssignedByDestination
        {
            get { return SafeCast.ToBoolean(XMLHelper.GetElementText(mData, "AssignedByDestination", "true"), false); }
            set { XMLHelper.SetElementText(mData, "AssignedByDestination", value.ToString()); }
        }

        public string Prefix
        {
            get { return SafeCast.ToString(XMLHelper.GetElementText(mData, "Prefix", ""), ""); }
            set { XMLHelper.SetElementText(mData, "Prefix", value ?? ""); }
        }

        public int DigitsInSequence
        {
            get { return SafeCast.ToInt32(XMLHelper.GetElementText(mData, "DigitsInSequence", "4"), 4); }
            set { XMLHelper.SetElementText(mData, "DigitsInSequence", value.ToString()); }
        }

        /// <summary>
        /// The sequence number the next numbered commitment gets.
        /// </summary>
        public long NextNumber
        {
            get { return SafeCast.ToInt64(XMLHelper.GetElementText(mData, "NextNumber", "1"), 1); }
            set { XMLHelper.SetElementText(mData, "NextNumber", value.ToString()); }
        }
    }
}
