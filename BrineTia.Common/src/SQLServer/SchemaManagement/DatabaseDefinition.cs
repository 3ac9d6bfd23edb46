using System;
using System.Data.SqlClient;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// The whole schema of an application's database: its schemas, tables (with their keys and
    /// indexes) and views. It creates, upgrades and drops the database: schemas first, then the
    /// tables, then the foreign keys once every table exists, then the views.
    /// </summary>
    public class DatabaseDefinition {
        public string AppName { get; set; } = "";
        public string Version { get; set; } = "";

        public SimpleCollection<string> Schemas { get; } = new SimpleCollection<string>();
        public TableCollection Tables { get; } = new TableCollection();
        public ViewCollection Views { get; } = new ViewCollection();

        /// <summary>
        /// Creates the database and its objects; returns an open connection to it.
        /// </summary>
        public SqlConnection CreateDatabase(string serverName, string databaseName) {
            try {
                using(SqlConnection master = SQLHelper.OpenConnection(serverName, "master", appName: AppName))
                    SQLHelper.ExecuteNonQuerySQL(master, $"CREATE DATABASE [{databaseName}]", 120);
                SqlConnection db = SQLHelper.OpenConnection(serverName, databaseName, appName: AppName);
                zzBuild(db);
                return db;
            } catch(Exception ex) {
                throw Logging.LogException(ex, "serverName", serverName, "databaseName", databaseName);
            }
        }

        /// <summary>
        /// Brings an existing database to this definition; returns an open connection to it. The
        /// views are dropped first, so no view holds on to a column that changes.
        /// </summary>
        public SqlConnection UpgradeDatabase(string serverName, string databaseName) {
            try {
                SqlConnection db = SQLHelper.OpenConnection(serverName, databaseName, appName: AppName);
                foreach(View v in Views)
                    if(v.Exists(db)) SQLHelper.ExecuteNonQuerySQL(db, $"DROP VIEW {v.FullName}", 30);
                zzBuild(db);
                return db;
            } catch(Exception ex) {
                throw Logging.LogException(ex, "serverName", serverName, "databaseName", databaseName);
            }
        }

        public void DropDatabase(string serverName, string databaseName) {
            try {
                // Pooled connections would keep the database in use.
                SqlConnection.ClearAllPools();
                using(SqlConnection master = SQLHelper.OpenConnection(serverName, "master", appName: AppName))
                    SQLHelper.ExecuteNonQuerySQL(master, $"DROP DATABASE [{databaseName}]", 120);
            } catch(Exception ex) {
                throw Logging.LogException(ex, "serverName", serverName, "databaseName", databaseName);
            }
        }

        /// <summary>
        /// The qualified column of a table in Tables (by its key), with an optional column alias.
        /// </summary>
        public string GetColumnSQL(string tableName, string columnName, string alias = "") {
            string sql = $"{Tables[tableName].QualifiedName()}.[{columnName}]";
            return string.IsNullOrEmpty(alias) ? sql : $"{sql} AS [{alias}]";
        }

        /// <summary>
        /// The qualified name of a table in Tables (by its key), with an optional table alias.
        /// </summary>
        public string GetTableSQL(string tableName, string alias = "") {
            string sql = Tables[tableName].QualifiedName();
            return string.IsNullOrEmpty(alias) ? sql : $"{sql} AS [{alias}]";
        }

        private void zzBuild(SqlConnection db) {
            foreach(string schema in Schemas)
                if(!SQLHelper.SchemaExists(db, schema)) SQLHelper.ExecuteNonQuerySQL(db, $"CREATE SCHEMA [{schema}]", 30);
            foreach(Table t in Tables) {
                if(t.Exists(db)) t.UpdateTable(db);
                else t.CreateTable(db);
            }
            foreach(Table t in Tables)
                foreach(ForeignKey fk in t.ForeignKeys)
                    if(!SQLHelper.ForeignKeyExists(db, t.Schema, t.Name, fk.Name)) SQLHelper.ExecuteNonQuerySQL(db, fk.CreateSQL(t), 30);
            foreach(View v in Views)
                if(!v.Exists(db)) SQLHelper.ExecuteNonQuerySQL(db, v.Definition, 30);
        }
    }
}
