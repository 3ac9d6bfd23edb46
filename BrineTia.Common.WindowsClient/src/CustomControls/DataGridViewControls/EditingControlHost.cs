using System.Reflection;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// Hands a cell the editing control of its EditType, attached to the grid. Under Mono,
    /// DataGridViewTextBoxCell.InitializeEditingControl puts its own shared text box in place of
    /// the control the grid made for the cell, and the grid is set on the editing control only
    /// after InitializeEditingControl; under .NET both are already right and nothing changes.
    /// </summary>
    internal static class EditingControlHost
    {
        internal static T Attach<T>(DataGridView grid) where T : Control, IDataGridViewEditingControl, new()
        {
            T control = grid.EditingControl as T;
            if (control == null)
            {
                control = new T();
                typeof(DataGridView).GetProperty("EditingControlInternal", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(grid, control);
            }
            if (control.EditingControlDataGridView == null)
                control.EditingControlDataGridView = grid;
            return control;
        }
    }
}
