/*
 * Columns of INFORMATION_SCHEMA.TABLES; BASE TABLE is the TABLE_TYPE value that marks tables
 * rather than views.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement.InformationSchema
{
  public static class TableSchema
  {
    public const string Schema = "TABLE_SCHEMA";
    public const string Table = "TABLE_NAME";
    public const string TableType = "TABLE_TYPE";
    public const string BaseTable = "BASE TABLE";
  }
}
