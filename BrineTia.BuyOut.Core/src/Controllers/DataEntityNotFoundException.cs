/*
 * Exception with no message or data, signaling that a record lookup found nothing.
 */
using BrineTia.Common.Diagnostics;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DataEntityNotFoundException : Exception
    {
        public DataEntityNotFoundException() : base()
        {
        }
    }
}
