/*
 * Sort order choice; Ascending is zero and so the default.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement
{
  public enum SortDirectionEnum
  {
    Ascending,
    Descending
  }
}
