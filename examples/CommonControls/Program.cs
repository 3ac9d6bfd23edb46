/*
 * Shows a single demo window built around a filter model. mFilter is built over the column
 * definitions in mTables and edited through ctlFilter. A click on a term or group makes it the
 * current selection, a double-click edits it, and the buttons add or remove members relative to
 * that selection. Most handlers then rewrite the filter's saved XML into the box under the filter.
 * Beside the filter are the server and database pickers, whose database list refreshes
 * asynchronously, and a grid of three sample quotes using the custom column types. Program.Main
 * runs the window and sends unhandled UI-thread exceptions to HandleUnexpected.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BrineTia.Common.Filters;
using BrineTia.Common.WindowsClient;
using BrineTia.Common.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl;

namespace BrineTia.Examples.CommonControls
{
    /// <summary>
    /// One form with the controls of BrineTia.Common.WindowsClient: the server and database pickers,
    /// the wait icon, the filter builder over two tables, a grid with the custom columns, and the
    /// problem-report and enhancement-request dialogs.
    /// </summary>
    public class frmCommonControls : FormBase
    {
        /// <summary>
        /// These are the tables and columns a filter term can pick from. They are separate from the
        /// grid's DataTable, which has a DueDate column that the filter does not know about.
        /// </summary>
        private readonly FilterTables mTables = new FilterTables();
        private readonly FilterSet mFilter = new FilterSet();
        /// <summary>
        /// Displays mFilter.RootGroup, which is assigned in the constructor, and raises the click
        /// events that drive selection and editing.
        /// </summary>
        private readonly FilterGroupControl ctlFilter = new FilterGroupControl();
        private readonly TextBox txtXml = new TextBox { Dock = DockStyle.Bottom, Height = 110, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly ServerComboBox ddlServer = new ServerComboBox { Location = new Point(70, 8), Width = 260 };
        private readonly DatabaseComboBox ddlDatabase = new DatabaseComboBox { Location = new Point(420, 10), Width = 200 };
        /// <summary>
        /// The member control last clicked, whose Selected flag is set. It is null until the first
        /// click and again after Remove.
        /// </summary>
        private IFilterMemberControl mSelected;

        public frmCommonControls()
        {
            Name = "frmCommonControls";
            Text = "BrineTia Common Controls";
            Size = new Size(1100, 620);

            var quote = mTables.Add("Quote");
            quote.Columns.Add("Vendor");
            quote.Columns.Add("Amount", FilterColumnDataTypeEnum.Double);
            quote.Columns.Add("DateSent", FilterColumnDataTypeEnum.Date);
            quote.Columns.Add("IsLumpSum", FilterColumnDataTypeEnum.Boolean);
            var item = mTables.Add("QuoteItem");
            item.Columns.Add("ItemNumber");
            item.Columns.Add("Units", FilterColumnDataTypeEnum.Double);
            // The filter is given its tables, and the control is bound to the root group that the
            // starting terms below are added to.
            mFilter.Tables = mTables;
            ctlFilter.FilterGroup = mFilter.RootGroup;
            // A filter to start from: Vendor like 'Acme%' and (Amount > 10000 or a lump sum).
            mFilter.RootGroup.Members.Add(new FilterTerm { Column = quote.Columns["Vendor"], Operator = FilterComparisonTypeEnum.Like, Value = "Acme%" });
            var either = new FilterGroup(FilterLogicalOperatorEnum.Or);
            mFilter.RootGroup.Members.Add(either);
            either.Members.Add(new FilterTerm { Column = quote.Columns["Amount"], Operator = FilterComparisonTypeEnum.GreaterThan, Value = 10000.0 });
            either.Members.Add(new FilterTerm { Column = quote.Columns["IsLumpSum"], Operator = FilterComparisonTypeEnum.EqualTo, Value = true });
            // A single click only selects; a double-click goes to zzEdit, which opens a term's
            // dialog or flips a group's operator.
            ctlFilter.ItemClick += (s, e) => zzSelect(e.MemberControl);
            ctlFilter.ItemDoubleClick += (s, e) => zzEdit(e.MemberControl);

            var top = new Panel { Dock = DockStyle.Top, Height = 40 };
            top.Controls.Add(new Label { Text = "Server", Location = new Point(12, 12), AutoSize = true });
            top.Controls.Add(ddlServer);
            top.Controls.Add(new Label { Text = "Database", Location = new Point(345, 12), AutoSize = true });
            top.Controls.Add(ddlDatabase);
            zzButton(top, "Report a Problem...", 640, () => Communication.SendProblemReport(this));
            zzButton(top, "Suggest an Enhancement...", 800, () => Communication.SendEnhancementRequest(this));
            top.Controls.Add(new WaitIcon { Name = "ctlWait", Location = new Point(1040, 4), Size = new Size(32, 32) });
            // This is set before the TextChanged handler is attached, so it starts no refresh; the
            // Shown handler loads the database list once the window is up.
            ddlServer.Text = "localhost";
            // Each edit of the server name starts a new asynchronous refresh, passing the current
            // database text, where the Shown handler passes an empty string.
            ddlServer.TextChanged += (s, e) => ddlDatabase.RefreshListAync(ddlServer.Text, ddlDatabase.Text, null);

            // The hint describes what zzEdit does with a double-click on each kind of member.
            var filterBox = new GroupBox { Text = "Filter (double-click a term to edit it, an AND/OR to switch it)", Dock = DockStyle.Left, Width = 480 };
            var buttons = new Panel { Dock = DockStyle.Top, Height = 34 };
            zzButton(buttons, "Add Term...", 4, zzAddTerm);
            zzButton(buttons, "Add Group", 134, () => zzTargetGroup().Members.Add(new FilterGroup(FilterLogicalOperatorEnum.Or)));
            zzButton(buttons, "Remove", 264, zzRemove);
            var scroll = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.Window };
            ctlFilter.Location = new Point(4, 4);
            scroll.Controls.Add(ctlFilter);
            // WinForms docks the last-added control first, so txtXml takes the bottom edge,
            // buttons the top edge, and scroll, added first, fills what is left.
            filterBox.Controls.Add(scroll);
            filterBox.Controls.Add(buttons);
            filterBox.Controls.Add(txtXml);

            var gridBox = new GroupBox { Text = "Quotes", Dock = DockStyle.Fill };
            gridBox.Controls.Add(zzGrid());

            // By the same docking order, top spans the window first, filterBox takes the left side
            // below it, and gridBox fills the remainder.
            Controls.Add(gridBox);
            Controls.Add(filterBox);
            Controls.Add(top);
            Shown += (s, e) => ddlDatabase.RefreshListAync(ddlServer.Text, "", null);
            zzShowXml();
        }

        /// <summary>
        /// Returns a grid over a three-row table with DBNull values in both date columns, so empty
        /// cells show next to filled ones. The first row's DateSent carries a time of 9:30, which
        /// the date-time column can show and the date column would not.
        /// </summary>
        private DoubleBufferedDataGridView zzGrid()
        {
            var table = new DataTable("Quote");
            table.Columns.Add("Vendor", typeof(string));
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("DueDate", typeof(DateTime));
            table.Columns.Add("DateSent", typeof(DateTime));
            table.Rows.Add("Acme Concrete", 12500.0, new DateTime(2026, 12, 18), new DateTime(2026, 12, 11, 9, 30, 0));
            table.Rows.Add("Brick and Block Supply", 8420.75, new DateTime(2026, 12, 21), DBNull.Value);
            table.Rows.Add("Steelworks Inc.", 30990.5, DBNull.Value, DBNull.Value);

            // With AutoGenerateColumns off, only the four columns added below appear.
            var grid = new DoubleBufferedDataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false };
            var header = new DataGridViewCellStyle { Font = new Font(Font, FontStyle.Bold) };
            var vendor = grid.AddEllipsesBoxColumn("Vendor", "Vendor (... to look up)", new DataGridViewCellStyle(), header, false, false, 190);
            // The lookup handler casts the sender to a Control and shows its text.
            vendor.ButtonClickHandler = (s, e) => Messaging.Alert(this, "Look up vendor: " + ((Control)s).Text, "Vendor");
            grid.AddNumericColumn("Amount", "Amount", new DataGridViewCellStyle { Format = "N2", Alignment = DataGridViewContentAlignment.MiddleRight }, header, false, false, 100);
            grid.AddDateColumn("DueDate", "Due", new DataGridViewCellStyle(), header, false, false, 100);
            grid.AddDateTimeColumn("DateSent", "Sent", new DataGridViewCellStyle(), header, false, false, 150);
            grid.DataSource = table;
            return grid;
        }

        /// <summary>
        /// Places an auto-sized button at x = left, 6 pixels from the top of parent, and runs click
        /// on each press.
        /// </summary>
        private static void zzButton(Control parent, string text, int left, Action click)
        {
            var button = new Button { Text = text, Location = new Point(left, 6), AutoSize = true };
            button.Click += (s, e) => click();
            parent.Controls.Add(button);
        }

        /// <summary>
        /// Clears the highlight on the previous member so only one member is shown selected at a
        /// time. member is expected to be non-null.
        /// </summary>
        private void zzSelect(IFilterMemberControl member)
        {
            if (mSelected != null)
                mSelected.Selected = false;
            mSelected = member;
            mSelected.Selected = true;
        }

        /// <summary>
        /// The selected group, the group of the selected term, or the root group.
        /// </summary>
        private FilterGroup zzTargetGroup()
        {
            // For example, if the Amount term inside the Or group is selected, new members go into
            // that Or group; with nothing selected they go into the root.
            if (mSelected is FilterGroupControl)
                return ((FilterGroupControl)mSelected).FilterGroup;
            if (mSelected?.ParentGroup != null)
                return mSelected.ParentGroup.FilterGroup;
            return mFilter.RootGroup;
        }

        private void zzAddTerm()
        {
            var term = new FilterTerm();
            // The term is added only when the dialog returns OK; the XML is redrawn either way.
            if (new frmFilterTerm().ShowDialog(this, mTables, term) == DialogResult.OK)
                zzTargetGroup().Members.Add(term);
            zzShowXml();
        }

        private void zzEdit(IFilterMemberControl member)
        {
            // The dialog edits the existing FilterTerm object in place rather than replacing it.
            if (member is FilterTermControl)
                new frmFilterTerm().ShowDialog(this, mTables, ((FilterTermControl)member).FilterTerm);
            else if (member is FilterGroupControl)
            {
                var group = ((FilterGroupControl)member).FilterGroup;
                group.Operator = group.Operator == FilterLogicalOperatorEnum.And ? FilterLogicalOperatorEnum.Or : FilterLogicalOperatorEnum.And;
            }
            zzShowXml();
        }

        private void zzRemove()
        {
            // The root group is never removed, and with nothing selected Remove does nothing.
            if (mSelected?.Member == null || mSelected.Member == mFilter.RootGroup)
                return;
            mSelected.Member.Remove();
            // The removed member's control no longer belongs to the filter, so the selection is
            // dropped.
            mSelected = null;
            zzShowXml();
        }

        private void zzShowXml()
        {
            // A line break is placed between adjacent tags so each element starts its own line;
            // for example, "<a><b/></a>" becomes three lines.
            txtXml.Text = mFilter.SaveToXML().OuterXml.Replace("><", ">\r\n<");
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.ThreadException += (s, e) => e.Exception.HandleUnexpected();
            Application.Run(new frmCommonControls());
        }
    }
}
