/*
 * Holds a root And group of filter conditions and the tables they refer to, and saves or loads the
 * tree as a Filters document holding one Group element.
 */
using System.Xml;

namespace BrineTia.Common.Filters
{
    public class FilterSet
    {
        private FilterGroup mRootGroup = new FilterGroup(FilterLogicalOperatorEnum.And);
        private FilterTables mTables;

        public XmlDocument SaveToXML()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Filters></Filters>");
            RootGroup.ToXml(doc.DocumentElement);
            return doc;
        }

        /// <summary>
        /// Loading stops silently unless the root is Filters and its first child is Group. Members
        /// are added to the existing root group rather than replacing it. Tables is passed on to
        /// each term's FromXml.
        /// </summary>
        public void LoadFromXML(XmlDocument doc)
        {
            if (doc.DocumentElement == null)
                return;
            XmlElement rootNode = doc.DocumentElement;
            if (rootNode.Name != "Filters")
                return;
            XmlElement groupNode = (XmlElement)rootNode.FirstChild;
            if (groupNode == null)
                return;
            if (groupNode.Name != "Group")
                return;

            mRootGroup.FromXml(groupNode, Tables);
        }

        public FilterGroup RootGroup
        {
            get
            {
                if (mRootGroup == null)
                    mRootGroup = new FilterGroup(FilterLogicalOperatorEnum.And);
                return mRootGroup;
            }
        }

        public FilterTables Tables { get => mTables; set => mTables = value; }
    }
}
