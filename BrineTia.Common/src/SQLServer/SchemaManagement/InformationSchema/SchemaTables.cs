/*
 * Schema-qualified name of the view that lists table and view columns.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement.InformationSchema
{
  public static class SchemaTables
  {
    public const string ColumnSchema = "INFORMATION_SCHEMA.COLUMNS";
  }
}
