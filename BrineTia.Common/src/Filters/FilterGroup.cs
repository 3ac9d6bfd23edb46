/*
 * Builds a tree of filter conditions: a FilterGroup joins its members with And or Or, and its
 * members are terms or nested groups. The members sit in a FilterMembers list that sets each
 * member's ParentGroup on add and clears it on remove. Each group listens to its own list's added,
 * changed and removed events and raises its own events with the same member. The tree is written
 * to and read from XML as Group elements with a type attribute and nested Group or Term children.
 */
using System;
using System.Xml;

namespace BrineTia.Common.Filters
{
    /// <summary>
    /// Carries the member that was added, changed or removed; for an operator change this is the
    /// group itself.
    /// </summary>
    public class FilterEventArgs : EventArgs
    {
        private IFilterMember mMember;

        public FilterEventArgs(IFilterMember member)
        {
            mMember = member;
        }

        public IFilterMember Member { get => mMember; }
    }
    public class FilterGroup : IFilterMember
    {
        private FilterLogicalOperatorEnum mOperator = FilterLogicalOperatorEnum.And;
        private FilterMembers mMembers = null;
        private FilterGroup mGroup = null;

        public FilterGroup()
        {
            mMembers = new FilterMembers(this);
            mMembers.MemberAdded += MMembers_MemberAdded;
            mMembers.MemberChanged += MMembers_MemberChanged;
            mMembers.MemberRemoved += MMembers_MemberRemoved;
        }

        public FilterGroup(FilterLogicalOperatorEnum logicalOperator) : this()
        {
            mOperator = logicalOperator;
        }

        ~FilterGroup()
        {
            mMembers.MemberAdded -= MMembers_MemberAdded;
            mMembers.MemberChanged -= MMembers_MemberChanged;
            mMembers.MemberRemoved -= MMembers_MemberRemoved;
            mGroup = null;
            mMembers = null;
        }

