using System.Collections.Generic;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// A named index: its key columns in order. ToString gives the column list, e.g.
    /// ([a] ASC,[b] DESC).
    /// </summary>
    public class Index : SimpleCollection<IndexColumn> {
        public string IndexName { get; set; }

        public Index(string name) {
            IndexName = name;
        }

        public IndexColumn Add(string columnName, SortDirectionEnum sortDirection) {
            return Add(new IndexColumn(columnName, sortDirection), columnName);
        }

        public bool Exists(System.Data.SqlClient.SqlConnection db) {
            return SQLHelper.IndexExists(db, IndexName);
        }

        public override string ToString() {
            List<string> columns = new List<string>();
            foreach(IndexColumn c in this) columns.Add(c.ToString());
            return "(" + string.Join(",", columns) + ")";
        }
    }
}
