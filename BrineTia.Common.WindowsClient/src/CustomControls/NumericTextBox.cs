using System;
using System.Globalization;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls
{
	/// <summary>
	/// An EllipsesBox for numbers: right-aligned, takes only digits, signs and separators, and
	/// shows Value with Format. The button is hidden unless ButtonVisible is set.
	/// </summary>
	public class NumericTextBox : EllipsesBox
	{
		private string mFormat = "";

		public NumericTextBox()
		{
			this.ButtonVisible = false;
			this.TextAlign = HorizontalAlignment.Right;
		}

		/// <summary>
		/// A .NET numeric format string such as "N2"; empty shows the plain number.
		/// </summary>
		public string Format
		{
			get { return mFormat; }
			set { mFormat = value ?? ""; }
		}

		/// <summary>
		/// The number in the text; text that does not parse reads as 0.
		/// </summary>
		public double Value
		{
			get { return this.Text.ToDouble(0); }
			set { this.Text = value.ToString(mFormat); }
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
			string c = e.KeyChar.ToString();
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && c != nfi.NegativeSign && c != nfi.PositiveSign
				&& c != nfi.NumberDecimalSeparator && c != nfi.NumberGroupSeparator)
				e.Handled = true;
			base.OnKeyPress(e);
		}
	}
}
