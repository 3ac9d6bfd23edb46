using System;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// Message boxes shown to the user.
	/// </summary>
	public static class Messaging
	{
		/// <summary>
		/// Shows an information box with an OK button, owned by owner when one is given.
		/// </summary>
		public static void Alert(IWin32Window owner, string message, string caption)
		{
			if (owner == null)
				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Writes the exception to the log, then tells the user in an error box.
		/// </summary>
		public static void HandleUnexpected(this Exception ex, IWin32Window owner = null)
		{
			Logging.LogException(ex);
			string message = "An unexpected error occurred:\r\n\r\n" + ex.Message + "\r\n\r\nThe details have been written to the log file " + Logging.CurrentLogFileName() + ".";
			if (owner == null)
				MessageBox.Show(message, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				MessageBox.Show(owner, message, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
