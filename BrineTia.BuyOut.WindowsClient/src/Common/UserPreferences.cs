using BrineTia.BuyOut.Core;

namespace BrineTia.BuyOut.WindowsClient.Common
{
    /// <summary>
    /// The client's choices kept per user through the Core's user preferences (HKCU).
    /// </summary>
    public static class UserPreferences
    {
        /// <summary>
        /// Whether the quote group table shows its details pane; shown until the user hides it.
        /// </summary>
        public static bool ShowQuoteGroupDetails
        {
            get { return BuyOutApplication.GetUserPreference("ShowQuoteGroupDetails", true); }
            set { BuyOutApplication.SetUserPreference("ShowQuoteGroupDetails", value.ToString()); }
        }
    }
}
