/*
 * Hosts a NumericTextBox as the editing control of NumericTextBoxCell. The grid assigns the owning
 * grid, row and cell style through the IDataGridViewEditingControl members, and the style's Format
 * is copied so the formatted value is the number written in that format. Text changes mark the
 * cell dirty. Because the control claims every input key, arrow keys at the edges of the text hand
 * navigation to the grid's MoveUp, MoveDown, MoveLeft and MoveRight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    public class NumericTextBoxEditingControl : NumericTextBox, IDataGridViewEditingControl
    {
        private DataGridView mDataGridView; //the parent grid
        private int mRowIndex; //the parent grid row
        private bool mValueChanged = false;  //just to track changes


        public NumericTextBoxEditingControl()
        {
            this.BorderStyle = BorderStyle.None;
        }

        #region IDataGridViewEditingControl Members
        public object EditingControlFormattedValue
        {
            // Format is set from the cell style in ApplyCellStyleToEditingControl. An empty Format
            // gives the plain double text.
            get { return this.Value.ToString(this.Format); }
            set { this.Value = value.ToDouble(0); }
        }
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            String f  = (string)EditingControlFormattedValue;
            // A value equal to zero written in the same format is handed back as plain "0". With
            // Format "N2", the text "0.00" becomes "0", which the cell parses to 0.
            if(f == 0.ToString(this.Format))
                return "0";
            else
                return f;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // control keys
                if (!e.Alt && !e.Shift && !e.Control)
                {
                    switch (e.KeyCode)
                    {
                        // Up and Down always hand off to the grid, which must be a
                        // DoubleBufferedDataGridView. Any other grid makes the cast throw, and the
                        // catch logs it.
                        case Keys.Up:
                            ((DoubleBufferedDataGridView)this.mDataGridView).MoveUp();
                            break;
                        case Keys.Down:
                            ((DoubleBufferedDataGridView)this.mDataGridView).MoveDown();
                            break;
                        case Keys.Left:
                            // Left and Right leave the cell only when the caret is already at the
                            // start or end of the text. Elsewhere they move the caret as usual.
                            if (this.SelectionStart == 0)
                            {
                                ((DoubleBufferedDataGridView)this.mDataGridView).MoveLeft();
                            }
                            break;
                        case Keys.Right:
                            if (this.SelectionStart == this.Text.Length)
                            {
                                ((DoubleBufferedDataGridView)this.mDataGridView).MoveRight();
                            }
                            break;
                        default:
                            break;
                    }
                }
                // The base handler runs for every key, including arrows already passed to the
                // grid.
                base.OnKeyDown(e);
            }
            catch (Exception ex)
            {
                Diagnostics.Logging.LogException(ex);
            }
        }
        private bool zzValidate()
        {
            // Raises the control's own Validating handlers with a fresh CancelEventArgs and
            // returns true unless one of them set Cancel.
            System.ComponentModel.CancelEventArgs canc = new System.ComponentModel.CancelEventArgs();
            this.OnValidating(canc);
            return !canc.Cancel;
        }
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.ForeColor = dataGridViewCellStyle.ForeColor;
            this.BackColor = dataGridViewCellStyle.BackColor;
            this.Format = dataGridViewCellStyle.Format;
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
                // The right-aligned variants and NotSet all fall through to right alignment.
                default:
                    this.TextAlign = HorizontalAlignment.Right;
                    break;
            };
        }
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
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Claiming every key keeps the grid from acting on arrows itself. OnKeyDown decides
            // when they leave the cell.
            return true;
        }
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // No preparation needs to be done.
        }
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }
        public DataGridView EditingControlDataGridView
        {
            get
            {
                return mDataGridView;
            }
            set
            {
                this.mDataGridView = value;
            }
        }
        public bool EditingControlValueChanged
        {
            get
            {
                return this.mValueChanged;
            }
            set
            {
                this.mValueChanged = value;
            }
        }
        public Cursor EditingPanelCursor
        {
            get
            {
                return base.Cursor;
            }
        }
        #endregion

        protected override void OnTextChanged(EventArgs e)
        {
            //Notify the DataGridView that the contents of the cell have changed.
            this.mValueChanged = true;
            // Marks the current cell dirty so the grid treats it as edited and later reads the
            // value back through GetEditingControlFormattedValue.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnTextChanged(e);
            
        }
    }
}
