/*
 * Mirrors a FilterGroup as a tree of controls. Once FilterGroup is set, the group's MemberAdded,
 * MemberRemoved and MemberChanged events drive the UI: each new member gets a FilterTermControl or
 * a nested FilterGroupControl, placed in its own row of a three-column table, with a connector in
 * column 1 and the member in column 2, while the logical-operator control spans every row in
 * column 0. Clicks and double-clicks from members and from the operator control are re-raised as
 * this group's ItemClick and ItemDoubleClick, so they pass up through each parent group. Removal
 * relies on mItems being kept in the same order as the table rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	public class FilterControlEventArgs : EventArgs {
		
		//Variables
		//**********************************
		private IFilterMemberControl mMemberControl;
		
		
		//Methods and Properties
		//**********************************
		public FilterControlEventArgs(IFilterMemberControl memberCtl) {
			mMemberControl = memberCtl;
		}
		
		public IFilterMemberControl MemberControl {
			get { return mMemberControl; }
		}
	}
	
	public partial class FilterGroupControl : UserControl, IFilterMemberControl {

		//Variables
		//**********************************
		private bool mTopMostGroup = true;
		private bool mSelected = false;
		private FilterGroup mFilterGroup = null;
		private FilterGroupControl mParent = null;
		/// <summary>
		/// Member controls in row order: mItems[i] sits in table row i, and each one's Tag holds
		/// its connector.
		/// </summary>
		List<IFilterMemberControl> mItems = new List<IFilterMemberControl>();
		
		
		//Events
		//**********************************
		public event EventHandler<FilterControlEventArgs> ItemClick;
		public void OnItemClick(IFilterMemberControl item) {
			// The handler list is copied once, so the null check and the call use the same
			// delegate; exceptions from handlers are logged and not rethrown.
			EventHandler<FilterControlEventArgs> lDelegate = ItemClick;
			try {
				if(lDelegate == null) return;
				lDelegate(this, new FilterControlEventArgs(item));
			} catch(Exception ex) {
				Logging.LogEventException<FilterControlEventArgs>(ex, "ItemClick", lDelegate);
			}
		}
		
		public event EventHandler<FilterControlEventArgs> ItemDoubleClick;
		public void OnItemDoubleClick(IFilterMemberControl item) {
			EventHandler<FilterControlEventArgs> lDelegate = ItemDoubleClick;
			try {
				if(lDelegate == null) return;
				lDelegate(this, new FilterControlEventArgs(item));
			} catch(Exception ex) {
				Logging.LogEventException<FilterControlEventArgs>(ex, "ItemDoubleClick", lDelegate);
			}
		}
		
		
		//Construction
		//**********************************
		public FilterGroupControl() {
			InitializeComponent();

			//Useful for the ItemClick passthrus
			((IFilterMemberControl)LogicalOperatorCtl).ParentGroup = this;
			// Clicks on the operator control are reported as clicks on this whole group, not on
			// the operator control.
			LogicalOperatorCtl.ItemClick += LogicOperatorCtl_ItemClick;
			LogicalOperatorCtl.ItemDoubleClick += LogicalOperatorCtl_ItemDoubleClick;
		}
		
		~FilterGroupControl() {
			//Remove the event handlers.
			foreach(IFilterMemberControl lItem in mItems) lItem.ItemClick -= Member_ItemClick;
			if(mFilterGroup != null) {
				mFilterGroup.MemberAdded -= MFilterGroup_MemberAdded;
				mFilterGroup.MemberChanged -= MFilterGroup_MemberChanged;
				mFilterGroup.MemberRemoved -= MFilterGroup_MemberRemoved;
				mFilterGroup = null;
			}
			if(LogicalOperatorCtl != null) {
				LogicalOperatorCtl.ItemClick -= LogicOperatorCtl_ItemClick;
			}
		}

		
		//Control Events
		//**********************************
		private void MFilterGroup_MemberAdded(object sender, FilterEventArgs e) {
			IFilterMemberControl lMemberCtl = null;
			// Exact type comparison, so only FilterTerm and FilterGroup themselves are matched; a
			// nested control's FilterGroup setter subscribes it to its own group, so deeper
			// members are handled there.
			if(e.Member.GetType() == typeof(FilterTerm)) {
				lMemberCtl = new FilterTermControl();
				((FilterTermControl)lMemberCtl).FilterTerm = (FilterTerm)e.Member;
			} else if(e.Member.GetType() == typeof(FilterGroup)) {
				lMemberCtl = new FilterGroupControl();
				((FilterGroupControl)lMemberCtl).FilterGroup = (FilterGroup)e.Member;
			}
			zzAddMember(lMemberCtl);
		}
		
		private void MFilterGroup_MemberRemoved(object sender, FilterEventArgs e) {
			//Try and find the corresponding control item for the FilterTerm.
			IFilterMemberControl lMemberCtl =  zzFindMemberControl(e.Member);
			if(lMemberCtl == null) return;
			//OK we have a member control so lets delete it.
			zzRemoveMember(lMemberCtl);
		}
		
		private void MFilterGroup_MemberChanged(object sender, FilterEventArgs e) {
			//Image for logical operator need updated.
			if(e.Member == Member) zzUpdateUI();
		}
		
		private void Member_ItemDoubleClick(object sender, FilterControlEventArgs e) {
			OnItemDoubleClick(e.MemberControl);
		}
		
		private void Member_ItemClick(object sender, FilterControlEventArgs e) {
			OnItemClick(e.MemberControl);
		}
		
		private void LogicOperatorCtl_ItemClick(object sender, FilterControlEventArgs e) {
			OnItemClick(this);
		}
		
		private void LogicalOperatorCtl_ItemDoubleClick(object sender, FilterControlEventArgs e) {
			OnItemDoubleClick(this);
		}
		
		
		//Methods and Properties
		//**********************************
		public IFilterMember Member {
			get {	return mFilterGroup; }
			// Unlike the FilterGroup setter, this only stores the cast value: it subscribes to no
			// events and leaves the operator display as it is.
			set {	mFilterGroup = (FilterGroup)value; }
		}
		
		/// <summary>
		/// 	Current filter group that is being 
		/// 	represented in the UI.
		/// </summary>
		public FilterGroup FilterGroup {
			get { return mFilterGroup; }
			set {
				// Subscribing here is what creates and removes all rows; members already in the
				// group when it is assigned get no controls from this setter, only the operator is
				// refreshed.
				mFilterGroup = value;
				if(mFilterGroup != null) {
					mFilterGroup.MemberAdded += MFilterGroup_MemberAdded;
					mFilterGroup.MemberChanged += MFilterGroup_MemberChanged;
					mFilterGroup.MemberRemoved += MFilterGroup_MemberRemoved;
					zzUpdateUI();
				}
			}
		}
		
		/// <summary>
		/// 	Selects the current group control.
		/// </summary>
		public bool Selected {
			get { return mSelected; }
			set {
				mSelected = value;
				LogicalOperatorCtl.Selected = value;
			}
		}
		
		/// <summary>
		/// 	Indicates if this is the very first group and shouldn't show
		/// 	the logical operator connection.
		/// </summary>
		public bool TopMostGroup {
			get { return mTopMostGroup; }
			set {
				// Setting true does not hide the operator; it stays as it is until
				// zzUpdateLogicalOperatorVisibility recomputes it.
				mTopMostGroup = value;
				//We always want the logical operator visible for conditions
				//with dependents.
				if(!value) LogicalOperatorCtl.Visible = true;
			}
		}
		
		/// <summary>
		/// 	Logical operator to use when multiple members are in the group.
		/// </summary>
		public FilterLogicalOperatorEnum LogicalOperator {
			get { return LogicalOperatorCtl.LogicalOperator; }
			set { LogicalOperatorCtl.LogicalOperator = value; }
		}
		
		/// <summary>
		/// 	Gets/Sets the parent group. Is a CustomControl.FilterGroupControl.
		/// </summary>
		public FilterGroupControl ParentGroup {
			get { return mParent; }
			set { mParent = value; }
		}
		
		//Non Exposed Functions
		//**********************************
		private void zzAddMember(IFilterMemberControl newMemberCtl) {
			// The member must be a UserControl. The connector goes in Tag so zzRemoveMember can
			// find and remove it with its member.
			UserControl lMemberCtl = (UserControl)newMemberCtl;

			zzInitNewTerm(lMemberCtl);
			newMemberCtl.ParentGroup = this;
			newMemberCtl.ItemClick += Member_ItemClick;
			newMemberCtl.ItemDoubleClick += Member_ItemDoubleClick;

			FilterConnectorControl lConnector = zzNewConnector();
			lMemberCtl.Tag = lConnector;

			// Must run before mItems.Add, since zzNextTLPRow uses the count from before the add to
			// pick the row.
			int lRow = zzNextTLPRow();
			tlp.Controls.Add(lConnector, 1, lRow);
			tlp.Controls.Add(lMemberCtl, 2, lRow);

			zzInitRowStyle();

			mItems.Add(newMemberCtl);

			// Runs after mItems.Add because visibility depends on the count: adding a second
			// member to a topmost group shows both the operator and the first member's connector.
			zzUpdateLogicalOperatorVisibility();
			lConnector.Visible = zzShowLogicalOperator();
		}
		
		private void zzRemoveMember(IFilterMemberControl memberCtlToRemove) {
			// Later rows shift up by one. Example: members in rows 0, 1 and 2; removing index 1
			// moves the member from row 2 into row 1, then the last row style is dropped and
			// RowCount goes from 3 to 2.
			int lIndex = zzFindMemberCtlIndex(memberCtlToRemove);
			if(lIndex < 0) return;
			
			UserControl lMemberCtl = (UserControl)memberCtlToRemove;
			FilterConnectorControl lConnnector = (FilterConnectorControl)lMemberCtl.Tag;
			lConnnector.Visible = false;
			lMemberCtl.Visible = false;

			tlp.Controls.Remove(lConnnector);
			tlp.Controls.Remove(lMemberCtl);

			//Update the all the controls in the tlp to adjust for row deleted.
			if(lIndex < tlp.RowCount - 1) {
				for(int i = lIndex + 1; i < mItems.Count; i ++) {
					lMemberCtl = (UserControl)mItems[i];
					lConnnector = (FilterConnectorControl)lMemberCtl.Tag;
					tlp.SetCellPosition(lConnnector, new TableLayoutPanelCellPosition(1, i - 1));
					tlp.SetCellPosition(lMemberCtl, new TableLayoutPanelCellPosition(2, i - 1));
				}
			}

			mItems.RemoveAt(lIndex);
			// When the last member is removed, RowCount stays at 1 so that row 0 is kept for the
			// next add.
			if(mItems.Count > 0) {
				// Setting the span to RowCount - 1 before the decrement makes it equal the new row
				// count.
				tlp.SetRowSpan(LogicalOperatorCtl, tlp.RowCount - 1);
				tlp.RowStyles.RemoveAt(tlp.RowCount - 1);
				tlp.RowCount -= 1;
			}
			zzUpdateLogicalOperatorVisibility();
		}
		
		private int zzFindMemberCtlIndex(IFilterMemberControl itemToFind) {
			for(int i = 0; i < mItems.Count; i ++) {
				if(mItems[i] == itemToFind) return i;
			}
			return -1;
		}
		
		private IFilterMemberControl zzFindMemberControl(IFilterMember member) {
			foreach(IFilterMemberControl lFc in mItems) {
				if(lFc.Member == member) return lFc;
			}
			return null;
		}

		private void zzUpdateLogicalOperatorVisibility() {
			bool lValue = zzShowLogicalOperator();
			LogicalOperatorCtl.Visible = lValue;
			//Update the first logical operator image as well.
			if(mItems.Count > 0) ((UserControl)((UserControl)mItems[0]).Tag).Visible = lValue; 
		}
		
		private bool zzShowLogicalOperator() {
			bool lReturn = false;
			// A topmost group shows the operator only with two or more members (one member gives
			// false); a nested group always shows it.
			if(TopMostGroup) lReturn = mItems.Count > 1;
			else lReturn = true;
			return lReturn;
		}

		private void zzInitRowStyle() {
			// The table starts with two row styles but one row, so the first two adds reuse those
			// styles and switch them to AutoSize; after that a new style is appended for each row.
			if(tlp.RowStyles.Count < tlp.RowCount)
				tlp.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			else tlp.RowStyles[tlp.RowCount - 1].SizeType = SizeType.AutoSize;			
		}
		
		private FilterConnectorControl zzNewConnector() {
			FilterConnectorControl lConnector = new FilterConnectorControl();
			lConnector.Margin = new Padding(0, 16, 0, 0);
			// Hidden until zzAddMember computes whether connectors should show.
			lConnector.Visible = false;
			return lConnector;
		}

		private void zzInitNewTerm(UserControl ctl) {
			ctl.Visible = true;
			ctl.Margin = new Padding(0, 3, 3, 3);
			ctl.TabStop = true;
			// The count from before the add, so the tab order matches the member's row.
			ctl.TabIndex = mItems.Count;
			if(ctl.GetType() == typeof(FilterGroupControl)) 
				((FilterGroupControl)ctl).TopMostGroup = false;
		}
		
		private int zzNextTLPRow() {
			//Figure out if we need to expand the table.
			if(mItems.Count == 0) return 0;
			//Expand the big row on the left with work everytime the table is expanded.
			else {
				tlp.RowCount += 1;
				// Example: with two members, RowCount goes from 2 to 3, the operator spans all 3
				// rows and row 2 is returned.
				tlp.SetRowSpan(LogicalOperatorCtl, tlp.RowCount);
				return tlp.RowCount - 1;
			}
		}
		
		private void zzUpdateUI() {
			// Needs mFilterGroup to be set; it is called from the FilterGroup setter after a null
			// check and from MemberChanged.
			LogicalOperator = mFilterGroup.Operator;
		}
	}
}
