/*
 * Maps one service entry of a configuration section onto typed properties, each read from and
 * written to the ConfigurationElement indexer under its attribute name. Defaults come from the
 * attributes: type "Default", enabled true, isArray true, db 0, systemType empty. SystemTypes
 * turns the comma-separated systemType text into integers on first read and keeps the list.
 * ServiceUtil.GetElementByUrl uses that list to choose among entries that share a name.
 */
using TordeNia.Common.Configuration;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace ALROREN.Service.Configurations
{
    public class ServiceItemElement : ConfigurationElement
    {
        /// <summary>
        /// 名称
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }
        /// <summary>
        /// 类型
        /// </summary>
        [ConfigurationProperty("type", DefaultValue = "Default")]
        public string Type
        {
            get { return (string)base["type"]; }
            set { base["type"] = value; }
        }
        /// <summary>
        /// 具体的自定义类
        /// </summary>
        [ConfigurationProperty("class", IsRequired = false)]
        public string Class
        {
            get { return (string)base["class"]; }
            set { base["class"] = value; }
        }
        /// <summary>
        /// 支持的系统类型
        /// </summary>
        [ConfigurationProperty("systemType", IsRequired = false, DefaultValue = "")]
        public string SystemType
        {
            get { return (string)base["systemType"]; }
            set { base["systemType"] = value; }
        }

        /// <summary>
        /// 支持的系统类型集合
        /// </summary>
        private List<int> _types;
        /// <summary>
        /// Built on first access and cached in _types. Tokens that are empty or contain any
        /// non-digit are dropped. For example, "1,2, x,3" yields [1,2,3], because " x" holds a
        /// space and a letter. An empty systemType splits into one empty token and yields an empty
        /// list.
        /// </summary>
        public IEnumerable<int> SystemTypes
        {
            get
            {
                if (_types == null)
                {
                    string[] types = SystemType.Split(',');
                    // If no token passes the digit test, the list is left empty rather than null.
                    // ServiceUtil reads an empty list as "supports every system type".
                    if (types != null && types.Length >= 1 && types.Where(i => i.Length > 0 && i.All(j => char.IsDigit(j))).Count() > 0)
                        _types = types.Where(i => i.Length > 0 && i.All(j => char.IsDigit(j))).Select(i => int.Parse(i)).ToList();
                    else
                        _types = new List<int>();
                }
                return _types;
            }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)base["enabled"]; }
            set { base["enabled"] = value; }
        }

        /// <summary>
        /// 数据库操作内容
        /// </summary>
        [ConfigurationProperty("sql")]
        public TextElement Sql
        {
            get
            {
                // Uses "as", so if the stored value is not a TextElement this returns null instead
                // of throwing.
                return base["sql"] as TextElement;
            }
        }
        /// <summary>
        /// 默认输入参数
        /// </summary>
        [ConfigurationProperty("args")]
        [ConfigurationCollection(typeof(ArgElement))]
        public CommonElementCollection<ArgElement> Args
        {
            get { return (CommonElementCollection<ArgElement>)base["args"]; }
            set { base["args"] = value; }
        }
        /// <summary>
        /// 是否返回集合
        /// </summary>
        [ConfigurationProperty("isArray", DefaultValue = true, IsRequired = false)]
        public bool IsArray
        {
            get { return (bool)base["isArray"]; }
            set { base["isArray"] = value; }
        }
        /// <summary>
        /// 数据库编号
        /// </summary>
        [ConfigurationProperty("db", IsRequired = false, DefaultValue = 0)]
        [IntegerValidator(MinValue = 0, MaxValue = 9)]
        public int DB
        {
            // The IntegerValidator rejects values outside 0 to 9 when the configuration is loaded
            // or the property is set.
            get { return (int)base["db"]; }
            set { base["db"] = value; }
        }
    }  
}
