using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace BrineTia.Common
{
    /// <summary>
    /// Basic string operations
    /// </summary>
    public static class Str
    {
        public const char DoubleQuote = '"';

        /// <summary>
        /// Wraps text in quotes
        /// </summary>
        /// <param name="text"></param>
        /// <param name="quoteChar"></param>
        /// <returns></returns>
        public static string Quote(this string text, char quoteChar = '\'')
        {
            // Embedded quote characters are doubled: Quote("O'Brien") gives 'O''Brien'.
            return quoteChar + text.Replace(quoteChar.ToString(), new string(new char[] { quoteChar, quoteChar })) + quoteChar;
        }

        /// <summary>
        /// Returns a string enclosed in beginning and ending enclosers.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="enclosers"></param>
        /// <returns></returns>
        public static string Enclose(this string text, string enclosers = "[]")
        {
            // enclosers needs at least two characters and only the first two are used, so "()"
            // gives (text).
            return enclosers[0] + text + enclosers[1];
        }

        /// <summary>
        /// Turns identifiers into captions: "ORDER_DATE" gives "Order Date", and so does
        /// "orderDate". Empty text returns "" and null throws.
        /// </summary>
        public static string TitleCaseify(string text)
        {
            if (text.Length == 0)
                return "";
            else if (IsSameCase(text))
                return TitleCase(Spaceify(text).ToLower());
            else
                return Spaceify(text);
        }

        private static bool IsSameCase(string text)
        {
            if (text.ToUpper() == text)
                return true;
            return text.ToLower() == text;
        }

        private static string Spaceify(string text)
        {
            StringBuilder sb = new StringBuilder();
            // Callers guarantee text is non-empty. The first character is always capitalised.
            char chr = text[0];
            char chr2;
            sb.Append(char.ToUpper(chr));
            // Examples: "Order2Date" gives "Order 2 Date" and "XMLFile" gives "XML File".
            for (int i = 1; i < text.Length; i++)
            {
                chr2 = text[i];
                // An underscore becomes one space, and runs of underscores collapse to a single
                // space.
                if (chr2 == '_')
                    AppendSpace(sb);
                else
                {
                    if (char.IsDigit(chr2) && char.IsLetter(chr))   // {aA}{11} space letter
                        sb.Append(' ');
                    else if (char.IsLetter(chr2) && char.IsDigit(chr)) // {a1}{A} space and capitalize letter
                    {
                        chr2 = char.ToUpper(chr2);
                        sb.Append(' ');
                    }
                    else if (char.IsUpper(chr2) && char.IsLower(chr)) // {addAx} space upper
                        sb.Append(' ');
                    else if (i < text.Length - 1 && char.IsUpper(chr) && char.IsUpper(chr2) && char.IsLower(text[i + 1]))  // {ADDAx} space upper
                        sb.Append(' ');
                    sb.Append(chr2);
                }
                // chr holds the character as appended, so a letter capitalised after a digit
                // counts as upper case in the next step.
                chr = chr2;
            }
            return sb.ToString();
        }

        private static string TitleCase(string text)
        {
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            TextInfo ti = ci.TextInfo;

            return ti.ToTitleCase(text);
        }

        private static void AppendSpace(StringBuilder sb)
        {
            // sb always holds at least the first character here, so the index is valid.
            if (sb[sb.Length - 1] == ' ')
                return;
            sb.Append(' ');
        }

        /// <summary>
        /// Convenience method to append text to an existing text string.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="newText"></param>
        /// <param name="separator"></param>
        public static void AppendText(ref string text, string newText, string separator = ",")
        {
            if (newText == null)
                return;
            if (newText == "")
                return;
            // No separator goes before the first entry: "" then "a" then "b" gives "a,b".
            if (text != "")
                text = text + separator;
            text = text + newText;
        }

        /// <summary>
        /// Returns a text representation of a count
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string TextNum(int count)
        {
            switch (count)
            {
                case 0:
                    return "zero";
                case 1:
                    return "one";
                case 2:
                    return "two";
                case 3:
                    return "three";
                case 4:
                    return "four";
                case 5:
                    return "five";
                case 6:
                    return "six";
                case 7:
                    return "seven";
                case 8:
                    return "eight";
                case 9:
                    return "nine";
                default:
                    // From 10 upward, and for negative counts, digits are grouped with the current
                    // culture's separator: 12345 gives "12,345" in en-US.
                    return count.ToString("###,##0");
            }
        }

        /// <summary>
        /// Will return either the singular or plural form of the term depending on the count.
        /// To specifiy a plural form which is different from the term plus "s",
        /// use the pluralForm parameter.
        /// </summary>
        /// <param name="term"></param>
        /// <param name="count"></param>
        /// <param name="pluralForm"></param>
        /// <returns></returns>
        public static string PluralStr(string term, int count, string pluralForm = "")
        {
            // Only exactly 1 is singular, so 0 and negative counts take the plural: ("file", 0)
            // gives "files".
            if (count == 1)
                return term;
            else if (pluralForm != "")
                return pluralForm;
            else
                return term + "s";
        }

        /// <summary>
        /// Trims and returns a string to a maximum length.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static string Left(this string text, int maxLength)
        {
            if (text.Length <= maxLength)
                return text;
            return text.Substring(0, maxLength);
        }
    }
}
