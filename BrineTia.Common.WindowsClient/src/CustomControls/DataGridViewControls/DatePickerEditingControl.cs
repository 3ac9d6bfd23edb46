using System;
using System.Globalization;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// Editor for DatePickerCell: a date picker whose Value may be null. A null value stays null
    /// until a date is picked; Delete or Backspace clears it again.
    /// </summary>
    public class DatePickerEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        private DataGridView mDataGridView;
        private int mRowIndex;
        private bool mValueChanged = false;
        private bool mSettingValue = false;
        private DateTime? mValue = null;
        private bool mDroppedDown = false;

        public DatePickerEditingControl()
        {
            this.Format = DateTimePickerFormat.Short;
            // Mono raises DropDown without OnDropDown, and never CloseUp.
            this.DropDown += (s, e) => mDroppedDown = true;
        }

        /// <summary>
        /// The edited value; null for an empty cell.
        /// </summary>
        public new DateTime? Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                if (!value.HasValue)
                    return;
                mSettingValue = true;
                try
                {
                    base.Value = value.Value;
                }
                finally
                {
                    mSettingValue = false;
                }
            }
        }

        /// <summary>
        /// The text the cell shows for the value; a derived editor with another format overrides it.
        /// </summary>
        protected virtual string zzFormat(DateTime value)
        {
            return value.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
        }

        /// <summary>
        /// The picked value as the cell stores it: the date alone.
        /// </summary>
        protected virtual DateTime zzPicked()
        {
            return base.Value.Date;
        }

        private void zzChanged()
        {
            mValueChanged = true;
            mDataGridView?.NotifyCurrentCellDirty(true);
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            base.OnValueChanged(eventargs);
            if (mSettingValue)
                return;
            mValue = zzPicked();
            zzChanged();
        }

        /// <summary>
        /// The picker has the focus back when its calendar closes. A pick of the date already shown
        /// raises no ValueChanged, so an empty cell takes the date shown then.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (mDroppedDown && !mValue.HasValue)
            {
                mValue = zzPicked();
                zzChanged();
            }
            mDroppedDown = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                mValue = null;
                zzChanged();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        #region IDataGridViewEditingControl Members
        public object EditingControlFormattedValue
        {
            get { return mValue.HasValue ? zzFormat(mValue.Value) : ""; }
            set
            {
                DateTime parsed;
                if (value is string && DateTime.TryParse((string)value, out parsed))
                    this.Value = parsed;
                else
                    this.Value = null;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex
        {
            get { return mRowIndex; }
            set { mRowIndex = value; }
        }

        /// <summary>
        /// The picker keeps the keys that move between and change its date parts.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                case Keys.Delete:
                case Keys.Back:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // No preparation needs to be done.
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return mDataGridView; }
            set { mDataGridView = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return mValueChanged; }
            set { mValueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }
        #endregion
    }
}
