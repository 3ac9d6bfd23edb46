using System;

namespace BrineTia.Common
{
    public static class Utility
    {
        /// <summary>
        /// True for null, DBNull and text that is empty or white space.
        /// </summary>
        public static bool IsBlank(object value)
        {
            return value == null || value is DBNull || (value is string text && text.Trim() == "");
        }
    }
}
