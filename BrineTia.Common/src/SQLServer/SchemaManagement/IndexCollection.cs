namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// The indexes of a table, keyed by name; each column is added in ascending order.
    /// </summary>
    public class IndexCollection : SimpleCollection<Index> {
        public Index Add(string name, params string[] columnNames) {
            Index index = new Index(name);
            foreach(string columnName in columnNames) index.Add(columnName, SortDirectionEnum.Ascending);
            return Add(index, name);
        }
    }
}
