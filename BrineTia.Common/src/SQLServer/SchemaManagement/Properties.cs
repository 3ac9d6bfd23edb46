/*
 * Two property name strings, Application and Version, held as constants.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement
{
  public static class Properties
  {
    public const string Application = "Application";
    public const string Version = "Version";
  }
}
