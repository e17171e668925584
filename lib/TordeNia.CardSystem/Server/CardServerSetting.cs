/*
 * Reads card-server and controller communication settings from appSettings on every property
 * access. Each property falls back to a built-in default when its key is missing or unusable.
 */
using System.Configuration;

namespace TordeNia.CardSystem.Server
{
    /// <summary>
    /// 发卡服务 (门禁控制器总线的通讯服务) 与维根控制器的通讯设置, 读自程序配置的 appSettings:
    /// CardServer.Ip, CardServer.Port, CardServer.LocalPort, CardServer.Timeout (毫秒),
    /// WG.Port, WG.Timeout (毫秒)
    /// </summary>
    public static class CardServerSetting
    {
        public static string ServerIp
        {
            get { return Get("CardServer.Ip", "127.0.0.1"); }
        }

        public static int ServerPort
        {
            get { return GetInt("CardServer.Port", 3600); }
        }

        public static int LocalPort
        {
            get { return GetInt("CardServer.LocalPort", 0); }
        }

        public static int Timeout
        {
            get { return GetInt("CardServer.Timeout", 3000); }
        }

        /// <summary>
        /// 维根控制器的 UDP 端口
        /// </summary>
        public static int WGPort
        {
            get { return GetInt("WG.Port", 60000); }
        }

        public static int WGTimeout
        {
            get { return GetInt("WG.Timeout", 2000); }
        }

        private static string Get(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // Only a missing or empty value falls back to the default. A whitespace-only value
            // becomes an empty string after Trim.
            return string.IsNullOrEmpty(value) ? defaultValue : value.Trim();
        }

        private static int GetInt(string key, int defaultValue)
        {
            int value;
            // A missing or non-integer value gives the default, so "abc" for CardServer.Port gives
            // 3600. Negative or zero integers are returned as they are.
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }
    }
}
