/*
 * Holds the two string result fields rtnCode and rtnName as plain properties, with no behavior of
 * its own.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Policy;

namespace ALROREN.Service.Handlers.Customs.Midevel
{
    public class MidevelReginResData
    {
        /// <summary>
        /// 返回值
        /// 00000：处理正常
        /// 00001：处理异常
        /// </summary>
        public string rtnCode { get; set; }
        public string rtnName { get; set; }
    }
}
