using System;
using System.Globalization;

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
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// 时间: 带引号的完整常量
        /// </summary>
        public static string GetValue4SqlServer(DateTime value)
        {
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
        /// 时间 (不含秒): 带引号的完整常量
        /// </summary>
        public static string GetValue4SqlServerNoSS(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + "'";
        }
    }
}
