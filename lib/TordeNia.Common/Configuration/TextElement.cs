using System.Configuration;
using System.Xml;

namespace TordeNia.Common.Configuration
{
    /// <summary>
    /// 文本配置元素: the element's text (or CDATA) is its value
    /// </summary>
    public class TextElement : ConfigurationElement
    {
        public string Value { get; set; }

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            Value = reader.ReadElementContentAsString();
        }
    }
}
