/*
 * Builds SQL text by concatenation. It doubles single quotes for SQL Server string literals and
 * turns a comma-separated list into an IN condition.
 */
using System;
using System.Data;
using System.Linq;

namespace tordenia.os.Util
{
    /// <summary>
    /// 拼写 SQL 语句
    /// </summary>
    public static class SqlUtil
    {
        /// <summary>
        /// 字符串: 单引号加倍，由调用者放在引号内
        /// </summary>
        public static string GetValue4SqlServer(string value)
        {
            // Null becomes an empty string, and a'b becomes a''b.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 由逗号分隔的值生成条件: column IN (v1,v2,...)
        /// </summary>
        public static string GetSqlWhere(string column, string values, DbType dbType)
        {
            // Blank items are dropped, so "1, ,2," yields 1 and 2. A list with no items gives
            // column IN (), and null values throws.
            var items = values.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim()).Where(v => v.Length > 0);
            bool numeric = dbType == DbType.Int16 || dbType == DbType.Int32 || dbType == DbType.Int64
                || dbType == DbType.Byte || dbType == DbType.Decimal || dbType == DbType.Double;
            // Numeric types are parsed with Convert.ToDecimal in the current culture, so a
            // non-number throws FormatException, and they are written in invariant form. Other
            // types are wrapped in single quotes with inner quotes doubled.
            var list = numeric
                ? items.Select(v => Convert.ToDecimal(v).ToString(System.Globalization.CultureInfo.InvariantCulture))
                : items.Select(v => "'" + GetValue4SqlServer(v) + "'");
            return string.Format("{0} IN ({1})", column, string.Join(",", list));
        }
    }
}
