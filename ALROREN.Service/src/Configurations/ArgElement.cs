using System.Configuration;

namespace ALROREN.Service.Configurations
{
    public class ArgElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name { get { return (string)base["name"]; } set { base["name"] = value; } }

        /// <summary>
        /// 默认值; null when the attribute is absent (the request must then carry the arg)
        /// </summary>
        [ConfigurationProperty("value", IsRequired = false)]
        public string Value { get { return ElementInformation.Properties["value"].ValueOrigin == PropertyValueOrigin.Default ? null : (string)base["value"]; } set { base["value"] = value; } }
    }
}
