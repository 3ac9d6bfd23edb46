/*
 * Builds one text description per assembly loaded in the current application domain, giving its
 * location, assembly version and target framework. GetList collects the assemblies and fills a
 * dictionary through the helper, then returns the dictionary's values as a list.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Runtime.Versioning;

namespace BrineTia.Common.Diagnostics {
    public static class LoadedAssemblies {
        public static List<string> GetList() {
            Dictionary<string, string> assemblyList = new Dictionary<string, string>();
            Assembly[] assembles = System.AppDomain.CurrentDomain.GetAssemblies();
            zzAddAssembliesToList(assemblyList, assembles);
            return assemblyList.Values.ToList();
        }
        static void zzAddAssembliesToList(Dictionary<string,string> list, Assembly[] assemblies) {
            foreach(Assembly a in assemblies) {
                // Keying on the upper-cased full name keeps one entry for names that differ only
                // in case. A dynamic assembly has no file, so it gets an empty location.
                string key = a.FullName.ToUpper();
                if(!list.ContainsKey(key))
                    list.Add(key, a.FullName + "\r\nLocation: "  + (a.IsDynamic ? "" : a.Location) + "\r\nAssembly Version: " + a.GetName().Version +  "\r\nFramework Version: " + GetFrameworkVersion(a));
            }
        }
        public static string GetFrameworkVersion(Assembly assembly) {
            TargetFrameworkAttribute attribute = assembly.GetCustomAttributes(true).OfType<TargetFrameworkAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                // Assemblies without a TargetFrameworkAttribute get this fixed text, because that
                // attribute first appeared with .NET Framework 4.
                return ".NET 2, 3 or 3.5";
            }
            return attribute.FrameworkDisplayName.Replace(".NET Framework", ".NET");
        }
    }
}
