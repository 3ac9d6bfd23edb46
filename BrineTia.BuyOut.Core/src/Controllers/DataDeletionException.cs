/*
 * Exception carrying the reason a record's deletion is refused, as its message.
 */
using BrineTia.Common.Diagnostics;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DataDeletionException : Exception
    {
        public DataDeletionException(string reason) : base(reason) { }
    }
}
