/*
 * Exception tied to a Database; it takes its message from the given exception and keeps both
 * objects, exposing only the Database.
 */
using System;

namespace BrineTia.BuyOut.Core.Data
{
    public class DatabaseManagementException : System.Exception
    {
        private Database        mDb;
        private System.Exception mEx;

        public DatabaseManagementException(Database db, System.Exception innerException) : base(innerException.Message)
        {
            mDb = db;
            mEx = innerException;
        }

        public Database Database
        {
            get
            {
                return mDb;
            }
        }
    }
}
