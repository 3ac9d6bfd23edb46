using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.WindowsClient.Tests
{
    /// <summary>
    /// A new BuyOut database on the SQL Server stand-in (server "localhost") holding two packages,
    /// the first with an estimate item and a material quote group; dropped when the class is done.
    /// </summary>
    public class ClientFixture : IDisposable
    {
        public Database Db { get; }
        public BuyOutPackage Package { get; } = new BuyOutPackage { Description = "Main Street Clinic" };
        public BuyOutPackage OtherPackage { get; } = new BuyOutPackage { Description = "River Bridge" };
        public QuoteGroup Group { get; private set; }

        public ClientFixture()
        {
            Db = new Database(Program.BuyOutApp, "localhost", "ClientTest_" + Guid.NewGuid().ToString("N").Substring(0, 10), true);
            Db.CreateDatabase();
            Db.BuyOutPackages.Create(Package);
            Db.BuyOutPackages.Create(OtherPackage);
            var estimate = new Estimate { BuyOutPackageId = Package.BuyOutPackageId, Name = "Main estimate", JobNumber = "J-100" };
            Db.Estimates.Create(estimate);
            var phase = new EstimatePhase { EstimateId = estimate.EstimateId, PhaseCode = "03", Description = "Concrete" };
            Db.EstimatePhases.Create(phase);
            Db.EstimateItems.Create(new EstimateItem
            {
                EstimateId = estimate.EstimateId, PhaseId = phase.PhaseId, ItemNumber = "C-1", Description = "Ready mix",
                ItemType = EstimateItemTypeEnum.Material, Units = 10, UnitOfMeasure = "CY", UnitPrice = 120, Amount = 1200
            });
            Group = new QuoteGroup { BuyOutPackageId = Package.BuyOutPackageId, Description = "Concrete supply", ItemType = EstimateItemTypeEnum.Material };
            Db.QuoteGroups.Create(Group);
        }

        public void Dispose()
        {
            Db.CloseDatabase();
            Db.DropDatabase();
        }
    }

    /// <summary>
    /// Plays the user: runs code that shows forms while a WinForms timer hands each expected form
    /// (by name, or caption for message boxes), when it comes on top, to its step.
    /// </summary>
    static class UI
    {
        public static void Drive(Action show, params (string Form, Action<Form> Step)[] steps)
        {
            int next = 0;
            Form last = null;
            var timer = new System.Windows.Forms.Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null || top == last || next >= steps.Length || (top.Name != steps[next].Form && top.Text != steps[next].Form))
                    return;
                last = top;
                steps[next++].Step(top);
            };
            timer.Start();
            try { show(); }
            finally { timer.Dispose(); }
            if (next != steps.Length)
                throw new InvalidOperationException($"Only {next} of {steps.Length} forms came up.");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks later, from the message loop: a message box opened inside a timer tick would stop
        /// the timer under Mono.
        /// </summary>
        public static void Click(Control control)
        {
            control.BeginInvoke(new Action(() => { if (control is Button b) b.PerformClick(); else control.Select(); }));
        }

        /// <summary>
        /// The text of a message box (Mono's message box form).
        /// </summary>
        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        /// <summary>
        /// The pages a print preview has rendered (Mono's preview control keeps them in page_infos).
        /// </summary>
        public static int PreviewPages(PrintPreviewDialog preview)
        {
            var pages = (Array)typeof(PrintPreviewControl).GetField("page_infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preview.PrintPreviewControl);
            return pages == null ? 0 : pages.Length;
        }

        /// <summary>
        /// Runs the message loop until done() holds, for at most 20 s.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
