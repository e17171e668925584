/*
 * Reads the Suzhou Tongting Tongfu settings from the Sztttf.* appSettings keys. Every property
 * looks its key up through Config on each access and yields null when the key is absent, so
 * nothing is cached here.
 */
using tordenia.os.Util;

namespace tordenia.os.Custom.Sztttf
{
    /// <summary>
    /// 苏州通停通付的配置 (appSettings Sztttf.*)
    /// </summary>
    public static class SztttfConfig
    {
        public static string ServerAddress { get { return Config.Get("Sztttf.server.url"); } }

        public static string AppKey { get { return Config.Get("Sztttf.appKey"); } }

        public static string AppSecret { get { return Config.Get("Sztttf.appSecret"); } }

        public static string ParkCode { get { return Config.Get("Sztttf.parkCode"); } }

        public static string ParkName { get { return Config.Get("Sztttf.parkName"); } }
    }
}
