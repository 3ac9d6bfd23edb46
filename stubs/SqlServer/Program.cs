// Stand-in for Microsoft SQL Server: listens for TDS on 127.0.0.1 and keeps each SQL Server
// database as a PostgreSQL database of the cluster it is pointed at.
//   SqlServerStandIn --pg "Host=<socket dir>;Port=<port>;Username=<owner>" [--pg-tcp-host 127.0.0.1] [--port 1433] [--sa-password <password>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Npgsql;

namespace StandIn.SqlServer {
    class Server {
        readonly NpgsqlConnectionStringBuilder mBase;
        readonly string mTcpHost;
        const string Template = "tsql_template";

        public Server(string pg, string tcpHost) {
            mBase = new NpgsqlConnectionStringBuilder(pg) { SearchPath = "dbo,tsql,pg_catalog,public", Enlist = false, IncludeErrorDetail = true, MaxPoolSize = 200 };
            mTcpHost = tcpHost;
        }

        public NpgsqlConnection Connect(string db) {
            var b = new NpgsqlConnectionStringBuilder(mBase.ConnectionString) { Database = db };
            var c = new NpgsqlConnection(b.ConnectionString);
            c.Open();
            return c;
        }

        /// <summary>A SQL Server login with a password is a PostgreSQL role that can log in: the password is checked by PostgreSQL.</summary>
        public bool CheckPassword(string user, string password) {
            if (string.IsNullOrEmpty(user)) return false;
            var b = new NpgsqlConnectionStringBuilder(mBase.ConnectionString) { Host = mTcpHost, Username = user, Password = password, Database = "postgres", Pooling = false, SearchPath = null };
            try { using var c = new NpgsqlConnection(b.ConnectionString); c.Open(); return true; } catch (Exception) { return false; }
        }

        /// <summary>The database's name as stored (names match without regard to case, as in SQL Server), or null.</summary>
        public string FindDatabase(string name) {
            using var c = Connect("postgres");
            using var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE lower(datname) = lower($1) AND NOT datistemplate AND datname NOT IN ('postgres', 'tsql_template') ORDER BY datname = $1 DESC LIMIT 1", c);
            cmd.Parameters.Add(new NpgsqlParameter { Value = name });
            return cmd.ExecuteScalar() as string;
        }

        public bool IsDatabase(string name) => FindDatabase(name) != null;

        /// <summary>The dblink connection string of a database of the cluster.</summary>
        public string LinkTo(string db) => $"host={mBase.Host} port={mBase.Port} user={mBase.Username} dbname={db}";

        public void CreateDatabase(string name) {
            if (FindDatabase(name) != null) throw new TsqlException(1801, $"Database '{name}' already exists. Choose a different database name.");
            using var c = Connect("postgres");
            using (var cmd = new NpgsqlCommand($"CREATE DATABASE \"{name.Replace("\"", "\"\"")}\" TEMPLATE {Template}", c)) cmd.ExecuteNonQuery();
            // A database of the same name may have been dropped before: its types had other numbers.
            using var n = Connect(name);
            n.ReloadTypes();
        }

        public void DropDatabase(string name) {
            string real = FindDatabase(name) ?? throw new TsqlException(3701, $"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
            if (real == "master" || real == "tempdb" || real == "model" || real == "msdb")
                throw new TsqlException(3708, $"Cannot drop the database '{real}' because it is a system database.");
            NpgsqlConnection.ClearAllPools();
            using var c = Connect("postgres");
            using var cmd = new NpgsqlCommand($"DROP DATABASE \"{real.Replace("\"", "\"\"")}\" WITH (FORCE)", c);
            cmd.ExecuteNonQuery();
        }

        /// <summary>Makes the template new databases are copied from, the master database, the sa login,
        /// and brings the stand-in's objects of every existing database up to date.</summary>
        public void Setup(string saPassword) {
            string setup;
            using (var s = typeof(Server).Assembly.GetManifestResourceStream("Setup.sql"))
            using (var r = new StreamReader(s)) setup = r.ReadToEnd();
            var dbs = new List<string>();
            using (var c = Connect("postgres")) {
                void Run(string sql) { using var cmd = new NpgsqlCommand(sql, c); cmd.ExecuteNonQuery(); }
                Run($"UPDATE pg_database SET datistemplate = false WHERE datname = '{Template}'");
                Run($"DROP DATABASE IF EXISTS {Template}");
                Run($"CREATE DATABASE {Template}");
                if (saPassword != null) {
                    using var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_roles WHERE rolname = 'sa'", c);
                    bool exists = (long)cmd.ExecuteScalar() > 0;
                    Run((exists ? "ALTER" : "CREATE") + " ROLE sa LOGIN PASSWORD '" + saPassword.Replace("'", "''") + "'");
                }
                using (var cmd = new NpgsqlCommand("SELECT datname FROM pg_database WHERE NOT datistemplate AND datname <> 'postgres'", c))
                using (var rd = cmd.ExecuteReader()) while (rd.Read()) dbs.Add(rd.GetString(0));
            }
            foreach (var db in dbs) {
                using var c = Connect(db);
                using var cmd = new NpgsqlCommand(setup, c);
                cmd.ExecuteNonQuery();
                // The types Setup.sql may have added (citext) are known to later connections.
                c.ReloadTypes();
            }
            NpgsqlConnection.ClearAllPools();
            using (var c = Connect("postgres")) {
                using (var cmd = new NpgsqlCommand($"UPDATE pg_database SET datistemplate = true WHERE datname = '{Template}'", c)) cmd.ExecuteNonQuery();
                foreach (string system in new[] { "master", "tempdb", "model", "msdb" })
                    if (!dbs.Contains(system)) using (var cmd = new NpgsqlCommand($"CREATE DATABASE {system} TEMPLATE {Template}", c)) cmd.ExecuteNonQuery();
            }
        }

        static int Main(string[] args) {
            string pg = null, tcpHost = "127.0.0.1", sa = null;
            int port = 1433;
            for (int i = 0; i + 1 < args.Length; i += 2) {
                switch (args[i]) {
                    case "--pg": pg = args[i + 1]; break;
                    case "--pg-tcp-host": tcpHost = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--sa-password": sa = args[i + 1]; break;
                }
            }
            if (pg == null) { Console.Error.WriteLine("usage: SqlServerStandIn --pg <Npgsql connection string> [--port 1433] [--sa-password p]"); return 2; }
            var server = new Server(pg, tcpHost);
            server.Setup(sa);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
            while (true) {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var t = new Thread(() => new Session(server, client).Run()) { IsBackground = true };
                t.Start();
            }
        }
    }
}
