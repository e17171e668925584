using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TordeNia.Common.Configuration
{
    /// <summary>
    /// 按路径打开的程序配置文件: appSettings 的项 (按 key) 与连接字符串 (按 name) 作为动态成员读写,
    /// 所有修改都在 Doc 中, Save() 写回文件
    /// </summary>
    public class AppConfigDynamic : DynamicObject
    {
        private readonly string _path;

        public AppConfigDynamic(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("配置文件不存在", path);

            _path = path;
            Doc = XDocument.Load(path);
        }

        /// <summary>
        /// 配置文件的文档; 动态成员读写的也是这个文档
        /// </summary>
        public XDocument Doc { get; private set; }

        /// <summary>
        /// 把文档写回配置文件
        /// </summary>
        public void Save()
        {
            Doc.Save(_path);
        }

        /// <summary>
        /// appSettings 中 key 为 name 的 add 节点
        /// </summary>
        private XElement FindSetting(string name)
        {
            return Doc.Descendants("appSettings").Elements("add")
                .FirstOrDefault(i => (string)i.Attribute("key") == name);
        }

        /// <summary>
        /// connectionStrings 中 name 为 name 的 add 节点
        /// </summary>
        private XElement FindConnectionString(string name)
        {
            return Doc.Descendants("connectionStrings").Elements("add")
                .FirstOrDefault(i => (string)i.Attribute("name") == name);
        }

        /// <summary>
        /// 读: 先 appSettings 的 value, 再连接字符串; 都没有时为 null
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            XElement node = FindSetting(binder.Name);
            if (node != null)
            {
                result = (string)node.Attribute("value");
                return true;
            }
            node = FindConnectionString(binder.Name);
            result = node == null ? null : (string)node.Attribute("connectionString");
            return true;
        }

        /// <summary>
        /// 写: 改已有的 appSettings 项或连接字符串; 都没有时在 appSettings 中添加
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            XElement node = FindSetting(binder.Name);
            if (node != null)
            {
                node.SetAttributeValue("value", text);
                return true;
            }
            node = FindConnectionString(binder.Name);
            if (node != null)
            {
                node.SetAttributeValue("connectionString", text);
                return true;
            }

            XElement root = Doc.Root;
            XElement appSettings = root.Element("appSettings");
            if (appSettings == null)
            {
                appSettings = new XElement("appSettings");
                root.Add(appSettings);
            }
            appSettings.Add(new XElement("add", new XAttribute("key", binder.Name), new XAttribute("value", text)));
            return true;
        }
    }
}
