/*
 * Validation failure carrying a message and the name of the offending property; PropertyName is
 * empty when the thrower names none.
 */
using BrineTia.Common.Diagnostics;
using System;

namespace BrineTia.BuyOut.Core.Controllers
{
    public class DataValidationException : Exception
    {
        private string mPropertyName;

        public DataValidationException(string message, string propertyName="") : base(message)
        {
            mPropertyName = propertyName;
        }

        public string PropertyName
        {
            get
            {
                return mPropertyName;
            }
        }
    }
}
