/*
 * Reports a mismatch between the stored database version and the one the code needs, with a
 * message naming both and pointing to the upgrade tool.
 */
using System;

namespace BrineTia.BuyOut.Core.Data
{
    public class DatabaseVersionException : System.Exception
    {
        private string mRequiredVersion;
        private string mCurrentVersion;

        /// <summary>
        /// Required version comes first: ("1.0.27", "1.0.26") gives "The current database version
        /// is 1.0.26.  The required version is 1.0.27. ...".
        /// </summary>
        public DatabaseVersionException(string requiredVersion, string currentVersion) : base(
            "The current database version is " + currentVersion + ".  The required version is " + requiredVersion + ".  Use Buyout Database Manager to upgrade the database."
            )
        {
            mRequiredVersion = requiredVersion;
            mCurrentVersion  = currentVersion;
        }

        public string RequiredVersion
        {
            get
            {
                return mRequiredVersion;
            }
        }

        public string CurrentVersion
        {
            get
            {
                return mCurrentVersion;
            }
        }
    }
}
