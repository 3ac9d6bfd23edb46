using System;

namespace BrineTia.Common
{
    /// <summary>
    /// Always returns the default value if an invalid cast fails.
    /// </summary>
    public static class SafeCast
    {

        /// <summary>
        /// Tests if a value is of a type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsConvertableTo<T>(object value)
        {
            try
            {
                // The converted value is discarded; only whether ChangeType throws matters. Null
                // succeeds for reference types and fails for value types.
                object rValue = Convert.ChangeType(value, typeof(T));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts value to a decimal
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static decimal ToDecimal(object value, decimal defaultValue = 0m)
        {
            try
            {
                // Convert.ToDecimal(null) returns 0, not defaultValue. Strings parse with the
                // current culture, and text that will not parse or is out of range returns
                // defaultValue.
                return Convert.ToDecimal(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a date
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static DateTime ToDate(object value, DateTime defaultValue = default(DateTime))
        {
            try
            {
                // Null yields DateTime.MinValue rather than defaultValue.
                return Convert.ToDateTime(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 64-bit integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static Int64 ToInt64(this object value, Int64 defaultValue = 0)
        {
            try
            {
                // Fractional numbers are rounded to the nearest even integer: 2.5 gives 2 and 3.5
                // gives 4. A fractional string such as "2.5" does not parse and returns
                // defaultValue, and null gives 0.
                return Convert.ToInt64(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 32-bit integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static Int32 ToInt32(object value, Int32 defaultValue = 0)
        {
            try
            {
                // Same rules as ToInt64. An out-of-range value such as 3000000000 returns
                // defaultValue instead of wrapping.
                return Convert.ToInt32(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 16-bit integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static Int16 ToInt16(object value, Int16 defaultValue = 0)
        {
            try
            {
                return Convert.ToInt16(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 64-bit unsigned integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static UInt64 ToUInt64(object value, UInt64 defaultValue = 0)
        {
            try
            {
                // Negative input such as -1 overflows and returns defaultValue.
                return Convert.ToUInt64(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 32-bit unsigned integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static UInt32 ToUInt32(object value, UInt32 defaultValue = 0)
        {
            try
            {
                return Convert.ToUInt32(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a 16-bit unsigned integer.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static UInt16 ToUInt16(object value, UInt16 defaultValue = 0)
        {
            try
            {
                return Convert.ToUInt16(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts value to a Boolean
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool ToBoolean(object value, bool defaultValue = false)
        {
            try
            {
                // A null value throws on GetType and lands in the catch, so null yields
                // defaultValue.
                if (value.GetType() == typeof(int))
                {
                    // Any non-zero int counts as true, so 2 and -1 both give true.
                    return ((int)value) != 0;
                }

                if (value.GetType() == typeof(string))
                {
                    // Numeric text is tried first and parsed with the current culture: "0" and
                    // "0.0" are false, "2" is true.
                    if (double.TryParse((string)value, out double numberValue))
                    {
                        return numberValue != 0;
                    }
                    else
                    {
                        // Case-insensitive. Any word not listed, including "false" and "no",
                        // returns defaultValue rather than false.
                        switch (((string)value).ToLower())
                        {
                            case "true":
                            case "t":
                            case "yes":
                            case "y":
                                return true;
                            default:
                                return defaultValue;
                        }
                    }
                }
                // Every other type goes through Convert, which covers a boxed bool and numeric
                // types other than int.
                return Convert.ToBoolean(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to text.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string ToString(object value, string defaultValue = "")
        {
            try
            {
                // Null returns defaultValue. Any other value falls back only when its own ToString
                // throws.
                if (value == null)
                    return defaultValue;
                return value.ToString();
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to a floating point
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static float ToSingle(object value, float defaultValue = 0f)
        {
            try
            {
                return Convert.ToSingle(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to a byte
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static byte ToByte(object value, byte defaultValue = 0)
        {
            try
            {
                // Values outside 0 to 255, such as 256 or -1, overflow and return defaultValue.
                return Convert.ToByte(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to an signed byte
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static sbyte ToSByte(object value, sbyte defaultValue = 0)
        {
            try
            {
                return Convert.ToSByte(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to a double-precission floating point number.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static double ToDouble(this object value, double defaultValue = 0d)
        {
            try
            {
                // Null returns defaultValue here, whereas ToInt32 and ToDecimal let Convert turn
                // null into 0.
                if (value == null)
                    return defaultValue;
                if (value.GetType() == typeof(double))
                    return (double)value;
                else
                    return Convert.ToDouble(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Converts a value to an enum type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ToEnum<T>(object value)
            where T : struct
        {
            // The fallback is the first entry of Enum.GetValues, which is sorted by underlying
            // value rather than declaration order: for members valued 5 and 1 it is the member
            // valued 1. An enum with no members throws here, outside any catch.
            return ToEnum<T>(value, (T)Enum.GetValues(typeof(T)).GetValue(0));
        }

        /// <summary>
        /// Converts a value to an enum type, providing a default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T ToEnum<T>(object value, T defaultValue)
            where T : struct
        {
            try
            {
                // Enum.Parse is case-sensitive. It also accepts numeric text and comma-separated
                // names, and a number that names no member still parses, so "99" becomes (T)99.
                if (value.GetType() == typeof(string))
                    return (T)Enum.Parse(typeof(T), (string)value);
                else
                    return (T)value;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
