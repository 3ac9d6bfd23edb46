/*
 * Two SQL Server login modes; WindowsAuthentication is zero, the default.
 */
namespace BrineTia.Common.SQLServer
{
  public enum SQLServerAuthenticationTypeEnum
  {
    WindowsAuthentication,
    SQLServerAuthentication
  }
}
