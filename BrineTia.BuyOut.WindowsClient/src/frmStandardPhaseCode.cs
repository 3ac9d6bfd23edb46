using System;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// Creates a standard phase under a parent (or at the top) or edits one. OK saves through the
    /// current database and stays open while the Core's validation refuses the entry.
    /// </summary>
    public class frmStandardPhaseCode : DialogBase
    {
        private StandardPhase mPhase;
        private readonly TextBox txtPhaseCode;
        private readonly TextBox txtDescription;
        private readonly TextBox txtNotes;

        public frmStandardPhaseCode()
        {
            Name = "frmStandardPhaseCode";
            Text = "Standard Phase Code";
            txtPhaseCode = EntryFields.Add(this, "txtPhaseCode", "Phase Code", new TextBox(), 0);
            txtDescription = EntryFields.Add(this, "txtDescription", "Description", new TextBox(), 1);
            txtNotes = EntryFields.Add(this, "txtNotes", "Notes", new TextBox(), 2);
        }

        public DialogResult ShowDialog(IWin32Window owner, long? parentPhaseId)
        {
            return ShowDialog(owner, new StandardPhase { ParentPhaseId = parentPhaseId });
        }

        public DialogResult ShowDialog(IWin32Window owner, StandardPhase phase)
        {
            mPhase = phase;
            return ShowDialog(owner);
        }

        protected override void zzCopyDataToUI()
        {
            txtPhaseCode.Text = mPhase.PhaseCode;
            txtDescription.Text = mPhase.Description;
            txtNotes.Text = mPhase.Notes;
        }

        protected override bool zzIsValid()
        {
            mPhase.PhaseCode = txtPhaseCode.Text;
            mPhase.Description = txtDescription.Text;
            mPhase.Notes = txtNotes.Text;
            return EntryFields.Save(this, Program.BuyOutApp.CurrentDatabase.StandardPhases, mPhase);
        }
    }

    /// <summary>
    /// The captioned entry boxes and the save of the standard phase and item dialogs.
    /// </summary>
    internal static class EntryFields
    {
        public static T Add<T>(Form form, string name, string caption, T box, int row) where T : Control
        {
            form.Controls.Add(new Label { Text = caption, Left = 12, Top = 15 + row * 30, AutoSize = true });
            box.Name = name;
            box.SetBounds(120, 12 + row * 30, form.ClientSize.Width - 135, 20);
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            form.Controls.Add(box);
            return box;
        }

        /// <summary>
        /// Creates or updates the model. A validation failure is shown and gives false; a failed
        /// update of a stored model reads it back, so it never holds what was not saved.
        /// </summary>
        public static bool Save<T>(Form form, ControllerBase<T> controller, T model) where T : ModelBase, new()
        {
            try
            {
                if (model.IsNew) controller.Create(model);
                else controller.Update(model);
                return true;
            }
            catch (Exception ex)
            {
                if (!model.IsNew) controller.Read(model);
                if (ex is DataValidationException) Messaging.Alert(form, ex.Message, ((DataValidationException)ex).PropertyName);
                else ex.HandleUnexpected(form);
                return false;
            }
        }
    }
}
