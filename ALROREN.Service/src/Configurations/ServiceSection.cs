/*
 * Maps a configuration section with a required "items" element, which the property reads and
 * writes through the base indexer.
 */
using System.Configuration;
using TordeNia.Common.Configuration;

namespace ALROREN.Service.Configurations
{
    /// <summary>
    /// 主程序配置信息映射类
    /// </summary>
    public class ServiceSection : ConfigurationSection
    {
        /// <summary>
        /// The ConfigurationCollection attribute makes each child element load as a
        /// ServiceItemElement.
        /// </summary>
        [ConfigurationProperty("items", IsRequired = true)]
        [ConfigurationCollection(typeof(ServiceItemElement))]
        public CommonElementCollection<ServiceItemElement> Items
        {
            get { return (CommonElementCollection<ServiceItemElement>)this["items"]; }
            set { this["items"] = value; }
        }
    }
}
