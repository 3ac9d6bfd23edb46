/*
 * Exception for an update conflict that carries the record's current stored version, so whoever
 * catches it can inspect that state.
 */
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DataEntityUpdateConflictException<T> : Exception where T : Models.ModelBase
    {
        private T mCurrentVersion;

        public DataEntityUpdateConflictException(T currentVersion)
        {
            mCurrentVersion = currentVersion;
        }

        public T CurrentVersion
        {
            get
            {
                return mCurrentVersion;
            }
        }
    }
}
