/*
 * Shows a date and time picker in the PropertyGrid drop-down and returns its value while its check
 * box is ticked, or null once cleared. A value that is not a DateTime, such as null, opens the
 * picker unchecked at the current time.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BrineTia.Common.WindowsClient.CustomControls.PropertyGridControls
{
    /// <summary>
    /// PropertyGrid drop-down editor for a DateTime? property: a date and time picker whose check
    /// box, when cleared, sets the property to null.
    /// </summary>
    public class DateTimeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the editor service the drop-down cannot be shown, so the value comes back
            // unchanged.
            IWindowsFormsEditorService editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
                return value;

            using (DateTimePicker picker = new DateTimePicker())
            {
                picker.Format = DateTimePickerFormat.Custom;
                // Joins the culture's short date and short time patterns so both parts can be
                // edited.
                picker.CustomFormat = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
                picker.ShowCheckBox = true;
                picker.Value = value is DateTime ? (DateTime)value : DateTime.Now;
                picker.Checked = value is DateTime;
                // DropDownControl returns only once the drop-down closes, so Checked then holds
                // the user's choice.
                editorService.DropDownControl(picker);
                if (!picker.Checked)
                    return null;
                return (DateTime?)picker.Value;
            }
        }
    }
}
