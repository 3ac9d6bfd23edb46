/*
 * Exception with no message or data, signaling that an insert failed.
 */
using BrineTia.Common.Diagnostics;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DataEntityInsertFailed : Exception
    {
        public DataEntityInsertFailed() : base()
        {
        }
    }
}
