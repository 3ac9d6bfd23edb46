namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of DatePickerCells, which edit a date in place.
    /// </summary>
    public class DatePickerColumn : CellTemplateColumn<DatePickerCell>
    {
    }
}
