/*
 * Lets the user fill in a problem report or enhancement request in a modal form and submit it.
 * Each method gives a new request object to the form's ShowDialog, sends it only on OK, then shows
 * a confirmation alert. Exceptions go to Messaging.HandleUnexpected with the same parent window
 * instead of reaching the caller.
 */
using System;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
    /// <summary>
    /// UI for communication from the application's end user to
    /// the system provider.
    /// </summary>
    public static class Communication
    {
        public static void SendProblemReport(IWin32Window parent)
        {
            try
            {
                var request = new ProblemReport();
                var form = new frmProblemReport();
                // Any result other than OK, such as Cancel, returns without sending or confirming.
                if (form.ShowDialog(parent, request) != DialogResult.OK)
                    return;
                request.Send();
                Messaging.Alert(parent, "Your problem report has been submitted.", "Problem Report");
            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, parent);
            }
        }

        public static void SendEnhancementRequest(IWin32Window parent)
        {
            try
            {
                var request = new EnhancementRequest();
                var form = new frmEnhancementRequest();
                if (form.ShowDialog(parent, request) != DialogResult.OK)
                    return;
                // If sending throws, the confirmation alert is skipped and the catch block below
                // handles the error.
                request.Send();
                Messaging.Alert(parent, "Your suggested enhancement has been submitted.", "Enhancement Request");
            }
            catch (Exception ex)
            {
                Messaging.HandleUnexpected(ex, parent);
            }
        }
    }
}
