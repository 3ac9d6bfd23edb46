namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// The foreign keys of a table, keyed by name.
    /// </summary>
    public class ForeignKeyCollection : SimpleCollection<ForeignKey> {
        public ForeignKey Add(string name, string referencedSchema, string referencedTable, params ForeignKeyColumn[] columns) {
            return Add(new ForeignKey(name, referencedSchema, referencedTable, columns), name);
        }
    }
}
