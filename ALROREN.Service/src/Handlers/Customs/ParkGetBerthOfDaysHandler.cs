/*
 * Validates the days and startTime query parameters and then passes the request to the base SQL
 * handler. HandleCore turns the rows it receives into the response data, either as a whole list or
 * as a single object, and copies paging numbers when a total is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkGetBerthOfDaysHandler : SqlHandlerBase
    {
        public ParkGetBerthOfDaysHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空或者无效值");
            }
            int days = 0;
            DateTime startTime = DateTime.Now;
            // days must be present, non-empty and parse as an int; it is parsed here only to check
            // the input, and the request goes on unchanged.
            if (req.Data["days"] == null || string.IsNullOrEmpty(req.Data["days"].ToString())||!int.TryParse(req.Data["days"].ToString(),out days))
            {
                throw new Exception("查询的天数days参数为空或者无效值");
            }
            // startTime must parse with DateTime.TryParse, for example "2020-01-01" or "2020-01-01
            // 08:00:00"; otherwise the request is rejected with an exception.
            if (req.Data["startTime"] == null || string.IsNullOrEmpty(req.Data["startTime"].ToString())||!DateTime.TryParse(req.Data["startTime"].ToString(),out startTime))
            {
                throw new Exception("查询的起始日期参数为空或者无效值,时间格式yyyy-MM-dd HH:mm:ss或yyyy-MM-dd");
            }
            return base.Handle(req);
        }
        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            ResJsonPacket ret = new ResJsonPacket();
            // An array service returns all rows; otherwise only the first row is converted, and an
            // empty result gives null data.
            if (Config.IsArray)
                ret.Data = ConvertTo(list, queryFormat);
            else
                ret.Data = list.Count() <= 0 ? null : this.ConvertTo((dynamic)list.First());

            if (queryFormat != null && queryFormat["total"] != null)
            {
                // When queryFormat carries "total" it must also carry "rowindex", since both are
                // read with int.Parse, which throws on a missing or non-integer value.
                ret.RowIndex = int.Parse(queryFormat["rowindex"].ToString());
                ret.Total = int.Parse(queryFormat["total"].ToString());
            }
            ret.Code = 200;
            ret.Status = true;
            return ret;
        }
    }
}
