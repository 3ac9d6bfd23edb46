using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.WindowsClient.DatabaseManager;
using BrineTia.Common.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.DatabaseManager.Tests
{
    /// <summary>
    /// Plays the administrator on frmMain under Xvfb, against the SQL Server stand-in on
    /// "localhost": runs one of the window's handlers while a WinForms timer hands each window that
    /// comes up, in turn, to the next step. A window that no step expects is closed and fails the
    /// test with its text.
    /// </summary>
    static class Manager
    {
        public const string ServerName = "localhost";

        static Manager()
        {
            // As Program.Main does before the window opens: plug-in UIs find their plug-ins.
            var resolve = typeof(frmMain).Assembly.GetType("BrineTia.BuyOut.WindowsClient.DatabaseManager.Program")
                .GetMethod("CurrentDomain_AssemblyResolve", BindingFlags.Static | BindingFlags.NonPublic);
            AppDomain.CurrentDomain.AssemblyResolve += (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), resolve);
        }

        /// <summary>
        /// The window with "localhost" typed as the server.
        /// </summary>
        public static frmMain Open()
        {
            var form = new frmMain();
            form.Show();
            Find<ServerComboBox>(form, "txtServer").Text = ServerName;
            Run(form, "txtServer_TextChanged");
            return form;
        }

        public static void Run(frmMain form, string handler, params Action<Form>[] steps)
        {
            int next = 0;
            Form last = null;
            var unexpected = new List<string>();
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != form);
                if (top == null || top == last) return;
                last = top;
                // Played after the tick, so a window the step opens gets ticks of its own.
                if (next < steps.Length) { var step = steps[next++]; top.BeginInvoke((Action)(() => step(top))); return; }
                unexpected.Add(top.Text + ": " + Text(top));
                top.Close();
            };
            timer.Start();
            try { form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty }); }
            finally { timer.Dispose(); }
            if (unexpected.Count > 0) throw new InvalidOperationException(string.Join("; ", unexpected));
            if (next != steps.Length) throw new InvalidOperationException($"Only {next} of {steps.Length} windows came up.");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return parent.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>
        /// The database's row: name, status, version; null when it is not listed.
        /// </summary>
        public static string[] Row(frmMain form, string name)
        {
            var item = Find<ListView>(form, "lvwDatabases").Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == name);
            return item?.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        public static void Select(frmMain form, string name)
        {
            Find<ListView>(form, "lvwDatabases").Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
        }

        /// <summary>
        /// The text of a message box (Mono keeps it in a field) or of a form's controls.
        /// </summary>
        public static string Text(Form box)
        {
            return string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box))
                .Concat(box.Controls.Cast<Control>().Select(c => c.Text)));
        }

        /// <summary>
        /// A BuyOut database made through the Core, as another administrator would have.
        /// </summary>
        public static string NewDatabase()
        {
            string name = "DbmTest_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var db = new Database(null, ServerName, name, true);
            db.CreateDatabase();
            db.CloseDatabase();
            return name;
        }

        public static void Drop(string name)
        {
            var db = new Database(null, ServerName, name);
            if (db.Status != DatabaseStatusEnum.Missing) db.DropDatabase();
        }
    }
}
