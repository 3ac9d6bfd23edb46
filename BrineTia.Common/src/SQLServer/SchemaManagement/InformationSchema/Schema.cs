/*
 * Names of the INFORMATION_SCHEMA schema, its TABLES, VIEWS and SCHEMATA views, and SCHEMATA's
 * SCHEMA_NAME column.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement.InformationSchema
{
  public static class Schema
  {
    public const string InformationSchema = "INFORMATION_SCHEMA";
    public const string Tables = "TABLES";
    public const string Views = "VIEWS";
    public const string Schemata = "SCHEMATA";
    public const string SchemaName = "SCHEMA_NAME";
  }
}
