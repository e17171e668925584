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

        /// <summary>
        /// 由 yyyyMMddHHmmss 形式的串得到时间
        /// </summary>
        public static DateTime FromLong(string value)
        {
            return DateTime.ParseExact(value.Trim(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 时间 (本地时间) 转为 Unix 时间戳 (秒)
        /// </summary>
        public static long GetTimestamp(DateTime date)
        {
            return (long)(date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
