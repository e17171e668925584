using System;
using System.Configuration;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 程序配置 (appSettings)
    /// </summary>
    public static class ConfigUtil
    {
        private static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            return int.TryParse(Get(key), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 测试模式 (WorkMode=1) 下的支付金额
        /// </summary>
        public static decimal TestAmount
        {
            get
            {
                decimal value;
                return decimal.TryParse(Get("TestAmount"), System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0.01M;
            }
        }

        /// <summary>
        /// 是否检查重复缴费
        /// </summary>
        public static bool CheckRepeatParkPay
        {
            get { return "true".Equals(Get("CheckRepeatParkPay"), StringComparison.OrdinalIgnoreCase) || "1".Equals(Get("CheckRepeatParkPay")); }
        }

        /// <summary>
        /// 重复缴费检查的时间范围 (分钟)
        /// </summary>
        public static int CheckRepeatParkPayTime
        {
            get { return GetInt("CheckRepeatParkPayTime", 5); }
        }

        /// <summary>
        /// 自动退款前的等待时间 (秒)
        /// </summary>
        public static int AutoRefundTime
        {
            get { return GetInt("AutoRefundTime", 60); }
        }

        /// <summary>
        /// 同步下发控制机数据包 (SyncSendInit) 的本地端口 (appSettings LocalPort4SyncSendInit), 0 为任意空闲端口
        /// </summary>
        public static int LocalPort4SyncSendInit
        {
            get { return GetInt("LocalPort4SyncSendInit", 0); }
        }

        private static int _lastLocalPortOnSyncSend;

        /// <summary>
        /// 下发 LED、语音、对讲、抓拍等数据包的本地端口 (appSettings LocalPortOnSyncSend): 一个端口, 或端口范围
        /// "起-止" (每次取下一个, 循环使用); 0 或不设为任意空闲端口
        /// </summary>
        public static int GetLocalPortOnSyncSend()
        {
            string value = Get("LocalPortOnSyncSend");
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }
            string[] range = value.Split('-');
            int first, last;
            if (!int.TryParse(range[0].Trim(), out first) || first < 0)
            {
                return 0;
            }
            if (range.Length < 2 || !int.TryParse(range[1].Trim(), out last) || last <= first)
            {
                return first;
            }
            int next = System.Threading.Interlocked.Increment(ref _lastLocalPortOnSyncSend) & int.MaxValue;
            return first + next % (last - first + 1);
        }
    }
}
