/*
 * Defines an empty marker attribute that can be applied only to properties. It carries no data, so
 * its only effect comes from code that checks a property for it.
 */
using System;

namespace BrineTia.BuyOut.Core.Models {
    [AttributeUsage(AttributeTargets.Property)]
    public class NullIfLongZero : System.Attribute {
    }
}
