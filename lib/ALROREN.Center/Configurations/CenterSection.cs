/*
 * Binds a configuration section holding two elements: the local parking branch and the service
 * center it talks to. Each setting is read through the base indexer by its attribute name and cast
 * to string. Any attribute left out of the config file yields an empty string rather than null, so
 * callers test for "" and parse values such as ports themselves. The getters are read-only, so
 * values change only by editing the configuration.
 */
using System.Configuration;

namespace ALROREN.Center.Configurations
{
    /// <summary>
    /// 配置节 "c": 本车场 (branch) 及服务中心 (center) 的信息
    /// </summary>
    public class CenterSection : ConfigurationSection
    {
        /// <summary>
        /// 本车场
        /// </summary>
        [ConfigurationProperty("branch")]
        public BranchElement Branch
        {
            // The cast holds because the property is declared as BranchElement. When <branch> is
            // absent, the configuration system supplies an element whose attributes all carry
            // their "" defaults.
            get { return (BranchElement)this["branch"]; }
        }

        /// <summary>
        /// 服务中心
        /// </summary>
        [ConfigurationProperty("center")]
        public CenterElement Center
        {
            // Same pattern as Branch: a missing <center> element still yields an element whose
            // attributes are all empty strings.
            get { return (CenterElement)this["center"]; }
        }
    }

    /// <summary>
    /// 本车场: 编号、名称、地址、坐标、对外端口及密钥，及 Eltaro 平台的地址和密钥
    /// </summary>
    public class BranchElement : ConfigurationElement
    {
        [ConfigurationProperty("no", DefaultValue = "")]
        public string No
        {
            get { return (string)this["no"]; }
        }

        [ConfigurationProperty("name", DefaultValue = "")]
        public string Name
        {
            get { return (string)this["name"]; }
        }

        /// <summary>
        /// The port is kept as text, so a caller converting it to a number must handle both "" and
        /// malformed values.
        /// </summary>
        [ConfigurationProperty("port", DefaultValue = "")]
        public string Port
        {
            get { return (string)this["port"]; }
        }

        [ConfigurationProperty("remoteIp", DefaultValue = "")]
        public string RemoteIp
        {
            get { return (string)this["remoteIp"]; }
        }

        /// <summary>
        /// The key is returned exactly as written in the config file; nothing here decodes or
        /// checks it.
        /// </summary>
        [ConfigurationProperty("privateKey", DefaultValue = "")]
        public string PrivateKey
        {
            get { return (string)this["privateKey"]; }
        }

        [ConfigurationProperty("parkAddress", DefaultValue = "")]
        public string ParkAddress
        {
            get { return (string)this["parkAddress"]; }
        }

        /// <summary>
        /// The coordinate is one free-form string, and its format is not validated here.
        /// </summary>
        [ConfigurationProperty("coordinate", DefaultValue = "")]
        public string Coordinate
        {
            get { return (string)this["coordinate"]; }
        }

        [ConfigurationProperty("eltaroKey", DefaultValue = "")]
        public string EltaroKey
        {
            get { return (string)this["eltaroKey"]; }
        }

        /// <summary>
        /// EltaroUse and EltaroTest are strings, not booleans, so any reading of them as flags is
        /// left to the caller.
        /// </summary>
        [ConfigurationProperty("eltaroUse", DefaultValue = "")]
        public string EltaroUse
        {
            get { return (string)this["eltaroUse"]; }
        }

        [ConfigurationProperty("eltaroTest", DefaultValue = "")]
        public string EltaroTest
        {
            get { return (string)this["eltaroTest"]; }
        }
    }

    /// <summary>
    /// 服务中心: 地址、端口、密钥，数据中带车场编号的字段名，图片目录
    /// </summary>
    public class CenterElement : ConfigurationElement
    {
        [ConfigurationProperty("ip", DefaultValue = "")]
        public string Ip
        {
            get { return (string)this["ip"]; }
        }

        [ConfigurationProperty("port", DefaultValue = "")]
        public string Port
        {
            get { return (string)this["port"]; }
        }

        [ConfigurationProperty("privateKey", DefaultValue = "")]
        public string PrivateKey
        {
            get { return (string)this["privateKey"]; }
        }

        /// <summary>
        /// This holds the name of a data field that carries the branch number, not the branch
        /// number itself.
        /// </summary>
        [ConfigurationProperty("branchField", DefaultValue = "")]
        public string BranchField
        {
            get { return (string)this["branchField"]; }
        }

        [ConfigurationProperty("imgPath", DefaultValue = "")]
        public string ImgPath
        {
            get { return (string)this["imgPath"]; }
        }
    }
}
