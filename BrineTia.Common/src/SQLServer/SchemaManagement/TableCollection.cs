/*
 * Creates a Table from a schema and name and stores it keyed by its FullName, for example
 * [dbo].[Orders].
 */
namespace BrineTia.Common.SQLServer.SchemaManagement {
    public class TableCollection : SimpleCollection<Table> {
        public Table Add(string schemaName,string tableName) {
            Table t = new Table(schemaName, tableName);
            Add(t, t.FullName);
            return t;
        }
    }
}
