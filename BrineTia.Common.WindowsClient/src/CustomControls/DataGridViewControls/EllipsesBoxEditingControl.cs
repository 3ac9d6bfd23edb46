using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// Ediit Control for cell in DataGridView.
    /// </summary>
    public class EllipsesBoxEditingControl : EllipsesBox, IDataGridViewEditingControl
    {
        private DataGridView mDataGridView;
        private int mRowIndex;
        private bool mValueChanged = false;

        /// <summary>
        /// Constructor for EllipsesBoxEditingControl.
        /// </summary>
        public EllipsesBoxEditingControl()
        {
            // No border, so the control blends into the cell bounds the grid gives it.
            this.BorderStyle = BorderStyle.None;
        }

        #region IDataGridViewEditingControl Members
        /// <summary>
        /// The formatted value of the cell being edited. If the cell is using the hosted control for drawing, 
        /// this property needs to be set when the edit is committed for the formatted value to be displayed correctly.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get { return this.Text; }
            // A null value throws here, because ToString is called on it.
            set { this.Text = value.ToString(); }
        }

        /// <summary>
        /// Retrieves the formatted value of the cell. When implemented in a class, returns the formatted 
        /// value of the cell, which is the value that appears on the display. When implementing this method,
        /// use the supplied context to get the cell value when needed. Do not use the cell directly.
        /// </summary>
        /// <param name="context">A bitwise combination of values that specifies the context in 
        /// which the data is needed</param>
        /// <returns>System.Object. When overridden in a derived class, returns the formatted value of the cell, 
        /// which will be of the type specified by the System.Windows.Forms.DataGridViewCell.FormattedValueType 
        /// property. If the value cannot be retrieved, then when overridden in a derived class, the method must throw
        /// an exception.</returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        /// <summary>
        /// KeyDown event handler.
        /// </summary>
        /// <param name="e">Arguments of KeyDown Event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Arrow keys commit the edit and then send navigation keys to the grid, so leaving a
            // cell always saves it first.
            try
            {
                // control keys
                if (!e.Alt && !e.Shift && !e.Control)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Up:
                            // The edit must end before sending the key; otherwise the control
                            // would take the key itself and the grid would not move.
                            this.mDataGridView.EndEdit();
                            SendKeys.Send("{Up}");
                            break;
                        case Keys.Down:
                            this.mDataGridView.EndEdit();
                            SendKeys.Send("{Down}");
                            break;
                        case Keys.Left:
                            // Left leaves the cell only when the caret is at position 0 and then
                            // moves back with Shift+Tab; otherwise the caret moves inside the
                            // text.
                            if (this.SelectionStart == 0)
                            {
                                this.mDataGridView.EndEdit();
                                SendKeys.Send("+{Tab}");
                            }
                            break;
                        case Keys.Right:
                            // Right leaves the cell only when the caret is past the last
                            // character, for example position 5 in "Hello".
                            if (this.SelectionStart == this.Text.Length)
                            {
                                this.mDataGridView.EndEdit();
                                SendKeys.Send("{Tab}");
                            }
                            break;
                        default:
                            break;
                    }
                }
                // The base handler still runs after a cell move, so the same key also reaches the
                // text box.
                base.OnKeyDown(e);
            }
            catch (Exception ex)
            {
                Diagnostics.Logging.LogException(ex);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The key that started editing reaches this control while its text box is not yet
            // focused: its character replaces the text, as in a text cell, and typing goes on in
            // the text box.
            if (!this.ContainsFocus && !char.IsControl(e.KeyChar))
            {
                this.Text = e.KeyChar.ToString();
                this.SelectionStart = this.Text.Length;
                this.Focus();
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Applies cell style to editing control.
        /// </summary>
        /// <param name="dataGridViewCellStyle">Style for cell.</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
            // Every alignment that is not Left or Center, NotSet included, becomes right-aligned.
            switch (dataGridViewCellStyle.Alignment)
            {
                case DataGridViewContentAlignment.TopLeft:
                case DataGridViewContentAlignment.MiddleLeft:
                case DataGridViewContentAlignment.BottomLeft:
                    this.TextAlign = HorizontalAlignment.Left;
                    break;
                case DataGridViewContentAlignment.TopCenter:
                case DataGridViewContentAlignment.MiddleCenter:
                case DataGridViewContentAlignment.BottomCenter:
                    this.TextAlign = HorizontalAlignment.Center;
                    break;
                default:
                    this.TextAlign = HorizontalAlignment.Right;
                    break;
            };
        }
        /// <summary>
        /// Row Index of the cell in the DataGridView.
        /// </summary>
        public int EditingControlRowIndex
        {
            get
            {
                return this.mRowIndex;
            }
            set
            {
                this.mRowIndex = value;
            }
        }

        /// <summary>
        /// Determines whether the specified key is a regular input key that the editing control should process or 
        /// a special key that the DataGridView should process.
        /// </summary>
        /// <param name="key">A System.Windows.Forms.Keys that represents the key that was pressed.</param>
        /// <param name="dataGridViewWantsInputKey">true when the System.Windows.Forms.DataGridView wants to 
        /// process the System.Windows.Forms.Keys value; otherwise, false.</param>
        /// <returns>true if the specified key is a regular input key that should be handled by the editing control;
        /// otherwise, false.</returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Returning true for every key keeps arrows, Home and End in this control; the grid
            // moves only through the manual handling in OnKeyDown.
            return true;
        }

        /// <summary>
        /// Prepares the currently selected cell for editing.
        /// </summary>
        /// <param name="selectAll">When set to true, selects all cell content until when 
        /// set to false, don't select any content.</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // No preparation needs to be done.
        }

        /// <summary>
        /// Gets a value indicating whether the cell contents need to be repositioned whenever the value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the DataGridView that contains the cell.
        /// </summary>
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return mDataGridView;
            }
            set
            {
                mDataGridView = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editing control's value has changed or not.
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return mValueChanged;
            }
            set
            {
                mValueChanged = value;
            }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the System.Windows.Forms.DataGridView.EditingPanel 
        /// but not over the editing control.
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }
        #endregion

        /// <summary>
        /// Event handler for TextChanged events
        /// </summary>
        /// <param name="e">Arguments related to the event.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            //alert DataGridView that editing control's content has been changed
            mValueChanged = true;
            // Marks the grid cell dirty on each text change, including ones set from code during
            // initialization. It throws if the control is not yet attached to a grid.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnTextChanged(e);
            
        }
    }
}
