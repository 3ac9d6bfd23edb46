using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;

using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    /// Saved item views, and the SQL of the item grid a view describes: the estimate items of one
    /// package that are not deleted, limited by the view's filter, with its group, sort and display
    /// columns. Grid columns are named Table_Column; _ROWKEY identifies a grid row and _ROWVERSION
    /// carries the item's row version.
    /// </summary>
    public class ItemViewController : ControllerBase<ItemView>
    {
        /// <summary>
        /// The tables a view may name, with how each joins the estimate items.
        /// </summary>
        private static readonly Dictionary<string, string> mJoins = new Dictionary<string, string>
        {
            { "EstimatePhase", "[EstimatePhase].[PhaseId]=[EstimateItem].[PhaseId]" },
            { "QuoteGroup",    "[QuoteGroup].[QuoteGroupId]=[EstimateItem].[QuoteGroupId]" },
            { "Company",       "[Company].[CompanyId]=[EstimateItem].[CompanyId]" },
            { "BuyOutPackage", "[BuyOutPackage].[BuyOutPackageId]=[Estimate].[BuyOutPackageId]" },
        };

        /// <summary>
        /// The SQL of the single-value comparisons; any other compares for equality.
        /// </summary>
        private static readonly Dictionary<FilterComparisonTypeEnum, String> mOperators = new Dictionary<FilterComparisonTypeEnum, String>
        {
            { FilterComparisonTypeEnum.NotEqualTo,     "<>" },
            { FilterComparisonTypeEnum.GreaterThan,    ">" },
            { FilterComparisonTypeEnum.GreaterOrEqual, ">=" },
            { FilterComparisonTypeEnum.LessThan,       "<" },
            { FilterComparisonTypeEnum.LessOrEqual,    "<=" },
            { FilterComparisonTypeEnum.Like,           " LIKE " },
            { FilterComparisonTypeEnum.NotLike,        " NOT LIKE " },
        };

        /// <summary>
        /// Columns added up when identical items are combined into one row.
        /// </summary>
        private static readonly string[] mSummedColumns = { "EstimateItem.Units", "EstimateItem.Amount" };

        // ========================================================================================
        public ItemViewController(Database db) : base(db) { }
        // ----------------------------------------------------------------------------------------
        /// <summary>
        /// One row per group value combination, with the number of items and their amount.
        /// </summary>
        public SqlCommand GroupQueryCommand(ItemView view, long buyOutPackageId)
        {
            String sql = "";
            try
            {
                SqlCommand cmd = new SqlCommand("", mDatabase.Connection);
                List<ItemViewMember> groups = view.GroupColumnsCollection.OrderBy(g => g.Sequence).Cast<ItemViewMember>().ToList();
                List<String> exprs = groups.Select(g => zzColumnExpr(g)).ToList();

                List<String> select = groups.Select(g => zzColumnExpr(g) + " AS " + zzAlias(g).Enclose("[]")).ToList();
                select.Add("COUNT(*) AS [_ITEMCOUNT]");
                select.Add("SUM([EstimateItem].[Amount]) AS [_AMOUNT]");

                sql = "SELECT " + String.Join(", ", select) +
                      zzFromWhere(view, buyOutPackageId, "", cmd) +
                      (exprs.Count > 0 ? " GROUP BY " + String.Join(", ", exprs) +
                                         " ORDER BY " + String.Join(", ", groups.Select(g => zzAlias(g).Enclose("[]"))) : "");
                cmd.CommandText = sql;
                return cmd;
            }
            catch (Exception e)
            {
                throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, "sql", sql);
            }
        }
        // ----------------------------------------------------------------------------------------
        /// <summary>
        /// The grid rows. Combined, identical items (all shown columns equal but the summed ones)
        /// make one row whose _ROWKEY is a hash of those columns; otherwise each item is a row
        /// whose _ROWKEY is its ItemId. A non-blank rowKey returns only that row.
        /// </summary>
        public SqlCommand ItemQueryCommand(ItemView view, long buyOutPackageId, String additionalFilter, Boolean combineItems, String rowKey)
        {
            String sql = "";
            try
            {
                SqlCommand cmd = new SqlCommand("", mDatabase.Connection);
                List<ItemViewMember> columns = zzGridColumns(view);
                String keyExpr = zzRowKeyExpr(columns, combineItems);

                List<String> select = new List<String>();
                foreach (ItemViewMember column in columns)
                {
                    String expr = zzColumnExpr(column);
                    if (combineItems && mSummedColumns.Contains(column.Key)) expr = "SUM(" + expr + ")";
                    select.Add(expr + " AS " + zzAlias(column).Enclose("[]"));
                }
                select.Add(keyExpr + " AS [_ROWKEY]");
                select.Add((combineItems ? "CONVERT(varchar(36),NULL)" : "[EstimateItem].[RowVersion]") + " AS [_ROWVERSION]");

                sql = "SELECT " + String.Join(", ", select) +
                      zzFromWhere(view, buyOutPackageId, additionalFilter, cmd) +
                      zzRowKeyFilter(keyExpr, rowKey, cmd);

                if (combineItems)
                    sql += " GROUP BY " + String.Join(", ", zzGroupedColumns(columns).Select(c => zzColumnExpr(c)));

                List<String> order = zzOrderColumns(view).Select(c => zzAlias(c).Enclose("[]")).ToList();
                if (order.Count > 0) sql += " ORDER BY " + String.Join(", ", order);

                cmd.CommandText = sql;
                return cmd;
            }
            catch (Exception e)
            {
                throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, "additionalFilter", additionalFilter,
                                              "combineItems", combineItems, "rowKey", rowKey, "sql", sql);
            }
        }
        // ----------------------------------------------------------------------------------------
        /// <summary>
        /// The items behind the combined grid rows, each with the _ROWKEY of its row.
        /// </summary>
        public SqlCommand ItemDetailCommand(ItemView view, long buyOutPackageId, String additionalFilter, String rowKey)
        {
            String sql = "";
            try
            {
                SqlCommand cmd = new SqlCommand("", mDatabase.Connection);
                String keyExpr = zzRowKeyExpr(zzGridColumns(view), true);

                sql = "SELECT [EstimateItem].[ItemId] AS [ItemId], [EstimateItem].[Units] AS [Units], " +
                      "[EstimateItem].[Amount] AS [Amount], [EstimateItem].[RowVersion] AS [RowVersion], " +
                      keyExpr + " AS [_ROWKEY]" +
                      zzFromWhere(view, buyOutPackageId, additionalFilter, cmd) +
                      zzRowKeyFilter(keyExpr, rowKey, cmd) +
                      " ORDER BY [EstimateItem].[ItemId]";
                cmd.CommandText = sql;
                return cmd;
            }
            catch (Exception e)
            {
                throw Logging.LogException(e, "buyOutPackageId", buyOutPackageId, "additionalFilter", additionalFilter,
                                              "rowKey", rowKey, "sql", sql);
            }
        }
        // ----------------------------------------------------------------------------------------
        /// <summary>
        /// The display columns, then the group and sort columns not displayed, each once.
        /// </summary>
        private List<ItemViewMember> zzGridColumns(ItemView view)
        {
            List<ItemViewMember> columns = new List<ItemViewMember>();
            foreach (ItemViewMember member in view.DisplayColumnCollection.OrderBy(c => c.Sequence)
                                              .Concat<ItemViewMember>(zzOrderColumns(view)))
            {
                if (!columns.Any(c => c.Key == member.Key)) columns.Add(member);
            }
            return columns;
        }

        /// <summary>
        /// The group columns, then the sort columns: the order of the grid rows.
        /// </summary>
        private List<ItemViewMember> zzOrderColumns(ItemView view)
        {
            List<ItemViewMember> columns = new List<ItemViewMember>();
            columns.AddRange(view.GroupColumnsCollection.OrderBy(g => g.Sequence));
            foreach (ItemViewSort sort in view.SortColumnCollection.OrderBy(s => s.Sequence))
                if (!columns.Any(c => c.Key == sort.Key)) columns.Add(sort);
            return columns;
        }

        private IEnumerable<ItemViewMember> zzGroupedColumns(List<ItemViewMember> columns)
        {
            return columns.Where(c => !mSummedColumns.Contains(c.Key));
        }

        private String zzRowKeyExpr(List<ItemViewMember> columns, Boolean combineItems)
        {
            if (!combineItems) return "CONVERT(nvarchar(20),[EstimateItem].[ItemId])";

            // Like the quote grid, the unit price is hashed at four decimals, so prices that show
            // the same combine.
            List<String> parts = new List<String>();
            foreach (ItemViewMember column in zzGroupedColumns(columns))
            {
                String expr = zzColumnExpr(column);
                if (column.Key == "EstimateItem.UnitPrice") expr = "FORMAT(" + expr + ",'#0.0000')";
                parts.Add(expr);
                parts.Add("'|'");
            }
            return "master.dbo.fn_varbintohexstr(HASHBYTES('SHA2_512',CONCAT(" + String.Join(",", parts) + ")))";
        }

        private String zzRowKeyFilter(String keyExpr, String rowKey, SqlCommand cmd)
        {
            if (String.IsNullOrEmpty(rowKey)) return "";
            cmd.Parameters.AddWithValue("@RowKey", rowKey);
            return " AND " + keyExpr + "=@RowKey";
        }

        /// <summary>
        /// The FROM and WHERE clauses: the package's estimate items that are not deleted, joined to
        /// the tables the view uses, limited by the view's filter and the additional condition.
        /// </summary>
        private String zzFromWhere(ItemView view, long buyOutPackageId, String additionalFilter, SqlCommand cmd)
        {
            String sql = " FROM " + mDatabase.TableSQL("EstimateItem", "EstimateItem") +
                         " INNER JOIN " + mDatabase.TableSQL("Estimate", "Estimate") + " ON [Estimate].[EstimateId]=[EstimateItem].[EstimateId]";

            foreach (String table in view.GetTablesUsed(new FilterTables()))
            {
                if (table == "EstimateItem" || table == "Estimate") continue;
                if (!mJoins.ContainsKey(table)) throw new DataValidationException("The item view cannot use the table " + table + ".");
                sql += " LEFT OUTER JOIN " + mDatabase.TableSQL(table, table) + " ON " + mJoins[table];
            }

            cmd.Parameters.Add("@BuyOutPackageId", SqlDbType.BigInt).Value = buyOutPackageId;
            cmd.Parameters.Add("@IsDeleted", SqlDbType.Bit).Value = false;
            sql += " WHERE [Estimate].[BuyOutPackageId]=@BuyOutPackageId" +
                   " AND ([EstimateItem].[IsDeleted]=@IsDeleted OR [EstimateItem].[IsDeleted] IS NULL)";

            if (!String.IsNullOrWhiteSpace(view.Filter))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(view.Filter);
                FilterSet filter = new FilterSet();
                filter.Tables = new FilterTables();
                filter.LoadFromXML(doc);

                String condition = zzGroupSQL(filter.RootGroup, cmd);
                if (condition != "") sql += " AND " + condition;
            }

            if (!String.IsNullOrWhiteSpace(additionalFilter)) sql += " AND (" + additionalFilter + ")";
            return sql;
        }

        /// <summary>
        /// A filter group as one parenthesised condition; its values become parameters.
        /// </summary>
        private String zzGroupSQL(FilterGroup group, SqlCommand cmd)
        {
            List<String> parts = new List<String>();
            foreach (IFilterMember member in group.Members)
            {
                String part = (member is FilterTerm) ? zzTermSQL((FilterTerm)member, cmd) : zzGroupSQL((FilterGroup)member, cmd);
                if (part != "") parts.Add(part);
            }
            if (parts.Count == 0) return "";
            return "(" + String.Join(group.Operator == FilterLogicalOperatorEnum.Or ? " OR " : " AND ", parts) + ")";
        }

        private String zzTermSQL(FilterTerm term, SqlCommand cmd)
        {
            String column = zzColumnExpr(term.Column.TableName, term.Column.ColumnName);

            switch (term.Operator)
            {
                case FilterComparisonTypeEnum.OneOf:
                case FilterComparisonTypeEnum.NotOneOf:
                    List<String> names = new List<String>();
                    foreach (object value in (IEnumerable<object>)term.Value) names.Add(zzAddParameter(cmd, value));
                    Boolean not = term.Operator == FilterComparisonTypeEnum.NotOneOf;
                    if (names.Count == 0) return not ? "" : "(1=0)";
                    return "(" + column + (not ? " NOT IN (" : " IN (") + String.Join(",", names) + "))";
                default:
                    String op;
                    if (!mOperators.TryGetValue(term.Operator, out op)) op = "=";
                    return "(" + column + op + zzAddParameter(cmd, term.Value) + ")";
            }
        }

        private String zzAddParameter(SqlCommand cmd, object value)
        {
            String name = "@Filter" + cmd.Parameters.Count;
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return name;
        }

        private String zzColumnExpr(ItemViewMember member)
        {
            return zzColumnExpr(member.TableName, member.ColumnName);
        }

        /// <summary>
        /// The column as [Table].[Column]; only columns of the database's own tables are accepted.
        /// </summary>
        private String zzColumnExpr(String tableName, String columnName)
        {
            Table table;
            if (!mDatabase.DBSchema.Tables.Contains(tableName, out table) || !table.Columns.Contains(columnName))
                throw new DataValidationException("The item view names an unknown column " + tableName + "." + columnName + ".");
            return tableName.Enclose("[]") + "." + columnName.Enclose("[]");
        }

        private String zzAlias(ItemViewMember member)
        {
            return member.TableName + "_" + member.ColumnName;
        }
    }
}
