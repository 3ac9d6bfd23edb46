using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.Filters {
    /// <summary>
    /// One condition of a filter: a column, a comparison operator and a value. A term belongs to at
    /// most one FilterGroup, referenced through ParentGroup.
    /// </summary>
    public class FilterTerm : IFilterMember {
        #region DOCEvents

        /// <summary>
        /// Added to implement IFilterMember
        /// </summary>
        public event System.EventHandler<FilterEventArgs> MemberAdded = null;

        /// <summary>
        /// Any exception thrown by a subscriber is logged and swallowed, so a failing handler never
        /// stops the caller that raised the event.
        /// </summary>
        public void OnMemberAdded() {
            // Copy to a temporary variable to be thread-safe.
            System.EventHandler<FilterEventArgs> handler = this.MemberAdded;
            try {
                if (handler != null)
                    handler(this, new FilterEventArgs(this));
            } catch (Exception exc) {
                Logging.LogEventException(exc, "MemberAdded", handler);
            }
        }

        /// <summary>
        /// Removed to implement IFilterMember;
        /// </summary>
        public event System.EventHandler<FilterEventArgs> MemberRemoved = null;

        public void OnMemberRemoved() {
            // Copy to a temporary variable to be thread-safe.
            System.EventHandler<FilterEventArgs> handler = this.MemberRemoved;
            try {
                if (handler != null)
                    handler(this, new FilterEventArgs(this));
            } catch (Exception exc) {
                Logging.LogEventException(exc, "MemberRemoved", handler);
            }
        }

        /// <summary>
        /// Changed event added to implement IFilterMember
        /// </summary>
        public event System.EventHandler<FilterEventArgs> MemberChanged = null;

        public void OnMemberChanged() {
            // Copy to a temporary variable to be thread-safe.
            EventHandler<FilterEventArgs> handler = MemberChanged;
            try {
                if (handler != null)
                    handler(this, new FilterEventArgs(this));
            } catch (Exception exc) {
                Logging.LogEventException(exc, "MemberChanged", handler);
            }
        }

        #endregion DOCEvents

        #region DOCProperties

        /// <summary>
        /// Column property
        /// </summary>
        public FilterColumn Column {
            get { return mColumn; }
            // Assigning the same column again raises no MemberChanged. When the current column is
            // null, any assignment, including null, raises it.
            set {
                if (mColumn != null) {
                    if (mColumn.Equals(value))
                        return;
                }
                mColumn = value;
                OnMemberChanged();
            }
        }

        /// <summary>
        /// Operator property
        /// </summary>
        public FilterComparisonTypeEnum Operator {
            get { return mOperator; }
            set {
                // Enum values compare by value, so setting the current operator again is a no-op
                // and raises no event.
                if (mOperator.Equals(value))
                    return;
                mOperator = value;
                OnMemberChanged();
            }
        }

        /// <summary>
        /// Value property
        /// </summary>
        public object Value {
            get { return mValue; }
            // When the current value is null, every assignment raises MemberChanged, even
            // assigning null again.
            set {
                if(mValue != null) {
                    if (mValue.Equals(value))
                        return;
                }
                mValue = value;
                OnMemberChanged();
            }
        }

        /// <summary>
        /// ParentGroup property
        /// </summary>
        public FilterGroup ParentGroup {
            get { return mGroup; }
            // Raises no event and does not update the group's Members; keeping the two in step is
            // up to the caller.
            set {
                mGroup = value;
            }
        }

        #endregion DOCProperties

        #region DOCMethods

        /// <summary>
        /// Removes this filter term from the parent group
        /// </summary>
        public void Remove() {
            // A term with no group has nothing to be removed from, so this is a no-op.
            if (mGroup == null)
                return;

            mGroup.Members.Remove(this);
        }

        /// <summary>
        /// Creates a new filter term with the same column, operator, value and parent group.
        /// </summary>
        /// <returns>Copy of this filter term</returns>
        public IFilterMember Clone() {
            // Shallow copy: the column, the value and the group are shared with this term, not
            // duplicated. The new term is not added to the group's Members.
            FilterTerm newTerm = new FilterTerm();
            newTerm.Column = Column;
            newTerm.Operator = Operator;
            newTerm.Value = Value;
            newTerm.ParentGroup = ParentGroup;
            return newTerm;
        }

        public void CopyFrom(IFilterMember member) {
            // Throws InvalidCastException when member is not a FilterTerm. Each property setter
            // raises MemberChanged on its own, so one copy can raise up to three events.
            FilterTerm fm = (FilterTerm)member;
            this.Column = fm.Column;
            this.Operator = fm.Operator;
            this.Value = fm.Value;
            this.ParentGroup = fm.ParentGroup;
        }

        /// <summary>
        /// Converts this filter term to an xml representation.
        /// </summary>
        /// <param name="parentNode">XML node that this filter term should be added under.</param>
        /// <returns>The element created for this filter term.</returns>
        public XmlElement ToXml(XmlElement parentNode) {
            // Needs a non-null column and value: both are dereferenced below. Output shape: <Term
            // operator="..."><Column table=".." column=".."/><Value type="Int32">5</Value></Term>,
            // or a ValueList of Value elements in place of the single Value.
            XmlElement el, colEl;
            el = parentNode.OwnerDocument.CreateElement("Term");
            parentNode.AppendChild(el);

            colEl = parentNode.OwnerDocument.CreateElement("Column");
            el.AppendChild(colEl);
            colEl.SetAttribute("table", mColumn.TableName);
            colEl.SetAttribute("column", mColumn.ColumnName);

            el.SetAttribute("operator", mOperator.ToString());

            // Checks the exact type, so a subclass of FilterValueCollection is written as a single
            // Value through its ToString form "(a, b)".
            if (mValue.GetType() == typeof(FilterValueCollection)) {
                XmlElement valListEl = parentNode.OwnerDocument.CreateElement("ValueList");
                el.AppendChild(valListEl);

                FilterValueCollection valList = (FilterValueCollection)mValue;
                foreach (object val in valList) {
                    XmlElement valEl = parentNode.OwnerDocument.CreateElement("Value");
                    // Only the short type name is written, for example "Int32". FromXml adds
                    // "System." in front of it, so values of types outside the System namespace
                    // cannot be read back.
                    valEl.SetAttribute("type", val.GetType().Name);
                    // ToString runs under the current culture, so numbers and dates written on one
                    // machine may not parse back on a machine with different regional settings.
                    valEl.InnerText = val.ToString();
                    valListEl.AppendChild(valEl);
                }

            } else {
                XmlElement valEl = parentNode.OwnerDocument.CreateElement("Value");
                valEl.SetAttribute("type", mValue.GetType().Name);
                valEl.InnerText = mValue.ToString();
                el.AppendChild(valEl);

            }

            return el;
        }

        /// <summary>
        /// Rebuilds this filter term from an xml representation.
        /// </summary>
        /// <param name="node">XML node that contains the xml representation.</param>
        public void FromXml(XmlElement node, FilterTables tables) {
            string tableName = "", columnName = "";

            XmlElement el;
            el = (XmlElement)node.SelectSingleNode("Column");
            if (el != null) {
                tableName = el.GetAttribute("table");
                columnName = el.GetAttribute("column");
            }

            // A term with no Column element still gets a column, resolved from empty table and
            // column names.
            mColumn = zzGetColumnReference(tables, tableName, columnName);

            // Enum.Parse throws when the operator attribute is missing or is not a member name.
            // Matching is case-sensitive.
            mOperator = (FilterComparisonTypeEnum)Enum.Parse(typeof(FilterComparisonTypeEnum), node.GetAttribute("operator"));

            // The operator decides which shape is read, not the XML. A OneOf term without a
            // ValueList element fails with a NullReferenceException.
            if (mOperator == FilterComparisonTypeEnum.OneOf || mOperator == FilterComparisonTypeEnum.NotOneOf) {
                FilterValueCollection valList = new FilterValueCollection();

                XmlElement valListEl = (XmlElement)node.SelectSingleNode("ValueList");
                // Assumes every child of ValueList is an element; a comment or text node there
                // fails the cast.
                foreach (XmlElement valEl in valListEl.ChildNodes) {
                    string strType = "System." + valEl.GetAttribute("type");
                    // Type.GetType returns null for an unknown name, and ChangeType then fails.
                    // The value comes back as that type, for example "5" with type Int32 becomes
                    // the int 5.
                    valList.Add(System.Convert.ChangeType(valEl.InnerText, Type.GetType(strType)));
                }

                mValue = valList;
            }

            else {
                XmlElement valEl = (XmlElement)node.SelectSingleNode("Value");

                string strType = "System." + valEl.GetAttribute("type");
                mValue = System.Convert.ChangeType(valEl.InnerText, Type.GetType(strType));

            }
        }

        /// <summary>
        /// Helper function to put together the specified table and column from the internal
        /// filter generation tables class.
        /// </summary>
        /// <param name="tables">Generation filter class.</param>
        /// <param name="tableName">Name of the table that the column is under.</param>
        /// <param name="columnName">Name of the column to get a reference to.</param>
        /// <returns>Column referenece from the generation filter class.</returns>
        private FilterColumn zzGetColumnReference(FilterTables tables, string tableName, string columnName) {
            FilterTable tbl;

            if (!tables.Contains(tableName, out tbl))
                tbl = tables.Add(tableName);

            FilterColumn c;
            if (!tbl.Columns.Contains(columnName, out c))
                c = tbl.Columns.Add(columnName, FilterColumnDataTypeEnum.String, 0, FilterComparisonTypeEnum.Default);

            return c;
        }

        

        #endregion DOCMethods

        #region DOCMembers

        /// <summary>
        /// Default parent group for this term - null (unknown).
        /// </summary>
        FilterGroup mGroup = null;

        /// <summary>
        /// Default column - null.
        /// </summary>
        FilterColumn mColumn = null;

        /// <summary>
        /// Default operator - EqualTo.
        /// </summary>
        FilterComparisonTypeEnum mOperator = FilterComparisonTypeEnum.EqualTo;

        /// <summary>
        /// Default value - empty string
        /// </summary>
        object mValue = "";

        #endregion DOCMembers
    }

    /// <summary>
    /// Added to allow formatting of lists of values.
    /// </summary>
    public class FilterValueCollection : List<object> {
        /// <summary>
        /// Example: a list holding 1, 2 and 3 prints as "(1, 2, 3)". This is the text ToXml writes
        /// when the list itself is the value.
        /// </summary>
        public override string ToString() {
            return "(" + string.Join(", ", this) + ")";
        }
    }

}
