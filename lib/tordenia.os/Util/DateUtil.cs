using System;
using System.Globalization;

namespace tordenia.os.Util
{
    /// <summary>
    /// 日期时间的格式化
    /// </summary>
    public static class DateUtil
    {
        /// <summary>
        /// 格式化为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string Format(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 未设置的日期 (DateTime.MinValue 或 SQL Server 的 1900-01-01 之前)
        /// </summary>
        public static bool IsEmpty(DateTime date)
        {
            return date <= new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// 未设置的日期 (null 也算)
        /// </summary>
        public static bool IsEmpty(DateTime? date)
        {
            return !date.HasValue || IsEmpty(date.Value);
        }

        /// <summary>
        /// Unix 时间戳 (秒) 转为本地时间
        /// </summary>
        public static DateTime FromTimestampToLocal(long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }
    }
}
