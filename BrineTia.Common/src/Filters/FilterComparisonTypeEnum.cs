/*
 * Comparison kinds as distinct bits, so several can be OR-combined; All is -1, every bit set, and
 * None is zero.
 */
namespace BrineTia.Common.Filters
{
  public enum FilterComparisonTypeEnum
  {
    All = (-1),
    None = (0),
    EqualTo = (1 << 0),
    NotEqualTo = (1 << 1),
    GreaterThan = (1 << 2),
    GreaterOrEqual = (1 << 3),
    LessThan = (1 << 4),
    LessOrEqual = (1 << 5),
    Like = (1 << 6),
    NotLike = (1 << 7),
    OneOf = (1 << 8),
    NotOneOf = (1 << 9),
    Default = (1 << 10),
  }
}
