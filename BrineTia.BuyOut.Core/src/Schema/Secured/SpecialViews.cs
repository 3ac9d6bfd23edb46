/*
 * Holds the names of the views kept under the SecuredView schema, including the QuoteItem and
 * VendorItem views.
 */
namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class SpecialViews
    {
        public const string Quote = "Quote";
        public const string QuoteItem = "QuoteItem";
        public const string QuoteGroup = "QuoteGroup";
        public const string BuyoutPackageSummary = "BuyoutPackageSummary";
        public const string VendorItem = "VendorItem";
    }
}
