/*
 * Defines a grid column whose cells are EllipsesBoxCell instances and that hands a button click
 * handler to them through its cell template. The grid clones the template for each new cell, and
 * EllipsesBoxCell.Clone copies the handler, so a handler set here reaches cells created after it
 * is set. The cell's InitializeEditingControl then wires that handler to the editing control's
 * ButtonClick.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrineTia.Common.WindowsClient.CustomControls.DataGridViewControls
{
    /// <summary>
    /// DataGridViewColumn to display EllipsesBoxCell.
    /// </summary>
    public class EllipsesBoxColumn : DataGridViewColumn
    {
        private EventHandler buttonClickHandler;

        /// <summary>
        /// Constructor for EllipsesBoxColumn.
        /// </summary>
        public EllipsesBoxColumn()
            : base(new EllipsesBoxCell())
        { }

        /// <summary>
        /// Click event handler for Ellipses button.
        /// </summary>
        public EventHandler ButtonClickHandler
        {
            get { return this.buttonClickHandler; }
            set
            {
                EllipsesBoxCell cell = this.CellTemplate as EllipsesBoxCell;
                if (cell != null)
                {
                    if (value != null)
                    {
                        // A non-null value is combined into the template's delegate instead of
                        // replacing it, so whatever the template already holds stays attached.
                        cell.ButtonClickHandler += value;
                    }
                    else
                    {
                        // The getter returns the field, which still holds the previous handler, so
                        // only that handler is detached from the template.
                        if (ButtonClickHandler != null)
                        {
                            cell.ButtonClickHandler -= this.buttonClickHandler;
                        }
                    }
                }
                this.buttonClickHandler = value;
            }
        }

        /// <summary>
        /// See base documentation.
        /// </summary>
        [
            Category("Behavior"),
            Description("The template cell that is used for other cells in the column."),
            Browsable(false)
        ]
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                // A null template passes. An EllipsesBoxCell passes the type check, and any value
                // that fails it throws InvalidCastException before the base template changes.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(EllipsesBoxCell)))
                {
                    throw new InvalidCastException("Must be a EllipsesBoxCell");
                }
                base.CellTemplate = value;
            }
        }
    }
}
