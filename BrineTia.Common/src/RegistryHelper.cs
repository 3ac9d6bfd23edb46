using Microsoft.Win32;
using System;
using System.IO;

namespace BrineTia.Common
{
    /// <summary>
    /// Static helper over the registry. Every public call opens its base key and subkey itself and
    /// disposes both before returning.
    /// </summary>
    public static class RegistryHelper
    {
        private const string ROOTKEY = @"SOFTWARE\BrineTia\";
        private const string PREFKEY = "Preferences";

        /// <summary>
        /// Returns a value from the registry, or returns default(T)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hive"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static T GetRegistryValue<T>(RegistryHive hive, string key, string value, RegistryView view = RegistryView.Default)
        {
            try
            {
                // Passes default(T) as the fallback, so a missing value returns default(T) instead
                // of throwing.
                return GetRegistryValue<T>(hive, key, value, default(T), view);
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "hive", hive,
                    "key", key,
                    "value", value,
                    "view", view);
            }
        }
        /// <summary>
        /// Returns a key value and provides a default value if it doesn't exist.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hive"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static T GetRegistryValue<T>(RegistryHive hive, string key, string name, T defaultValue, RegistryView view = RegistryView.Default)
        {
            try
            {
                // zzGetKey creates an absent subkey only for writing, so a read of a missing key
                // gets null and returns defaultValue.
                using (RegistryKey rootKey = zzHive(hive, view))
                {
                    using (RegistryKey parentKey = zzGetKey(rootKey, key))
                    {
                        // The fallback goes to GetValue, so a missing name returns defaultValue
                        // without depending on the cast below.
                        object rValue = parentKey == null ? defaultValue : parentKey.GetValue(name, defaultValue);
                        // A value read from the registry is not a bool: a DWORD arrives as int and
                        // a REG_SZ as string. Bool requests therefore go through
                        // SafeCast.ToBoolean, where 1, "1" and "yes" all become true.
                        if (typeof(bool) == typeof(T))
                        {
                            rValue = SafeCast.ToBoolean(rValue);
                        }
                        // Any other T is a plain cast. A stored value of a different runtime type,
                        // such as a REG_SZ read as int, throws InvalidCastException, which is
                        // logged and rethrown.
                        return (T)rValue;
                    }
                }
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "hive", hive,
                    "key", key,
                    "name", name,
                    "defaultValue", defaultValue,
                    "view", view);
            }
        }

        /// <summary>
        /// Sets a key value.
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="kind"></param>
        /// <param name="view"></param>
        public static void SetRegistryValue(RegistryHive hive, string key, string name, object value, RegistryValueKind kind = RegistryValueKind.String, RegistryView view = RegistryView.Default)
        {
            try
            {
                using (RegistryKey rootKey = zzHive(hive, view))
                {
                    // Opened for writing. A missing key is created with read/write access on its
                    // subtree.
                    using (RegistryKey parentKey = zzGetKey(rootKey, key, true))
                    {
                        parentKey.SetValue(name, value, kind);
                    }
                }
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "hive", hive,
                    "key", key,
                    "name", name,
                    "value", value,
                    "kind", kind,
                    "view", view);
            }
        }

        /// <summary>
        /// Returns the value of a user preference.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <param name="subKey"></param>
        /// <returns></returns>
        public static T GetUserPreference<T>(string name, T defaultValue = default, string subKey = "")
        {
            string appName = Path.GetFileNameWithoutExtension(ApplicationInfo.EntryAssemblyName());
            // Always reads HKEY_CURRENT_USER in the default view, so preferences are per user, and
            // the key is created on the first write.
            return GetRegistryValue(RegistryHive.CurrentUser, zzPreferencesKey(subKey), name, defaultValue);
        }

        /// <summary>
        /// Sets the value of a user preference.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="subKey"></param>
        /// <param name="kind"></param>
        public static void SetUserPreference(string name, object value, string subKey = "", RegistryValueKind kind = RegistryValueKind.String)
        {
            string appName = Path.GetFileNameWithoutExtension(ApplicationInfo.EntryAssemblyName());
            SetRegistryValue(RegistryHive.CurrentUser, zzPreferencesKey(subKey), name, value, kind);
        }

        /// <summary>
        /// An empty subKey ends the path at the Preferences key. Any other subKey is appended as a
        /// child key beneath it.
        /// </summary>
        private static string zzPreferencesKey(string subKey = "")
        {
            return ROOTKEY + @"\" + PREFKEY + (subKey != "" ? @"\" + subKey : "");
        }


        /// <summary>
        /// Deletes a key from the registry.
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="keyToDelete"></param>
        /// <param name="view"></param>
        public static void DeleteRegistryKey(RegistryHive hive, string keyToDelete, RegistryView view = RegistryView.Default)
        {
            using (RegistryKey rootKey = zzHive(hive, view))
            {
                // Removes the key with all its descendants. It throws when the key does not exist,
                // and unlike the reads and writes it is not logged.
                rootKey.DeleteSubKeyTree(keyToDelete);
            }
        }


        /// <summary>
        /// Returns a collection of sub-keys for the specified parent key.
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="parentKey"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static string[] GetRegistryKeys(RegistryHive hive, string parentKey, RegistryView view = RegistryView.Default)
        {
            using (RegistryKey rootKey = zzHive(hive, view))
            {
                // Opened read-only and never created here. A missing parent key yields an empty
                // array rather than null.
                using (RegistryKey theKey = rootKey.OpenSubKey(parentKey))
                {
                    if (theKey == null)
                        return new string[] { };
                    return theKey.GetSubKeyNames();
                }
            }
        }

        private static RegistryKey zzGetKey(RegistryKey parentKey, string keyPath, bool forWriting = false)
        {
            try
            {
                // Opens first and, when writing, creates only when absent. CreateSubKey also
                // creates every missing key along the path.
                RegistryKey rKey = parentKey.OpenSubKey(keyPath, forWriting);
                if (rKey == null && forWriting)
                    rKey = parentKey.CreateSubKey(keyPath, forWriting ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.Default);
                return rKey;
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "keyPath", keyPath,
                    "forWriting", forWriting);
            }
        }
        private static RegistryKey zzHive(RegistryHive hive, RegistryView regView = RegistryView.Default)
        {
            try
            {
                // With RegistryView.Default the view follows the bitness of the process. Pass
                // Registry64 or Registry32 to reach a specific view.
                return RegistryKey.OpenBaseKey(hive, regView);
            }
            catch (Exception exc)
            {
                throw Diagnostics.Logging.LogException(
                    exc,
                    "hive", hive,
                    "regView", regView);
            }
        }
    }
}
