/*
 * A dialog that imports an estimate into a buyout package. Construction lays out five entry fields
 * and a job picker, and zzCopyDataToUI pre-checks item types from the general settings. Leaving
 * the estimate id box asks the estimating system for the job number and WBS fields, and choosing a
 * WBS field refills the WBS values. On OK, zzIsValid runs the import with the checked types, the
 * chosen field key and the typed value. mPackage is set only by the ShowDialog overload that takes
 * a package.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// Imports an estimate of the estimating system into a buyout package. Leaving the estimate id
    /// fills its job number and extra WBS fields from the estimating system; the job number may be
    /// chosen in the operations system. OK imports through the current database and stays open,
    /// telling the message, while the import fails.
    /// </summary>
    public class frmImportEstimate : DialogBase
    {
        /// <summary>
        /// The item types an estimate brings, each with its import default and quote group
        /// assignment in the general settings.
        /// </summary>
        internal static readonly EstimateItemTypeEnum[] ItemTypes = { EstimateItemTypeEnum.Labor, EstimateItemTypeEnum.Material, EstimateItemTypeEnum.Subcontract, EstimateItemTypeEnum.Equipment, EstimateItemTypeEnum.Other };

        private BuyOutPackage mPackage;
        /// <summary>
        /// Holds the id last queried. Its empty start means leaving an untouched, empty box queries
        /// nothing, and WBS values are looked up under this id rather than the box's current text.
        /// </summary>
        private string mEstimateId = "";
        private readonly TextBox txtEstimateId;
        private readonly TextBox txtJobNumber;
        private readonly Button cmdSelectJob = new Button { Name = "cmdSelectJob", Text = "...", Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly ComboBox ddlWbsField;
        private readonly ComboBox ddlWbsValue;
        private readonly CheckedListBox lstItemTypes;

        public frmImportEstimate()
        {
            Name = "frmImportEstimate";
            Text = "Import Estimate";
            // Room under the four fields for the list of item types.
            ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + 80);
            txtEstimateId = EntryFields.Add(this, "txtEstimateId", "Estimate Id", new TextBox(), 0);
            txtJobNumber = EntryFields.Add(this, "txtJobNumber", "Job Number", new TextBox(), 1);
            ddlWbsField = EntryFields.Add(this, "ddlWbsField", "Extra WBS Field", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 2);
            ddlWbsValue = EntryFields.Add(this, "ddlWbsValue", "WBS Value", new ComboBox(), 3);
            lstItemTypes = EntryFields.Add(this, "lstItemTypes", "Item Types", new CheckedListBox { CheckOnClick = true }, 4);
            // Stretches the list down to 10 pixels above OK, wherever the base dialog placed that
            // button.
            lstItemTypes.Height = cmdOK.Top - lstItemTypes.Top - 10;
            txtJobNumber.Width -= 40;
            // The box was narrowed by 40 so this 35-wide button fits 5 pixels to its right.
            cmdSelectJob.SetBounds(txtJobNumber.Right + 5, txtJobNumber.Top - 2, 35, 24);
            Controls.Add(cmdSelectJob);
            foreach (EstimateItemTypeEnum type in ItemTypes)
                lstItemTypes.Items.Add(type);
            // The blank first item stands for no extra WBS field; index 0 is read as none by
            // zzWbsField and zzQueryWbsValues.
            ddlWbsField.Items.Add("");
            // Wrapped in zzTry so a failing query shows its message instead of escaping the event
            // handler.
            txtEstimateId.Leave += (s, e) => zzTry(zzQueryEstimate);
            ddlWbsField.SelectedIndexChanged += (s, e) => zzTry(zzQueryWbsValues);
            cmdSelectJob.Click += (s, e) => zzTry(zzSelectJob);
        }

        public DialogResult ShowDialog(IWin32Window owner, BuyOutPackage package)
        {
            mPackage = package;
            return ShowDialog(owner);
        }

        private static EstimatingPlugInBase Estimating { get { return Program.BuyOutApp.CurrentDatabase.EstimatingSystem; } }

        protected override void zzCopyDataToUI()
        {
            GeneralSettings settings = Program.BuyOutApp.CurrentDatabase.GeneralSettings.Read();
            for (int i = 0; i < lstItemTypes.Items.Count; i++)
                lstItemTypes.SetItemChecked(i, (bool)typeof(GeneralSettings).GetProperty("Import" + lstItemTypes.Items[i] + "Default").GetValue(settings));
            cmdSelectJob.Enabled = Program.BuyOutApp.CurrentDatabase.IsConfigured();
        }

        /// <summary>
        /// Shows what fails as its message; the dialog stays as it is.
        /// </summary>
        private bool zzTry(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                Messaging.Alert(this, ex.Message, Text);
                return false;
            }
        }

        private void zzQueryEstimate()
        {
            // Unchanged text reissues nothing, so tabbing through the box keeps the job number and
            // WBS choices.
            if (txtEstimateId.Text == mEstimateId)
                return;
            mEstimateId = txtEstimateId.Text;
            // Overwrites any job number typed or picked before.
            txtJobNumber.Text = Estimating.QueryEstimateJobNumber(mEstimateId);
            ddlWbsField.Items.Clear();
            ddlWbsField.Items.Add("");
            ddlWbsField.Items.AddRange(Estimating.QueryWbsFields(mEstimateId).ToArray());
            // Selecting the blank item runs zzQueryWbsValues, which empties the value list left
            // from the previous estimate.
            ddlWbsField.SelectedIndex = 0;
        }

        private void zzQueryWbsValues()
        {
            ddlWbsValue.Items.Clear();
            // The value box is editable, so typed text is cleared along with the items.
            ddlWbsValue.Text = "";
            if (ddlWbsField.SelectedIndex > 0)
                ddlWbsValue.Items.AddRange(Estimating.QueryWbsValues(mEstimateId, zzWbsField()).ToArray());
        }

        private string zzWbsField()
        {
            // Non-blank items are KeyedTextItem<string>; the key, not the shown text, goes to the
            // estimating system and the import.
            return ddlWbsField.SelectedIndex > 0 ? ((KeyedTextItem<string>)ddlWbsField.SelectedItem).Key : "";
        }

        private void zzSelectJob()
        {
            string jobNumber = txtJobNumber.Text, description = "";
            // The picker starts from the current job number; only OK replaces it, and the
            // description is discarded.
            if (ExternalUI.Operations.SelectJob(this, ref jobNumber, ref description) == DialogResult.OK)
                txtJobNumber.Text = jobNumber;
        }

        protected override bool zzIsValid()
        {
            Func<EstimateItemTypeEnum, bool> import = type => lstItemTypes.CheckedItems.Contains(type);
            // False from zzTry keeps the dialog open. The estimate id is taken from the box as it
            // stands, not from mEstimateId.
            return zzTry(() => Program.BuyOutApp.CurrentDatabase.BuyOutPackages.ImportEstimate(mPackage, txtEstimateId.Text, txtJobNumber.Text,
                import(EstimateItemTypeEnum.Labor), import(EstimateItemTypeEnum.Material), import(EstimateItemTypeEnum.Subcontract),
                import(EstimateItemTypeEnum.Equipment), import(EstimateItemTypeEnum.Other), zzWbsField(), ddlWbsValue.Text));
        }
    }
}
