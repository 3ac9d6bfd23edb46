/*
 * Members of a FilterGroup expose their parent, raise add, remove and change events, and save to
 * and load from XML.
 */
using System;
using System.Xml;

namespace BrineTia.Common.Filters
{
  public interface IFilterMember
  {
    event EventHandler<FilterEventArgs> MemberAdded;
    event EventHandler<FilterEventArgs> MemberRemoved;
    event EventHandler<FilterEventArgs> MemberChanged;

    FilterGroup ParentGroup { get; set; }
    void Remove();
    XmlElement ToXml(XmlElement parentNode);
    void FromXml(XmlElement node, FilterTables tables);
  }
}
