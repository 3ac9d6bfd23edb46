using System;
using System.Linq;
using System.Windows.Forms;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    /// <summary>
    /// Plays the user on modal forms: while show runs, each new form that comes up on top is
    /// handed to the next step, in turn.
    /// </summary>
    static class UI
    {
        public static void Drive(Action show, params Action<Form>[] steps)
        {
            int done = 0;
            Form handled = null;
            Exception failed = null;
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (failed != null && top != null) top.Close();
                    if (top == null || top == handled || done == steps.Length || failed != null) return;
                    handled = top;
                    // A step that fails closes the forms, so that the test fails rather than waits.
                    try { steps[done++](top); }
                    catch (Exception x) { failed = x; top.Close(); }
                };
                timer.Start();
                show();
            }
            if (failed != null) throw new InvalidOperationException("Step " + done + " failed on its form.", failed);
            if (done != steps.Length) throw new InvalidOperationException(done + " of " + steps.Length + " forms came up.");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
