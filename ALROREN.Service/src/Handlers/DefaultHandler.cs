/*
 * Turns SQL query rows into a success response packet, shaped as an array or single object by the
 * service configuration, with paging values copied from the query format when it holds a total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers
{
    /// <summary>
    /// 默认处理程序
    /// </summary>
    public class DefaultHandler : SqlHandlerBase
    {
        public DefaultHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// With IsArray false, only the first row is converted, and an empty list yields null data.
        /// </summary>
        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            ResJsonPacket res = new ResJsonPacket();

            // Json返回类型是数组或是对象，根据Config是否需要数组
            if (Config.IsArray)
                res.Data = ConvertTo(list, queryFormat);
            else
                res.Data = list.Count() > 0 ? ConvertTo(list.First()) : null;

            //如果是存在页数参数和总数量参数
            if (queryFormat != null && queryFormat["total"] != null)
            {
                // Once total exists, rowindex must also be present and numeric, or this line
                // throws.
                res.RowIndex = int.Parse(queryFormat["rowindex"].ToString());
                res.Total = int.Parse(queryFormat["total"].ToString());
            }
            res.Code = 200;
            res.Status = true;

            return res;
        }
    }
}
