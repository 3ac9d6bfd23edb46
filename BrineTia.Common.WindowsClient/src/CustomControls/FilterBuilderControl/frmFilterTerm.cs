/*
 * Shows a modal dialog that edits one filter term, made of a column, a comparison operator and a
 * value, against a given set of tables. ShowDialog fills the table list, picks a default table and
 * column, restores the term's current settings and, on OK, writes the controls back into the same
 * term object. Choosing a table rebuilds the column list; choosing a column restricts the
 * operators to the column's usage flags and shows the value control that fits its data type. The
 * operator buttons carry their enum in Tag, and the term, the tables and the last dropped-down
 * column are kept in fields for the life of the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using BrineTia.Common.Filters;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl
{
    public partial class frmFilterTerm : System.Windows.Forms.Form
    {
        #region UI variables

        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox grpComparison;
        private RadioButton rbNotOneOf;
        private RadioButton rbOneOf;
        private RadioButton rbNotLike;
        private RadioButton rbLike;
        private RadioButton rbLessOrEqual;
        private RadioButton rbLessThan;
        private RadioButton rbGreaterOrEqual;
        private RadioButton rbGreaterThan;
        private RadioButton rbNotEqualTo;
        private RadioButton rbEqualTo;
        private GroupBox grpColumn;
        private ListView lvColumn;
        private ComboBox ddlTable;
        private Label lblTable;
        private GroupBox grpValue;
        private ComboBox txtValue;
        private Button cmdOK;
        private Button cmdCancel;
        private ColumnHeader columnHeader1;
        private MonthCalendar monthCalendar;
        private CheckBox cbValue;
        private FilterValuesControl ctlValues;
        #endregion

        /// <summary>
        /// The term being edited; it is changed in place only after the dialog returns OK.
        /// </summary>
        private FilterTerm mTerm;
        private FilterTables mTables;
        /// <summary>
        /// The column whose values were last loaded into the value combo, so repeated drop-downs on
        /// the same column do not rebuild the list.
        /// </summary>
        private BrineTia.Common.Filters.FilterColumn mLastDropDownColumn = null;


        /// <summary>
        /// Raised when a column's value list is needed and the column has none yet, letting the
        /// host supply the values.
        /// </summary>
        public event EventHandler<FilterColumnEventArgs> ValueDropDown;
        /// <summary>
        /// Copies the delegate to a local before invoking it so a handler unsubscribing in between
        /// cannot leave a null delegate being called. Returns null when there are no subscribers or
        /// when any handler throws (the exception is logged); otherwise returns whatever Values the
        /// event args' Column holds after all handlers have run.
        /// </summary>
        public List<Object> OnValueDropDown(FilterColumn col)
        {
            var EventDelegate = ValueDropDown;
            try
            {
                if (EventDelegate == null)
                    return null;

                var e = new FilterColumnEventArgs(col);

                EventDelegate(this, e);
                return e.Column.Values;
            }
            catch (Exception ex)
            {
                Logging.LogEventException<FilterColumnEventArgs>(ex, "ValueDropDown", EventDelegate);
                return null;
            }
        }

        /// <summary>
        /// Passes a value request from the multi-value control on to this form's subscribers; the
        /// returned list is ignored here.
        /// </summary>
        private void CtlValues_ValueDropDown(object sender, FilterColumnEventArgs e)
        {
            OnValueDropDown(e.Column);
        }

        /// <summary>
        /// Each operator button's Tag holds its comparison enum; zzOperator, zzCopyValues2UI and
        /// zzUpdateColumnUsage all read the operator only through these tags.
        /// </summary>
        public frmFilterTerm()
        {
            InitializeComponent();
            rbEqualTo.Tag = FilterComparisonTypeEnum.EqualTo;
            rbNotEqualTo.Tag = FilterComparisonTypeEnum.NotEqualTo;
            rbGreaterThan.Tag = FilterComparisonTypeEnum.GreaterThan;
            rbGreaterOrEqual.Tag = FilterComparisonTypeEnum.GreaterOrEqual;
            rbLessThan.Tag = FilterComparisonTypeEnum.LessThan;
            rbLessOrEqual.Tag = FilterComparisonTypeEnum.LessOrEqual;
            rbLike.Tag = FilterComparisonTypeEnum.Like;
            rbNotLike.Tag = FilterComparisonTypeEnum.NotLike;
            rbOneOf.Tag = FilterComparisonTypeEnum.OneOf;
            rbNotOneOf.Tag = FilterComparisonTypeEnum.NotOneOf;

            ctlValues.ValueDropDown += CtlValues_ValueDropDown;
        }

        /// <summary>
        /// The order matters: tables must be listed before a default table is chosen, selecting
        /// that table fills the column list through its change event, and selecting the default
        /// column then sets the allowed operators and visible value control before the term's own
        /// values overwrite the defaults.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window parent, FilterTables tables, FilterTerm term)
        {
            mTerm = term;
            mTables = tables;
            zzInitUI();
            zzSetDefaultTable();
            zzSetDefaultColumn();
            zzCopyValues2UI();
            this.ShowDialog(parent);
            // The term is written back only on OK; FormClosing has already refused to close on OK
            // without a selected column, so zzCopyUI2Values can read SelectedItems[0].
            if (DialogResult == DialogResult.OK)
                zzCopyUI2Values();
            return DialogResult;
        }


        /// <summary>
        /// A term with no column keeps the defaults chosen by ShowDialog. Setting the table fires
        /// ddlTable_SelectedIndexChanged only when the index actually changes, which rebuilds the
        /// column list before the column search below.
        /// </summary>
        private void zzCopyValues2UI()
        {
            if (mTerm.Column == null)
                return;
            foreach (var item in ddlTable.Items)
            {
                FilterTable table = (FilterTable)item;
                if ((table.TableName == mTerm.Column.TableName))
                {
                    ddlTable.SelectedItem = item;
                    break;
                }
            }
            lvColumn.SelectedItems.Clear();
            foreach (ListViewItem item in lvColumn.Items)
            {
                // Tag is typed object, so this is a reference comparison: the term's column must
                // be the same instance as one in the supplied tables, or no column is reselected.
                if (item.Tag == mTerm.Column)
                {
                    item.Selected = true;
                    item.Focused = true;
                    break;
                }
            }
            foreach (RadioButton rb in zzRadioButtons())
            {
                if ((FilterComparisonTypeEnum)rb.Tag == mTerm.Operator)
                {
                    rb.Checked = true;
                    break;
                }
            }

            // Exactly one branch applies: Boolean columns use the check box, One of and Not one of
            // use the multi-value control, and every other case uses the text combo.
            if (zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean)
                cbValue.Checked = SafeCast.ToBoolean(mTerm.Value, false);
            else if (zzSelectedColumn().DataType != FilterColumnDataTypeEnum.Boolean
                        && rbOneOf.Checked == false
                        && rbNotOneOf.Checked == false)
                txtValue.Text = mTerm.Value.ToString();
            else if ((rbOneOf.Checked || rbNotOneOf.Checked)
                         && !(zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean))
                ctlValues.SetValues(mTerm.Value);

        }

        /// <summary>
        /// Mirrors zzCopyValues2UI: the same three cases decide whether the value comes from the
        /// check box, the parsed text or the multi-value control.
        /// </summary>
        private void zzCopyUI2Values()
        {
            mTerm.Column = (FilterColumn)lvColumn.SelectedItems[0].Tag;
            mTerm.Operator = zzOperator();
            if (zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean)
                mTerm.Value = cbValue.Checked;
            else if (zzSelectedColumn().DataType != FilterColumnDataTypeEnum.Boolean
                        && rbOneOf.Checked == false
                        && rbNotOneOf.Checked == false)
                mTerm.Value = zzValue();
            else if ((rbOneOf.Checked || rbNotOneOf.Checked)
                         && !(zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean))
                mTerm.Value = ctlValues.GetValues();

        }

        /// <summary>
        /// Converts the text to the column's type with a fallback on failure, so for an Int32
        /// column the text "abc" becomes 0 and "42" becomes 42. Types without a case, including
        /// Unknown, keep the raw text.
        /// </summary>
        private object zzValue()
        {
            switch (zzSelectedColumn().DataType)
            {
                case FilterColumnDataTypeEnum.Boolean:
                    return SafeCast.ToBoolean(txtValue.Text, false);
                case FilterColumnDataTypeEnum.Date:
                case FilterColumnDataTypeEnum.DateTime:
                    return SafeCast.ToDate((object) txtValue.Text, default(DateTime));
                case FilterColumnDataTypeEnum.Decimal:
                    return SafeCast.ToDecimal(txtValue.Text, 0m);
                case FilterColumnDataTypeEnum.Double:
                    return SafeCast.ToDouble(txtValue.Text, 0.0d);
                case FilterColumnDataTypeEnum.Float:
                    return SafeCast.ToSingle((object) txtValue.Text, 0.0f);
                case FilterColumnDataTypeEnum.Int8:
                    return SafeCast.ToSByte((object) txtValue.Text, (sbyte) 0);
                case FilterColumnDataTypeEnum.Int32:
                    return SafeCast.ToInt32(txtValue.Text, 0);
                case FilterColumnDataTypeEnum.Int64:
                    return SafeCast.ToInt64((object)txtValue.Text, 0L);
                case FilterColumnDataTypeEnum.Int16:
                    return SafeCast.ToInt16((object) txtValue.Text, (short) 0);
                case FilterColumnDataTypeEnum.UInt8:
                    return SafeCast.ToByte((object) txtValue.Text, (byte) 0);
                case FilterColumnDataTypeEnum.UInt32:
                    return SafeCast.ToUInt32(txtValue.Text, 0U);
                case FilterColumnDataTypeEnum.UInt64:
                    return SafeCast.ToUInt64(txtValue.Text, 0UL);
                case FilterColumnDataTypeEnum.UInt16:
                    return SafeCast.ToUInt16((object) txtValue.Text, (ushort) 0);
                default:
                    return txtValue.Text;
            }
        }
        /// <summary>
        /// Leaves an existing selection alone and does nothing when there are no tables.
        /// </summary>
        private void zzSetDefaultTable()
        {
            if (ddlTable.SelectedItem != null)
                return;
            if (ddlTable.Items.Count == 0)
                return;
            ddlTable.SelectedIndex = 0;
        }
        /// <summary>
        /// Selecting the first item raises lvColumn_SelectedIndexChanged, which sets the operators
        /// and value control for that column.
        /// </summary>
        private void zzSetDefaultColumn()
        {
            if (lvColumn.SelectedItems.Count != 0)
                return;
            if (lvColumn.Items.Count == 0)
                return;
            lvColumn.Items[0].Selected = true;
        }
        /// <summary>
        /// Returns the enum of the first checked button in zzRadioButtons order, or None when every
        /// button is unchecked, for example after zzUpdateColumnUsage has disabled the checked one.
        /// </summary>
        private FilterComparisonTypeEnum zzOperator()
        {
            foreach (RadioButton rb in zzRadioButtons())
                if (rb.Checked)
                    return (FilterComparisonTypeEnum)rb.Tag;
            return FilterComparisonTypeEnum.None;
        }

        /// <summary>
        /// Boolean columns show only the check box, captioned with the column's caption. One of and
        /// Not one of on other types show the multi-value control. All other cases show the text
        /// combo, and Date or DateTime columns also show the calendar, so a Date column with Equal
        /// to shows both.
        /// </summary>
        private void zzShowValueControl()
        {
            cbValue.Visible = zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean;
            if (cbValue.Visible)
                cbValue.Text = zzSelectedColumn().Caption;
            monthCalendar.Visible = (zzSelectedColumn().DataType != FilterColumnDataTypeEnum.Boolean
                                                       && rbOneOf.Checked == false
                                                       && rbNotOneOf.Checked == false
                                                       && (zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Date
                                                            || zzSelectedColumn().DataType == FilterColumnDataTypeEnum.DateTime));
            txtValue.Visible = zzSelectedColumn().DataType != FilterColumnDataTypeEnum.Boolean
                                                       && rbOneOf.Checked == false
                                                       && rbNotOneOf.Checked == false;
            ctlValues.Visible = (rbOneOf.Checked || rbNotOneOf.Checked) && !(zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Boolean);
        }



        /// <summary>
        /// When no column is selected this returns a placeholder column of Unknown type rather than
        /// null, so callers can read DataType freely; an Unknown type shows the text combo and
        /// zzValue returns the raw text.
        /// </summary>
        private FilterColumn zzSelectedColumn()
        {
            if (lvColumn.SelectedItems.Count == 0)
                return new FilterColumn("", "", FilterColumnDataTypeEnum.Unknown, 0, FilterComparisonTypeEnum.None);
            return (FilterColumn)lvColumn.SelectedItems[0].Tag;
        }
        /// <summary>
        /// Only fills the combo; adding items does not select one, which zzSetDefaultTable does
        /// afterwards.
        /// </summary>
        private void zzInitUI()
        {
            foreach (FilterTable table in mTables)
                ddlTable.Items.Add(table);
        }

        private void radioButton3_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void ddlTable_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            zzInitColumnList();
        }

        /// <summary>
        /// Each list item shows the column caption and keeps the FilterColumn in Tag, which every
        /// other method uses to get the selected column. Clearing the list drops the current column
        /// selection.
        /// </summary>
        private void zzInitColumnList()
        {
            if (ddlTable.SelectedIndex < 0)
                return;
            FilterTable t = (FilterTable)ddlTable.SelectedItem;
            lvColumn.Items.Clear();
            foreach (FilterColumn col in t.Columns)
            {
                ListViewItem item = lvColumn.Items.Add(col.Caption);
                item.Tag = col;
            }
        }

        /// <summary>
        /// Runs in this order so the multi-value control knows its column and the operator buttons
        /// are settled before the value control is chosen from the checked operator.
        /// </summary>
        private void lvColumn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            zzUpdateValuesCtl();
            zzUpdateColumnUsage();
            zzShowValueControl();
        }

        /// <summary>
        /// With no selection the multi-value control is given a null column.
        /// </summary>
        private void zzUpdateValuesCtl()
        {
            if (lvColumn.SelectedItems.Count == 0)
                ctlValues.Column = null;
            else
                ctlValues.Column = (FilterColumn)(lvColumn.SelectedItems[0].Tag);
        }


        private void cboValue_DropDown(object sender, System.EventArgs e)
        {
            zzPopulateDropDownValues();
        }

        /// <summary>
        /// A button is enabled only when the column's Usage contains its flag, and a disabled
        /// button is unchecked. For example, with Usage of EqualTo and Like and Greater than
        /// checked, Greater than is unchecked and disabled, and zzSetDefaultOperator then checks
        /// Equal to as the first enabled button.
        /// </summary>
        private void zzUpdateColumnUsage()
        {
            if (lvColumn.SelectedItems.Count == 0)
                return;

            var col = (FilterColumn)lvColumn.SelectedItems[0].Tag;

            foreach (RadioButton rb in zzRadioButtons())
            {
                rb.Enabled = ((FilterComparisonTypeEnum)col.Usage).HasFlag((FilterComparisonTypeEnum)rb.Tag);
                if (rb.Enabled == false)
                    rb.Checked = false;
            }
            if (zzOperator() == FilterComparisonTypeEnum.None)
                zzSetDefaultOperator();
        }

        /// <summary>
        /// Checks the first enabled button in zzRadioButtons order; if none is enabled the operator
        /// stays None.
        /// </summary>
        private void zzSetDefaultOperator()
        {
            foreach (RadioButton rb in zzRadioButtons())
            {
                if (rb.Enabled)
                {
                    rb.Checked = true;
                    break;
                }
            }
        }


        /// <summary>
        /// This order decides which operator zzSetDefaultOperator picks and is the order searched
        /// by zzOperator and zzCopyValues2UI.
        /// </summary>
        private IEnumerable<RadioButton> zzRadioButtons()
        {
            yield return rbEqualTo;
            yield return rbNotEqualTo;
            yield return rbGreaterThan;
            yield return rbGreaterOrEqual;
            yield return rbLessThan;
            yield return rbLessOrEqual;
            yield return rbLike;
            yield return rbNotLike;
            yield return rbOneOf;
            yield return rbNotOneOf;
        }

        /// <summary>
        /// The value list is rebuilt only when the selected column differs from the last one
        /// loaded. A column with no Values is filled once from the ValueDropDown event and the
        /// result is stored on the column, so later drop-downs reuse it; a null result leaves the
        /// list empty. Any exception is logged and the drop-down opens with whatever items it
        /// already has.
        /// </summary>
        private void zzPopulateDropDownValues()
        {
            try
            {
                if (lvColumn.SelectedItems.Count == 0)
                {
                    mLastDropDownColumn = null;
                    txtValue.Items.Clear();
                    return;
                }

                var col = (FilterColumn)lvColumn.SelectedItems[0].Tag;
                if (col == mLastDropDownColumn)
                    return;
                mLastDropDownColumn = col;
                txtValue.Items.Clear();


                // Let the consumer add items to the list if needed
                if (col.Values == null)
                    col.Values = OnValueDropDown(col);

                // No items to work with, skip
                if (col.Values == null)
                    return;

                // Add the items from the filter column object
                foreach (object val in col.Values)
                    txtValue.Items.Add(val.ToString());


            }
            catch (Exception ex)
            {
                Logging.LogException(ex);
            }
        }

        /// <summary>
        /// Switching between single-value and One of or Not one of operators changes which value
        /// control is shown.
        /// </summary>
        private void Operator_Click(object sender, System.EventArgs e)
        {
            zzShowValueControl();
        }

        /// <summary>
        /// Cancelling the event keeps focus in the combo until the text converts. A valid Date
        /// value is also pushed into the calendar so the two stay in sync; DateTime columns are not
        /// synced here.
        /// </summary>
        private void txtValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (zzSelectedColumn() == null)
                return;

            zzValidateValue(txtValue.Text, e);

            if (!e.Cancel  && zzSelectedColumn().DataType == FilterColumnDataTypeEnum.Date)
            {
                monthCalendar.SetDate(SafeCast.ToDate(txtValue.Text, default(DateTime)));
   
            }

        }

        /// <summary>
        /// Checks the value converts to the column's type; on failure it cancels the validation and
        /// shows an alert naming the expected range or type. Types without a case, such as Double,
        /// DateTime and text, pass unchecked.
        /// </summary>
        private void zzValidateValue(object value, System.ComponentModel.CancelEventArgs e)
        {
            if (zzSelectedColumn() == null)
                return;

            switch (zzSelectedColumn().DataType)
            {
                case FilterColumnDataTypeEnum.Boolean:
                    break;
                case FilterColumnDataTypeEnum.Decimal:
                    if (SafeCast.IsConvertableTo<decimal>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid decimal number.", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Float:
                    if (SafeCast.IsConvertableTo<float>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid floating point number.", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Int8:
                    if (SafeCast.IsConvertableTo<sbyte>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid integer in the range of -127 to 127.", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Int32:
                    if (SafeCast.IsConvertableTo<int>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid integer value (32bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Int64:
                    if (SafeCast.IsConvertableTo<long>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid integer value (64bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Int16:
                    if (SafeCast.IsConvertableTo<short>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid integer value (16bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.UInt8:
                    if (SafeCast.IsConvertableTo<byte>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid integer in the range of 0 to 255.", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.UInt32:
                    if (SafeCast.IsConvertableTo<uint>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid positive integer value (32bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.UInt64:
                    if (SafeCast.IsConvertableTo<ulong>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid positive integer value (64bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.UInt16:
                    if (SafeCast.IsConvertableTo<ushort>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid positive integer value (16bit).", "Value");
                    }
                    break;
                case FilterColumnDataTypeEnum.Date:
                    if (SafeCast.IsConvertableTo<DateTime>(value) == false)
                    {
                        e.Cancel = true;
                        Messaging.Alert(this, "Please enter a valid date.", "Value");
                    }
                    break;
            }
        }

        /// <summary>
        /// The whole value of the multi-value control is checked with the same per-type rules as
        /// the text combo.
        /// </summary>
        private void ctlValues_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            zzValidateValue(ctlValues.Value, e);
        }

        /// <summary>
        /// Writes the picked date as short date text into the combo, which zzValue later parses
        /// back to a DateTime.
        /// </summary>
        private void monthCalendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            txtValue.Text = monthCalendar.SelectionStart.ToShortDateString();
        }

        /// <summary>
        /// Checks run only for user or unspecified close reasons, so closes for other reasons such
        /// as shutdown never stop here. Cancel sets a Cancel result, and the Cancel button does not
        /// cause validation, so it always closes; only an OK close can be refused.
        /// </summary>
        private void frmFilterTerm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
                return; // Dont validate the control if the form is not merely being closed by the user. (Cancellation should always work).
            if (DialogResult == DialogResult.OK)
                e.Cancel = !zzValidInput();
        }

        /// <summary>
        /// A column is the only input required; the value has already been checked by the controls'
        /// Validating handlers.
        /// </summary>
        private bool zzValidInput()
        {
            if (lvColumn.SelectedItems.Count == 0)
            {
                Messaging.Alert(this, "Please select a column.", this.Text);
                return false;
            }
            return true;
        }
    }
}
