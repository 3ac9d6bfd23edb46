using System;
using System.Globalization;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// Editor for DateTimePickerCell: the date picker of DatePickerEditingControl showing the date
    /// and the time, in the cell's short date and short time patterns.
    /// </summary>
    public class DateTimePickerEditingControl : DatePickerEditingControl
    {
        public DateTimePickerEditingControl()
        {
            this.Format = DateTimePickerFormat.Custom;
            this.CustomFormat = zzPattern();
        }

        private static string zzPattern()
        {
            return DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
        }

        protected override string zzFormat(DateTime value)
        {
            return value.ToString(zzPattern());
        }

        /// <summary>
        /// To the minute, as the pattern shows it.
        /// </summary>
        protected override DateTime zzPicked()
        {
            DateTime picked = ((DateTimePicker)this).Value;
            return picked.AddTicks(-(picked.Ticks % TimeSpan.TicksPerMinute));
        }
    }
}
