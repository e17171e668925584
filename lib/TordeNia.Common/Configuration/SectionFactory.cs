using System;
using System.Configuration;

namespace TordeNia.Common.Configuration
{
    /// <summary>
    /// 从独立的配置文件中读取配置节
    /// </summary>
    public static class SectionFactory
    {
        /// <summary>
        /// Opens the config file at the given path and returns its first section of type T.
        /// </summary>
        public static T Create<T>(string path) where T : ConfigurationSection
        {
            if (!System.IO.File.Exists(path))
                throw new System.IO.FileNotFoundException("配置文件不存在", path);

            var map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            for (int i = 0; i < config.Sections.Count; i++)
            {
                if (config.Sections[i] is T section)
                    return section;
            }
            throw new ConfigurationErrorsException(string.Format("配置节{0}不存在:{1}", typeof(T).Name, path));
        }
    }
}
