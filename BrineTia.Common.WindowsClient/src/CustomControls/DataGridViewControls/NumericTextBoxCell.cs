/*
 * Provides a grid text cell holding a Double that is edited in a NumericTextBoxEditingControl.
 * When editing starts, the cell loads its value into the editing control. Keys that start an edit
 * are sent again with SendKeys, so the typed character lands in that control once it is shown. On
 * the cell, F11 and Ctrl+V begin an edit and Ctrl+C copies the value. ParseFormattedValue turns
 * the edited text back into a Double. Exceptions from editing setup and key handling are logged,
 * not thrown.
 */
using System;
using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    public class NumericTextBoxCell : DataGridViewTextBoxCell
    {

        public NumericTextBoxCell()
            : base()
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
            DataGridViewCellStyle dataGridViewCellStyle)
        {
            try
            {

                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

                NumericTextBoxEditingControl ctl = EditingControlHost.Attach<NumericTextBoxEditingControl>(this.DataGridView);

                if (this.Value == null)
                {
                    ctl.Value = 0;
                }
                else
                {
                    ctl.Value = Value.ToDouble(0);

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the grid never sees a failed setup.
                Logging.LogException(ex);
            }
        }

        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            // make sure no control keys were pressed
            if (e.Alt || e.Control || e.Shift)
            {
                // Any Alt, Ctrl or Shift combination returns false, so no key pressed with a
                // modifier starts editing here.
                return false;
            }

            // start editing when user presses F2
            switch (e.KeyCode)
            {
                case Keys.F2:
                    return true;
                case Keys.F11:
                    // F11 is queued again so it arrives a second time after editing has begun.
                    SendKeys.Send("{F11}");
                    return true;
                case Keys.D0:
                case Keys.NumPad0:
                    // Each digit, minus and period key is sent again as its character. The grid
                    // begins the edit on the true return, and the queued keystroke then reaches
                    // the editing control: pressing NumPad5 on an idle cell starts an edit that
                    // receives "5". Every other key, letters included, returns false and does not
                    // start editing.
                    SendKeys.Send("0");
                    return true;
                case Keys.D1:
                case Keys.NumPad1:
                    SendKeys.Send("1");
                    return true;
                case Keys.D2:
                case Keys.NumPad2:
                    SendKeys.Send("2");
                    return true;
                case Keys.D3:
                case Keys.NumPad3:
                    SendKeys.Send("3");
                    return true;
                case Keys.D4:
                case Keys.NumPad4:
                    SendKeys.Send("4");
                    return true;
                case Keys.D5:
                case Keys.NumPad5:
                    SendKeys.Send("5");
                    return true;
                case Keys.D6:
                case Keys.NumPad6:
                    SendKeys.Send("6");
                    return true;
                case Keys.D7:
                case Keys.NumPad7:
                    SendKeys.Send("7");
                    return true;
                case Keys.D8:
                case Keys.NumPad8:
                    SendKeys.Send("8");
                    return true;
                case Keys.D9:
                case Keys.NumPad9:
                    SendKeys.Send("9");
                    return true;
                case Keys.Subtract:
                case Keys.OemMinus: //Allow Minus Sign
                    SendKeys.Send("-");
                    return true;
                case Keys.Decimal:
                case Keys.OemPeriod: //Allow Period
                    SendKeys.Send(".");
                    return true;
                default:
                    break;
            }
            return false;
        }
        protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
        {
            try
            {
                // F11 shortcut for button click on cell
                if (!e.Alt && !e.Shift && !e.Control)
                {
                    if (e.KeyCode == Keys.F11)
                    {
                        // BeginEdit(true) creates the editing control first, so the cast that
                        // follows finds a NumericTextBoxEditingControl in EditingControl.
                        this.DataGridView.BeginEdit(true);
                        NumericTextBoxEditingControl ctl = (NumericTextBoxEditingControl)this.DataGridView.EditingControl;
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
                            // Ctrl+C is marked handled but still falls through to base.OnKeyDown.
                            // A null Value makes the ToString above throw, and the catch only logs
                            // it.
                            e.Handled = true;
                            break;
                        case Keys.V:
                            // paste
                            if (Clipboard.ContainsText())
                            {
                                this.DataGridView.BeginEdit(true);
                                NumericTextBoxEditingControl ctl = (NumericTextBoxEditingControl)this.DataGridView.EditingControl;
                                ctl.Text = Clipboard.GetText();
                                ctl.SelectAll();
                            }
                            // Unlike Ctrl+C, Ctrl+V returns here, so base.OnKeyDown never sees it.
                            // It is marked handled even when the clipboard holds no text.
                            e.Handled = true;
                            return;
                        default:
                            break;
                    }
                }
                base.OnKeyDown(e, rowIndex);
            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }
        /// <summary>
        /// Reads the edited text back in any number style of the cell's culture, as the .NET grid
        /// does, so text shown with group separators ("1,234.50" for format "N2") is accepted; the
        /// Mono grid would otherwise use the Double converter, which refuses them.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            double value;
            // NumberStyles.Any also admits a currency symbol, parentheses and an exponent, so
            // "(12.5)" is read as -12.5. A non-string value, or text that fails to parse, falls to
            // the base parser.
            if (formattedValue is string && double.TryParse((string)formattedValue, System.Globalization.NumberStyles.Any, cellStyle.FormatProvider, out value))
                return value;
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
        #region Editing Control Overrides
        public override Type EditType
        {
            get
            {
                return typeof(NumericTextBoxEditingControl);
            }
        }
        /// <summary>
        /// Declaring Double makes the grid store cell values as Double, and the style's Format, for
        /// example "N2", is applied to them.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                // Let the cell do standard formatting and parsing of the value of the hosted control.

                return typeof(Double);
            }
        }
        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start at 0, the same value the editor shows for a null cell.
                return 0;
            }
        }
        #endregion
    }

}
