namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// A column of a foreign key and the column it references.
    /// </summary>
    public class ForeignKeyColumn {
        public string ColumnName { get; set; }
        public string ReferencedColumnName { get; set; }

        public ForeignKeyColumn(string columnName, string referencedColumnName) {
            ColumnName = columnName;
            ReferencedColumnName = referencedColumnName;
        }
    }
}
