/*
 * Stores views keyed by FullName, which SQLHelper.QualifiedName builds from the schema and name.
 * Both Add overloads return the stored view so the caller can keep using it.
 */
namespace BrineTia.Common.SQLServer.SchemaManagement {
    public class ViewCollection : SimpleCollection<View> {
        public View Add(string schemaName, string viewName, string definition="") {
            View v = new View(schemaName, viewName, definition);
            Add(v, v.FullName);
            return v;
        }
        public View Add(View view) {
            Add(view, view.FullName);
            return view;
        }
    }
}
