/*
 * Column names from SQL Server's INFORMATION_SCHEMA.COLUMNS view, held as string constants.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement.InformationSchema
{
  public static class ColumnSchema
  {
    public const string Schema = "TABLE_SCHEMA";
    public const string Table = "TABLE_NAME";
    public const string ColumnName = "COLUMN_NAME";
    public const string DataType = "DATA_TYPE";
    public const string CharacterMaxLen = "CHARACTER_MAXIMUM_LENGTH";
    /// <summary>
    /// IS_NULLABLE holds the text YES or NO, not a bit.
    /// </summary>
    public const string IsNullable = "IS_NULLABLE";
  }
}
