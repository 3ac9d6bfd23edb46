#!/usr/bin/env bash
# Loads the Sage Estimating stand-in (SageEstimating.sql: databases SageEstimates, SageAddressBook and SageStandardItems)
# into the SQL Server stand-in on localhost, which must be running (source scripts/services.sh start), as "sa".
# Databases of an earlier load are dropped first.
cd "$(dirname "$0")"
SQLSERVER_SA_PASSWORD="${SQLSERVER_SA_PASSWORD:-StandIn-sa-1}" csharp -r:System.Data -e '
var c = new System.Data.SqlClient.SqlConnection("Server=localhost;User ID=sa;Password=" + System.Environment.GetEnvironmentVariable("SQLSERVER_SA_PASSWORD"));
c.Open();
foreach (var d in new[] { "SageEstimates", "SageAddressBook", "SageStandardItems" }) {
  var q = new System.Data.SqlClient.SqlCommand("SELECT name FROM sys.databases WHERE name=@Name", c);
  q.Parameters.AddWithValue("@Name", d);
  if (q.ExecuteScalar() != null) new System.Data.SqlClient.SqlCommand("DROP DATABASE [" + d + "]", c).ExecuteNonQuery();
}
foreach (var b in System.Text.RegularExpressions.Regex.Split(System.IO.File.ReadAllText("SageEstimating.sql"), @"^GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline))
  if (b.Trim() != "") new System.Data.SqlClient.SqlCommand(b, c).ExecuteNonQuery();
print("Sage Estimating databases loaded: server localhost, databases SageEstimates;SageAddressBook;SageStandardItems.");'
