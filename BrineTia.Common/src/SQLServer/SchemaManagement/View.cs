/*
 * Holds a view's schema, name and definition text, and checks whether the view exists through
 * SQLHelper.ViewExists. The ref overload passes a definition string to ViewExists, which can fill
 * it in. The one-argument form discards that string.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement {
    public class View {
        public string Schema { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
        public string FullName => SQLHelper.QualifiedName(new string[]{ Schema, Name });

        public View(string schemaName, string name, string definition="") {
            Schema = schemaName;
            Name = name;
            Definition = definition;
        }
        public bool Exists(System.Data.SqlClient.SqlConnection db) {
            string definition = "";
            return Exists(db, ref definition);
        }
        public bool Exists(System.Data.SqlClient.SqlConnection db, ref string definition) {
            return SQLHelper.ViewExists(db, Schema, Name, ref definition);
        }
    }
}
