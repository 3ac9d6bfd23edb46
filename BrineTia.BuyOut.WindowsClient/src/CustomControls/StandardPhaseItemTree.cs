/*
 * Shows standard phases as a nested folder tree, with standard items as optional leaves under
 * their phase, and keeps that tree in step with the Database it is given. Setting the Database
 * property drops the old subscriptions, rebuilds the tree through Initialize, and then subscribes
 * to the phase and item collections' Created, Updated, Deleted and ConfirmingAction events. The
 * public add, edit and delete methods only open dialogs or call Delete on the collections; the
 * tree changes afterwards in the event handlers. Every node is a private TreeNode subclass that
 * holds its model object and rewrites its own text when that object raises Updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BrineTia.Common.WindowsClient;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Controllers;

namespace BrineTia.BuyOut.WindowsClient.CustomControls
{
    public class StandardPhaseItemTree : UserControl
    {
        /// <summary>
        /// Remembered from the last Initialize call so that rebuilds started by the Updated
        /// handlers keep the same choice about showing items.
        /// </summary>
        private bool mIncludeItems = false;
        /// <summary>
        /// Source of all tree data and change events; null leaves the tree empty and means no
        /// collection subscriptions are held.
        /// </summary>
        private Database mDb = null;
        private TreeView tvGroups;
        private ImageList imageList1;
        private IContainer components = null;

        public StandardPhaseItemTree()
        {
            InitializeComponent();
        }
        ~StandardPhaseItemTree()
        {
            // Detaches the handlers registered by zzSubscribeToEvents if a Database is still set
            // when the object is finalized.
            zzUnsubscribeFromEvents();
        }

        // initialize the tree with new data
        public void Initialize(bool includeItems = true, ModelBase selectedObject = null)
        {
            try
            {
                mIncludeItems = includeItems;
                // The tree is cleared before the Database check, so calling this with no Database
                // leaves the control empty.
                tvGroups.Nodes.Clear();
                if (mDb == null)
                    return;

                // use a recursive function to add PhaseCode and Item nodes
                zzInitTreePhaseNodes(null, tvGroups.Nodes, mIncludeItems);
                // One sort after the full build orders every level by node text, that is by phase
                // code or item number followed by the description.
                tvGroups.Sort();

                // Check to see if any specific node was asked to be selected
                if (selectedObject == null) return;

                PhaseItemTreeNode treeNode = null;
                // Only the exact types StandardPhase and StandardItem are looked up. When the id
                // is not found, for example an item while the tree was built without items, the
                // method returns with no selection.
                if (selectedObject.GetType() == typeof(StandardPhase))
                {
                    treeNode = zzFindPhaseNode(tvGroups.Nodes, ((StandardPhase)selectedObject).StandardPhaseId);
                    if (treeNode == null)
                        return;
                }
                else if (selectedObject.GetType() == typeof(StandardItem))
                {
                    treeNode = zzFindItemNode(tvGroups.Nodes, ((StandardItem)selectedObject).StandardItemId);
                    if (treeNode == null)
                        return;
                }

                // Selecting the node and then calling EnsureVisible expands its ancestors and
                // scrolls it into view.
                tvGroups.SelectedNode = treeNode;
                treeNode.EnsureVisible();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void zzInitTreePhaseNodes(long? standardPhaseId, TreeNodeCollection parentNodeCollection, bool includeItems)
        {
            // Builds the tree depth first: Query returns the phases for the given parent id (null
            // at the top level), each becomes a node, and its child phases are built before its
            // items are added. An exception is handled at the level where it occurs, so nodes
            // already added at that level remain.
            try
            {
                // get all phrase code folders that match the current criteria
                List<StandardPhase> phases = mDb.StandardPhases.Query(standardPhaseId);
                foreach (StandardPhase phase in phases)
                {
                    // add a node for each phase
                    PhaseTreeNode node = new PhaseTreeNode(phase);
                    parentNodeCollection.Add(node);

                    // get any phase subitems and add them as a child nodes (recursive call)
                    zzInitTreePhaseNodes(node.StandardPhaseId, node.Nodes, includeItems);

                    // add items as child nodes of the current node
                    if (includeItems)
                        zzInitTreeItemNodes(node);
                }
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void zzInitTreeItemNodes(PhaseItemTreeNode node)
        {
            // Only phase nodes are passed in here, so StandardPhaseId has a value; items are
            // fetched by that phase id and added as leaves.
            try
            {
                // get all items for a given StandardPhaseId
                List<StandardItem> items = mDb.StandardItems.Query(node.StandardPhaseId.Value);
                foreach (StandardItem item in items)
                {
                    // add a node for each item
                    ItemTreeNode leaf = new ItemTreeNode(item);
                    node.Nodes.Add(leaf);
                }
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }

        public Database Database
        {
            get { return mDb; }
            set
            {
                // Assigning the same instance returns at once, so setting it again neither
                // rebuilds the tree nor subscribes twice.
                if (mDb == value)
                    return;

                // remove any existing subscriptions
                if (mDb != null)
                    zzUnsubscribeFromEvents();

                // The old subscriptions are removed before the field changes because
                // zzUnsubscribeFromEvents reads mDb to reach the collections.
                mDb = value;

                // did we just clear out the Database?
                if (mDb == null)
                    return;

                // Called with its defaults, so every Database change resets mIncludeItems to true
                // and selects nothing.
                Initialize();
                
                // register to be notified of changes
                zzSubscribeToEvents();
            }
        }
        /// <summary>
        /// For a phase node this is the phase's own id; for an item node it is the id of the phase
        /// holding the item. This lets AddStandardItem add beside a selected item.
        /// </summary>
        public long? StandardPhaseId
        {
            get
            {
                if (tvGroups.SelectedNode == null)
                    return null;
                else if (tvGroups.SelectedNode.GetType() == typeof(PhaseTreeNode))
                    return ((PhaseTreeNode)tvGroups.SelectedNode).StandardPhaseId;
                else if (tvGroups.SelectedNode.GetType() == typeof(ItemTreeNode))
                    return ((ItemTreeNode)tvGroups.SelectedNode).StandardPhaseId;
                return null;
            }
        }
        /// <summary>
        /// Returns the model object behind the selection (a StandardPhase or StandardItem), not the
        /// TreeNode.
        /// </summary>
        public ModelBase SelectedNode
        {
            get
            {
                if (tvGroups.SelectedNode == null)
                    return null;
                else if (tvGroups.SelectedNode.GetType() == typeof(PhaseTreeNode))
                    return ((PhaseTreeNode)tvGroups.SelectedNode).StandardPhase;
                else if (tvGroups.SelectedNode.GetType() == typeof(ItemTreeNode))
                    return ((ItemTreeNode)tvGroups.SelectedNode).StandardItem;
                return null;
            }
        }

        /// <summary>
        /// Also hooks the host form's FormClosed so the handlers are detached when that form
        /// closes.
        /// </summary>
        private void zzSubscribeToEvents()
        {
            // no Database? no events
            if (mDb == null)
                return;

            // catch form closed
            this.ParentForm.FormClosed += ParentForm_FormClosed;

            // register for StandardPhase events
            mDb.StandardPhases.Created += StandardPhases_Created;
            mDb.StandardPhases.Updated += StandardPhases_Updated;
            mDb.StandardPhases.Deleted += StandardPhases_Deleted;
            // ConfirmingAction lets the collection ask the user, through this control, before it
            // carries out an action.
            mDb.StandardPhases.ConfirmingAction += StandardPhases_ConfirmingAction;

            // register for StandardItem events
            mDb.StandardItems.Created += StandardItems_Created;
            mDb.StandardItems.Updated += StandardItems_Updated;
            mDb.StandardItems.Deleted += StandardItems_Deleted;
            mDb.StandardItems.ConfirmingAction += StandardItems_ConfirmingAction;
        }
        /// <summary>
        /// Ties subscription lifetime to the host form, so the collections stop calling into a
        /// closed form's control.
        /// </summary>
        private void ParentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            zzUnsubscribeFromEvents();
        }
        private void zzUnsubscribeFromEvents()
        {
            // no Database? no events subscribed to
            if (mDb == null)
                return;

            // catch form closed
            if (this.ParentForm != null)
                this.ParentForm.FormClosed -= ParentForm_FormClosed;

            // unregister for StandardPhase events
            mDb.StandardPhases.Created -= StandardPhases_Created;
            mDb.StandardPhases.Updated -= StandardPhases_Updated;
            mDb.StandardPhases.Deleted -= StandardPhases_Deleted;
            mDb.StandardPhases.ConfirmingAction -= StandardPhases_ConfirmingAction;

            // unregister for StandardItem events
            mDb.StandardItems.Created -= StandardItems_Created;
            mDb.StandardItems.Updated -= StandardItems_Updated;
            mDb.StandardItems.Deleted -= StandardItems_Deleted;
            mDb.StandardItems.ConfirmingAction -= StandardItems_ConfirmingAction;
        }

        /// <summary>
        /// Ignores items whose phase node is not in the tree. Otherwise it adds the leaf, re-sorts
        /// the whole tree so the leaf takes its place in text order, and scrolls to it.
        /// </summary>
        private void StandardItems_Created(object sender, StandardItem e)
        {
            try
            {
                // find the parent node
                PhaseTreeNode phaseNode = zzFindPhaseNode(tvGroups.Nodes, e.StandardPhaseId);
                if (phaseNode == null)
                    return;

                // add a new item
                ItemTreeNode itemNode = new ItemTreeNode(e);
                phaseNode.Nodes.Add(itemNode);
                tvGroups.Sort();
                itemNode.EnsureVisible();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        /// <summary>
        /// Text changes are already handled by the node's own Updated subscription. This handler
        /// only rebuilds the whole tree, reselecting the item, when the two phase ids in the
        /// comparison differ.
        /// </summary>
        private void StandardItems_Updated(object sender, StandardItem e)
        {
            PhaseItemTreeNode phaseNode = zzFindPhaseNode(tvGroups.Nodes, e.StandardPhaseId);
            if (phaseNode == null)
                return;

            // if the parent has changed, re-initialize
            if (((phaseNode.Parent == null) ? null : ((PhaseTreeNode)phaseNode.Parent).StandardPhaseId) != e.StandardPhaseId)
                Initialize(mIncludeItems, e);
        }
        /// <summary>
        /// Only the matching leaf is removed; the tree is not rebuilt or re-sorted.
        /// </summary>
        private void StandardItems_Deleted(object sender, StandardItem e)
        {
            try
            {
                // find the node
                ItemTreeNode node = zzFindItemNode(tvGroups.Nodes, e.StandardItemId);
                if (node == null)
                    return;

                // remove this item
                node.Remove();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void StandardItems_ConfirmingAction(object sender, ConfirmModelActionArgs<StandardItem> e)
        {
            // Button2 makes No the default button, so pressing Enter declines; only an explicit
            // Yes sets Confirmed.
            e.Confirmed = (MessageBox.Show(this, e.UserPrompt, "Confirm", MessageBoxButtons.YesNo, 
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
        }

        private void StandardPhases_Created(object sender, StandardPhase e)
        {
            try
            {
                // find the parent folder, if it exists
                TreeNodeCollection nodes = tvGroups.Nodes;
                // A phase with a null ParentPhaseId, or whose parent node is not found, is added
                // at the root level.
                if (e.ParentPhaseId != null)
                {
                    PhaseTreeNode node = zzFindPhaseNode(tvGroups.Nodes, e.ParentPhaseId);
                    if (node != null)
                        nodes = node.Nodes;
                }

                // add a new item
                PhaseTreeNode newNode = new PhaseTreeNode(e);
                nodes.Add(newNode);
                tvGroups.Sort();
                newNode.EnsureVisible();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void StandardPhases_Updated(object sender, StandardPhase e)
        {
            // A root node has a null Parent, which compares equal to a null ParentPhaseId. If a
            // phase moves, for example from parent 5 to parent 7, the ids differ and the tree is
            // rebuilt with the moved phase selected.
            PhaseItemTreeNode node = zzFindPhaseNode(tvGroups.Nodes, e.StandardPhaseId);
            if (node == null)
                return;

            // if the parent has changed, re-initialize
            if ((((node.Parent == null) ? null : ((PhaseTreeNode)node.Parent).StandardPhaseId) != e.ParentPhaseId))
                Initialize(mIncludeItems, e);
        }
        private void StandardPhases_Deleted(object sender, StandardPhase e)
        {
            // Removing a phase node takes its child phases and items with it.
            try
            {
                // find the node
                PhaseTreeNode node = zzFindPhaseNode(tvGroups.Nodes, e.StandardPhaseId);
                if (node == null)
                    return;

                // remove this node
                node.Remove();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void StandardPhases_ConfirmingAction(object sender, ConfirmModelActionArgs<StandardPhase> e)
        {
            e.Confirmed = (MessageBox.Show(this, e.UserPrompt, "Confirm", MessageBoxButtons.YesNo,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes);
        }

        private void tvGroups_DoubleClick(object sender, EventArgs e)
        {
            // Raises the inner TreeView's double-click as this control's own DoubleClick, so a
            // host can subscribe on the user control.
            this.OnDoubleClick(new EventArgs());
        }
        /// <summary>
        /// Every node in tvGroups is a PhaseItemTreeNode, so the cast holds. Item nodes inherit the
        /// empty UpdateImage, so only phase folders change icon.
        /// </summary>
        private void tvGroups_AfterExpandCollapse(object sender, TreeViewEventArgs e)
        {
            ((PhaseItemTreeNode)e.Node).UpdateImage();
        }

        public void AddStandardPhase()
        {
            try
            {
                frmStandardPhaseCode frmPh = new frmStandardPhaseCode();
                // Passes the current StandardPhaseId, which is null when nothing is selected, as
                // the dialog's starting phase; the new phase appears later through
                // StandardPhases_Created.
                frmPh.ShowDialog(this, this.StandardPhaseId);
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        public void AddStandardItem()
        {
            try
            {
                // With no phase or item selected there is no phase to add to, so it does nothing.
                if (StandardPhaseId == null)
                    return;

                // show the new StandardItem form window
                frmStandardItem frmItem = new frmStandardItem();
                frmItem.ShowDialog(this, StandardPhaseId.Value);
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        public void EditItem()
        {
            // Sends the edit to the phase or item dialog based on the exact node type; any other
            // selection does nothing.
            try
            {
                // do we actually have a selected node
                if (tvGroups.SelectedNode == null)
                    return;

                // edit Phase Code form?
                if (tvGroups.SelectedNode.GetType() == typeof(PhaseTreeNode))
                    zzEditPhaseCode();
                // edit standard form?
                else if (tvGroups.SelectedNode.GetType() == typeof(ItemTreeNode))
                    zzEditStandardItem();
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        public void DeleteItem()
        {
            // Deletion goes through the collection; the node leaves the tree later, when the
            // Deleted event reaches the handlers above.
            try
            {
                // do we actually have a selected node
                if (tvGroups.SelectedNode == null)
                    return;

                // delete folder?
                if (tvGroups.SelectedNode.GetType() == typeof(PhaseTreeNode))
                    zzDeleteStandardPhase(((PhaseTreeNode)tvGroups.SelectedNode).StandardPhase);
                // delete standard item?
                else if (tvGroups.SelectedNode.GetType() == typeof(ItemTreeNode))
                    zzDeleteStandardItem(((ItemTreeNode)tvGroups.SelectedNode).StandardItem);
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }

        private void zzEditPhaseCode()
        {
            try
            {
                // show the phase code form window
                frmStandardPhaseCode frmPh = new frmStandardPhaseCode();
                // The dialog is owned by the host form here, whereas AddStandardPhase uses this
                // control as owner.
                frmPh.ShowDialog(this.ParentForm, ((PhaseTreeNode)tvGroups.SelectedNode).StandardPhase);
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void zzEditStandardItem()
        {
            try
            {
                // show the standard item form window
                frmStandardItem frmItem = new frmStandardItem();
                frmItem.ShowDialog(this.ParentForm, ((ItemTreeNode)tvGroups.SelectedNode).StandardItem);
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        
        private void zzDeleteStandardPhase(StandardPhase phaseToDelete)
        {
            try
            {
                // The collection's ConfirmingAction event may fire first and show the Yes/No
                // prompt from StandardPhases_ConfirmingAction.
                Database.StandardPhases.Delete(phaseToDelete, true);
            }
            catch (DataValidationException ex)
            {
                // thrown by standard PhaseCode delete if you attempt to delete a phase containing child objects
                Messaging.Alert(this.ParentForm, ex.Message, "Delete");
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }
        private void zzDeleteStandardItem(StandardItem itemToDelete)
        {
            try
            {
                // Mirrors zzDeleteStandardPhase: a validation failure becomes an alert on the host
                // form.
                Database.StandardItems.Delete(itemToDelete, true);
            }
            catch (DataValidationException ex)
            {
                Messaging.Alert(this.ParentForm, ex.Message, "Delete");
            }
            catch (Exception ex)
            {
                ex.HandleUnexpected(this);
            }
        }

        /// <summary>
        /// Searches depth first through phase nodes only; item nodes are never matched or descended
        /// into. It returns the first match in tree order, or null.
        /// </summary>
        private PhaseTreeNode zzFindPhaseNode(TreeNodeCollection nodes, long? standardPhaseId)
        {
            foreach (PhaseItemTreeNode node in nodes)
            {
                if (node.GetType() == typeof(PhaseTreeNode))
                {
                    if (((PhaseTreeNode)node).StandardPhase.StandardPhaseId == standardPhaseId)
                        return (PhaseTreeNode)node;
                    PhaseTreeNode foundNode = zzFindPhaseNode(node.Nodes, standardPhaseId);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }
        /// <summary>
        /// Checks item nodes at each level and descends into phase nodes, since items only sit
        /// under phases; returns the first match or null.
        /// </summary>
        private ItemTreeNode zzFindItemNode(TreeNodeCollection nodes, long? standardItemId)
        {
            foreach (PhaseItemTreeNode node in nodes)
            {
                if (node.GetType() == typeof(ItemTreeNode))
                {
                    if (((ItemTreeNode)node).StandardItem.StandardItemId == standardItemId)
                        return (ItemTreeNode)node;
                }
                if (node.GetType() == typeof(PhaseTreeNode))
                {
                    ItemTreeNode foundNode = zzFindItemNode(node.Nodes, standardItemId);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the ImageList, so it is released together with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The image keys FolderClosed, FolderOpen and Item set on images 0 to 2 must match the
        /// keys used by the node classes and by UpdateImage.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StandardPhaseItemTree));
            this.tvGroups = new TreeView();
            this.imageList1 = new ImageList(this.components);
            this.SuspendLayout();
            // 
            // tvGroups
            // 
            this.tvGroups.Dock = DockStyle.Fill;
            this.tvGroups.ImageKey = "FolderClosed";
            this.tvGroups.ImageList = this.imageList1;
            this.tvGroups.Location = new Point(0, 0);
            this.tvGroups.Name = "tvGroups";
            this.tvGroups.SelectedImageIndex = 0;
            this.tvGroups.Size = new Size(286, 411);
            this.tvGroups.TabIndex = 2;
            this.tvGroups.AfterCollapse += new TreeViewEventHandler(this.tvGroups_AfterExpandCollapse);
            this.tvGroups.AfterExpand += new TreeViewEventHandler(this.tvGroups_AfterExpandCollapse);
            this.tvGroups.DoubleClick += new EventHandler(this.tvGroups_DoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "FolderClosed");
            this.imageList1.Images.SetKeyName(1, "FolderOpen");
            this.imageList1.Images.SetKeyName(2, "Item");
            // 
            // StandardPhaseItemTree
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tvGroups);
            this.Name = "StandardPhaseItemTree";
            this.Size = new Size(286, 411);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Common base for every node in the tree. Its defaults of an empty Filter, null ParentId
        /// and null StandardPhaseId are overridden by the two concrete node types.
        /// </summary>
        private class PhaseItemTreeNode : TreeNode
        {
            public PhaseItemTreeNode(string text)
            {
                this.Text = text;
            }

            /// <summary>
            /// The subclasses return a condition string, for example
            /// [StandardPhase].[StandardPhaseId]=42 for a phase with id 42.
            /// </summary>
            public virtual string Filter { get { return ""; } }
            public virtual long? ParentId { get { return null; } }
            public virtual long? StandardPhaseId { get { return null; } }

            internal virtual void UpdateImage() { }
        }
        private class ItemTreeNode : PhaseItemTreeNode
        {
            private StandardItem mItem = null;
            /// <summary>
            /// The text is the item number and the description joined by " - ", for example "100 -
            /// Concrete".
            /// </summary>
            public ItemTreeNode(StandardItem item) : base(item.ItemNumber + " - " + item.Description)
            {
                mItem = item;
                // Subscribing to the model's Updated event lets the label follow edits without a
                // tree rebuild.
                mItem.Updated += MItem_Updated;

                ImageKey = "Item";
                SelectedImageKey = "Item";
            }
            
            private void MItem_Updated(object sender, EventArgs e)
            {
                Text = mItem.ItemNumber + " - " + mItem.Description;
            }

            /// <summary>
            /// For an item, ParentId and StandardPhaseId both give the phase that holds it.
            /// </summary>
            public override long? ParentId { get { return mItem.StandardPhaseId; } }
            public override long? StandardPhaseId { get { return mItem.StandardPhaseId; } }
            public override string Filter { get { return "[StandardItem].[StandardItemId]=" + mItem.StandardItemId.ToString(); } }
            public StandardItem StandardItem { get { return mItem; } }
        }
        private class PhaseTreeNode : PhaseItemTreeNode
        {
            private StandardPhase mPhase = null;
            /// <summary>
            /// The text is the phase code and the description joined by " - ".
            /// </summary>
            public PhaseTreeNode(StandardPhase phase) : base(phase.PhaseCode + " - " + phase.Description)
            {
                mPhase = phase;
                mPhase.Updated += MPhase_Updated;

                ImageKey = "FolderClosed";
                // Selected and unselected icons are kept the same so selection does not switch the
                // folder icon.
                SelectedImageKey = ImageKey;
            }
            private void MPhase_Updated(object sender, EventArgs e)
            {
                Text = mPhase.PhaseCode + " - " + mPhase.Description;
            }

            /// <summary>
            /// ParentId is the parent phase, null at the root, while StandardPhaseId is the phase's
            /// own id.
            /// </summary>
            public override long? ParentId { get { return mPhase.ParentPhaseId; } }
            public override long? StandardPhaseId { get { return mPhase.StandardPhaseId; } }
            public override string Filter { get { return "[StandardPhase].[StandardPhaseId]=" + mPhase.StandardPhaseId.ToString(); } }
            public StandardPhase StandardPhase { get { return mPhase; } }

            /// <summary>
            /// Called after expand or collapse: an expanded phase shows FolderOpen, a collapsed one
            /// FolderClosed, and the selected icon follows.
            /// </summary>
            internal override void UpdateImage()
            {
                ImageKey = (IsExpanded ? "FolderOpen" : "FolderClosed");
                SelectedImageKey = ImageKey;
            }
        }
    }
}
