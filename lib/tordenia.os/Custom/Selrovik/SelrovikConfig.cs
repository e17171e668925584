/*
 * Exposes the Selrovik appSettings as read-only properties. Each access looks the key up again
 * through Config, and a missing key gives null.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom.Selrovik
{
    /// <summary>
    /// 微信代收费平台的配置 (appSettings Selrovik.*)
    /// </summary>
    public static class SelrovikConfig
    {
        public static string ServerAddress { get { return Config.Get("Selrovik.server.url"); } }

        public static string AccessKey { get { return Config.Get("Selrovik.accessKey"); } }

        public static string AtmCode { get { return Config.Get("Selrovik.atmCode"); } }

        /// <summary>
        /// The property named HisMeassage reads the key Selrovik.hisMessage.
        /// </summary>
        public static string HisMeassage { get { return Config.Get("Selrovik.hisMessage"); } }
    }
}
