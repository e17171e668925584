/*
 * Reads the settings for the IxveTra platform link from application configuration and holds the
 * result codes the platform returns. No value is cached: each property calls Config.Get on every
 * access, so a changed setting is seen on the next read.
 */
using System;
using tordenia.os.Util;

namespace ALROREN.Park.IxveTra
{
   public class IxveTraConfig
    {
       //平台返回的，系统业务级别，判断成功与否的返回值
       public const int SUCCESS = 200;
       public const int FAIL = 0;
        /// <summary>
        /// 深圳工业园的平台地址
        /// </summary>
        public static string ServerAddress
        {
            get
            {
                // An absent or empty key gives an empty address, so callers must check for an
                // empty string before building a request URL.
                if (!string.IsNullOrEmpty(Config.Get("IxveTra.server.url")))
                {
                    return Config.Get("IxveTra.server.url");
                }
                return "";
            }
        }
        /// <summary>
        /// 深圳工业园平台给的，AppId
        /// </summary>
        public static int AppId
        {
            get
            {
                if (!string.IsNullOrEmpty(Config.Get("IxveTra.appId")))
                {
                    // Convert.ToInt32 throws FormatException if the configured text is not an
                    // integer, for example "12a"; an absent or empty key gives 0 instead.
                    return Convert.ToInt32(Config.Get("IxveTra.appId"));
                }
                return 0;
            }
        }
        /// <summary>
        /// 深圳工业园平台给的，停车场ID
        /// </summary>
        public static int ParkId
        {
            get
            {
                if (!string.IsNullOrEmpty(Config.Get("IxveTra.parkId")))
                {
                    // Same rule as AppId: a missing key gives 0 and non-numeric text throws.
                    return Convert.ToInt32(Config.Get("IxveTra.parkId"));
                }
                return 0;
            }
        }
        /// <summary>
        /// AES秘钥
        /// </summary>
        public static string AppSercert
        {
            get
            {
                if (!string.IsNullOrEmpty(Config.Get("IxveTra.appSercert")))
                {
                    return Config.Get("IxveTra.appSercert");
                }
                return "https://api.platform.example/";
            }
        }
    }
}
