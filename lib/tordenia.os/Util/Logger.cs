/*
 * Configures log4net once, when Logger is first used, from the program's own config file, and
 * hands out the root logger. If that file does not exist, no configuration is loaded and the
 * logger is returned as is.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace tordenia.os.Util
{
    /// <summary>
    /// 日志: log4net configured once from the program's config file (section "log4net")
    /// </summary>
    public static class Logger
    {
        private static readonly ILog Root = Configure();

        private static ILog Configure()
        {
            // Uses this assembly's repository when there is no entry assembly.
            var repository = LogManager.GetRepository(Assembly.GetEntryAssembly() ?? typeof(Logger).Assembly);
            var file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
            if (File.Exists(file))
                XmlConfigurator.Configure(repository, new FileInfo(file));
            return LogManager.GetLogger(repository.Name, "root");
        }

        public static ILog GetRoot()
        {
            return Root;
        }
    }
}
