namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn of NumericTextBoxCells, which edit a number in place.
    /// </summary>
    public class NumericTextBoxColumn : CellTemplateColumn<NumericTextBoxCell>
    {
    }
}
