/*
 * Loads every DLL in the Plugins folder under the program's base directory and registers each
 * non-abstract subclass of T found there as a PlugIn, keyed by TypeGUID. Building a PlugIn creates
 * one instance to read its TypeGUID and Name, so plug-in constructors run during the scan. A file
 * that throws is logged and skipped. EstimatingPlugInCollection and OperationsPlugInCollection fix
 * T for the two plug-in kinds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using BrineTia.Common;
using BrineTia.Common.Diagnostics;

namespace BrineTia.BuyOut.Core.PlugIns
{
    /// <summary>
    /// The plug-ins of one kind found in the Plugins folder beside the program, keyed by TypeGUID.
    /// </summary>
    public class PlugInCollection<T> : SimpleCollection<PlugIn<T>> where T : PlugInBase
    {
        public PlugInCollection()
        {
            string folder = PlugInFolder;
            // A missing folder leaves the collection empty rather than raising an error.
            if (!Directory.Exists(folder)) return;

            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                // The try wraps the whole type loop, so an exception from one type also ends the
                // scan of the rest of that file.
                try
                {
                    Assembly asm = System.Reflection.Assembly.LoadFrom(file);
                    foreach (Type type in zzGetTypes(asm))
                    {
                        // Activator cannot create abstract types, and IsSubclassOf leaves out T
                        // itself.
                        if (type.IsAbstract || !type.IsSubclassOf(typeof(T))) continue;

                        PlugIn<T> plugIn = new PlugIn<T>(type, file);
                        // With duplicate TypeGUIDs the first type found is kept and later ones are
                        // dropped without a log entry.
                        if (!Contains(plugIn.TypeGUID)) Add(plugIn, plugIn.TypeGUID);
                    }
                }
                catch (Exception e_)
                {
                    // A file that is no plug-in assembly, or one that cannot load, is skipped.
                    Logging.LogException(e_, "file", file);
                }
            }
        }

        /// <summary>
        /// The Plugins folder under the program's folder.
        /// </summary>
        public static string PlugInFolder
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
            }
        }

        public bool Exists(string typeGUID)
        {
            // A null id is looked up as an empty string instead of being passed on.
            return Contains(typeGUID ?? "");
        }

        private static Type[] zzGetTypes(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e_)
            {
                // Types that failed to load come back as null in Types, and the loadable ones are
                // still scanned.
                return e_.Types.Where(t => t != null).ToArray();
            }
        }
    }

    public class EstimatingPlugInCollection : PlugInCollection<EstimatingPlugInBase>
    {
    }

    public class OperationsPlugInCollection : PlugInCollection<OperationsPlugInBase>
    {
    }
}
