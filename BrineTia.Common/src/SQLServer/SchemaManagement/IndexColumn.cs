/*
 * Describes one key column of an index, turns it into its SQL form and compares it with another
 * column by name and direction.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// One key column of an index with its sort direction.
    /// </summary>
    public class IndexColumn {
        public string ColumnName { get; set; }
        public SortDirectionEnum SortDirection { get; set; }

        public IndexColumn(string columnName, SortDirectionEnum sortDirection = SortDirectionEnum.Ascending) {
            ColumnName = columnName;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Any direction other than Ascending is written as DESC, e.g. column Code descending gives
        /// [Code] DESC.
        /// </summary>
        public override string ToString() {
            return $"[{ColumnName}] {(SortDirection == SortDirectionEnum.Ascending ? "ASC" : "DESC")}";
        }

        /// <summary>
        /// Names match without regard to case, so "Id" ASC equals "ID" ASC.
        /// </summary>
        public override bool Equals(object obj) {
            IndexColumn other = obj as IndexColumn;
            return other != null && string.Equals(ColumnName, other.ColumnName, System.StringComparison.OrdinalIgnoreCase)
                && SortDirection == other.SortDirection;
        }

        /// <summary>
        /// Upper-casing the name keeps the hash equal for every pair that Equals matches.
        /// </summary>
        public override int GetHashCode() {
            return (ColumnName ?? "").ToUpper().GetHashCode() ^ SortDirection.GetHashCode();
        }
    }
}
