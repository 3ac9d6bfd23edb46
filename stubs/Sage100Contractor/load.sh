#!/usr/bin/env bash
# Loads the stand-in Sage 100 Contractor company (Sage100Company.sql: database "Sage100Demo", login "sage100") into
# the SQL Server stand-in on localhost, which must be running (source scripts/services.sh start), as "sa".
cd "$(dirname "$0")"
SQLSERVER_SA_PASSWORD="${SQLSERVER_SA_PASSWORD:-StandIn-sa-1}" csharp -r:System.Data -e '
var c = new System.Data.SqlClient.SqlConnection("Server=localhost;User ID=sa;Password=" + System.Environment.GetEnvironmentVariable("SQLSERVER_SA_PASSWORD"));
c.Open();
foreach (var b in System.Text.RegularExpressions.Regex.Split(System.IO.File.ReadAllText("Sage100Company.sql"), @"^GO\s*$", System.Text.RegularExpressions.RegexOptions.Multiline))
  if (b.Trim() != "") new System.Data.SqlClient.SqlCommand(b, c).ExecuteNonQuery();
print("Sage100Demo loaded.");'
