namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of DateTimePickerCells, which edit a date and time in place.
    /// </summary>
    public class DateTimePickerColumn : CellTemplateColumn<DateTimePickerCell>
    {
    }
}
