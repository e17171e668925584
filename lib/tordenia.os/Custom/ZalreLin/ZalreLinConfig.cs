using tordenia.os.Util;

namespace tordenia.os.Custom.ZalreLin
{
    /// <summary>
    /// 商城停车缴费减免平台的配置 (appSettings zalrelin.*)
    /// </summary>
    public static class ZalreLinConfig
    {
        /// <summary>
        /// 是否启用 (zalrelin.enable = 1/true)
        /// </summary>
        public static bool ZalreLinEnable
        {
            get
            {
                string value = Config.Get("zalrelin.enable");
                return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 商城分配的门店编号
        /// </summary>
        public static string StoreId { get { return Config.Get("zalrelin.storeId"); } }

        /// <summary>
        /// 平台地址
        /// </summary>
        public static string ServerAddress { get { return Config.Get("zalrelin.server.url"); } }
    }
}
