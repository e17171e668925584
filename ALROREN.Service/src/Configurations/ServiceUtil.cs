/*
 * Resolves a service configuration entry from a request URL and merges configured default
 * arguments into request JSON. GetElementByUrl loads the section from the file named by the
 * ConfigFileName app setting, resolved against the current working directory. It also parses the
 * SystemType app setting. Both values are held in static fields for the life of the process.
 * SetDefaultReqeustParams takes an entry returned by that lookup and fills in request fields the
 * client left out.
 */
using TordeNia.Common.Configuration;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Configurations
{
    public static class ServiceUtil
    {
        private static ServiceSection _section;
        private static int _systemType = 0;

        public static ServiceItemElement GetElementByUrl(string url)
        {
            if (_section == null)
            {
                var path = Directory.GetCurrentDirectory();
                var fileName = ConfigurationManager.AppSettings["ConfigFileName"];
                var fullPath = Path.Combine(path, fileName);
                _section = SectionFactory.Create<ServiceSection>(fullPath);
            }
            // A value of 0 doubles as "not loaded yet", so a configured SystemType of 0 is read
            // and parsed again on every call. A non-numeric setting makes int.Parse throw.
            if (_systemType == 0)
            {
                var sysType =ConfigurationManager.AppSettings["SystemType"];
                _systemType = int.Parse(sysType);
            }
            // Names are compared case-insensitively, so "Park/Get" matches an entry named
            // "park/get".
            var query = _section.Items.Where(i => string.Compare(url, i.Name, true) == 0);
            if (query == null || query.Count() == 0)
                throw new Exception(string.Format("路径不存在{0}", url));
            // Entry order decides the result. For example, with entries named alike having
            // systemType "1,2" and "" while the current type is 3, the first is skipped and the
            // second (any system) is returned.
            var result = query.FirstOrDefault(i => i.SystemTypes.Count() == 0 || i.SystemTypes.Contains(_systemType));
            if (result == null)
                throw new NotSupportedException(string.Format("当前系统类型{0}不受支持", _systemType));
            return result;
        }
        /// <summary>
        /// 为json报文设置默认的值
        /// <para>默认的参数小于app上传的参数</para>
        /// </summary>
        /// <param name="req"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static void SetDefaultReqeustParams(JsonPacket req, ServiceItemElement config)
        {
            //设置默认参数
            if (config.Args != null && req.Data != null && req.Data is JObject)
            {
                var reqParams = new System.Collections.Generic.List<string>();
                //用户接口有传值
                reqParams = ((JObject)req.Data).Properties().Select(i => i.Name).ToList();

                // Only keys absent from the request are filled, so client values always win. Args
                // with a null Value are skipped.
                foreach (var arg in config.Args)
                {
                    //未设置，使用默认值 (a required arg has none)
                    if (!reqParams.Contains(arg.Name) && arg.Value != null)
                    {
                        req.Data[arg.Name] = arg.Value;
                    }
                }
            }
            else if (config.Args != null && req.Data == null)
            {
                // When the request has no data, a new object is created holding every non-null
                // default. Data that is neither null nor a JObject is left untouched.
                req.Data = new JObject();
                foreach (var arg in config.Args.Where(i => i.Value != null))
                {
                    req.Data[arg.Name] = arg.Value;
                }
            }
        }

    }
}
