/*
 * Formats values as CSV fields for the commitment rows, turning zero, blank or missing values into
 * empty strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrineTia.Common;

namespace BrineTia.BuyOut.PlugIns.Purchasing {
	internal static class TextValues {
		/// <summary>
		/// The format string is built from decimals: 2 gives "0.00", 0 gives "0", so 7.456 becomes
		/// "7.46" with the default.
		/// </summary>
		public static string AmountText(double value, int decimals = 2) {
			if (value == 0D)
				return "";
			else
				return value.ToString("0" + (decimals > 0 ? "." : "") + new String('0', decimals));
		}

		/// <summary>
		/// When maxLen is nonzero the text is cut before trimming and quoting; 0 means no limit.
		/// </summary>
		public static string QuotedText(string text, int maxLen = 0) {
			if (SafeCast.ToString(text).Trim() == "")
				return "";
			if (maxLen != 0)
				text = Str.Left(text, maxLen);
			var quotedText = Str.Quote(text.Trim(), Str.DoubleQuote);
			quotedText = quotedText.Replace("\"\",", "\"\" ,"); // If blank, quoted text must contain space
			// When the quoted text ends in three double quotes, the last quote is replaced by a
			// space and a quote.
			if (quotedText.EndsWith("\"\"\""))
				quotedText = quotedText.Substring(0, quotedText.Length - 1) + " \"";
			return quotedText;
		}

		public static string DateText(DateTime? date) {
			if (!date.HasValue)
				return "";
			return date.Value.ToShortDateString();
		}
	}
}
