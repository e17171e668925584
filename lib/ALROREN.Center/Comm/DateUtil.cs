using System;
using System.Globalization;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 日期时间的格式化与转换
    /// </summary>
    public static class DateUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 格式化为 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string Format(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 加减自然月 (时刻不变)：月末日仍落在目标月的月末，其余日期落在目标月的同一日，目标月没有该日时取月末
        /// </summary>
        public static DateTime AddNaturalMonths(DateTime date, int months)
        {
            DateTime target = date.AddMonths(months);
            if (date.Day == DateTime.DaysInMonth(date.Year, date.Month))
            {
                target = target.AddDays(DateTime.DaysInMonth(target.Year, target.Month) - target.Day);
            }
            return target;
        }

        /// <summary>
        /// 未设置的日期 (DateTime.MinValue 或 SQL Server 的 1900-01-01 之前)
        /// </summary>
        public static bool IsEmpty(DateTime date)
        {
            return date <= new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// 由 yyyyMMddHHmmss 形式的串得到时间
        /// </summary>
        public static DateTime FromLong(string value)
        {
            return DateTime.ParseExact(value.Trim(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 时间戳 (毫秒, Unix 纪元起)
        /// </summary>
        public static long DateTimeToLongTimeStamp(DateTime date)
        {
            return (long)(date.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
        }

        /// <summary>
        /// Unix 时间戳 (秒) 转为 UTC 时间
        /// </summary>
        public static DateTime GetUtcFromTimestamp(int timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp);
        }

        /// <summary>
        /// 时间 (UTC; 本地时间先转为 UTC) 转为 Unix 时间戳 (秒)
        /// </summary>
        public static int GetTimestampFromUtc(DateTime date)
        {
            return (int)(date.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// Unix 时间戳 (秒) 转为本地时间
        /// </summary>
        public static DateTime FromTimestamp(long timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp).ToLocalTime();
        }

        /// <summary>
        /// Unix 时间戳 (秒) 转为本地时间
        /// </summary>
        public static DateTime GetLocalFromTimestamp(long timestamp)
        {
            return FromTimestamp(timestamp);
        }

        /// <summary>
        /// 时间 (本地时间) 转为 Unix 时间戳 (秒)
        /// </summary>
        public static long GetTimestamp(DateTime date)
        {
            return (long)(date.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 当前时间的 Unix 时间戳 (秒)
        /// </summary>
        public static long CreateTimestamp()
        {
            return GetTimestamp(DateTime.Now);
        }

        /// <summary>
        /// 当前时间的时间戳 (毫秒)
        /// </summary>
        public static long CreateLocalTimestamp()
        {
            return DateTimeToLongTimeStamp(DateTime.Now);
        }
    }
}
