using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// Small helpers for keyboard and control handling.
	/// </summary>
	public static class UIHelper
	{
		/// <summary>
		/// True for keys that type a character: letters, digits (main and number pad), space and
		/// the punctuation keys.
		/// </summary>
		public static bool IsPrintableKey(Keys key)
		{
			key = key & Keys.KeyCode;
			return (key >= Keys.A && key <= Keys.Z)
				|| (key >= Keys.D0 && key <= Keys.D9)
				|| (key >= Keys.NumPad0 && key <= Keys.Divide && key != Keys.Separator)
				|| key == Keys.Space
				|| (key >= Keys.OemSemicolon && key <= Keys.Oemtilde)
				|| (key >= Keys.OemOpenBrackets && key <= Keys.OemQuotes)
				|| key == Keys.OemBackslash;
		}
	}
}
