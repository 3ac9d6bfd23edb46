/*
 * Two logical operators; And is zero and so the default.
 */
namespace BrineTia.Common.Filters
{
  public enum FilterLogicalOperatorEnum
  {
    And,
    Or
  }
}
