using System.Configuration;

namespace tordenia.os.Util
{
    /// <summary>
    /// 程序配置 (appSettings)
    /// </summary>
    public static class Config
    {
        public static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
