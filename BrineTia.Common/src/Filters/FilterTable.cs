/*
 * Names a filterable table, with a caption built from the name that ToString returns; FilterTables
 * stores tables keyed by name.
 */
namespace BrineTia.Common.Filters
{
    public class FilterTable
    {
        private FilterColumns mColumns;
        private string mTable = "";
        private string mCaption = "";

        public FilterTable()
        {
        }

        public FilterTable(string tableName)
        {
            mTable = tableName;
            mCaption = Common.Str.TitleCaseify(tableName);
        }
        public string TableName { get => mTable; set { mTable = value; mCaption = Str.TitleCaseify(value); } }
        /// <summary>
        /// Created on first access with the table name current at that moment; changing TableName
        /// later does not change the name its columns were given.
        /// </summary>
        public FilterColumns Columns { get { if (mColumns == null) mColumns = new FilterColumns(mTable); return mColumns; } }
        public override string ToString()
        {
            return mCaption;
        }
    }

    public class FilterTables : SimpleCollection<FilterTable>
    {
        public FilterTable Add(string tableName)
        {
            FilterTable item = new FilterTable(tableName);
            Add(item, item.TableName);
            return item;
        }
    }



}
