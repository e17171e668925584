/*
 * Hands out the root log4net logger taken from tordenia.os.Util.Logger.
 */
using log4net;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class Logger
    {
        public static ILog GetRoot()
        {
            return tordenia.os.Util.Logger.GetRoot();
        }
    }
}
