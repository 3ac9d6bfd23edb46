using System.Windows.Forms;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// Asks for a new buyout package's description. OK creates the package through the current
    /// database and stays open while the Core's validation refuses the name.
    /// </summary>
    public class frmNewBuyOutPackage : DialogBase
    {
        private BuyOutPackage mPackage;
        private readonly TextBox txtDescription;

        public frmNewBuyOutPackage()
        {
            Name = "frmNewBuyOutPackage";
            Text = "New Buyout Package";
            txtDescription = EntryFields.Add(this, "txtDescription", "Description", new TextBox(), 0);
        }

        public DialogResult ShowDialog(IWin32Window owner, BuyOutPackage package)
        {
            mPackage = package;
            return ShowDialog(owner);
        }

        protected override bool zzIsValid()
        {
            mPackage.Description = txtDescription.Text;
            return EntryFields.Save(this, Program.BuyOutApp.CurrentDatabase.BuyOutPackages, mPackage);
        }
    }
}
