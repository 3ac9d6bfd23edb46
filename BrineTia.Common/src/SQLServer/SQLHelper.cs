using System;
using System.Collections.Generic;
using System.Data;

using System.Data.SqlClient;               
using Microsoft.Win32;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.SQLServer {
    /// <summary>
    /// This class provides helper functions for dealing with Microsoft SQL Server.
    /// </summary>
    public static class SQLHelper {
        /// <summary>
        /// Registry key that contains the list of SQL instances.
        /// </summary>
        private const String SQL_LOCAL_INSTANCES_REGKEY = "SOFTWARE\\Microsoft\\Microsoft SQL Server";

        /// <summary>
        /// Registry value that contains the instance names.
        /// </summary>
        private const String SQL_LOCAL_INSTANCES_REGVALUE = "InstalledInstances";

        /// <summary>
        /// Results column name that contains the server name.
        /// </summary>
        const String SQL_SERVERNAME_COLUMN = "ServerName";

        /// <summary>
        /// Results column name that contains the instance name.
        /// </summary>
        const String SQL_INSTANCE_COLUMN = "InstanceName";

        /// <summary>
        /// Mimic the delegate structure from the SqlClient.
        /// </summary>
        /// <param name="masterDB">Database connection to the master catalog</param>
        /// <param name="databaseName">Name of the database that needs to be qualified.</param>
        /// <returns>True - include in the list, False - exclude from the list</returns>
        public delegate bool DatabaseQualifierDelegate(SqlConnection masterDB, string databaseName);

        /// <summary>
        /// Internal storage of cached server list.
        /// </summary>
        static SimpleCollection<ServerInstance> mServerList = null;

        /// <summary>
        /// Returns the cached server list if it exists.  If it does not, perform a discovery by looking locally for instances as well.  SQL browser is used to look remotely.
        /// </summary>
        /// <param name="forceRefresh">Set to true if you want to force a refresh of the server list by discovery.</param>
        /// <returns>List of server instances that can be connected to.</returns>
        public static SimpleCollection<ServerInstance> GetServerList(bool forceRefresh = false) {
            try {
                // The list is cached in a static field with no locking. Concurrent first calls may
                // each run discovery, and the last one to finish sets the cache.
                if (mServerList != null && !forceRefresh)
                    return mServerList;

                SimpleCollection<ServerInstance> result = new SimpleCollection<ServerInstance>();

                // find explicitly hosted instances found in the local registry
                zzGetLocalServerInstances(result, false);
                // Reads both the 64-bit and the 32-bit registry views, so instances registered
                // under either view are found. Duplicates are dropped when added.
                zzGetLocalServerInstances(result, true);

                // ask the SQL service to provide all the other instances on the network (including this one).
                // Runtimes without SQL Browser discovery (Mono) leave the list to the registry part.
                DataTable instList;
                try { instList = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources(); }
                catch (NotImplementedException) { instList = new DataTable(); }
                foreach (DataRow row in instList.Rows) {
                    String serverName = (String)row[SQL_SERVERNAME_COLUMN];
                    String instance = "";
                    // A default instance reports a DBNull instance name, which becomes "" here.
                    if (row[SQL_INSTANCE_COLUMN] != System.DBNull.Value)
                        instance = (String)row[SQL_INSTANCE_COLUMN];

                    zzAddServerInstanceToList(result, new ServerInstance(serverName, instance));
                }

                // update the storage
                mServerList = result;
                return mServerList;
            } catch(Exception exc) {
                // The exception is logged and the result of LogException is thrown, so callers see
                // an exception and the old cache stays unchanged.
                throw Logging.LogException(exc, "forceRefresh", forceRefresh);
            }
        } // GetServerList

        /// <summary>
        /// Find the local server instance.
        /// </summary>
        /// <param name="list">List to add the instance to.</param>
        static void zzGetLocalServerInstances(SimpleCollection<ServerInstance> list, bool query32BitRegistry) {
            // find explicitly hosted instances found in the local registry
            String[] localInstanceList = RegistryHelper.GetRegistryValue<String[]>(Microsoft.Win32.RegistryHive.LocalMachine, SQL_LOCAL_INSTANCES_REGKEY, SQL_LOCAL_INSTANCES_REGVALUE, query32BitRegistry ? RegistryView.Registry32 : RegistryView.Registry64);
            // A missing key or value gives null, meaning no locally registered instances.
            if (localInstanceList == null)
                return;

            // add local list
            foreach (String inst in localInstanceList)
                zzAddServerInstanceToList(list, new ServerInstance(Environment.MachineName, inst));
        } // zzGetLocalServerInstances

        /// <summary>
        /// Adds a server instance to the list based on full name.
        /// </summary>
        /// <param name="list">List to add the instance to.</param>
        /// <param name="inst">Instance to consider adding to the list.</param>
        static void zzAddServerInstanceToList(SimpleCollection<ServerInstance> list, ServerInstance inst) {
            // The key is the upper-cased full name, so the same instance reported by the registry
            // and by the network with different letter case is listed once.
            String fullName = inst.FullName.ToUpper();
            if (list.Contains(fullName))
                return;

            list.Add(inst, fullName);
        } // zzAddServerInstanceToList


        /// <summary>
        /// Default database qualifier that looks for all databases in the database list.
        /// </summary>
        /// <param name="masterDB">Connection to master catalog on the desired server.</param>
        /// <param name="databaseName">Database name that is being qualified.</param>
        /// <returns>Always returns true.</returns>
        static Boolean zzDefaultQualifier(SqlConnection masterDB, String databaseName) {
            return true;
        } // zzDefaultQualifier


        /// <summary>
        /// Lists every row of sys.databases, system databases included. The connection must already
        /// be open. Names seen twice are kept once. When a filter is given it runs once per name on
        /// the same connection.
        /// </summary>
        static public SimpleCollection<String> GetDatabaseList(SqlConnection db, DatabaseQualifierDelegate filter = null) {
            SimpleCollection<String> list = new SimpleCollection<string>();
            // The reader is closed before the filter runs, so a filter can run its own commands on
            // db.
            using (SqlCommand cmd = new SqlCommand("select name from sys.databases", db)) {
                using(SqlDataReader reader = cmd.ExecuteReader()) {
                    while(reader.Read()) {
                        string dbName = reader[0].ToString();
                        if(!list.Contains(dbName))
                            list.Add(dbName, dbName);
                    } // while
                } // using
            } // using

            if (filter == null)
                return list;

            SimpleCollection<String> filteredList = new SimpleCollection<string>();
            foreach (string name in list) {
                if(filter(db, name))
                    filteredList.Add(name, name);
            }
            return filteredList;
        } // GetDatabaseList

        /// <summary>
        /// Find a list of user databases on the specified sql server.
        /// </summary>
        /// <param name="serverName">Server where the database should be located (server, machine\instance, tcp:name.subnet.domain.com,port)</param>
        /// <param name="qualifyDatabase">Delegate function that qualifies the database by name, or null to use the default qualifier that includes all user created databases.</param>
        /// <param name="appName">Application name to support auditing</param>
        /// <param name="userName">User to authenticate with</param>
        /// <param name="password">Password to authenticate with</param> 
        /// <returns>List of user created databases on the specified instance.</returns>
        static public SimpleCollection<String> GetDatabaseList(String serverName, DatabaseQualifierDelegate qualifyDatabase = null, String appName = "", String userName = "", String password = "") {
            try {
                // Connects to master; the connection is disposed once the list has been built.
                using(SqlConnection db = OpenConnection(serverName, "master", userName, password, appName)) {
                    return GetDatabaseList(db, qualifyDatabase);
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "serverName", serverName);
            }
        } // GetDatabaseList

        /// <summary>
        /// Returns a discovered list of databases on the server identified in the connection.
        /// </summary>
        /// <param name="serverName">Server where the database should be located (server, machine\instance, tcp:name.subnet.domain.com,port)</param>
        /// <param name="appName">Application name to support auditing</param>
        /// <param name="userName">User to authenticate with</param>
        /// <param name="password">Password to authenticate with</param>
        /// <returns>List of user created databases on the specified instance.</returns>
        static public SimpleCollection<String> GetDatabaseList(String serverName, String appName = "", String userName = "", String password = "") {
            try {
                using (SqlConnection db = OpenConnection(serverName, "master", userName, password, appName)) {
                    return GetDatabaseList(db, null);
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "serverName", serverName, "appName", appName, "userName", userName);
            }
        } // GetDatabaseList
        
        
        /// <summary>
        /// Finds out if the database exists or not.
        /// </summary>
        /// <param name="db">Connection to the source database</param>
        /// <param name="databaseName">Name of the database to search for</param>
        /// <returns>True if the database exists, false if it does not.</returns>
        static public Boolean DatabaseExists(SqlConnection db, String databaseName) {
            // Three-part name, so this works whatever database the connection currently uses. Name
            // matching follows the server collation.
            String sql = "SELECT name from master.sys.databases where name=@DatabaseName";
            try {
                // An open reader blocks other commands on the same connection, so the reader is
                // disposed before returning.
                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@DatabaseName", (object)databaseName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "databaseName", databaseName, "sql", sql);
            }
        } // DatabaseExists

        /// <summary>
        /// Finds out if the database exists on the specified server.
        /// </summary>
        /// <param name="serverName">Server where the database should be located (server, machine\instance, tcp:name.subnet.domain.com,port)</param>
        /// <param name="databaseName">Name of the database to search for</param>
        /// <param name="userName">User to authenticate with</param>
        /// <param name="password">Password to authenticate with</param>
        /// <param name="appName">Application name to support auditing</param>
        /// <returns>True if the database exists, false if it does not.</returns>
        static public Boolean DatabaseExists(String serverName, String databaseName, String userName = "", String password = "", String appName = "") {
            try {
                using (SqlConnection db = OpenConnection(serverName, "master", userName, password, appName)) {
                    return DatabaseExists(db, databaseName);
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "serverName", serverName, "databaseName", databaseName);
            }
        } // DatabaseExists

        /// <summary>
        /// Creates the daabase connection string from the specified parameters.
        /// </summary>
        /// <param name="serverName">Server where the database should be located (server:port, machine\instance)</param>
        /// <param name="databaseName">Name of the database to connect to</param>
        /// <param name="userName">User to authenticate with</param>
        /// <param name="password">Password to authenticate with</param>
        /// <param name="appName">Application name to support auditing</param> 
        /// <returns>The database connection string.</returns>
        static public String ConnectionString(String serverName, String databaseName, String userName = "", String password = "", String appName = "") {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = serverName;
            sb.InitialCatalog = databaseName;
            // An empty userName selects Windows authentication and password is ignored. null is
            // not treated as empty and leads to SQL authentication with a null user.
            if (userName == "")
                sb.IntegratedSecurity = true;

            else {
                sb.IntegratedSecurity = false;
                sb.UserID = userName;
                sb.Password = password;
            }

            // With no application name given, the entry assembly's product name is sent so
            // server-side traces can tell which tool connected.
            if (Utility.IsBlank(appName))
                sb.ApplicationName = ApplicationInfo.EntryAssemblyProductName();
            else
                sb.ApplicationName = appName;

            sb.WorkstationID = Environment.MachineName;
            // In seconds; this covers opening the connection only, not running commands.
            sb.ConnectTimeout = 60;

            return sb.ConnectionString;
        } // ConnectionString

        /// <summary>
        /// Opens a database connection to the specified SQL server database.
        /// </summary>
        /// <param name="serverName">Server where the database should be located (server, machine\instance, tcp:name.subnet.domain.com,port)</param>
        /// <param name="databaseName">Name of the database to connect to</param>
        /// <param name="userName">User to authenticate with</param>
        /// <param name="password">Password to authenticate with</param>
        /// <returns>The database connection.</returns>
        static public SqlConnection OpenConnection(String serverName, String databaseName, String userName = "", String password = "", String appName = "") {
            // will need new connection
            String connStr = "";
            // connStr is declared outside the try so the catch can log what was built, with the
            // password masked.
            try {
                connStr = ConnectionString(serverName, databaseName, userName, password, appName);

                SqlConnection result = new SqlConnection(connStr);
                result.Open();

                return result;
            } catch (Exception exc) {
                throw Logging.LogException(exc, "serverName", serverName, "databaseName", databaseName, "connStr", zzMaskPassword(connStr));
            }

        } // OpenConnection

        /// <summary>
        /// Hides the password of a connection string so it can be logged.
        /// </summary>
        /// <param name="connStr">Connection string to mask.</param>
        /// <returns>The connection string without the password.</returns>
        static String zzMaskPassword(String connStr) {
            try {
                // Parses and rebuilds the string, replacing a non-empty password with asterisks. A
                // string that cannot be parsed gives "", so the raw text is never logged.
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(connStr);
                if (!String.IsNullOrEmpty(sb.Password))
                    sb.Password = "*****";
                return sb.ConnectionString;
            } catch (Exception) {
                return "";
            }
        } // zzMaskPassword

        /// <summary>
        /// Doubles closing brackets so the name can be placed between brackets.
        /// </summary>
        /// <param name="name">Name to escape.</param>
        /// <returns>The escaped name.</returns>
        static String zzEscapeIdentifier(String name) {
            // Example: "a]b" becomes "a]]b", which is valid inside [ ]. A null input gives null,
            // and the caller's SQL then contains empty brackets.
            if (name == null)
                return null;

            return name.Replace("]", "]]");
        } // zzEscapeIdentifier

        /// <summary>
        /// Checks if the specified schema exists.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="schemaName">Name of the schema to check existence for.</param>
        /// <returns>True - exits, False - does not exist</returns>
        static public Boolean SchemaExists(SqlConnection db, String schemaName) {
            String sql = "";
            try {
                // Only the fixed column names are enclosed in brackets; the schema name travels as
                // a parameter.
                sql = "SELECT " + Str.Enclose("SCHEMA_NAME", "[]") + " FROM " + Str.Enclose("INFORMATION_SCHEMA", "[]") + "." + Str.Enclose("SCHEMATA", "[]") + " WHERE "
                + Str.Enclose("SCHEMA_NAME", "[]") + "=@SchemaName";

                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@SchemaName", (object)schemaName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "schemaName", schemaName, "sql", sql);
            }

        } // SchemaExists

        /// <summary>
        /// Checks if the specified table exists.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="schemaName">Name of the schema to check existence for.</param>
        /// <param name="tableName">Name of the table to check existence for.</param>
        /// <returns>True - exists, False - does not exist</returns>
        static public Boolean TableExists(SqlConnection db, String schemaName, String tableName) {
            String sql = "";

            try {
                sql = "SELECT " + Str.Enclose("TABLE_NAME", "[]") + " FROM " + Str.Enclose("INFORMATION_SCHEMA", "[]") + "." + Str.Enclose("TABLES", "[]") + " WHERE "
                    + Str.Enclose("TABLE_SCHEMA", "[]") + "=@SchemaName AND " + Str.Enclose("TABLE_NAME", "[]") + "=@TableName AND "
                    + Str.Enclose("TABLE_TYPE","[]") + "=" + Str.Quote("BASE TABLE", '\'');

                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@SchemaName", (object)schemaName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@TableName", (object)tableName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "schemaName", schemaName, "tableName", tableName, "sql", sql);
            }
        } // TableExists


        /// <summary>
        /// Determines if a specified view exists.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="schemaName">Name of the schema to check existence for.</param>
        /// <param name="viewName">Name of the view to check existence for.</param>
        /// <returns>True - exists, False - does not exist</returns>
        static public Boolean ViewExists(SqlConnection db, String schemaName, String viewName) {
            String definition = "";
            return ViewExists(db, schemaName, viewName, ref definition);
        }

        /// <summary>
        /// Checks to see if a given view (by name) exists on the specified catalog.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="schemaName">Name of the schema to check existence for.</param>
        /// <param name="viewName">Name of the view to check existence for.</param>
        /// <param name="definition">Definition of the view (if exists).</param>
        /// <returns>True - exists, False - does not exist</returns>
        static public Boolean ViewExists(SqlConnection db, String schemaName, String viewName, ref String definition) {
            String sql = "";
            try {
                sql = "SELECT " + Str.Enclose("TABLE_NAME", "[]") + ", " + Str.Enclose("VIEW_DEFINITION", "[]") + " FROM " + Str.Enclose("INFORMATION_SCHEMA", "[]") + "." + Str.Enclose("VIEWS", "[]") + " WHERE "
                    + Str.Enclose("TABLE_SCHEMA", "[]") + "=@SchemaName AND " + Str.Enclose("TABLE_NAME", "[]") + "=@ViewName";

                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@SchemaName", (object)schemaName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ViewName", (object)viewName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    Boolean result = reader.Read();
                    if (result)
                        definition = reader["VIEW_DEFINITION"].ToString();
                    else
                        definition = "";

                    return result;
                } // using
            } catch (Exception exc) {
                throw Logging.LogException(exc, "schemaName", schemaName, "viewName", viewName, "sql", sql);
            }
        } // ViewExists
        
        /// <summary>
        /// Checks if the specified index exists.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="indexName">Name of the index to check existence for.</param>
        /// <returns>True - exists, False - does not exist</returns>
        static public Boolean IndexExists(SqlConnection db, String indexName) {
            String sql = "";

            try {
                // Only counts non-unique indexes on user tables, so primary keys, unique indexes
                // and unique constraints of that name are reported as missing. The match is on the
                // name alone, across all tables.
                sql = @"SELECT 
                    ind.name AS CONSTRAINT_NAME
                FROM 
                    sys.indexes ind 
                    INNER JOIN sys.tables t ON ind.object_id = t.object_id 
                WHERE 
                    ind.is_primary_key = 0 
                    AND ind.is_unique = 0 
                    AND ind.is_unique_constraint = 0 
                    AND t.is_ms_shipped = 0 
	                AND ind.name = @IndexName";

                SqlCommand cmd = new SqlCommand(sql, db);
                // The parameter is a varchar of 50 characters, so a longer name is truncated
                // before comparison.
                cmd.Parameters.Add("IndexName", SqlDbType.VarChar, 50);
                cmd.Parameters[0].Value = indexName;

                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                }
            } catch (Exception exc) {
                throw Logging.LogException(exc, "indexName", indexName, "sql", sql);
            }
        }

        /// <summary>
        /// Checks to see if a foreign key exists in a particular table.
        /// </summary>
        /// <param name="db">Database connection to use to check.</param>
        /// <param name="schemaName">Name of the schema to check existence for.</param>
        /// <param name="tableName">Name of the table that is the parent of the foreign key.</param>
        /// <param name="fkName">Name of the foreign key constraint.</param>
        /// <returns>True - exists, False - does not exist</returns>
        static public Boolean ForeignKeyExists(SqlConnection db, String schemaName, string tableName, String fkName) {
            String sql = "";
            try {
                // The outer joins are narrowed by the WHERE clause, so a key is found only when
                // schema, table and key name all match.
                sql = "SELECT fk.name FROM sys.foreign_keys fk LEFT OUTER JOIN sys.tables t ON t.object_id = fk.parent_object_id LEFT OUTER JOIN sys.schemas s ON s.schema_id = t.schema_id WHERE s.name=@SchemaName AND t.name=@TableName AND fk.name=@ForeignKeyName";

                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@SchemaName", (object)schemaName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@TableName", (object)tableName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ForeignKeyName", (object)fkName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                } // using4
            } catch (Exception exc) {
                throw Logging.LogException(exc, "sql", sql);
            }
        } // ForeignKeyExists

        /// <summary>
        /// Close the reader if it's open and release the reference.
        /// </summary>
        /// <param name="reader">Reference to the current reader (will be set to null).</param>
        static public void FreeReader(ref SqlDataReader reader) {
            if (reader == null)
                return;

            // Nulls the caller's variable, so calling this twice is harmless.
            reader.Close();
            reader = null;
        } // FreeReader

        /// <summary>
        /// Catch version of executing SQL so the builders can use it easier.
        /// </summary>
        /// <param name="sql">SQL String to run</param>
        /// <param name="timeOut">time in seconds to wait for the command to complete; default is 30 seconds</param>
        /// <returns>The number of rows affected.</returns>
        static public int ExecuteNonQuerySQL(SqlConnection db, String sql, int timeOut = 30) {
            try {
                SqlCommand cmd = new SqlCommand(sql, db);
                // In seconds; 0 waits without limit.
                cmd.CommandTimeout = timeOut;
                return cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "sql", sql);
            }

        } // ExecuteNonQuerySQL

        /// <summary>
        /// Identical to SchemaManager.GetdatabaseProperty, but does it's own connection.
        /// </summary>
        /// <param name="propertyName">Name of the extended property to read.</param>
        /// <returns>Value of the property, or the default value if it does not exist.</returns>
        static public String GetDatabaseProperty(String serverName, String databaseName, String propertyName, String defaultValue = "") {
            // Opens a connection with Windows authentication to the given database and disposes it
            // afterwards.
            using (SqlConnection db = OpenConnection(serverName, databaseName)) {
                return GetDatabaseProperty(db, propertyName, defaultValue);
            }
        }

        static public String GetDatabaseProperty(SqlConnection db, String propertyName, String defaultValue = "") {
            // Reads the property of the database the connection is currently using.
            return GetDatabaseProperty(db, db.Database, propertyName, defaultValue);
        }

        /// <summary>
        /// class=0 selects extended properties on the database itself. Any error is logged and
        /// defaultValue returned, so a missing permission looks the same as a missing property.
        /// </summary>
        static public String GetDatabaseProperty(SqlConnection db, String databaseName, String propertyName, String defaultValue) {
            String sql = "";
            try {
                // A different database is reached by prefixing its bracketed name to
                // sys.extended_properties. Example: "Sales" gives
                // [Sales].[sys].[extended_properties].
                sql = "SELECT value FROM " + (db.Database != databaseName ? Str.Enclose(databaseName, "[]") + "." : "") + "[sys].[extended_properties] WHERE class=0 AND name=@PropertyName";
                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@PropertyName", (object)propertyName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read())
                        return reader[0].ToString();

                    return defaultValue;
                } // using
            } catch (Exception exc) {
                Logging.LogException(exc, "databaseName", databaseName, "propertyName", propertyName, "defaultValue", defaultValue, "sql", sql);
                return defaultValue;
            }
        } // GetDatabaseProperty

        static public Boolean DatabasePropertyExists(SqlConnection db, String propertyName) {
            String value = "";
            return DatabasePropertyExists(db, propertyName, ref value);
        }

        /// <summary>
        /// Always looks in the connection's current database. Errors are logged and reported as a
        /// missing property, not thrown.
        /// </summary>
        static public Boolean DatabasePropertyExists(SqlConnection db, String propertyName, ref String value) {
            String sql = "";
            try {
                sql = "SELECT value FROM sys.extended_properties WHERE class=0 AND name=@PropertyName";
                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.Parameters.AddWithValue("@PropertyName", (object)propertyName ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read()) {
                        value = reader[0].ToString();
                        return true;
                    }

                    value = "";
                    return false;
                } // using
            } catch (Exception exc) {
                Logging.LogException(exc, "propertyName", propertyName, "sql", sql);
                value = "";
                return false;
            }
        } // DatabasePropertyExists

        /// <summary>
        /// Identical to DatabaseSchemaManager, but does it's own connection.
        /// </summary>
        /// <param name="serverName">Server where the database is located.</param>
        /// <param name="databaseName">Name of the database to set the property on.</param>
        /// <param name="propertyName">Name of the extended property.</param>
        /// <param name="value">Value to store in the property.</param>
        static public void SetDatabaseProperty(String serverName, String databaseName, String propertyName, String value) {
            using (SqlConnection db = OpenConnection(serverName, databaseName)) {
                SetDatabaseProperty(db, propertyName, value);
            }
        }

        static public void SetDatabaseProperty(SqlConnection db, String propertyName, String value) {
            String function = "";
            String sql = "";
            try {
                // A failed existence check reads as missing and leads to an add, which then fails
                // on the server and throws here.
                if (DatabasePropertyExists(db, propertyName))
                    function = "sp_updateextendedproperty";

                else
                    function = "sp_addextendedproperty";

                // Only name and value are passed, so the property is placed on the current
                // database.
                sql = "exec " + function + " @name=@PropertyName, @value=@PropertyValue";
                SqlCommand cmd = new SqlCommand(sql, db);
                cmd.CommandTimeout = 30;
                cmd.Parameters.AddWithValue("@PropertyName", (object)propertyName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@PropertyValue", (object)value ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "propertyName", propertyName, "value", value, "function", function, "sql", sql);
            }

        } // SetDatabaseProperty

        /// <summary>
        /// Example: ("dbo", "Orders") gives "[dbo].[Orders]". With no names the result is an empty
        /// string.
        /// </summary>
        static public string QualifiedName(params string[] names) {
            List<String> list = new List<string>();
            for (int i = 0; i < names.Length; ++i)
                list.Add(Str.Enclose(names[i], "[]"));

            return String.Join(".", list);
        }

        static public Boolean ServerLoginExists(SqlConnection connection, String login) {
            String sql = "";
            try {
                sql = @"SELECT sid FROM master.sys.syslogins WHERE loginname = @Login";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@Login", (object)login ?? DBNull.Value);
                using(SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                }
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "sql", sql);
            }
        }

        static public void CreateServerLogin(SqlConnection connection, String login) {
            String sql = "";
            try {
                // Creates a Windows login only; the login must be a Windows user or group name.
                sql = "CREATE LOGIN [" + zzEscapeIdentifier(login) + "] FROM WINDOWS";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "sql", sql);
            }
        }

        static public Boolean DatabaseUserExists(SqlConnection connection, String login) {
            String sql = "";
            try {
                // Only Windows users and groups (type U or G) are matched, through the server
                // login name that owns the SID, not the database user name.
                sql = "SELECT SUSER_SNAME(sid) FROM sys.database_principals WHERE type in ('U','G') AND SUSER_SNAME(sid)=@Login";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@Login", (object)login ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                }
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "sql", sql);
            }
        }

        /// <summary>
        /// The database user gets the same name as the login, which is the name DropUser and role
        /// checks later use.
        /// </summary>
        static public void CreateDatabaseUser(SqlConnection connection, String login, String defaultSchema = "dbo") {
            String sql = "";
            try {
                sql = "CREATE USER [" + zzEscapeIdentifier(login) + "] FOR LOGIN [" + zzEscapeIdentifier(login) + "] WITH DEFAULT_SCHEMA=[" + zzEscapeIdentifier(defaultSchema) + "]";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "sql", sql);
            }
        }

        static public Boolean DatabaseUserRoleExists(SqlConnection connection, String login, String role) {
            String sql = "";
            try {
                // Matches on the database user name, not the login name as DatabaseUserExists
                // does. The two only agree when the user was made by CreateDatabaseUser.
                sql = "SELECT dp.name, dr.name FROM sys.database_role_members rm";
                sql += " LEFT OUTER JOIN sys.database_principals dp ON rm.member_principal_id = dp.principal_id and dp.type IN('U','G')";
                sql += " LEFT OUTER JOIN sys.database_principals dr ON rm.role_principal_id = dr.principal_id and dr.type = 'R'";
                sql += " WHERE dp.name=@Login AND dr.name=@Role";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.Parameters.AddWithValue("@Login", (object)login ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Role", (object)role ?? DBNull.Value);
                using (SqlDataReader reader = cmd.ExecuteReader()) {
                    return reader.Read();
                }
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "role", role, "sql", sql);
            }
        }

        static public void AddDatabaseUserRole(SqlConnection connection, String login, String role) {
            String sql = "";
            try {
                // ALTER ROLE ... ADD MEMBER needs SQL Server 2012 or later.
                sql = "ALTER ROLE [" + zzEscapeIdentifier(role) + "] ADD MEMBER [" + zzEscapeIdentifier(login) + "]";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "role", role, "sql", sql);                
            }
        }

        static public void RemoveDatabaseUser(SqlConnection connection, String login) {
            String sql = "";
            try {
                // The check looks up the login name, and the DROP USER below uses the same name as
                // the user name, which matches users made by CreateDatabaseUser.
                if (!DatabaseUserExists(connection, login))
                    return;

                sql = "DROP USER [" + zzEscapeIdentifier(login) + "]";
                SqlCommand cmd = new SqlCommand(sql, connection);
                cmd.ExecuteNonQuery();
            } catch (Exception exc) {
                throw Logging.LogException(exc, "login", login, "sql", sql);
            }
        }

    } // SqlHelper


}
