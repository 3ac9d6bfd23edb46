/*
 * Exercises the estimating plug-in and its Windows UI as loaded from the Plugins folder, against
 * the databases the shared fixture provides. One test drives the database selector through its
 * nested combo boxes. One reads the estimate catalog, WBS fields and job number through both a
 * dynamic view and the base-class view of the plug-in. One imports an estimate twice into a new
 * package and checks that the second import adds nothing. The last picks a company in the
 * ExternalUI dialog, using a timer that presses OK. xunit creates one fixture for the class, so
 * data one test makes is visible to the others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.WindowsClient;
using BrineTia.BuyOut.WindowsClient.CustomControls;
using Xunit;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// The Sage Estimating plug-in and its UI as the programs load them from Plugins/, against the
    /// Sage Estimating stand-in.
    /// </summary>
    public class SageEstimatingTests : IClassFixture<SageFixture>
    {
        /// <summary>
        /// These are the source keys of the two companies that the imported estimate names;
        /// Companies.Find looks them up by these keys.
        /// </summary>
        const string ValleyReadyMix = "5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51";
        const string SummitPumping = "A9E4D2C1-7B6F-4F38-8E5D-1C2B3A4D5E62";

        readonly SageFixture mFixture;

        public SageEstimatingTests(SageFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Loads the UI assembly by path from Plugins/WindowsClient under the base directory, so
        /// its types are reached through reflection rather than a reference.
        /// </summary>
        static Assembly LoadUI()
        {
            return Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "WindowsClient", "SageEstimatingUI.dll"));
        }

        /// <summary>
        /// Pumps the message loop every 20 ms until the condition holds or 30 seconds pass. It
        /// returns either way, so a timeout shows up as a failed assertion afterwards.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void SelectorOffersOnlySageEstimatingDatabases()
        {
            // The selector is the first type in the UI assembly that derives from
            // DatabaseSelectorBase; Activator creates it because the type is only known at run
            // time.
            Type selectorType = LoadUI().GetTypes().First(t => t.IsSubclassOf(typeof(DatabaseSelectorBase)));
            using (var form = new Form())
            {
                var selector = (DatabaseSelectorBase)Activator.CreateInstance(selectorType);
                form.Controls.Add(selector);
                form.Show();
                selector.Initialize("");

                // The user types the server and leaves the box, then picks one database in each list.
                Control Find(Control parent, string name) => parent.Controls.Find(name, true)[0];
                // Each named control wraps its ComboBox as its first child, so Controls[0] is the
                // real list; Find searches nested children.
                var lists = new[] { "ddlEstimates", "ddlAddressBook", "ddlStdItems" }.Select(n => (ComboBox)Find(selector, n).Controls[0]).ToArray();
                // The server control holds an inner control with the same name, so the name is
                // looked up twice to reach the ComboBox.
                var server = (ComboBox)Find(Find(selector, "txtServer"), "txtServer");
                server.Focus();
                server.Text = "localhost";
                // Moving focus to the first list makes the server box lose focus after its text is
                // set.
                lists[0].Focus();
                // The lists fill later, so the test waits until each of the three has at least one
                // item.
                WaitFor(() => lists.All(l => l.Items.Count > 0));

                Assert.Equal(new[] { "SageEstimates" }, lists[0].Items.Cast<string>());
                Assert.Equal(new[] { "SageAddressBook" }, lists[1].Items.Cast<string>());
                Assert.Equal(new[] { "SageStandardItems" }, lists[2].Items.Cast<string>());
                foreach (ComboBox list in lists) list.SelectedIndex = 0;
                // With one database chosen in each list, DatabaseName equals the fixture's
                // identifier.
                Assert.Equal(SageFixture.Identifier, selector.DatabaseName);
            }
        }

        [Fact]
        public void ListsEstimatesAndReadsWbsAndJobNumber()
        {
            // Through dynamic, the catalog calls bind at run time on the plug-in's actual type.
            dynamic sage = mFixture.Db.EstimatingSystem;

            dynamic all = sage.GetEstimateCatalog();
            // The catalog is a tree: its first branch is Commercial, and that branch's first
            // sub-branch, Offices, holds estimate 1001.
            dynamic offices = all.SubBranches[0].SubBranches[0];
            Assert.Equal("Commercial", (string)all.SubBranches[0].Name);
            Assert.Equal("Offices", (string)offices.Name);
            Assert.Equal(1001, (int)offices.Estimates[0].ID);
            Assert.Equal("Riverside Office Building", (string)offices.Estimates[0].Name);
            Assert.Equal(1001, (int)sage.GetEstimatesMRU()[0].ID);

            EstimatingPlugInBase est = mFixture.Db.EstimatingSystem;
            Assert.Equal(new[] { "Location", "Area", "Wbs Code 2" }, est.QueryWbsFields("1001").Select(f => f.Text));
            // Values are requested by the field's bracketed column expression, not by its caption.
            Assert.Equal(new[] { "North", "South" }, est.QueryWbsValues("1001", "[Item].[Wbs01]"));
            Assert.Equal(new[] { "Building A", "Building B" }, est.QueryWbsValues("1001", "[Item].[Location]"));
            Assert.Equal("26-104", est.QueryEstimateJobNumber("1001"));
        }

        [Fact]
        public void ImportsEstimateIntoPackageAndUpdatesOnSecondImport()
        {
            var db = mFixture.Db;
            // A random six-character suffix keeps the description unique, because the shared
            // database keeps packages made by other tests.
            var package = new BuyOutPackage { Description = "Riverside " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            db.BuyOutPackages.Create(package);

            // Labor left out; the Area WBS code becomes each item's extra.
            db.BuyOutPackages.ImportEstimate(package, "1001", "", false, true, true, true, true, "[Item].[Wbs01]", "");

            // Estimates are found by package and estimating id; the name and job number match what
            // the plug-in reported above.
            Estimate estimate = db.Estimates.Find(package.BuyOutPackageId, "1001");
            Assert.Equal("Riverside Office Building", estimate.Name);
            Assert.Equal("26-104", estimate.JobNumber);
            // Phase "1" has no parent and phase "2" hangs under it, so the import keeps the phase
            // hierarchy.
            EstimatePhase group = db.EstimatePhases.Find(estimate.EstimateId, "1");
            Assert.Null(group.ParentPhaseId);
            Assert.Equal(group.PhaseId, db.EstimatePhases.Find(estimate.EstimateId, "2").ParentPhaseId);

            Assert.Null(db.EstimateItems.Find(estimate.EstimateId, "1L"));
            EstimateItem concrete = db.EstimateItems.Find(estimate.EstimateId, "1M");
            // The Wbs01 value North becomes the job cost extra; 13200 over 110 CY is 120 per unit,
            // and for rebar below 1800 over 2 TON is 900.
            Assert.Equal((110.0, "CY", 13200.0, "North"), (concrete.Units, concrete.UnitOfMeasure, concrete.Amount, concrete.JobCostExtra));
            EstimateItem rebar = db.EstimateItems.Find(estimate.EstimateId, "2M");
            Assert.Equal((2.0, "TON", 1800.0), (rebar.Units, rebar.UnitOfMeasure, rebar.Amount));
            Assert.True(db.EstimateItems.Find(estimate.EstimateId, "3S").IsLumpSum);
            Assert.NotNull(db.EstimateItems.Find(estimate.EstimateId, "4E"));
            Assert.NotNull(db.EstimateItems.Find(estimate.EstimateId, "5O"));

            // Companies are found by their source key; addresses and contacts are found by their
            // own keys under the company.
            Company vendor = db.Companies.Find(SourceTypeEnum.Estimating, ValleyReadyMix);
            CompanyAddress shipping = db.CompanyAddresses.Find(SourceTypeEnum.Estimating, vendor.CompanyId, "11");
            // The company's shipping address id points at the imported address with key 11.
            Assert.Equal((vendor.ShippingAddressId, "400 Quarry Road", "Gate 2"), ((long?)shipping.AddressId, shipping.Address1, shipping.Address2));
            CompanyContact dana = db.CompanyContacts.Find(SourceTypeEnum.Estimating, vendor.CompanyId, "D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E01");
            // The contact becomes the company's primary contact and is tied to that same shipping
            // address.
            Assert.Equal((vendor.PrimaryContactId, (long?)shipping.AddressId), ((long?)dana.ContactId, dana.AddressId));
            Company sub = db.Companies.Find(SourceTypeEnum.Estimating, SummitPumping);
            Assert.Equal(concrete.CompanyId, vendor.CompanyId);
            Assert.Equal(sub.CompanyId, db.EstimateItems.Find(estimate.EstimateId, "3S").CompanyId);

            // Quote groups made for the items, and quotes for the vendors the estimate names.
            Func<List<long>> quotedVendors = () => db.QuoteGroups.Query(package.BuyOutPackageId)
                .SelectMany(g => db.Quotes.Query(g.QuoteGroupId)).Select(q => q.VendorCompanyId).OrderBy(v => v).ToList();
            // Several quotes can name one vendor, so Distinct reduces the list to vendors; both
            // sides are ordered so that they compare element by element.
            Assert.Equal(new[] { vendor.CompanyId, sub.CompanyId }.OrderBy(v => v), quotedVendors().Distinct());
            Assert.All(new[] { concrete, rebar }, i => Assert.NotNull(db.EstimateItems.Find(estimate.EstimateId, i.EstimatingId).QuoteGroupId));

            // These counts are taken before the second import, and the tuple compares all four at
            // once.
            var before = (db.Companies.Count(), db.EstimateItems.Count(), db.QuoteGroups.Count(), quotedVendors().Count);
            db.BuyOutPackages.ImportEstimate(package, "1001", "", false, true, true, true, true, "[Item].[Wbs01]", "");
            // Re-importing the same estimate adds no company, item, quote group or quote.
            Assert.Equal(before, (db.Companies.Count(), db.EstimateItems.Count(), db.QuoteGroups.Count(), quotedVendors().Count));
            // The item keeps its row id, so it was updated in place rather than replaced.
            Assert.Equal(concrete.ItemId, db.EstimateItems.Find(estimate.EstimateId, "1M").ItemId);
        }

        [Fact]
        public void SelectsCompanyThroughExternalUIAndImportsIt()
        {
            // The client's current database is the fixture's; ExternalUI loads the plug-in's UI itself.
            Program.BuyOutApp.CurrentDatabase = mFixture.Db;

            // The user picks Summit Concrete Pumping in the dialog and presses OK.
            List<string> listed = null;
            // The dialog is modal and blocks SelectCompany, so a WinForms timer on the same thread
            // polls for it every 200 ms and drives it.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "frmSelectCompany");
                // A tick can come before the dialog is shown; the timer keeps polling until the
                // form is visible, then stops so the handler acts once.
                if (dialog == null || !dialog.Visible) return;
                timer.Stop();
                var grid = (DataGridView)dialog.Controls.Find("dgvCompanies", true)[0];
                listed = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value.ToString()).ToList();
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["Name"].Value.ToString() == "Summit Concrete Pumping");
                grid.CurrentCell = row.Cells["Name"];
                row.Selected = true;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();

            string companyId = "";
            Company company = null;
            // This returns OK once the timer presses the accept button; companyId and company come
            // back through ref.
            Assert.Equal(DialogResult.OK, ExternalUI.SelectCompany(null, SourceTypeEnum.Estimating, true, ref companyId, ref company, CompanyQueryTypeEnum.Vendor));
            timer.Dispose();
            // The names captured from the grid are compared in order.
            Assert.Equal(new[] { "Riverbend Builders", "Summit Concrete Pumping", "Valley Ready Mix" }, listed);
            Assert.Equal(SummitPumping, companyId);

            // Selecting the company stored it in the database together with its address and
            // contact.
            Company stored = mFixture.Db.Companies.Find(SourceTypeEnum.Estimating, SummitPumping);
            Assert.Equal((company.CompanyId, "Summit Concrete Pumping", true), (stored.CompanyId, stored.Name, stored.IsVeteranBusiness));
            Assert.Equal("75 Industrial Way", mFixture.Db.CompanyAddresses.Find(SourceTypeEnum.Estimating, stored.CompanyId, "21").Address1);
            Assert.NotNull(mFixture.Db.CompanyContacts.Find(SourceTypeEnum.Estimating, stored.CompanyId, "D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E03"));
        }
    }
}
