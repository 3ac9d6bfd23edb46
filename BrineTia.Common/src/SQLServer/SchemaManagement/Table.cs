/*
 * Describes a SQL Server table in memory: its schema, name, columns, primary key, indexes and
 * foreign keys. It can create the table or bring an existing table into line with the description.
 * CreateTable sends one batch holding CREATE TABLE and then CREATE INDEX statements. UpdateTable
 * reads the live columns, then alters or adds each declared column. It drops columns that are no
 * longer declared, after first removing the non-unique indexes and foreign keys that use them, and
 * then rebuilds indexes that differ. Each database step logs failures through Diagnostics.Logging
 * and rethrows them, attaching the table name and usually the SQL text.
 */
using System;
using System.Collections.Generic;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    public class Table {
        public string Schema { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// For example, Schema "dbo" and Name "Orders" give [dbo].[Orders]. QualifiedName returns
        /// the same text, and TableCollection uses this value as the key.
        /// </summary>
        public string FullName => $"[{Schema}].[{Name}]";

        /// <summary>
        /// The collections are created once and exposed only through getters, so callers fill them
        /// in place rather than replacing them.
        /// </summary>
        ColumnCollection mColumns = new ColumnCollection();
        public ColumnCollection Columns => mColumns;

        PrimaryKeyColumns mPrimaryKey = new PrimaryKeyColumns();
        public PrimaryKeyColumns PrimaryKey => mPrimaryKey;

        IndexCollection mIndexes = new IndexCollection();
        public IndexCollection Indexes => mIndexes;

        ForeignKeyCollection mForeignKeys = new ForeignKeyCollection();
        public ForeignKeyCollection ForeignKeys => mForeignKeys;


        public Table(string schemaName, string tableName) {
            Schema = schemaName;
            Name = tableName;
        }
        public string QualifiedName() {
            return $"[{Schema}].[{Name}]";
        }
        public void CreateTable(System.Data.SqlClient.SqlConnection db) {
            // sql is declared outside the try so the catch can log it. It is still empty if
            // building the text threw.
            string sql = "";
            try {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append($"CREATE TABLE {QualifiedName()}\r(");
                sb.Append(Columns.ToString());
                // The constraint is only added when key columns are declared. For table dbo.Orders
                // it is named PK_dbo_Orders.
                if(PrimaryKey.Count > 0)
                    sb.Append($",\rCONSTRAINT [PK_{Schema}_{Name}] PRIMARY KEY {PrimaryKey.ToString()}");
                sb.Append("\r);");
                // The index statements follow the closing ");" of CREATE TABLE in the same text,
                // so the table is defined before they run.
                foreach(Index i in Indexes)
                    sb.Append($"\rCREATE INDEX [{i.IndexName}] ON {QualifiedName()} {i.ToString()};");
                sql = sb.ToString();
                SQLHelper.ExecuteNonQuerySQL(db, sql, 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex,"sql",sql);
            }
        }
        /// <summary>
        /// Existence is decided by SQLHelper.TableExists from the schema and name alone. The
        /// instance overload passes itself here.
        /// </summary>
        public static bool Exists(System.Data.SqlClient.SqlConnection db, Table table) {
            return SQLHelper.TableExists(db, table.Schema, table.Name);
        }
        public bool Exists(System.Data.SqlClient.SqlConnection db) {
            return Exists(db, this);
        }
        /// <summary>
        /// Order matters: columns are added or altered before dropped columns are removed, and
        /// indexes are reconciled last so they see the final column set. Errors are logged and
        /// rethrown, so callers can tell a partial update from success.
        /// </summary>
        public void UpdateTable(System.Data.SqlClient.SqlConnection db) {
            try {
                //diff columns
                ColumnCollection exCols = zzGetExistingColumns(db);

                // Columns are matched by name through ColumnCollection. A declared column that is
                // found goes to zzUpdateColumn, which compares it with the live one. One that is
                // not found is added with ALTER TABLE ADD.
                foreach(Column c in Columns) {
                    if(exCols.Contains(c.Name))
                        zzUpdateColumn(db, c, exCols[c.Name]);
                    else
                        zzAppendColumn(db, c);
                }
                //drop columns
                foreach(Column ec in exCols) {
                    // A live column missing from Columns is dropped, along with the data it holds.
                    if(!Columns.Contains(ec.Name))
                        zzDropColumn(db, ec);
                }
                // Only indexes listed in Indexes are created or rebuilt. A live index that is not
                // declared stays unless a column drop removed it.
                zzUpdateIndexes(db);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name);
            }
        }
        /// <summary>
        /// SQL Server refuses to drop a column that an index or a foreign key still references, so
        /// those are removed before the DROP COLUMN.
        /// </summary>
        private void zzDropColumn(System.Data.SqlClient.SqlConnection db, Column col) {
            try {
                zzDropRelatedIndexes(db, col);
                zzDropRelatedForeignKeys(db, col);
                SQLHelper.ExecuteNonQuerySQL(db, $"ALTER TABLE {QualifiedName()} DROP COLUMN [{col.Name}]", 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name);
            }
        }
        /// <summary>
        /// Only non-unique, non-primary-key indexes on this table that include the column are found
        /// and dropped by name.
        /// </summary>
        private void zzDropRelatedIndexes(System.Data.SqlClient.SqlConnection db, Column col) {
            List<string> indexNames = zzGetIndexColumnUsage(db, col.Name);
            foreach(string indexName in indexNames)
                zzDropIndex(db, indexName);
        }
        /// <summary>
        /// The lookup covers foreign keys where the column is on either side, whether this table
        /// references it or is referenced through it.
        /// </summary>
        private void zzDropRelatedForeignKeys(System.Data.SqlClient.SqlConnection db, Column col) {
            List<string> foreignKeyNames = zzGetForeignKeyColumnUsage(db, col.Name);
            foreach(string foreignKeyName in foreignKeyNames)
                zzDropForeignKey(db, foreignKeyName);
        }
        /// <summary>
        /// The constraint is dropped through ALTER TABLE on this table. The name and SQL text are
        /// logged on failure.
        /// </summary>
        private void zzDropForeignKey(System.Data.SqlClient.SqlConnection db, string foreignKeyName) {
            string sql = "";
            try {
                sql = $"ALTER TABLE {QualifiedName()} DROP CONSTRAINT [{foreignKeyName}]";
                SQLHelper.ExecuteNonQuerySQL(db, sql, 30);
            } catch(Exception ex) {
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex, "Name",Name, "foreignKeyName",foreignKeyName, "sql",sql);
            }
        }
        /// <summary>
        /// The comparison is with the column as read from the database (curCol).
        /// </summary>
        private void zzUpdateColumn(System.Data.SqlClient.SqlConnection db, Column col, Column curCol) {
            try {
                if(col.Equals(curCol)) return; //its the same no changes to be done
                // col.ToString() supplies the column definition. zzAppendColumn uses the same text
                // after ADD.
                SQLHelper.ExecuteNonQuerySQL(db, $"ALTER TABLE {QualifiedName()} ALTER COLUMN {col.ToString()};", 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex,"Name",Name);
            }
        }
        private void zzAppendColumn(System.Data.SqlClient.SqlConnection db, Column col) {
            try {
                SQLHelper.ExecuteNonQuerySQL(db, $"ALTER TABLE {QualifiedName()} ADD {col.ToString()};", 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex,"Name",Name);
            }
        }
        /// <summary>
        /// Reads the name, type, maximum length and nullability of each live column for this schema
        /// and table. The filter values are passed as parameters, not pasted into the SQL.
        /// </summary>
        private ColumnCollection zzGetExistingColumns(System.Data.SqlClient.SqlConnection db) {
            string sql = "";
            try {
                sql = $"SELECT {string.Join(",", new string[]{"COLUMN_NAME", "DATA_TYPE","CHARACTER_MAXIMUM_LENGTH","IS_NULLABLE" })} FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA=@SchemaName AND TABLE_NAME=@TableName";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, db);
                cmd.Parameters.Add("SchemaName",System.Data.SqlDbType.NVarChar, 128);
                cmd.Parameters.Add("TableName",System.Data.SqlDbType.NVarChar, 128);
                // A null Schema or Name is sent as DBNull. Under the default ANSI_NULLS setting,
                // comparing with NULL matches no row, so the result is an empty collection.
                cmd.Parameters["SchemaName"].Value = (object)Schema ?? DBNull.Value;
                cmd.Parameters["TableName"].Value = (object)Name ?? DBNull.Value;
                ColumnCollection cc = new ColumnCollection();
                using(System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader()) {
                    while(reader.Read()) {
                        // DATA_TYPE is lower case ("nvarchar"), so it is parsed without regard to case.
                        Enum.TryParse((string)reader["DATA_TYPE"], true, out System.Data.SqlDbType dataType);
                        // If DATA_TYPE names no SqlDbType member, TryParse leaves dataType at the
                        // enum's zero value, BigInt. CHARACTER_MAXIMUM_LENGTH is NULL for types
                        // without a length, and SafeCast is given 0 as the fallback for it.
                        cc.Add(
                            (string)reader["COLUMN_NAME"], 
                            dataType,
                            SafeCast.ToInt32(reader["CHARACTER_MAXIMUM_LENGTH"], 0),
                            SafeCast.ToBoolean(reader["IS_NULLABLE"], false),
                            false);
                    }
                }
                return cc;
            } catch(Exception ex) {
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex,"Name",Name, "sql",sql);
            }
        }

        private void zzCreateIndex(System.Data.SqlClient.SqlConnection db, Index index) {
            try {
                // The index name comes from IndexName and the column list from index.ToString().
                // This is also the statement that zzUpdateIndex reissues after a drop.
                SQLHelper.ExecuteNonQuerySQL(db, $"CREATE INDEX [{index.IndexName}] ON {QualifiedName()}{index.ToString()}", 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name);
            }
        }
        private void zzDropIndex(System.Data.SqlClient.SqlConnection db, string indexName) {
            try {
                // DROP INDEX ... ON names the table, because index names are scoped to their
                // table.
                SQLHelper.ExecuteNonQuerySQL(db, $"DROP INDEX [{indexName}] ON {QualifiedName()}", 30);
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name,"indexName",indexName);
            }
        }
        /// <summary>
        /// Returns the key columns of the named non-unique, non-primary-key index in key order,
        /// each with its sort direction. A name that matches no such index gives an empty list.
        /// </summary>
        private List<IndexColumn> zzGetIndexColumns(System.Data.SqlClient.SqlConnection db, string indexName) {
            string sql = "";
            try {
                sql = $@"SELECT 
                    col.name AS COLUMN_NAME,
	                CASE ic.is_descending_key
		                WHEN 0 THEN 'ASC'
		                ELSE 'DESC'
	                END AS SORT_DIRECTION
                FROM
                    sys.indexes ind
                    INNER JOIN sys.index_columns ic ON ind.object_id = ic.object_id and ind.index_id = ic.index_id
                    INNER JOIN sys.columns col ON ic.object_id = col.object_id and ic.column_id = col.column_id
                    INNER JOIN sys.tables t ON ind.object_id = t.object_id
                WHERE
                    ind.is_primary_key = 0
                    AND ind.is_unique = 0
                    AND ind.is_unique_constraint = 0
                    AND t.is_ms_shipped = 0
                    AND ind.name = @IndexName
                ORDER BY
                    ic.key_ordinal;";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, db);
                cmd.Parameters.Add("IndexName",System.Data.SqlDbType.VarChar, 50);
                cmd.Parameters[0].Value = indexName;
                List<IndexColumn> columns = new List<IndexColumn>();
                using(System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader()) {
                    while(reader.Read()) {
                        // The query maps is_descending_key 0 to 'ASC', which becomes Ascending.
                        // Every other value becomes Descending.
                        columns.Add(new IndexColumn((string)reader["COLUMN_NAME"], (string)reader["SORT_DIRECTION"] == "ASC" ? SortDirectionEnum.Ascending: SortDirectionEnum.Descending));
                    }
                }
                return columns;
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name,"sql",sql);
            }
        }
        private List<string> zzGetForeignKeyColumnUsage(System.Data.SqlClient.SqlConnection db, string columnName) {
            string sql = "";
            try {
                // DISTINCT keeps one row per constraint. For example, a self-referencing key whose
                // two ends both use the column matches both sides of the OR.
                sql = $@"SELECT DISTINCT 
	                    obj.name AS FK_NAME
                    FROM 
	                    sys.foreign_key_columns fkc
	                    INNER JOIN sys.objects obj ON obj.object_id = fkc.constraint_object_id
	                    INNER JOIN sys.tables tab1 ON tab1.object_id = fkc.parent_object_id
	                    INNER JOIN sys.schemas sch ON tab1.schema_id = sch.schema_id
	                    INNER JOIN sys.columns col1 ON col1.column_id = parent_column_id AND col1.object_id = tab1.object_id
	                    INNER JOIN sys.tables tab2 ON tab2.object_id = fkc.referenced_object_id
	                    INNER JOIN sys.schemas sch2 ON tab2.schema_id = sch2.schema_id
	                    INNER JOIN sys.columns col2 ON col2.column_id = referenced_column_id AND col2.object_id = tab2.object_id
                    WHERE
                        (sch.name=@SchemaName AND tab1.name=@TableName AND col1.name=@ColumnName)
                        OR
                        (sch2.name=@SchemaName AND tab2.name=@TableName AND col2.name=@ColumnName)";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, db);
                cmd.Parameters.Add("SchemaName",System.Data.SqlDbType.VarChar, 50);
                cmd.Parameters.Add("TableName",System.Data.SqlDbType.VarChar, 50);
                cmd.Parameters.Add("ColumnName",System.Data.SqlDbType.VarChar, 50);
                // Schema, Name and the column name are bound to the three parameters declared
                // above, matched by their names.
                cmd.Parameters["SchemaName"].Value = Schema;
                cmd.Parameters["TableName"].Value = Name;
                cmd.Parameters["ColumnName"].Value = columnName;

                List<string> fkNames = new List<string>();
                using(System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader()) {
                    while(reader.Read()) {
                        fkNames.Add(reader["FK_NAME"].ToString());
                    }
                }
                return fkNames;
            } catch(Exception ex) {
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex, "Name",Name,"sql",sql);
            }
        }
        private List<string> zzGetIndexColumnUsage(System.Data.SqlClient.SqlConnection db, string columnName) {
            string sql = "";
            try {
                // Indexes that are primary keys, unique, or unique constraints are excluded, as
                // are system tables. DISTINCT returns each index once.
                sql = $@"SELECT DISTINCT
                        ind.name AS INDEX_NAME
                    FROM
                        sys.indexes ind
                        INNER JOIN sys.index_columns ic ON ind.object_id = ic.object_id and ind.index_id = ic.index_id
                        INNER JOIN sys.columns col ON ic.object_id = col.object_id and ic.column_id = col.column_id
                        INNER JOIN sys.tables t ON ind.object_id = t.object_id
						INNER JOIN sys.schemas s ON s.schema_id = t.schema_id
                    WHERE
                        ind.is_primary_key = 0
                        AND ind.is_unique = 0
                        AND ind.is_unique_constraint = 0
                        AND t.is_ms_shipped = 0
                        AND s.name = @SchemaName
                        AND t.name = @TableName
                        AND col.name = @ColumnName";
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(sql, db);
                cmd.Parameters.Add("SchemaName",System.Data.SqlDbType.VarChar, 50);
                cmd.Parameters.Add("TableName",System.Data.SqlDbType.VarChar, 50);
                cmd.Parameters.Add("ColumnName",System.Data.SqlDbType.VarChar, 50);
                // The values are assigned by position, so they must follow the order in which the
                // parameters were added: schema, table, column.
                cmd.Parameters[0].Value = Schema;
                cmd.Parameters[1].Value = Name;
                cmd.Parameters[2].Value = columnName;
                List<string> indexNames = new List<string>();
                using(System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader()) {
                    while(reader.Read()) {
                        indexNames.Add(reader["INDEX_NAME"].ToString()); 
                    }
                }
                return indexNames;
            } catch(Exception ex) {
                throw Diagnostics.Logging.LogException(ex, "Name",Name,"sql",sql);
            }
        }
        /// <summary>
        /// The comparison depends on order. The counts must match and each position must be equal
        /// under IndexColumn.Equals. For example, (A asc, B asc) against (B asc, A asc) is false,
        /// so the index is rebuilt.
        /// </summary>
        private bool zzIsIndexColumnsSame(SimpleCollection<IndexColumn> indexColumns, List<IndexColumn> compareToColumns) {
            if(indexColumns.Count != compareToColumns.Count) return false;
            for(int i=0; i<indexColumns.Count; i++)
                if(!indexColumns[i].Equals(compareToColumns[i])) return false;

            return true;
        }

        private void zzUpdateIndexes(System.Data.SqlClient.SqlConnection db) {
            try {
                foreach(Index index in Indexes)
                {
                    // Index.Exists decides between rebuilding an existing index and creating a new
                    // one.
                    if(index.Exists(db))
                        zzUpdateIndex(db, index);
                    else
                        zzCreateIndex(db, index);
                }
            } catch(Exception ex) {
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex, "Name",Name);
            }
        }
        private void zzUpdateIndex(System.Data.SqlClient.SqlConnection db, Index index) {
            try {
                // The live columns are read by index name. An empty result, such as for a unique
                // index of the same name, never matches a declared index with columns, so it leads
                // to a drop and recreate.
                List<IndexColumn> compareToColumns = zzGetIndexColumns(db, index.IndexName);
                //if columns of index are same then doesn't need to be updated
                if(zzIsIndexColumnsSame(index, compareToColumns)) return;

                //index needs to be updated drop and create index
                zzDropIndex(db, index.IndexName);
                // The drop has to come before the create because the new index reuses the same
                // name on the same table.
                zzCreateIndex(db, index);
                
            } catch(Exception ex) {
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex, "Name",Name);
            }
        }

    }
}
