using System.Collections.Generic;
using System.Linq;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// A named foreign key from the owning table to a referenced table.
    /// </summary>
    public class ForeignKey {
        public string Name { get; set; }
        public string ReferencedSchema { get; set; }
        public string ReferencedTable { get; set; }
        public List<ForeignKeyColumn> Columns { get; } = new List<ForeignKeyColumn>();

        public ForeignKey(string name, string referencedSchema, string referencedTable, params ForeignKeyColumn[] columns) {
            Name = name;
            ReferencedSchema = referencedSchema;
            ReferencedTable = referencedTable;
            Columns.AddRange(columns);
        }

        /// <summary>
        /// The ALTER TABLE statement that adds this key to the given table.
        /// </summary>
        public string CreateSQL(Table table) {
            return $"ALTER TABLE {table.QualifiedName()} ADD CONSTRAINT [{Name}] FOREIGN KEY ({string.Join(",", Columns.Select(c => $"[{c.ColumnName}]"))}) " +
                $"REFERENCES [{ReferencedSchema}].[{ReferencedTable}] ({string.Join(",", Columns.Select(c => $"[{c.ReferencedColumnName}]"))})";
        }
    }
}
