namespace BrineTia.Common
{
    /// <summary>
    /// Where users get help.
    /// </summary>
    public static class ApplicationHelp
    {
        /// <summary>
        /// The address problem reports are sent to, as "Name &lt;address&gt;".
        /// </summary>
        public static string SupportEmail => "Buyout Support <support@vendor.example>";
    }
}
