using System.Collections.Generic;
using System.Data;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// The columns of a table, keyed by name. ToString gives the comma-joined definitions.
    /// </summary>
    public class ColumnCollection : SimpleCollection<Column> {
        public Column Add(string name, SqlDbType type, int length = 0, bool NullEnabled = true, bool AutoIncrement = false) {
            return Add(new Column(name, type, length, NullEnabled, AutoIncrement), name);
        }

        public override string ToString() {
            List<string> definitions = new List<string>();
            foreach(Column c in this) definitions.Add(c.ToString());
            return string.Join(",\r", definitions);
        }
    }
}
