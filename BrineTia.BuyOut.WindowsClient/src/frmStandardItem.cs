using System;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// Creates a standard item in a phase or edits one. OK saves through the current database and
    /// stays open while the Core's validation refuses the entry.
    /// </summary>
    public class frmStandardItem : DialogBase
    {
        private StandardItem mItem;
        private readonly TextBox txtItemNumber;
        private readonly TextBox txtDescription;
        private readonly ComboBox ddlItemType;
        private readonly TextBox txtUnitOfMeasure;
        private readonly TextBox txtNotes;

        public frmStandardItem()
        {
            Name = "frmStandardItem";
            Text = "Standard Item";
            txtItemNumber = EntryFields.Add(this, "txtItemNumber", "Item Number", new TextBox(), 0);
            txtDescription = EntryFields.Add(this, "txtDescription", "Description", new TextBox(), 1);
            ddlItemType = EntryFields.Add(this, "ddlItemType", "Item Type", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 2);
            txtUnitOfMeasure = EntryFields.Add(this, "txtUnitOfMeasure", "Unit of Measure", new TextBox(), 3);
            txtNotes = EntryFields.Add(this, "txtNotes", "Notes", new TextBox(), 4);
            foreach (EstimateItemTypeEnum type in Enum.GetValues(typeof(EstimateItemTypeEnum)))
                ddlItemType.Items.Add(type);
        }

        public DialogResult ShowDialog(IWin32Window owner, long standardPhaseId)
        {
            return ShowDialog(owner, new StandardItem { StandardPhaseId = standardPhaseId });
        }

        public DialogResult ShowDialog(IWin32Window owner, StandardItem item)
        {
            mItem = item;
            return ShowDialog(owner);
        }

        protected override void zzCopyDataToUI()
        {
            txtItemNumber.Text = mItem.ItemNumber;
            txtDescription.Text = mItem.Description;
            ddlItemType.SelectedItem = mItem.ItemType;
            txtUnitOfMeasure.Text = mItem.UnitOfMeasure;
            txtNotes.Text = mItem.Notes;
        }

        protected override bool zzIsValid()
        {
            mItem.ItemNumber = txtItemNumber.Text;
            mItem.Description = txtDescription.Text;
            mItem.ItemType = (EstimateItemTypeEnum)ddlItemType.SelectedItem;
            mItem.UnitOfMeasure = txtUnitOfMeasure.Text;
            mItem.Notes = txtNotes.Text;
            return EntryFields.Save(this, Program.BuyOutApp.CurrentDatabase.StandardItems, mItem);
        }
    }
}
