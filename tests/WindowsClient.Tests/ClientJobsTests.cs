using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.Reporting;
using BrineTia.BuyOut.WindowsClient.Common;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using Xunit;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    public class ClientJobsTests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture mFx;

        public ClientJobsTests(ClientFixture fx)
        {
            mFx = fx;
            Program.BuyOutApp.CurrentDatabase = fx.Db;
        }

        private static void Choose(ComboBox box, string caption)
        {
            box.SelectedItem = box.Items.Cast<object>().Single(i => i.ToString() == caption);
        }

        private static void Choose(ListBox box, string caption)
        {
            box.SelectedItem = box.Items.Cast<object>().Single(i => i.ToString() == caption);
        }

        private static void PickPackage(Form picker, string description)
        {
            Choose(UI.Find<ListBox>(picker, "lstPackages"), description);
            UI.Click(UI.Find<Button>(picker, "cmdOK"));
        }

        [Fact]
        public void StartsOnTheDatabaseNamedAndPicksAPackage()
        {
            string shown = null;
            UI.Drive(() => Program.Main(new[] { "localhost", mFx.Db.Name }),
                ("frmSelectBuyoutPackage", f => PickPackage(f, "River Bridge")),
                ("frmMain", f => { shown = UI.Find<Label>(f, "lblPackage").Text; f.Close(); }));
            Assert.Equal("Buyout Package: River Bridge", shown);
        }

        [Fact]
        public void AMissingDatabaseGivesAMessage()
        {
            string text = null;
            UI.Drive(() => Program.Main(new[] { "localhost", "NoSuchDatabase" }),
                ("Open Database", f => { text = UI.MessageText(f); f.Close(); }));
            Assert.Equal("Database NoSuchDatabase on localhost cannot be opened: Missing.", text);
        }
    }
}
