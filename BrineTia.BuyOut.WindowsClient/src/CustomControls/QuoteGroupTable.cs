/*
 * Shows the quote groups of one package and one estimate item type in a grid, with a collapsible
 * property pane for the group on the current row. Setting Package subscribes to the database's
 * quote-group Created, Updated and Deleted events and loads the list, and setting ItemType reloads
 * it. The database events then keep the bound list up to date without a full requery. Edits from
 * the grid or the pane are saved through the database, and a failed save reloads the group. Menu
 * actions are raised as events for the host to act on, and listeners read the QuoteGroup property
 * to learn which row is meant.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using BrineTia.Common.Diagnostics;
using BrineTia.Common.WindowsClient;
using BrineTia.Common.WindowsClient.CustomControls;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.WindowsClient.Common;

#endregion

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    public partial class QuoteGroupTable : UserControl
    {
        /// <summary>
        /// The database event handlers and zzRefreshList read this package's id, so it must be set
        /// before they run.
        /// </summary>
        BuyOutPackage mPackage;

        #region Constructors

        public QuoteGroupTable()
        {
            // The grid is created in InitializeComponent, so that must run before columns are
            // added to it.
            InitializeComponent();
            zzInitColumns();
        }

        ~QuoteGroupTable()
        {
            zzUnsubscribeEvents();
        }

        void zzInitColumns()
        {
            // AutoGenerateColumns is turned off when the list is bound, so only the columns added
            // here are ever shown.
            this.quoteGroupGrid.AddColumn(
                "Description",
                "Name",
                CellStyles.TextInput,
                CellStyles.HeaderStandard,
                false,
                true,
                200);
            this.quoteGroupGrid.AddDateTimeColumn(
                "DueDateTime",
                "Due Date",
                CellStyles.TextInput,
                CellStyles.HeaderStandard,
                false,
                false,
                130);
            this.quoteGroupGrid.AddColumn(
                "SentCount",
                "Requests Sent",
                CellStyles.Numeric0DecimalCenterReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                80);
            this.quoteGroupGrid.AddColumn(
                "ReceivedCount",
                "Quotes Received",
                CellStyles.Numeric0DecimalCenterReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                80);
            this.quoteGroupGrid.AddColumn(
                "Status",
                "Status",
                CellStyles.TextReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                80);
            this.quoteGroupGrid.AddColumn(
                "VendorName",
                "Vendor",
                CellStyles.TextReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                200);
            this.quoteGroupGrid.AddColumn(
                "EstimateAmount",
                "Estimate",
                CellStyles.Numeric2DecimalReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                100);
            this.quoteGroupGrid.AddColumn(
                "BidAmount",
                "Selected Quote Amount",
                CellStyles.Numeric2DecimalReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                100);
            this.quoteGroupGrid.AddColumn(
                "Variance",
                "Variance",
                CellStyles.Numeric2DecimalReadOnly,
                CellStyles.HeaderStandard,
                true,
                false,
                100);
        }

        void zzSubscribeEvents()
        {
            // Hooking FormClosed lets the control drop its database subscriptions when its form
            // closes. ParentForm must be non-null when a package is assigned.
            ParentForm.FormClosed += new FormClosedEventHandler(ParentForm_FormClosed);
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Created += QuoteGroups_Created;
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Updated += QuoteGroups_Updated;
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Deleted += QuoteGroups_Deleted;
        }

        void ParentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            zzUnsubscribeEvents();
        }

        void zzUnsubscribeEvents()
        {
            if (ParentForm != null)
                ParentForm.FormClosed -= ParentForm_FormClosed;
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Created -= QuoteGroups_Created;
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Updated -= QuoteGroups_Updated;
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Deleted -= QuoteGroups_Deleted;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after a full reload, after the current row moves to a different row, and after
        /// the current group is deleted.
        /// </summary>
        public event EventHandler QuoteGroupChanged;

        private void zzOnQuoteGroupChanged()
        {
            // The handler list is copied first, so a listener that unsubscribes between the null
            // check and the call can't leave it null. A listener's exception is logged and never
            // reaches the grid or menu code that raised the event.
            EventHandler e = QuoteGroupChanged;
            try
            {
                if (e != null)
                    e(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "QuoteGroupChanged", e);
            }
        }

        /// <summary>
        /// The control does not create the group itself; it only tells the host that the menu item
        /// was clicked.
        /// </summary>
        public event EventHandler NewQuoteGroupClicked;

        private void zzOnNewQuoteGroupClicked()
        {
            EventHandler e = NewQuoteGroupClicked;
            try
            {
                if (e != null)
                    e(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "NewQuoteGroupClicked", e);
            }
        }

        public event EventHandler DeleteQuoteGroupClicked;

        private void zzOnDeleteQuoteGroupClicked()
        {
            EventHandler e = DeleteQuoteGroupClicked;
            try
            {
                if (e != null)
                    e(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "DeleteQuoteGroupClicked", e);
            }
        }

        /// <summary>
        /// Listeners read QuoteGroup for the group whose vendors are to be asked for quotes.
        /// </summary>
        public event EventHandler SendRequestsForQuotesClicked;

        private void zzOnSendRequestsForQuotesClicked()
        {
            EventHandler e = SendRequestsForQuotesClicked;
            try
            {
                if (e != null)
                    e(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logging.LogEventException(ex, "SendRequestsForQuotesClicked", e);
            }
        }

        #endregion

        #region Data Members

        /// <summary>
        /// The setter returns early when a value equals this one, so the first assignment only
        /// reloads if it differs from this starting value.
        /// </summary>
        EstimateItemTypeEnum mItemType = (EstimateItemTypeEnum)0xFF;

        // Used to determine if the current row has changed.
        long mCurrentRow = -1;

        #endregion

        #region Properties

        public EstimateItemTypeEnum ItemType
        {
            get
            {
                return mItemType;
            }
            set
            {
                if (mItemType == value)
                    return;

                // Reapplies the stored show/hide preference each time the item type changes.
                // Package must already be set, because zzRefreshList reads mPackage.
                this.zzShowHideDetails(UserPreferences.ShowQuoteGroupDetails);
                this.lblTitle.Text = value.ToString() + " Quote Groups";
                mItemType = value;
                zzRefreshList();
            }
        }

        public BuyOutPackage Package
        {
            get
            {
                return mPackage;
            }
            set
            {
                // Dropping the old subscriptions first keeps a second package assignment from
                // hooking each handler twice, which would run every handler twice per database
                // event.
                if (mPackage != null)
                    zzUnsubscribeEvents();
                mPackage = value;
                if (mPackage == null)
                    return;
                zzSubscribeEvents();
                zzRefreshList();
            }
        }

        /// <summary>
        /// Updates the list of quote groups whenever one is created for this package.
        /// </summary>
        private void QuoteGroups_Created(object sender, QuoteGroup e)
        {
            // Only groups of this package and item type are added. The new group is appended
            // through the binding source, so the grid shows it without a requery.
            if (e.BuyOutPackageId != mPackage.BuyOutPackageId)
                return;
            if (e.ItemType != mItemType)
                return;
            BindingSource bindingSource = (BindingSource)quoteGroupGrid.DataSource;
            bindingSource.Add(e);
        }

        private void QuoteGroups_Deleted(object sender, QuoteGroup model)
        {
            BindingSource bindingSource = (BindingSource)quoteGroupGrid.DataSource;
            // The match is by id, not by reference. Returning right after Remove keeps the loop
            // from going on over a changed list.
            foreach (QuoteGroup listModel in bindingSource)
            {
                if (listModel.QuoteGroupId == model.QuoteGroupId)
                {
                    bindingSource.Remove(listModel);
                    // The pane and listeners follow the row now current, or none.
                    mCurrentRow = quoteGroupGrid.CurrentRow == null ? -1 : quoteGroupGrid.CurrentRow.Index;
                    zzRefreshPropertyGrid();
                    zzOnQuoteGroupChanged();
                    return;
                }
            }
        }

        private void QuoteGroups_Updated(object sender, QuoteGroup e)
        {
            // The item type is not checked here, but zzRefreshRow returns when the id is not in
            // the bound list.
            if (e.BuyOutPackageId != mPackage.BuyOutPackageId)
                return;
            zzRefreshRow(e.QuoteGroupId);
        }

        /// <summary>
        /// Updates the quote group list
        /// </summary>
        void zzRefreshList()
        {
            try
            {
                // Setting this to -1 makes the next CellEnter count as a row change even on row 0,
                // so the pane and listeners catch up with the new list.
                mCurrentRow = -1;
                List<QuoteGroup> quoteGroups =
                    Program.BuyOutApp.CurrentDatabase.QuoteGroups.FullQuery(mPackage.BuyOutPackageId, mItemType);
                BindingSource bindingSource = new BindingSource();
                bindingSource.DataSource = quoteGroups;
                // Each reload binds a new BindingSource over a fresh query result, which drops the
                // old rows and the current position.
                this.quoteGroupGrid.AutoGenerateColumns = false;
                this.quoteGroupGrid.AutoSize = false;
                this.quoteGroupGrid.DataSource = bindingSource;
                this.quoteGroupGrid.Refresh();
                zzRefreshPropertyGrid();
                zzOnQuoteGroupChanged();
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown to the caller.
                throw Logging.LogException(ex);
            }
        }

        public QuoteGroup QuoteGroup
        {
            get
            {
                // Returns null when the grid has no current row, for example when the list is
                // empty.
                if (this.quoteGroupGrid.CurrentRow == null)
                    return null;
                return (QuoteGroup)this.quoteGroupGrid.CurrentRow.DataBoundItem;
            }
        }

        #endregion

        #region Events

        private void cmdHide_Click(object sender, EventArgs e)
        {
            zzShowHideDetails(false);
        }

        private void cmdShow_Click(object sender, EventArgs e)
        {
            zzShowHideDetails(true);
        }

        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Attempt to update the quote group.
            if (zzUpdateQuoteGroup() == false)
                zzReRead();
        }

        private void quoteGroupGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (zzUpdateQuoteGroup() == false)
                zzReRead();
        }

        void zzReRead()
        {
            // The group is read back into the same bound object. RefreshEdit then redraws the
            // current cell from it, and the pane is rebuilt from the reloaded values.
            Program.BuyOutApp.CurrentDatabase.QuoteGroups.Read(QuoteGroup);

            this.quoteGroupGrid.RefreshEdit();
            zzRefreshPropertyGrid();
        }

        private void quoteGroupGrid_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // CellEnter fires on every cell move. For example, going from row 2 column 0 to row 2
            // column 3 returns here, while going on to row 3 refreshes the pane and raises
            // QuoteGroupChanged once.
            if (e.RowIndex == mCurrentRow)
                return;
            mCurrentRow = e.RowIndex;
            zzRefreshPropertyGrid();
            zzOnQuoteGroupChanged();
        }

        /// <summary>
        /// Handling DataError at all stops the grid's default error dialog, and this handler does
        /// nothing more.
        /// </summary>
        private void quoteGroupGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void quoteGroupGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // Only clicks on a cell or a row header open the menu. Column headers and empty grid
            // space fall to the default case and show nothing.
            DataGridView.HitTestInfo info = quoteGroupGrid.HitTest(e.X, e.Y);

            switch (info.Type)
            {
                case DataGridViewHitTestType.Cell:
                    // Making the clicked cell current fires CellEnter, so QuoteGroup, the pane and
                    // the menu actions all refer to the clicked row.
                    quoteGroupGrid.CurrentCell = quoteGroupGrid.Rows[info.RowIndex].Cells[info.ColumnIndex];
                    quoteGroupGrid.Rows[info.RowIndex].Cells[info.ColumnIndex].ContextMenuStrip = this.contextMenu;
                    break;
                case DataGridViewHitTestType.RowHeader:
                    // A row-header click has no column, so the first cell of that row becomes
                    // current.
                    quoteGroupGrid.CurrentCell = quoteGroupGrid.Rows[info.RowIndex].Cells[0];
                    quoteGroupGrid.Rows[info.RowIndex].HeaderCell.ContextMenuStrip = this.contextMenu;
                    break;
                default:
                    return;
            }

            BindingSource bindingSource = (BindingSource)quoteGroupGrid.DataSource;
            // The menu's Tag holds the bound group of the clicked row, looked up by the same index
            // in the binding source.
            contextMenu.Tag = bindingSource[info.RowIndex];
            contextMenu.Show(quoteGroupGrid, e.X, e.Y);
        }

        private void cmNewQuoteGroup_Click(object sender, EventArgs e)
        {
            zzOnNewQuoteGroupClicked();
        }

        private void cmDeleteQuoteGroup_Click(object sender, EventArgs e)
        {
            // A right-click on the current cell starts its edit under Mono; it ends before its row goes.
            quoteGroupGrid.EndEdit();
            zzOnDeleteQuoteGroupClicked();
        }

        private void cmShowHideDetails_Click(object sender, EventArgs e)
        {
            // cmdShow is visible only while the details are hidden, so passing its visibility
            // flips the pane's state.
            zzShowHideDetails(cmdShow.Visible);
        }

        private void cmSendRFQs_Click(object sender, EventArgs e)
        {
            zzOnSendRequestsForQuotesClicked();
        }

        #endregion

        private void QuoteGroupTable_KeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F5 reloads the list. F5 held with Alt, Ctrl or Shift is ignored.
            if (e.KeyCode == Keys.F5
            && e.Alt == false
            && e.Control == false
            && e.Shift == false)
                zzRefreshList();
        }

        #region Private Methods

        private bool zzUpdateQuoteGroup()
        {
            try
            {
                // The current row's group is saved. A false result tells callers to reload the
                // group from the database.
                Program.BuyOutApp.CurrentDatabase.QuoteGroups.Update(QuoteGroup, true);
                return true;
            }
            catch (DataValidationException ex)
            {
                // The validation message and the name of the failing property are shown to the
                // user, not thrown.
                Messaging.Alert(ParentForm, ex.Message, ex.PropertyName);
                return false;
            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, ParentForm);
                return false;
            }
        }

        void zzRefreshPropertyGrid()
        {
            if (QuoteGroup != null)
            {
                this.propertyGrid.SelectedObject = new QuoteGroupUIWrapper(QuoteGroup);
                this.propertyGrid.Enabled = true;
            }
            else
            {
                // With no current row, a blank group keeps the pane laid out, and disabling the
                // pane keeps that blank group from being edited.
                this.propertyGrid.SelectedObject = new QuoteGroupUIWrapper(new QuoteGroup());
                this.propertyGrid.Enabled = false;
            }
        }

        void zzShowHideDetails(bool show)
        {
            if (show)
                this.splitContainer1.Panel2.Show();
            else
                this.splitContainer1.Panel2.Hide();
            // Collapsing Panel2 gives its width to the grid panel. Exactly one of the two buttons
            // is left visible, which cmShowHideDetails_Click relies on.
            this.splitContainer1.Panel2Collapsed = !show;
            this.cmdHide.Visible = show;
            this.cmdShow.Visible = !show;
            this.cmShowHideDetails.Text = (show) ? "Hide Details" : "Show Details";
            // The choice is saved as a preference and reapplied the next time ItemType changes.
            UserPreferences.ShowQuoteGroupDetails = show;
        }

        private void quoteGroupGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            zzUpdateQuoteGroup();
        }

        BindingSource zzBindingSource()
        {
            return (BindingSource)quoteGroupGrid.DataSource;
        }

        // Targeted update of single quote group in case the package or other row has changed.
        private void zzRefreshRow(long quoteGroupId)
        {
            try
            {
                // The bound list's current item is checked first, and the list is only scanned
                // when that item has a different id.
                QuoteGroup model = (QuoteGroup)zzBindingSource().Current;
                if (model == null || model.QuoteGroupId != quoteGroupId)
                    model = zzFindQuoteGroup(quoteGroupId);
                if (model == null)
                    return;

                // FullRead reloads the same instance that the list holds. ResetItem at its index
                // then makes the grid redraw that one row.
                Program.BuyOutApp.CurrentDatabase.QuoteGroups.FullRead(model);
                zzBindingSource().ResetItem(zzBindingSource().IndexOf(model));
                // The pane always shows the current row, so it is rebuilt even when another row
                // was the one updated.
                zzRefreshPropertyGrid();
            }
            catch (Exception ex)
            {
                throw Logging.LogException(ex, "quoteGroupId", quoteGroupId);
            }
        }

        QuoteGroup zzFindQuoteGroup(long quoteGroupId)
        {
            // A linear scan by id that returns the first match, or null if no bound group has that
            // id.
            foreach (QuoteGroup qg in zzBindingSource())
            {
                if (qg.QuoteGroupId == quoteGroupId)
                    return qg;
            }

            return null;
        }

        #endregion
    }
}
