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
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null || top == handled || done == steps.Length) return;
                    handled = top;
                    steps[done++](top);
                };
                timer.Start();
                show();
            }
            if (done != steps.Length) throw new InvalidOperationException(done + " of " + steps.Length + " forms came up.");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
