using System;
using System.ComponentModel;
using System.Globalization;

namespace BrineTia.Common.WindowsClient.CustomControls.PropertyGridControls
{
    /// <summary>
    /// Shows a Double in a PropertyGrid with two decimals and group separators ("1,234.50"); the
    /// value itself is not rounded.
    /// </summary>
    public class Decimal2Converter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
                return ((double)value).ToString("N2", culture ?? CultureInfo.CurrentCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Reads the shown text back, group separators included.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
                return double.Parse(((string)value).Trim(), NumberStyles.Number, culture ?? CultureInfo.CurrentCulture);
            return base.ConvertFrom(context, culture, value);
        }
    }
}
