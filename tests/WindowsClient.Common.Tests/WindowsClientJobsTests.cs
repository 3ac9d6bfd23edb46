/*
 * Drives shared Windows client parts through their real forms. These are the problem and
 * enhancement dialogs, whose mail goes through a fixture that records sent messages, plus the
 * filter term form, the custom grid columns and their editors, the server and database pickers,
 * and FormBase window placement. UI.Drive runs the call that opens dialogs and passes each form it
 * shows, in order, to the next handler. Several steps reach private members by reflection to act
 * as a key press or a calendar click would. The mail tests count messages first and read only
 * later ones, because the class shares one fixture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;
using BrineTia.Common.WindowsClient.CustomControls;
using BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls;
using BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl;
using Microsoft.Win32;
using Xunit;

namespace BrineTia.Common.WindowsClient.Tests
{
    public class WindowsClientJobsTests : IClassFixture<SendGridFixture>
    {
        private readonly SendGridFixture mSendGrid;

        public WindowsClientJobsTests(SendGridFixture sendGrid)
        {
            mSendGrid = sendGrid;
        }

        [Fact]
        public void ProblemReportIsMailedToSupportWithTodaysLog()
        {
            // Logging first ensures there is a current log for the report to attach.
            Logging.LogInformation("Before the problem report");
            // Messages are counted first, so Skip(sent) looks only at mail this test caused.
            int sent = mSendGrid.Messages().Count;
            var captions = new List<string>();
            // The first handler fills in and submits the report dialog; the second closes the next
            // form and records its caption.
            UI.Drive(() => Communication.SendProblemReport(null),
                f =>
                {
                    UI.Find<TextBox>(f, "txtContactName").Text = "Pat Tester";
                    UI.Find<TextBox>(f, "txtEmailAddress").Text = "pat@example.com";
                    UI.Find<TextBox>(f, "txtProblemDescription").Text = "Totals on the quote are wrong";
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                },
                f => { captions.Add(f.Text); f.Close(); });

            // Only one form followed OK: the confirmation captioned Problem Report.
            Assert.Equal(new[] { "Problem Report" }, captions);
            string mail = mSendGrid.Messages().Skip(sent).Single();
            Assert.Contains("From: Pat Tester <pat@example.com>", mail);
            Assert.Contains("To: Buyout Support <support@vendor.example>", mail);
            Assert.Contains("Totals on the quote are wrong", mail);
            // The attachment is named after the current log file.
            Assert.Contains($"filename=\"{Path.GetFileName(Logging.CurrentLogFileName())}\"", mail);
        }

        [Fact]
        public void EnhancementRequestNeedsAnEmailAddressAndIsMailedToDevelopment()
        {
            Logging.LogInformation("Before the enhancement request");
            int sent = mSendGrid.Messages().Count;
            var captions = new List<string>();
            // Handlers run in order: submit with an empty address, close the alert, fix the
            // address on the still-open dialog and submit, then close the confirmation.
            UI.Drive(() => Communication.SendEnhancementRequest(null),
                f =>
                {
                    UI.Find<TextBox>(f, "txtContactName").Text = "Pat Tester";
                    UI.Find<TextBox>(f, "txtEmailAddress").Text = "";
                    UI.Find<TextBox>(f, "txtEnhancementDescription").Text = "Sort quotes by due date";
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                },
                f => { captions.Add(f.Text); f.Close(); },
                f =>
                {
                    captions.Add(f.Text);
                    // Nothing has been mailed while the address was empty.
                    Assert.Empty(mSendGrid.Messages().Skip(sent));
                    UI.Find<TextBox>(f, "txtEmailAddress").Text = "pat@example.com";
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                },
                f => { captions.Add(f.Text); f.Close(); });

            // The refusal's alert, the dialog still open, then the confirmation.
            Assert.Equal(new[] { "Enhancement Request", "Enhancement Request", "Enhancement Request" }, captions);
            string mail = mSendGrid.Messages().Skip(sent).Single();
            Assert.Contains("To: Buyout Development <development@vendor.example>", mail);
            Assert.Contains("Sort quotes by due date", mail);
            Assert.Contains($"filename=\"{Path.GetFileName(Logging.CurrentLogFileName())}\"", mail);
        }

        [Fact]
        public void TermAddedThroughTheTermFormShowsInTheGroupAndTheXml()
        {
            // Amount is typed Double; Vendor keeps the default type, which the XML below writes as
            // String.
            var tables = new FilterTables();
            tables.Add("Quote").Columns.Add("Vendor");
            tables.Add("QuoteItem").Columns.Add("Amount", FilterColumnDataTypeEnum.Double);
            var set = new FilterSet { Tables = tables };
            // The group control is bound before the term is added, so the checks below show that
            // it follows later changes to Members.
            var groupControl = new FilterGroupControl { FilterGroup = set.RootGroup };
            var term = new FilterTerm();
            // The form fills the term it is given. The first column item, Like and the value
            // together give Quote.Vendor like 'Acme%'.
            UI.Drive(() => new frmFilterTerm().ShowDialog(null, tables, term),
                f =>
                {
                    UI.Find<ListView>(f, "lvColumn").Items[0].Selected = true;
                    UI.Find<RadioButton>(f, "rbLike").Checked = true;
                    UI.Find<GroupBox>(f, "grpValue").Controls["txtValue"].Text = "Acme%";
                    UI.Find<Button>(f, "cmdOK").PerformClick();
                });
            set.RootGroup.Members.Add(term);

            // Exactly one term control appears in the group's layout panel, and it is bound to the
            // same term object.
            var termControl = UI.Find<TableLayoutPanel>(groupControl, "tlp").Controls.OfType<FilterTermControl>().Single();
            Assert.Same(term, termControl.FilterTerm);
            Assert.Equal("Quote.Vendor like 'Acme%'", termControl.Text);
            // SaveToXML writes the operator, the table and column, and the value with its type.
            Assert.Contains("<Term operator=\"Like\"><Column table=\"Quote\" column=\"Vendor\" /><Value type=\"String\">Acme%</Value></Term>", set.SaveToXML().OuterXml);
        }

        [Fact]
        public void CustomGridCellsAreEditedAndReadBack()
        {
            var table = new DataTable();
            table.Columns.Add("Amount", typeof(double));
            table.Columns.Add("Due", typeof(DateTime));
            table.Columns.Add("Sent", typeof(DateTime));
            table.Columns.Add("Vendor", typeof(string));
            // Both dates start as DBNull, so the first edits begin from an empty cell.
            table.Rows.Add(1.5, DBNull.Value, DBNull.Value, "Acme");
            using (var form = new Form())
            {
                var grid = new DoubleBufferedDataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false };
                form.Controls.Add(grid);
                var style = new DataGridViewCellStyle();
                // Only Amount gets a display format, N2, which shows 1234.5 as 1,234.50 where the
                // group separator is a comma.
                grid.AddNumericColumn("Amount", "Amount", new DataGridViewCellStyle { Format = "N2" }, style, false);
                grid.AddDateColumn("Due", "Due", style, style, false);
                grid.AddDateTimeColumn("Sent", "Sent", style, style, false);
                grid.AddEllipsesBoxColumn("Vendor", "Vendor", style, style, false);
                grid.DataSource = table;
                form.Show();

                // Opening and closing the Sent editor without a change leaves the cell DBNull
                // rather than the picker's shown time.
                zzEdit(grid, 2, c => { });
                Assert.Equal(DBNull.Value, table.Rows[0]["Sent"]);
                zzEdit(grid, 0, c => c.Text = "1234.5");
                zzEdit(grid, 1, c => ((DateTimePicker)c).Value = new DateTime(2026, 3, 4));
                zzEdit(grid, 2, c => ((DateTimePicker)c).Value = new DateTime(2026, 3, 4, 15, 30, 0));
                zzEdit(grid, 3, c => c.Text = "Acme Supply");

                // Each edit reached the DataTable with its column's type: a double, a date only, a
                // date with time, and the text.
                Assert.Equal(new object[] { 1234.5, new DateTime(2026, 3, 4), new DateTime(2026, 3, 4, 15, 30, 0), "Acme Supply" }, table.Rows[0].ItemArray);
                Assert.Equal("1,234.50", grid[0, 0].FormattedValue);
                // OnKeyDown is protected, so reflection invokes it to act as a Delete key press;
                // Delete clears the date back to DBNull.
                zzEdit(grid, 1, c => c.GetType().GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new KeyEventArgs(Keys.Delete) }));
                Assert.Equal(DBNull.Value, table.Rows[0]["Due"]);
            }
        }

        [Fact]
        public void TheDayShownPickedInAnEmptyDateCellIsStoredAlsoAfterDelete()
        {
            var table = new DataTable();
            table.Columns.Add("Due", typeof(DateTime));
            table.Rows.Add(DBNull.Value);
            using (var form = new Form())
            {
                var grid = new DoubleBufferedDataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false };
                form.Controls.Add(grid);
                grid.AddDateColumn("Due", "Due", new DataGridViewCellStyle(), new DataGridViewCellStyle(), false);
                grid.DataSource = table;
                form.Show();

                // An empty cell's picker shows today, so picking the shown day stores today.
                zzEdit(grid, 0, zzPickShownDay);
                Assert.Equal(DateTime.Today, table.Rows[0]["Due"]);
                // After Delete the picker is empty again, and picking the shown day still stores
                // today.
                zzEdit(grid, 0, c =>
                {
                    c.GetType().GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new KeyEventArgs(Keys.Delete) });
                    zzPickShownDay(c);
                });
                Assert.Equal(DateTime.Today, table.Rows[0]["Due"]);
            }
        }

        /// <summary>
        /// Opens the picker's calendar and picks the day it shows, as a click on that day does (Mono's
        /// calendar then raises DateSelected, which closes it).
        /// </summary>
        private static void zzPickShownDay(Control picker)
        {
            // The picker keeps its calendar in the private field month_calendar, and the private
            // DropDownMonthCalendar opens it.
            var calendar = (MonthCalendar)typeof(DateTimePicker).GetField("month_calendar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(picker);
            typeof(DateTimePicker).GetMethod("DropDownMonthCalendar", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(picker, null);
            Application.DoEvents();
            // The range starts and ends on the calendar's current selection, which is the day it
            // shows.
            var day = new DateRangeEventArgs(calendar.SelectionStart, calendar.SelectionStart);
            typeof(MonthCalendar).GetMethod("OnDateSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(calendar, new object[] { day });
            Application.DoEvents();
        }

        /// <summary>
        /// Makes the given column of row 0 current, opens its editor, lets the action work on the
        /// editing control, and commits. The test fails here if BeginEdit or EndEdit returns false.
        /// </summary>
        private static void zzEdit(DataGridView grid, int column, Action<Control> type)
        {
            grid.CurrentCell = grid[column, 0];
            // BeginEdit(true) selects all the text, so setting Text replaces it.
            Assert.True(grid.BeginEdit(true));
            type(grid.EditingControl);
            Assert.True(grid.EndEdit());
        }

        [Fact]
        public void PickersListThisMachinesServerAndTheStandInsDatabases()
        {
            // This machine's default instance as SQL Server's setup registers it (Mono has no SQL
            // Browser discovery); the SQL Server stand-in answers on localhost.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
            using (var form = new Form())
            {
                // The value registered is true when the value was absent and this test adds it;
                // only then is the value removed afterwards, so an existing value is left alone.
                bool registered = key.GetValue("InstalledInstances") == null;
                if (registered)
                    key.SetValue("InstalledInstances", new[] { "MSSQLSERVER" }, RegistryValueKind.MultiString);
                try
                {
                    var servers = new ServerComboBox { Dock = DockStyle.Top };
                    var databases = new DatabaseComboBox { Dock = DockStyle.Top };
                    form.Controls.Add(databases);
                    form.Controls.Add(servers);
                    form.Show();
                    var serverList = UI.Find<ComboBox>(servers, "txtServer");
                    servers.RefreshList(false);
                    // The server list can fill after RefreshList returns, so the test waits for
                    // it; the machine name is matched ignoring case.
                    UI.WaitFor(() => serverList.Items.Count > 0);
                    Assert.Contains(Environment.MachineName, serverList.Items.Cast<object>().Select(i => i.ToString()), StringComparer.OrdinalIgnoreCase);

                    servers.Text = "localhost";
                    // Lists the databases on localhost with master as the one to select; the box
                    // ends up showing master.
                    databases.RefreshListAync(servers.Text, "master", null);
                    var databaseList = UI.Find<ComboBox>(databases, "ddlDatabase");
                    UI.WaitFor(() => databaseList.Items.Count > 0);
                    Assert.Contains("master", databaseList.Items.Cast<string>());
                    Assert.Equal("master", databases.Text);
                }
                finally
                {
                    // The value is removed only if this test added it.
                    if (registered)
                        key.DeleteValue("InstalledInstances");
                }
            }
        }

        [Fact]
        public void FormBaseRestoresSizeAndPlace()
        {
            // Manual start position keeps the system from placing the form itself, so the bounds
            // seen on the second form are the restored ones.
            var bounds = new Rectangle(130, 90, 420, 310);
            using (var first = new FormBase { Name = "frmPlaceTest", StartPosition = FormStartPosition.Manual })
            {
                first.Show();
                first.Bounds = bounds;
                first.Close();
            }
            // The second form has the same Name as the first, and it comes back with the bounds
            // the first one had when closed.
            using (var second = new FormBase { Name = "frmPlaceTest", StartPosition = FormStartPosition.Manual })
            {
                second.Show();
                Assert.Equal(bounds, second.Bounds);
            }
        }
    }
}
