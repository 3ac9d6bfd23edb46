using System.Drawing;
using BrineTia.Common.WindowsClient;
using BrineTia.Common.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.WindowsClient
{
    /// <summary>
    /// Asks for a quote's lump sum price; the Quote Groups window sets it on OK.
    /// </summary>
    public class frmLumpSumPrice : DialogBase
    {
        public readonly NumericTextBox txtPrice;

        public frmLumpSumPrice(string vendorName)
        {
            Name = "frmLumpSumPrice";
            Text = "Lump Sum Price - " + vendorName;
            ClientSize = new Size(426, 120);
            txtPrice = EntryFields.Add(this, "txtPrice", "Price", new NumericTextBox(), 0);
        }

        protected override bool zzIsValid()
        {
            return true;
        }
    }
}
