using System;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// A custom cell that enables an ellipse button to be displayed for text embedded.
    /// </summary>
    public class EllipsesBoxCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Constructor for EllipsesBoxCell.
        /// </summary>
        public EllipsesBoxCell()
            : base()
        {
        }

        /// <summary>
        /// Click handler for Ellipses button.
        /// </summary>
        public EventHandler ButtonClickHandler
        { get; set; }

        /// <summary>
        /// Clones EllipsesBoxCell for new cell.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The base Clone does not copy the handler, so it is copied here. Without this, cells
            // made from the column template would have no button handler.
            EllipsesBoxCell cell = base.Clone() as EllipsesBoxCell;
            if (cell != null)
            {
                cell.ButtonClickHandler = this.ButtonClickHandler;
            }
            return cell;
        }
        /// <summary>
        /// Intializes EllipsesBoxEditingControl within EllipsesBoxCell.
        /// </summary>
        /// <param name="rowIndex">Index of the Row.</param>
        /// <param name="initialFormattedValue">Value for new cell.</param>
        /// <param name="dataGridViewCellStyle">Style for cell.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            try
            {
                // The base call must run first so that DataGridView.EditingControl holds the
                // hosted control before it is configured.
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

                EllipsesBoxEditingControl ctl = EditingControlHost.Attach<EllipsesBoxEditingControl>(this.DataGridView);

                if (this.ButtonClickHandler != null)
                {
                    // The editing control is reused, so the handler is removed before it is
                    // added again and one click fires it only once.
                    ctl.ButtonClick -= this.ButtonClickHandler;
                    ctl.ButtonClick += this.ButtonClickHandler;
                }
                if (this.Value == null)
                {
                    // A null value shows as empty text, matching the "" default for new rows.
                    ctl.Text = "";
                }
                else
                {
                    ctl.Text = this.Value.ToString();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the editor can open half set up and no
                // error reaches the grid.
                Logging.LogException(ex);
            }
        }
        /// <summary>
        /// Key enters edit mode.
        /// </summary>
        /// <param name="e">Key Event Arguments.</param>
        /// <returns>True if Key is Function key 2, printable character key</returns>
        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            // make sure no control keys were pressed
            if (e.Alt || e.Control || e.Shift)
            {
                // Any modifier blocks the key from starting an edit, so Ctrl+C and Ctrl+V reach
                // OnKeyDown instead.
                return false;
            }
            else if (e.KeyCode == Keys.F2)
            {
                return true;
            }
            else if (UIHelper.IsPrintableKey(e.KeyCode))
            {
                // The grid hands the key that starts editing on to the editing control, which
                // puts its character in the text.
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Handler for KeyDown event.
        /// </summary>
        /// <param name="e">Key Event arguments.</param>
        /// <param name="rowIndex">Row Index.</param>
        protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
        {
            try
            {
                // F11 shortcut for button click on cell
                if (!e.Alt && !e.Shift && !e.Control)
                {
                    if (e.KeyCode == Keys.F11)
                    {
                        // Editing has to begin first because the button is reached through the
                        // editing control; F11 always opens the editor.
                        this.DataGridView.BeginEdit(true);
                        EllipsesBoxEditingControl ctl = (EllipsesBoxEditingControl)this.DataGridView.EditingControl;
                        ctl.PerformClick();
                        return;
                    }
                }
                else if (!e.Alt && !e.Shift && e.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.C:
                            // copy
                            Clipboard.SetText(this.DataGridView.Rows[rowIndex].Cells[this.ColumnIndex].Value.ToString());
                            e.Handled = true;
                            break;
                        case Keys.V:
                            // paste
                            if (Clipboard.ContainsText())
                            {
                                // Paste replaces the whole text and then selects it. The key
                                // counts as handled even when the clipboard holds no text.
                                this.DataGridView.BeginEdit(true);
                                EllipsesBoxEditingControl ctl = (EllipsesBoxEditingControl)this.DataGridView.EditingControl;
                                ctl.Text = Clipboard.GetText();
                                ctl.SelectAll();
                            }
                            e.Handled = true;
                            return;
                        default:
                            break;
                    }
                }
                // Only keys not consumed above reach the grid's default handling; the paste path
                // returns first.
                base.OnKeyDown(e, rowIndex);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }
        #region Editing Control Overrides
        /// <summary>
        /// Type of Control for the editing type.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(EllipsesBoxEditingControl);
            }
        }
        /// <summary>
        /// Type of Value.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                // Let the cell do standard formatting and parsing of the value of the hosted control.
                return typeof(String);
            }
        }
        /// <summary>
        /// Default new row value.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get
            {
                // An empty string rather than null, so new rows display and copy as empty text.
                return "";
            }
        }
        #endregion
    }
}
