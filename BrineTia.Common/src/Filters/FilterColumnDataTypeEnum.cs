using System;

namespace BrineTia.Common.Filters
{
  /// <summary>
  /// Value type of a filterable column. Date is kept separate from DateTime, presumably so a
  /// date-only value can be compared without its time.
  /// </summary>
  public enum FilterColumnDataTypeEnum
  {
    SignedByte,   // sbyte
    SignedShort,  // short, Int16
    SignedInt,    // int, Int32
    SignedLong,   // long, Int64

    UnsignedByte,   // byte
    UnsignedShort,  // ushort, UInt16
    UnsignedInt,    // uint, UInt32
    UnsignedLong,   // ulong, UInt64

    Float,    // float
    Double,   // double
    Decimal,  // decimal

    Boolean,  // bool

    String, // string

    Date,
    DateTime, // System.DateTime

    Unknown,

    // The same types under the names the filter forms use.
    Int8 = SignedByte,
    Int16 = SignedShort,
    Int32 = SignedInt,
    Int64 = SignedLong,
    UInt8 = UnsignedByte,
    UInt16 = UnsignedShort,
    UInt32 = UnsignedInt,
    UInt64 = UnsignedLong,
  }
}
