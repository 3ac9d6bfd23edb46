using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.Tests
{
    /// <summary>
    /// Plays the user: runs code that shows modal forms while a WinForms timer hands each form
    /// that comes on top, in turn, to the next step.
    /// </summary>
    static class UI
    {
        public static void Drive(Action show, params Action<Form>[] steps)
        {
            int next = 0;
            Form last = null;
            var deadline = DateTime.Now.AddSeconds(60);
            var timer = new System.Windows.Forms.Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                // A form no step expected stays open: close them all so the test fails, not hangs.
                if (DateTime.Now > deadline && top != null)
                {
                    next = -1;
                    top.Close();
                    return;
                }
                if (top == null || top == last || next >= steps.Length)
                    return;
                last = top;
                // Posted, so a modal form the step opens does not hold up this timer.
                var step = steps[next++];
                top.BeginInvoke(new Action(() => step(top)));
            };
            timer.Start();
            try { show(); }
            finally { timer.Dispose(); }
            if (next != steps.Length)
                throw new InvalidOperationException(next < 0 ? "The forms were still open after 60 s." : $"Only {next} of {steps.Length} forms came up.");
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Runs the message loop until done() holds (background work finishing), for at most 30 s.
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
