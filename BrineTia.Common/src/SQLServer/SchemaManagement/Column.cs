using System.Data;

namespace BrineTia.Common.SQLServer.SchemaManagement {
    /// <summary>
    /// One column of a table definition. ToString gives its SQL definition, as used in CREATE
    /// TABLE, ALTER TABLE ADD and ALTER COLUMN; Equals compares the definitions.
    /// </summary>
    public class Column {
        public enum AlignmentEnum {
            Left,
            Center,
            Right
        }

        public string Name { get; set; }
        public SqlDbType DataType { get; set; }
        public int Length { get; set; }
        public bool NullEnabled { get; set; }
        public bool AutoIncrement { get; set; }
        public bool PrimaryKey { get; set; }
        public AlignmentEnum Alignment { get; set; } = AlignmentEnum.Left;
        public string Format { get; set; } = "";

        public Column(string name, SqlDbType dataType, int length = 0, bool nullEnabled = true, bool autoIncrement = false) {
            Name = name;
            DataType = dataType;
            Length = length;
            NullEnabled = nullEnabled;
            AutoIncrement = autoIncrement;
        }

        /// <summary>
        /// True for the types declared with a length, e.g. nvarchar(50); -1 stands for max.
        /// </summary>
        public bool HasLength {
            get {
                switch(DataType) {
                    case SqlDbType.Char:
                    case SqlDbType.NChar:
                    case SqlDbType.VarChar:
                    case SqlDbType.NVarChar:
                    case SqlDbType.Binary:
                    case SqlDbType.VarBinary:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The SQL type name, e.g. nvarchar(50), varchar(max) or bigint.
        /// </summary>
        public string TypeSQL() {
            string type = DataType.ToString().ToLower();
            if(!HasLength) return type;
            return $"{type}({(Length < 0 ? "max" : Length.ToString())})";
        }

        public override string ToString() {
            return $"[{Name}] {TypeSQL()}{(AutoIncrement ? " IDENTITY(1,1)" : "")}{(NullEnabled ? " NULL" : " NOT NULL")}";
        }

        /// <summary>
        /// Same name, type, length (where the type has one) and nullability. Identity is left out:
        /// the column read back from the database does not know it.
        /// </summary>
        public override bool Equals(object obj) {
            Column other = obj as Column;
            if(other == null) return false;
            return string.Equals(Name, other.Name, System.StringComparison.OrdinalIgnoreCase)
                && DataType == other.DataType
                && (!HasLength || Length == other.Length)
                && NullEnabled == other.NullEnabled;
        }

        public override int GetHashCode() {
            return (Name ?? "").ToUpper().GetHashCode() ^ DataType.GetHashCode();
        }
    }
}