        public event EventHandler<FilterEventArgs> MemberAdded;
        /// <summary>
        /// The delegate is copied first, so an unsubscribe between the null check and the call
        /// cannot null it. A handler that throws is logged and the exception is not passed on;
        /// handlers later in the invocation list are then not called.
        /// </summary>
        public void OnMemberAdded(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberAdded;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberAdded), theEvent);
            }
        }

        public event EventHandler<FilterEventArgs> MemberChanged;
        public void OnMemberChanged(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberChanged;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberChanged), theEvent);
            }
        }

        public event EventHandler<FilterEventArgs> MemberRemoved;
        public void OnMemberRemoved(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberRemoved;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberRemoved), theEvent);
            }
        }

        /// <summary>
        /// Re-raises the list's event from the group, so subscribers see the group as sender rather
        /// than the FilterMembers list.
        /// </summary>
        private void MMembers_MemberAdded(object sender, FilterEventArgs e)
        {
            OnMemberAdded(e.Member);
        }

        private void MMembers_MemberChanged(object sender, FilterEventArgs e)
        {
            OnMemberChanged(e.Member);
        }
        private void MMembers_MemberRemoved(object sender, FilterEventArgs e)
        {
            OnMemberRemoved(e.Member);
        }

        public FilterLogicalOperatorEnum Operator
        {
            get => mOperator;
            set
            {
                // Assigning the current value raises nothing; only a real change raises
                // MemberChanged, with the group as the member.
                if (mOperator == value)
                    return;
                mOperator = value;
                OnMemberChanged(this);
            }
        }

        public FilterGroup ParentGroup { get => mGroup; set => mGroup = value; }

        public FilterMembers Members => mMembers;

        /// <summary>
        /// Does nothing for a root group with no parent. Otherwise the parent's list removes the
        /// group, raises MemberRemoved and clears ParentGroup.
        /// </summary>
        public void Remove()
        {
            if (mGroup == null)
                return;
            mGroup.Members.Remove(this);
        }

        /// <summary>
        /// Returns a new, empty group carrying only this group's operator; members are not copied.
        /// </summary>
        public IFilterMember Clone()
        {
            FilterGroup rValue = new FilterGroup();
            rValue.Operator = Operator;
            return rValue;
        }

        public void CopyFrom(IFilterMember copyFrom)
        {
            Operator = ((FilterGroup)copyFrom).Operator;
        }

        public XmlElement ToXml(XmlElement parentNode)
        {
            // The new element is appended under parentNode before the members are written. Each
            // member then appends its own element under it, so document order matches Members
            // order.
            XmlElement groupNode = parentNode.OwnerDocument.CreateElement("Group");
            groupNode.SetAttribute("type", mOperator.ToString());
            parentNode.AppendChild(groupNode);
            foreach (IFilterMember member in mMembers)
            {
                // Only members whose exact type is FilterGroup recurse as groups; every other
                // member is written through FilterTerm.ToXml.
                if (member.GetType() == typeof(FilterGroup))
                    ((FilterGroup)member).ToXml(groupNode);
                else
                    ((FilterTerm)member).ToXml(groupNode);
            }
            return groupNode;
        }

        public void FromXml(XmlElement groupNode, FilterTables tables)
        {
            // Only the exact, case-sensitive value Or selects Or; a missing or any other value
            // gives And. Setting Operator here can raise MemberChanged.
            if (groupNode.GetAttribute("type") == "Or")
                Operator = FilterLogicalOperatorEnum.Or;
            else
                Operator = FilterLogicalOperatorEnum.And;


            // The foreach casts each child node to XmlElement, so the group element must hold only
            // elements. Names other than Group and Term are skipped, and loaded members are
            // appended after any existing ones.
            foreach (XmlElement itm in groupNode.ChildNodes)
            {
                switch (itm.Name)
                {
                    case "Group":
                        // The nested group is filled before it is added, so its loading raises
                        // events only on the new group, and this group then raises one MemberAdded
                        // for it.
                        FilterGroup group = new FilterGroup();
                        group.FromXml(itm, tables);
                        Members.Add(group);
                        break;
                    case "Term":
                        FilterTerm term = new FilterTerm();
                        term.FromXml(itm, tables);
                        Members.Add(term);
                        break;
                }

            }
        }
    }

    /// <summary>
    /// List of one group's members; its Add and Remove hide the List methods to keep ParentGroup
    /// and the events in step.
    /// </summary>
    public class FilterMembers : System.Collections.Generic.List<IFilterMember>
    {
        private FilterGroup mGroup;
        public FilterMembers(FilterGroup group) : base()
        {
            mGroup = group;
        }

        public event EventHandler<FilterEventArgs> MemberAdded;
        public void OnMemberAdded(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberAdded;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberAdded), theEvent);
            }
        }

        public event EventHandler<FilterEventArgs> MemberChanged;
        public void OnMemberChanged(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberChanged;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberChanged), theEvent);
            }
        }

        public event EventHandler<FilterEventArgs> MemberRemoved;
        public void OnMemberRemoved(IFilterMember member)
        {
            EventHandler<FilterEventArgs> theEvent = MemberRemoved;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, new FilterEventArgs(member));
            }
            catch (Exception exc)
            {
                Diagnostics.Logging.LogEventException(exc, nameof(MemberRemoved), theEvent);
            }
        }

        /// <summary>
        /// This hides rather than overrides List.Add, so ParentGroup is set and MemberAdded raised
        /// only when the call goes through a FilterMembers reference. Calls through
        /// List&lt;IFilterMember&gt; skip both.
        /// </summary>
        public new void Add(IFilterMember member)
        {
            member.ParentGroup = mGroup;
            base.Add(member);
            OnMemberAdded(member);
        }

        /// <summary>
        /// MemberRemoved is raised before ParentGroup is cleared, so handlers still see the
        /// member's old parent.
        /// </summary>
        public new void Remove(IFilterMember member)
        {
            base.Remove(member);
            OnMemberRemoved(member);
            member.ParentGroup = null;
        }

        private void Member_MemberAdded(object sender, FilterEventArgs e)
        {
            OnMemberAdded(e.Member);
        }

        private void Member_MemberChanged(object sender, FilterEventArgs e)
        {
            OnMemberChanged(e.Member);
        }
        private void Member_MemberRemoved(object sender, FilterEventArgs e)
        {
            OnMemberRemoved(e.Member);
        }

    }
}
