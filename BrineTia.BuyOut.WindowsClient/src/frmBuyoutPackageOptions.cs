/*
 * Lets the user pick the company and contact stored as FromCompanyId and FromContactId on a buyout
 * package. The ShowDialog overload stores the package before showing the form, and both overridden
 * DialogBase hooks read it. mCompany holds the working company, loaded from the package or picked
 * through ExternalUI, and zzShowCompany refills the contacts from it each time. zzIsValid alone
 * copies the choices back and saves.
 */
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// A buyout package's options: "Your Company", the company (chosen in the estimating system's
    /// address book and imported) and one of its contacts that requests for quote and purchase
    /// orders come from. OK saves them on the package through the current database.
    /// </summary>
    public class frmBuyoutPackageOptions : DialogBase
    {
        private BuyOutPackage mPackage;
        private Company mCompany;
        private readonly TextBox txtCompany;
        private readonly Button cmdSelectCompany = new Button { Name = "cmdSelectCompany", Text = "...", Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly ComboBox ddlContact;

        public frmBuyoutPackageOptions()
        {
            Name = "frmBuyoutPackageOptions";
            Text = "Buyout Package Options";
            txtCompany = EntryFields.Add(this, "txtCompany", "Your Company", new TextBox { ReadOnly = true }, 0);
            ddlContact = EntryFields.Add(this, "ddlContact", "Contact", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, 1);
            // Narrowed by 40 pixels so the 35-wide button and its 5-pixel gap fit where the box
            // used to end.
            txtCompany.Width -= 40;
            cmdSelectCompany.SetBounds(txtCompany.Right + 5, txtCompany.Top - 2, 35, 24);
            Controls.Add(cmdSelectCompany);
            cmdSelectCompany.Click += (s, e) => zzSelectCompany();
        }

        public DialogResult ShowDialog(IWin32Window owner, BuyOutPackage package)
        {
            mPackage = package;
            return ShowDialog(owner);
        }

        protected override void zzCopyDataToUI()
        {
            mCompany = mPackage.FromCompanyId == null ? null : Program.BuyOutApp.CurrentDatabase.Companies.SafeRead(mPackage.FromCompanyId.Value);
            zzShowCompany();
            // Runs after zzShowCompany has picked the first contact, so a stored contact replaces
            // that choice; with no match FirstOrDefault gives null and nothing stays selected.
            ddlContact.SelectedItem = ddlContact.Items.Cast<CompanyContact>().FirstOrDefault(c => c.ContactId == mPackage.FromContactId);
        }

        private void zzSelectCompany()
        {
            string id = "";
            Company company = null;
            try
            {
                // Only OK continues; a cancel or a failure keeps the current company and contacts.
                if (ExternalUI.SelectCompany(this, SourceTypeEnum.Estimating, true, ref id, ref company, CompanyQueryTypeEnum.Customer) != DialogResult.OK)
                    return;
            }
            catch (System.Exception ex)
            {
                Messaging.Alert(this, ex.Message, Text);
                return;
            }
            mCompany = company;
            zzShowCompany();
        }

        /// <summary>
        /// Shows the company and lists its contacts, the first chosen.
        /// </summary>
        private void zzShowCompany()
        {
            txtCompany.Text = mCompany == null ? "" : mCompany.Name;
            // Cleared before the null check so no contacts of a former company remain.
            ddlContact.Items.Clear();
            if (mCompany == null)
                return;
            ddlContact.Items.AddRange(Program.BuyOutApp.CurrentDatabase.CompanyContacts.Query(mCompany.CompanyId).ToArray());
            if (ddlContact.Items.Count > 0)
                ddlContact.SelectedIndex = 0;
        }

        protected override bool zzIsValid()
        {
            // Only this method writes to mPackage; an empty contact list saves a null
            // FromContactId.
            mPackage.FromCompanyId = mCompany == null ? (long?)null : mCompany.CompanyId;
            mPackage.FromContactId = ddlContact.SelectedItem == null ? (long?)null : ((CompanyContact)ddlContact.SelectedItem).ContactId;
            return EntryFields.Save(this, Program.BuyOutApp.CurrentDatabase.BuyOutPackages, mPackage);
        }
    }
}
