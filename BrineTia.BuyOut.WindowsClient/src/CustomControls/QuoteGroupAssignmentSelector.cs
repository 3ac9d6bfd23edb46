/*
 * Edits an ordered, comma-separated list of grouping keys as a row of drop-down pickers, one key
 * per picker, normally followed by a blank picker that is used to add another level. Values either
 * rebuilds the row from a key list or reads the keys back. The selection handler grows the row
 * when the last picker gets a key, and cuts off every picker after one that is set back to blank.
 * All pickers sit on an inner panel inside a clipping container panel, so moving the inner panel's
 * Left scrolls the row, and the scroll buttons appear only when the row is wider than the room it
 * has. mDropLists holds the pickers in left-to-right order with ddlLevel1 first, is shared by
 * every method, and must stay in step with the inner panel's controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    public partial class QuoteGroupAssignmentSelector : UserControl
    {
        #region Constructors and Initialization

        /// <summary>
        /// The designer-created ddlLevel1 becomes the first and permanent entry of mDropLists;
        /// every removal starts at index 1 or later.
        /// </summary>
        public QuoteGroupAssignmentSelector()
        {
            InitializeComponent();
            zzInitDropList(ddlLevel1);
            mDropLists.Add(ddlLevel1);
            mLeftMostDropList = ddlLevel1;
        }

        #endregion

        #region Properties
        public string Values
        {
            get
            {
                if (this.DesignMode)
                    return "";

                List<string> values = new List<string>();
                foreach (ComboBox comboBox in mDropLists)
                {
                    // Pickers with no selection or on the blank entry are skipped. Keys are joined in
                    // picker order.
                    if (comboBox.SelectedIndex > 0)
                        values.Add(((DropListItem)comboBox.SelectedItem).Key);
                }
                // For pickers set to Vendor, Location and the trailing blank, this yields
                // "Vendor,Location".
                return string.Join(",",values);

            }
            set
            {
                if (this.DesignMode)
                    return;

                // Extra pickers are detached and removed from the panel before the list is
                // replaced.
                if (mDropLists.Count > 1)
                    zzRemoveDropDowns(1);

                mDropLists = new List<ComboBox>();
                // Refilling ddlLevel1 clears its selection, so it starts unselected before the new
                // keys are applied.
                zzInitDropList(ddlLevel1);
                mDropLists.Add(ddlLevel1);
                mLeftMostDropList = ddlLevel1;

                // While this is set, the selection handler returns at once, so the programmatic
                // selections below do not add or remove pickers themselves.
                mInitializing = true;
                zzRemoveDropDowns(1);

                // An empty string leaves only ddlLevel1, unselected, with no trailing blank
                // picker.
                if(value != "")
                {
                    List<string> values = value.Split(',').ToList();

                    if (values.Count > 0)
                    {
                        zzSelectItem(ddlLevel1, values[0]);
                        ddlLevel1.Visible = true;

                        ComboBox comboBox = ddlLevel1;
                        if (values.Count > 1)
                        {
                            for (int i = 1; i < values.Count; i++)
                            {
                                // Each further key gets its own picker, chained to the right of
                                // the previous one. A key not in the item list lands on the blank
                                // entry, so "Vendor,Bogus,Location" gives Vendor, blank and
                                // Location, and Values then reads back "Vendor,Location".
                                comboBox = zzAddDropDown(comboBox, values[i]);
                                mDropLists.Add(comboBox);
                            }
                        }

                        // The trailing blank picker is the one the user selects from to add a
                        // level.
                        mDropLists.Add(zzAddDropDown(comboBox));
                    }

                    zzResizeViewPort();
                }

                mInitializing = false;
            }
        }

        #endregion

        #region Private Methods

        private void zzInitDropList(ComboBox dropList)
        {
            dropList.Items.Clear();
            // The blank entry must stay at index 0, because Values skips index 0 and the selection
            // handler treats index 0 as clearing a level.
            dropList.Items.Add(new DropListItem { Key = "", Caption = "" });
            dropList.Items.Add(new DropListItem { Key = "BomClass", Caption = "Bill of Materials Class" });
            dropList.Items.Add(new DropListItem { Key = "BomDescription", Caption = "Bill of Materials Description" });
            dropList.Items.Add(new DropListItem { Key = "ModelName", Caption = "Model Name" });
            dropList.Items.Add(new DropListItem { Key = "AssemblyName", Caption = "Assembly Name" });
            dropList.Items.Add(new DropListItem { Key = "Location", Caption = "Location" });
            dropList.Items.Add(new DropListItem { Key = "Vendor", Caption = "Vendor" });
            dropList.Items.Add(new DropListItem { Key = "GroupPhaseCode", Caption = "Group Phase Code" });
            dropList.Items.Add(new DropListItem { Key = "PhaseCode", Caption = "Phase Code" });

            // These Wbs1 to Wbs40 entries bring each picker to 49 items.
            for (int i = 1; i <= 40; i++)
                dropList.Items.Add(new DropListItem { Key = "Wbs" + i.ToString(), Caption = "Wbs Code " + i.ToString() });
        }

        private void ddlLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mInitializing)
                return;

            ComboBox changedDropDown = (ComboBox)sender;
            zzResizeDropList(changedDropDown);
            // index is the list position of the first picker to the right of the changed one.
            int index = mDropLists.IndexOf(changedDropDown) + 1;

            // The changed picker's width may have changed, so every later picker is shifted to
            // keep a 3-pixel gap, and the inner panel is widened to the new end.
            int left = changedDropDown.Right + 3;
            for (int i = index; i < mDropLists.Count; i++)
            {
                mDropLists[i].Left = left;
                left = mDropLists[i].Right + 3; ;
            }

            pnlInterior.Width = left;

            // Choosing a key on the last picker appends a new blank one. Setting an earlier picker
            // to blank removes all pickers after it, so no keys are kept behind an empty level.
            if (changedDropDown == mDropLists.Last())
            {
                if(changedDropDown.SelectedIndex != 0)
                    mDropLists.Add(zzAddDropDown(changedDropDown));
            }
            else
            {
                if(changedDropDown.SelectedIndex == 0)
                {
                    zzRemoveDropDowns(index);
                    pnlInterior.Width = changedDropDown.Right;
                }
            }

            zzResizeViewPort();
        }

        private void zzResizeDropList(ComboBox dropList)
        {
            // A Label's PreferredWidth measures the shown caption, and 20 pixels are added: a
            // caption measuring 130 gives a width of 150. A blank picker falls back to 100.
            Label label = new Label();
            label.Text = dropList.Text;
            dropList.Width = dropList.Text == "" ? 100 : label.PreferredWidth + 20;
            dropList.DropDownWidth = 175;
        }

        private ComboBox zzAddDropDown(ComboBox relativeTo, string defaultValue = "")
        {
            ComboBox newDropList = new System.Windows.Forms.ComboBox();
            newDropList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            newDropList.FormattingEnabled = true;
            newDropList.Location = new System.Drawing.Point(relativeTo.Right + 3, relativeTo.Top);
            // The number in the name counts on the caller appending the returned picker to
            // mDropLists; this method does not add it.
            newDropList.Name = "ddlLevel" + (mDropLists.Count + 1).ToString();
            newDropList.Size = new System.Drawing.Size(100, 21);
            newDropList.TabIndex = 0;
            newDropList.DropDownWidth = 175;
            newDropList.SelectedIndexChanged += new System.EventHandler(this.ddlLevel_SelectedIndexChanged);
            newDropList.Enter += new System.EventHandler(this.ddlLevel_Enter);
            pnlInterior.Controls.Add(newDropList);
            // The inner panel is widened so the new picker is not clipped.
            pnlInterior.Width = newDropList.Right;
            zzInitDropList(newDropList);

            if (defaultValue != "")
                zzSelectItem(newDropList, defaultValue);

            zzEnsureVisible(newDropList);
            return newDropList;
        }

        private void zzSelectItem(ComboBox dropList, string key)
        {
            foreach(DropListItem item in dropList.Items)
            {
                if(item.Key == key)
                {
                    dropList.SelectedItem = item;
                    break;
                }
            }

            // When no item has the key, nothing is selected, so the blank entry is chosen instead.
            if (dropList.SelectedItem == null)
                dropList.SelectedIndex = 0;

            zzResizeDropList(dropList);
        }

        private void zzRemoveDropDowns(int startAt)
        {
            // startAt must be at least 1, because the final width is taken from the picker just
            // before it. Removal runs from the end so the indexes stay valid while items are
            // removed.
            if (startAt > mDropLists.Count - 1)
                return;

            for (int i = mDropLists.Count -1; i >= startAt; i--)
            {
                mDropLists[i].SelectedIndexChanged -= ddlLevel_SelectedIndexChanged;
                mDropLists[i].Enter -= ddlLevel_Enter;
                pnlInterior.Controls.Remove(mDropLists[i]);
                mDropLists.RemoveAt(i);
            }

            pnlInterior.Width = mDropLists[startAt - 1].Right;
        }

        private void zzResizeViewPort()
        {
            // With the control 814 wide and the 46-pixel button panel, the buttons appear once the
            // inner panel is wider than 768. The container then shrinks to 814 - 46 - 3 = 765.
            pnlButtons.Visible = pnlInterior.Width > (pnlContainer.Width - pnlButtons.Width);

            if(pnlButtons.Visible)
            {
                pnlContainer.Width = this.Width - pnlButtons.Width - 3;
                zzEnableButtons();
            }
            else
            {
                // When everything fits, scrolling is reset so the row starts at the left edge
                // again.
                pnlContainer.Width = this.Width;
                pnlInterior.Left = 0;
                mLeftMostDropList = mDropLists[0];
            }
        }

        private void QuoteGroupAssignmentSelector_Resize(object sender, EventArgs e)
        {
            // Autoscaling resizes the control inside InitializeComponent, before the first picker is listed.
            if (mDropLists.Count == 0) return;
            zzResizeViewPort();
        }

        private void cmdScrollLeft_Click(object sender, EventArgs e)
        {
            zzScrollLeft();
        }

        private void cmdScrollRight_Click(object sender, EventArgs e)
        {
            zzScrollRight();
        }

        private void zzScrollLeft()
        {
            if (pnlInterior.Left == 0)
                return;

            // The row moves in 15-pixel steps and is clamped at 0: from a Left of -20, one click
            // gives -5 and the next gives 0.
            pnlInterior.Left = Math.Min(0, pnlInterior.Left + 15);
            zzEnableButtons();
        }

        private void zzScrollRight()
        {
            // Scrolling stops once the last picker's right edge is inside the container.
            if (mDropLists.Last().Right + pnlInterior.Left <= pnlContainer.Width)
                return;

            pnlInterior.Left -= 15;
            zzEnableButtons();
        }

        private void zzEnableButtons()
        {
            // Left scrolling is enabled only while the row is scrolled, and right scrolling only
            // while the last picker still reaches past the visible width.
            cmdScrollLeft.Enabled = pnlInterior.Left < 0;
            cmdScrollRight.Enabled = mDropLists.Last().Right + pnlInterior.Left > pnlContainer.Width;
        }

        private void zzEnsureVisible(ComboBox dropList)
        {
            // With a 765-wide container, a picker whose Right is 900 and an inner Left of 0, Left
            // becomes -135 so the picker's right edge meets the container's. A picker whose left
            // edge is hidden is shifted so that edge sits at 0.
            if (dropList.Right + pnlInterior.Left > pnlContainer.Width)
                pnlInterior.Left = pnlContainer.Width - dropList.Right;
            else if(dropList.Left + pnlInterior.Left < 0)
                pnlInterior.Left = -dropList.Left;

            zzEnableButtons();
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// The order of this list is the order Values joins and the order that layout and scroll
        /// limits rely on.
        /// </summary>
        List<ComboBox> mDropLists = new List<ComboBox>();
        ComboBox mLeftMostDropList;
        bool mInitializing = false;

        #endregion

        #region Private Classes

        /// <summary>
        /// ToString returns Caption, so the pickers display captions while Values uses Key.
        /// </summary>
        private class DropListItem
        {
            public string Key { get; set; }

            public string Caption { get; set; }

            public override string ToString()
            {
                return this.Caption;
            }
        }

        #endregion

        /// <summary>
        /// Focusing a partly hidden picker scrolls it fully into view.
        /// </summary>
        private void ddlLevel_Enter(object sender, EventArgs e)
        {
            zzEnsureVisible((ComboBox)sender);
        }
    }
}
