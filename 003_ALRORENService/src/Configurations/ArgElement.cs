using System.Configuration;

namespace ALROREN.Service.Configurations
{
    public class ArgElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name { get { return (string)base["name"]; } set { base["name"] = value; } }

        [ConfigurationProperty("value", IsRequired = false)]
        public string Value { get { return (string)base["value"]; } set { base["value"] = value; } }
    }
}
