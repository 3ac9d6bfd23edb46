/*
 * Lists the databases on one SQL Server instance whose Application property, read through
 * SQLHelper, equals BrineTia BuyOut.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer;

namespace BrineTia.BuyOut.Core.Data
{
    public class Server
    {
        private string mServerName;

        public Server(string serverName)
        {
            mServerName = serverName;
        }

        public List<Database> ListDatabases()
        {
            try
            {
                List<Database> lDatabases = new List<Database>();

                // The connection opens on master, which every instance has.
                using (var lConnection = SQLHelper.OpenConnection(mServerName, "master", "", "", ""))
                {
                    List<string> lDbNames = new List<string>();

                    var lCommand = new SqlCommand("select name from sys.databases", lConnection);
                    // All names are read and the reader is closed before the property checks,
                    // because those checks reuse this same connection.
                    using (var lReader = lCommand.ExecuteReader())
                        while (lReader.Read()) lDbNames.Add((string)lReader[0]);

                    foreach (var lDbName in lDbNames)
                        if (SQLHelper.GetDatabaseProperty(lConnection, lDbName, "Application", "") == "BrineTia BuyOut")
                            lDatabases.Add(new Database(null, mServerName, lDbName, false));
                }

                return lDatabases;
            }
            catch (Exception e)
            {
                // Any failure is logged with the server name and rethrown as whatever LogException
                // returns.
                throw e.LogException(nameof(mServerName), mServerName);
            }
        }
    }
}
