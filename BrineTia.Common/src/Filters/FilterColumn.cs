/*
 * Describes filterable columns: a FilterColumn holds table and column names, a data type, a
 * length, a comparison usage and a caption built from the column name. FilterColumns creates
 * columns for one table and stores them keyed by column name. The full constructor turns a Default
 * usage into a concrete one.
 */
using System.Collections.Generic;

namespace BrineTia.Common.Filters
{
    public class FilterColumn
    {
        /// <summary>
        /// Stays null until Values is assigned; neither constructor creates a list.
        /// </summary>
        private List<object> mValues;
        private string mTable = "";
        private string mColumn = "";
        private string mCaption = "";
        private FilterColumnDataTypeEnum mDataType = FilterColumnDataTypeEnum.String;
        private int mLength = 0;
        private FilterComparisonTypeEnum mColumnUsage = FilterComparisonTypeEnum.All;

        public FilterColumn()
        {
        }
        public FilterColumn(string tableName, string columnName, FilterColumnDataTypeEnum dataType, int length, FilterComparisonTypeEnum usage)
        {
            mTable = tableName;
            mColumn = columnName;
            mDataType = dataType;
            mLength = length;
            mColumnUsage = usage;
            // Default is replaced by a usage chosen from the data type: Boolean columns get
            // EqualTo and every other type gets All. Any other usage is kept as given.
            switch (usage)
            {
                case FilterComparisonTypeEnum.Default:
                    switch (dataType)
                    {
                        case FilterColumnDataTypeEnum.Boolean:
                            mColumnUsage = FilterComparisonTypeEnum.EqualTo;
                            break;
                        default:
                            mColumnUsage = FilterComparisonTypeEnum.All;
                            break;
                    }
                    break;
                default:
                    break;
            }
            mCaption = Str.TitleCaseify(mColumn);
        }

        public string TableName { get => mTable; set => mTable = value; }
        /// <summary>
        /// Setting the name also rebuilds Caption and overwrites any caption set earlier, so set
        /// Caption after ColumnName to keep a custom one.
        /// </summary>
        public string ColumnName { get => mColumn; set { mColumn = value; mCaption = Str.TitleCaseify(value); } }
        public string Caption { get => mCaption; set => mCaption = value; }
        public FilterColumnDataTypeEnum DataType { get => mDataType; set => mDataType = value; }
        public int Length { get => mLength; set => mLength = value; }
        public FilterComparisonTypeEnum Usage { get => mColumnUsage; set => mColumnUsage = value; }
        public List<object> Values { get => mValues; set => mValues = value; }
    }

    public class FilterColumns : SimpleCollection<FilterColumn>
    {
        private string mTableName;
        public FilterColumns(string tableName)
        {
            mTableName = tableName;
        }
        /// <summary>
        /// The column takes this collection's table name and is keyed by its column name.
        /// SimpleCollection upper-cases and trims that key, so adding a name that matches an
        /// existing one in another case throws from the dictionary.
        /// </summary>
        public FilterColumn Add(string columnName, FilterColumnDataTypeEnum dataType = FilterColumnDataTypeEnum.String, int length = 0, FilterComparisonTypeEnum usage = FilterComparisonTypeEnum.Default)
        {
            FilterColumn newColumn = new FilterColumn(mTableName, columnName, dataType, length, usage);
            Add(newColumn, newColumn.ColumnName);
            return newColumn;
        }
    }
}
