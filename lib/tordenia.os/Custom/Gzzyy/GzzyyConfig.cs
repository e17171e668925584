/*
 * Exposes the order-query server address and access key, looked up through Config.Get on every
 * property read.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom.Gzzyy
{
    /// <summary>
    /// 微信代收费订单查询的配置 (appSettings Gzzyy.*)
    /// </summary>
    public static class GzzyyConfig
    {
        public static string ServerAddress { get { return Config.Get("Gzzyy.server.url"); } }

        public static string AccessKey { get { return Config.Get("Gzzyy.accessKey"); } }
    }
}
