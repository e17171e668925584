/*
 * Reads appSettings values by key, where a missing key gives null, and derives the language number
 * from them.
 */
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

        /// <summary>
        /// 语言编号 (Sys_TypeList.LangID)，appSettings 的 LangID，默认 1
        /// </summary>
        public static int LangID
        {
            get
            {
                int value;
                // A missing or non-numeric LangID falls back to 1: "abc" gives 1 and "2" gives 2.
                return int.TryParse(Get("LangID"), out value) ? value : 1;
            }
        }
    }
}
