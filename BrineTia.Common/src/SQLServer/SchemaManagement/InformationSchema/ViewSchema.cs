/*
 * Columns of INFORMATION_SCHEMA.VIEWS; a view's schema and name sit in TABLE_-prefixed columns.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement.InformationSchema
{
  public static class ViewSchema
  {
    public const string SchemaName = "TABLE_SCHEMA";
    public const string ViewName = "TABLE_NAME";
    public const string ViewDefinition = "VIEW_DEFINITION";
  }
}
