/*
 * Turns .NET values into SQL Server literal text for statements built as strings, and builds an
 * insert-if-absent statement from a dictionary. Strings get their single quotes doubled, times use
 * a fixed invariant format without milliseconds, and booleans become 1 or 0. Literal picks among
 * these by runtime type and maps null to NULL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ALROREN.Center.Comm.Data
{
    /// <summary>
    /// 拼写 SQL Server 语句中的值
    /// </summary>
    public class TSqlBuilder
    {
        /// <summary>
        /// 字符串: 单引号加倍，由调用者放在引号内
        /// </summary>
        public static string GetValue4SqlServer(string value)
        {
            // Null becomes an empty string, not NULL. Example: it's becomes it''s, which the
            // caller must still wrap in quotes.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 时间: 带引号的完整常量
        /// </summary>
        public static string GetValue4SqlServer(DateTime value)
        {
            // Fractional seconds are dropped, and the invariant culture keeps the separators fixed
            // whatever the thread culture is.
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        /// <summary>
        /// 可空时间: 带引号的完整常量或 NULL
        /// </summary>
        public static string GetValue4SqlServer(DateTime? value)
        {
            return value.HasValue ? GetValue4SqlServer(value.Value) : "NULL";
        }

        /// <summary>
        /// 布尔: 1 / 0
        /// </summary>
        public static string GetValue4SqlServer(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// 字符串: 带引号的完整常量，null 为 NULL
        /// </summary>
        public static string GetValue4SqlServerEx(string value)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 时间 (不含毫秒): 带引号的完整常量
        /// </summary>
        public static string GetValue4SqlServerNoSS(DateTime value)
        {
            // Gives the same output as GetValue4SqlServer(DateTime), which already omits
            // milliseconds.
            return GetValue4SqlServer(value);
        }
    

        /// <summary>
        /// 生成“按键列不存在时插入”语句: obj (IDictionary&lt;string, object&gt;) 的每个成员为一列，
        /// keys 为逗号分隔的键列 (须都在 obj 中)
        /// </summary>
        public string BuildInsertWhenNotExist(object obj, string keys, string table)
        {
            // An obj that is not an IDictionary<string, object> throws InvalidCastException here.
            var dict = (IDictionary<string, object>)obj;
            // Keys are trimmed, empty entries dropped and duplicates removed, so " a, b,,a" yields
            // a and b.
            var keyList = keys.Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).Distinct().ToList();
            string columns = string.Join(",", dict.Keys.Select(k => "[" + k + "]"));
            // Both lists follow the dictionary's enumeration order, which keeps each value under
            // its column.
            string values = string.Join(",", dict.Values.Select(Literal));
            // A key that is missing from obj throws KeyNotFoundException.
            string where = string.Join(" and ", keyList.Select(k => string.Format("[{0}]={1}", k, Literal(dict[k]))));
            // Example: table T, obj {Id=1, Name="x"} and keys "Id" give insert into
            // [T]([Id],[Name]) select 1,'x' where not exists (select 1 from [T] where [Id]=1).
            return string.Format("insert into [{0}]({1}) select {2} where not exists (select 1 from [{0}] where {3})", table, columns, values, where);
        }

        private static string Literal(object value)
        {
            if (value == null)
                return "NULL";
            if (value is bool)
                return GetValue4SqlServer((bool)value);
            if (value is DateTime)
                return GetValue4SqlServer((DateTime)value);
            // Numbers use the invariant culture so the decimal separator is always a dot; 1.5m
            // stays 1.5.
            if (value is long || value is int || value is short || value is decimal || value is double || value is float)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Any other type, such as Guid or char, is quoted from its ToString text.
            return GetValue4SqlServerEx(value.ToString());
        }
    }
}
