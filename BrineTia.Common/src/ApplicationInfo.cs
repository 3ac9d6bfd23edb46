using System.Reflection;

namespace BrineTia.Common
{
    /// <summary>
    /// Names and version of the running program, taken from its entry assembly, or from this
    /// library when there is none (e.g. when loaded by a host).
    /// </summary>
    public static class ApplicationInfo
    {
        private static Assembly zzEntryAssembly() => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

        /// <summary>
        /// The simple name of the entry assembly, e.g. BrineTia.BuyOut.WindowsClient.
        /// </summary>
        public static string EntryAssemblyName()
        {
            return zzEntryAssembly().GetName().Name;
        }

        /// <summary>
        /// The product name of the entry assembly, or its simple name when it declares none.
        /// </summary>
        public static string EntryAssemblyProductName()
        {
            var product = zzEntryAssembly().GetCustomAttribute<AssemblyProductAttribute>();
            return product == null || Utility.IsBlank(product.Product) ? EntryAssemblyName() : product.Product;
        }

        public static string PackageVersion()
        {
            return zzEntryAssembly().GetName().Version.ToString();
        }
    }
}
