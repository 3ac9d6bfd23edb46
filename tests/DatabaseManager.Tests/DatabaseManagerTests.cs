/*
 * Drives the database manager window, frmMain, against SQL Server on localhost through the Manager
 * helpers. Each test makes its own database with a random DbmTest_ name and drops it in a finally
 * block. Manager.Run invokes one private click handler by reflection while a timer hands each
 * window that comes up, in order, to the next step lambda. It fails the test if a window appears
 * that no step expects, or if fewer windows appear than there are steps. Results are checked both
 * in the window's database list and directly on the server through Database.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using BrineTia.Common.SQLServer;
using Xunit;
using static BrineTia.BuyOut.DatabaseManager.Tests.Manager;

namespace BrineTia.BuyOut.DatabaseManager.Tests
{
    public class DatabaseManagerTests
    {
        [Fact]
        public void ListsTheDatabasesOfLocalhost()
        {
            string name = NewDatabase();
            try
            {
                // Row returns the list entry's name, status and version.
                using (var form = Open())
                    Assert.Equal(new[] { name, "Good", Database.CurrentVersion }, Row(form, name));
            }
            finally { Drop(name); }
        }

        [Fact]
        public void CreatesADatabaseAfterRefusingAnEmptyAndAnExistingName()
        {
            string existing = NewDatabase();
            // This name is only made up here; the form itself must create the database.
            string name = "DbmTest_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string[] alerts = new string[2];
            try
            {
                using (var form = Open())
                {
                    // Run skips a window that is the same as the last one it handed out. So when
                    // an alert closes and the create dialog is on top again, the dialog counts as
                    // a new window and gets the next step. Across the five steps, the same dialog
                    // receives a blank name, then an existing name, then the new name.
                    Run(form, "cmdCreate_Click",
                        f => { Find<TextBox>(f, "txtName").Text = " "; Find<Button>(f, "cmdOK").PerformClick(); },
                        f => { alerts[0] = Text(f); f.Close(); },
                        f => { Find<TextBox>(f, "txtName").Text = existing.ToUpper(); Find<Button>(f, "cmdOK").PerformClick(); },
                        f => { alerts[1] = Text(f); f.Close(); },
                        f => { Find<TextBox>(f, "txtName").Text = name; Find<Button>(f, "cmdOK").PerformClick(); });

                    Assert.Contains("Please enter a name for the new database.", alerts[0]);
                    // The refusal of the upper-cased name shows that the existence check ignores
                    // case.
                    Assert.Contains("A database named " + existing.ToUpper() + " already exists on localhost.", alerts[1]);
                    Assert.Equal(new[] { name, "Good", Database.CurrentVersion }, Row(form, name));
                    // The status is read from the server, independent of the window's list.
                    Assert.Equal(DatabaseStatusEnum.Good, new Database(null, ServerName, name).Status);
                }
            }
            finally { Drop(existing); Drop(name); }
        }

        [Fact]
        public void UpgradesADatabaseOfAnOlderVersion()
        {
            string name = NewDatabase();
            // Lowering the stored Version property below the current one is what makes the row
            // show "Upgrade Required".
            SQLHelper.SetDatabaseProperty(ServerName, name, "Version", "1.0.26");
            try
            {
                using (var form = Open())
                {
                    Assert.Equal(new[] { name, "Upgrade Required", "1.0.26" }, Row(form, name));
                    Select(form, name);
                    // With no steps given, any window raised during the upgrade fails the test.
                    Run(form, "cmdUpgrade_Click");

                    Assert.Equal(new[] { name, "Good", Database.CurrentVersion }, Row(form, name));
                    Assert.Equal(Database.CurrentVersion, SQLHelper.GetDatabaseProperty(ServerName, name, "Version"));
                }
            }
            finally { Drop(name); }
        }

        [Fact]
        public void AddsAndRemovesAUser()
        {
            string name = NewDatabase();
            try
            {
                using (var form = Open())
                {
                    Select(form, name);
                    var users = Find<ListBox>(form, "lstUsers");
                    Find<TextBox>(form, "txtUser").Text = @"BUYOUT\clerk";
                    Run(form, "cmdAddUser_Click");
                    Assert.Contains(@"BUYOUT\clerk", users.Items.Cast<string>());
                    // A differently cased duplicate must not add a second entry; the original
                    // casing stays.
                    Find<TextBox>(form, "txtUser").Text = @"BUYOUT\CLERK";
                    Run(form, "cmdAddUser_Click");
                    Assert.Equal(new[] { @"BUYOUT\clerk" }, users.Items.Cast<string>().Where(u => u.ToLower() == @"buyout\clerk"));

                    users.SelectedItem = @"BUYOUT\clerk";
                    Run(form, "cmdRemoveUser_Click");
                    Assert.DoesNotContain(@"BUYOUT\clerk", users.Items.Cast<string>());
                }
                // The removal is confirmed on the server itself, not only in the list box.
                var db = new Database(null, ServerName, name);
                bool cancel = false;
                db.OpenDatabase(ref cancel);
                Assert.DoesNotContain(@"BUYOUT\clerk", db.GetUserList());
                db.CloseDatabase();
            }
            finally { Drop(name); }
        }

        [Fact]
        public void ChoosesThePlugInsAndTheEstimatingDatabaseAndSaves()
        {
            string name = NewDatabase();
            string[] refused = new string[3];
            try
            {
                using (var form = Open())
                {
                    Select(form, name);
                    var estimating = Find<ComboBox>(form, "ddlEstimating");
                    var operations = Find<ComboBox>(form, "ddlOperations");
                    estimating.SelectedItem = estimating.Items.Cast<object>().Single(p => p.ToString() == "Sage Estimating");
                    // The estimating plug-in puts its database picker as the first control of this
                    // panel.
                    var selector = (DatabaseSelectorBase)Find<Panel>(form, "pnlEstimatingDatabase").Controls[0];
                    // The empty third part of the identifier makes the save refuse with "select
                    // the estimating database".
                    selector.DatabaseName = "localhost;Estimates;;StandardItems";
                    Run(form, "cmdSave_Click", f => { refused[0] = Text(f); f.Close(); });
                    // With a full identifier the estimating check passes, and the save now stops
                    // on the missing operations system.
                    selector.DatabaseName = "localhost;Estimates;AddressBook;StandardItems";
                    Run(form, "cmdSave_Click", f => { refused[1] = Text(f); f.Close(); });

                    operations.SelectedItem = operations.Items.Cast<object>().Single(p => p.ToString() == "Sage 100 Contractor");
                    // An operations plug-in chosen without its database is refused in turn.
                    Run(form, "cmdSave_Click", f => { refused[2] = Text(f); f.Close(); });
                    operations.SelectedItem = operations.Items.Cast<object>().Single(p => p.ToString() == "No Operations System");
                    // The save succeeds here, and the one window it raises is simply closed.
                    Run(form, "cmdSave_Click", f => f.Close());
                }

                Assert.Contains("Please select the estimating database.", refused[0]);
                Assert.Contains("Please select the type of operations system.", refused[1]);
                Assert.Contains("Please select the operations database.", refused[2]);
                // The settings are read through a new Database so that the values checked are the
                // stored ones.
                var saved = new Database(new BuyOutApplication(), ServerName, name).DatabaseSettings.Read();
                Assert.Equal("localhost;Estimates;AddressBook;StandardItems", saved.EstimatingDatabaseIdentifier);
                Assert.Equal("B0C21D3F-515A-4D27-9461-D2C03D2D0B98", saved.OperationsPlugInTypeID);
                Assert.Equal(new BuyOutApplication().EstimatingPlugIns.Single(p => p.Name == "Sage Estimating").TypeGUID, saved.EstimatingPlugInTypeID);
            }
            finally { Drop(name); }
        }

        [Fact]
        public void DropsADatabaseOnceConfirmed()
        {
            string name = NewDatabase();
            try
            {
                using (var form = Open())
                {
                    Select(form, name);
                    // Setting DialogResult closes the modal confirmation, and No must leave the
                    // database in the list.
                    Run(form, "cmdDrop_Click", f => f.DialogResult = DialogResult.No);
                    Assert.NotNull(Row(form, name));

                    Run(form, "cmdDrop_Click", f => f.DialogResult = DialogResult.Yes);
                    Assert.Null(Row(form, name));
                    // Drop skips a database whose status is Missing, so the finally block still
                    // works after this test has dropped it.
                    Assert.Equal(DatabaseStatusEnum.Missing, new Database(null, ServerName, name).Status);
                }
            }
            finally { Drop(name); }
        }
    }
}
