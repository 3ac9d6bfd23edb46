namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// This contains the set of ids for an index using column names.
    /// </summary>
    public class PrimaryKeyColumns : Index {

        /// <summary>
        /// Default sort initialization sets this to one column for ascending.
        /// </summary>
        public PrimaryKeyColumns() : base("PrimaryKey") {
        }

        /// <summary>
        /// Side effect: the column itself is marked as part of the primary key before its name is
        /// added in ascending order.
        /// </summary>
        public IndexColumn Add(Column keyColumn) {
            keyColumn.PrimaryKey = true;
            return Add(keyColumn.Name, SortDirectionEnum.Ascending);
        }
    }
}
