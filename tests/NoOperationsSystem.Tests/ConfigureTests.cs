/*
 * Exercises the NoOperationsSystem configuration dialog as a user would. The UI assembly is loaded
 * from beside the plug-in, EditConfiguration runs on its own STA thread, and a WinForms timer
 * plays scripted steps against the windows that are open. A step returns false until its window
 * appears, so the steps run strictly in order. After OK the saved settings XML is checked, and a
 * Cancel run must leave both the stored and the in-memory settings unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.PlugIns.WindowsClient;
using Xunit;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    public class ConfigureTests : IClassFixture<NoOpsFixture>
    {
        private readonly NoOpsFixture mFixture;

        public ConfigureTests(NoOpsFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void TheDialogRefusesAMissingFolderSavesOnOkAndLeavesAllOnCancel()
        {
            OperationsPlugInBaseUI ui = zzLoadUI();
            string missing = Path.Combine(mFixture.Folder, "missing");
            bool alerted = false;

            // The first OK is clicked with a folder that does not exist, the 'Output Folder' alert
            // is checked and closed, and then the folder is corrected and OK clicked again.
            DialogResult ok = zzRunDialog(ui, new List<Func<bool>>
            {
                () => zzEdit("frmConfigure", f =>
                {
                    zzControl<CheckBox>(f, "cbSystemIds").Checked = true;
                    zzControl<Control>(f, "txtOutputFolder").Text = missing;
                    dynamic po = zzControl<UserControl>(f, "ctlPurchaseOrderOptions");
                    // dynamic reaches the options control's own properties, which UserControl does
                    // not declare; NextNumber is given as a long.
                    po.AssignedByPurchasing = false; po.Prefix = "PO-"; po.Digits = 3; po.NextNumber = 7L;
                    zzClick(f, "cmdOK");
                }),
                () => zzEdit("Output Folder", f => { alerted = zzShows(f, "Invalid output folder."); f.Close(); }),
                () => zzEdit("frmConfigure", f =>
                {
                    zzControl<Control>(f, "txtOutputFolder").Text = mFixture.Folder;
                    zzClick(f, "cmdOK");
                }),
            });

            Assert.True(alerted);
            Assert.Equal(DialogResult.OK, ok);
            string saved = mFixture.SavedOperationsSettings();
            Assert.Contains("<OutputFolder>" + mFixture.Folder + "</OutputFolder>", saved);
            // The steps never set AutoCommit or CombineItems, yet both are saved as True.
            Assert.Contains("<PurchaseOrderOptions><AutoCommit>True</AutoCommit><CombineItems>True</CombineItems><Prefix>PO-</Prefix><DigitsInSequence>3</DigitsInSequence><AssignedByDestination>False</AssignedByDestination><NextNumber>7</NextNumber></PurchaseOrderOptions>", saved);

            DialogResult cancel = zzRunDialog(ui, new List<Func<bool>>
            {
                () => zzEdit("frmConfigure", f =>
                {
                    // A different folder is typed in and then cancelled.
                    zzControl<Control>(f, "txtOutputFolder").Text = Path.GetTempPath();
                    zzClick(f, "cmdCancel");
                }),
            });

            Assert.Equal(DialogResult.Cancel, cancel);
            Assert.Equal(saved, mFixture.SavedOperationsSettings());
            // Comparing the in-memory XML as well shows that Cancel leaves no edits in the live
            // settings.
            Assert.Equal(saved, mFixture.Db.OperationsSystem.Settings.OuterXml);
        }

        /// <summary>
        /// As the client's ExternalUI does: the first UI class in WindowsClient/&lt;plug-in&gt;UI.dll.
        /// </summary>
        private OperationsPlugInBaseUI zzLoadUI()
        {
            // The UI assembly is found from the plug-in's own path: for Plugins/X.dll it is
            // Plugins/WindowsClient/XUI.dll.
            string plugIn = mFixture.Db.OperationsPlugIn.Assembly;
            string file = Path.Combine(Path.GetDirectoryName(plugIn), "WindowsClient", Path.GetFileNameWithoutExtension(plugIn) + "UI.dll");
            // First throws if no type in the assembly derives from OperationsPlugInBaseUI.
            Type type = Assembly.LoadFile(file).GetTypes().First(t => t.IsSubclassOf(typeof(OperationsPlugInBaseUI)));
            OperationsPlugInBaseUI ui = (OperationsPlugInBaseUI)Activator.CreateInstance(type);
            ui.OperationsSystem = mFixture.Db.OperationsSystem;
            return ui;
        }

        /// <summary>
        /// Runs EditConfiguration on a UI thread; a timer plays the steps, each one once its window
        /// is open, like a user would.
        /// </summary>
        private static DialogResult zzRunDialog(OperationsPlugInBaseUI ui, List<Func<bool>> steps)
        {
            DialogResult result = DialogResult.None;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A WinForms timer fires on this thread's message loop, which the modal dialog
                // keeps pumping, so the steps run while EditConfiguration blocks.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                int ticks = 0;
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        // A step that returns true is removed, and one that returns false is tried
                        // again on the next 200 ms tick.
                        if (steps.Count > 0 && steps[0]()) steps.RemoveAt(0);
                    }
                    catch (Exception ex) { error = error ?? ex; steps.Clear(); }
                    // After 100 ticks, about 20 s, every open form is closed on each tick, so
                    // EditConfiguration returns and the test fails instead of hanging.
                    if (++ticks > 100) foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
                };
                timer.Start();
                try { result = ui.EditConfiguration(null); }
                catch (Exception ex) { error = ex; }
                timer.Stop();
            });
            // Windows Forms dialogs need a thread in a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // An error from the UI thread is rethrown on the test thread, and a step left over
            // means its window never appeared.
            if (error != null) throw error;
            Assert.Empty(steps);
            return result;
        }

        /// <summary>
        /// Acts on the open window named (or captioned) so, the last one opened; false while there
        /// is none.
        /// </summary>
        private static bool zzEdit(string name, Action<Form> action)
        {
            // The last visible match is taken, so a dialog opened on top of an earlier window with
            // the same name is the one acted on.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && (f.Name == name || f.Text == name));
            if (form == null) return false;
            action(form);
            return true;
        }

        private static T zzControl<T>(Form form, string name) where T : Control
        {
            // The search covers nested controls, and Single throws if the name is missing or
            // matches more than one control.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks after the timer's step returns, so a dialog the click opens does not stop the
        /// timer.
        /// </summary>
        private static void zzClick(Form form, string name)
        {
            form.BeginInvoke((Action)(() => zzControl<Button>(form, name).PerformClick()));
        }

        /// <summary>
        /// Only private string fields and the form's direct child controls are checked, not
        /// controls nested inside them.
        /// </summary>
        private static bool zzShows(Form box, string message)
        {
            // Mono's message box keeps its text in a field; a label holds it elsewhere.
            return box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Any(f => f.FieldType == typeof(string) && (string)f.GetValue(box) == message)
                || box.Controls.Cast<Control>().Any(c => c.Text == message);
        }
    }
}
