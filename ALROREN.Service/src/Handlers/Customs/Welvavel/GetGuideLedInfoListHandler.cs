/*
 * Lists guide LED devices, one JSON object per row. ConvertTo turns each dictionary row into JSON
 * and fills a missing remaining-space number from the LED service. HandleCore takes the list the
 * base class builds and places it under "devices", adding page fields when paging is active.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.Configurations;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using ALROREN.Pub;
using ALROREN.Park.Led;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;

using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    /// <summary>
    /// 按车位统计类
    /// </summary>
    public class GetGuideLedInfoListHandler : WelvavelDefaultHandler
    {
        public GetGuideLedInfoListHandler(ServiceItemElement config)
            : base(config)
        {
        }
        #region 重写基础方法
        protected override JsonPacket HandleCore(IEnumerable<object> list, JToken queryFormat = null)
        {
            // The base result's Data is replaced by a wrapper object, with the device list moved
            // under "devices".
            WelvavelResJsonPacket jp = base.HandleCore(list, queryFormat) as WelvavelResJsonPacket;
            JObject onj = new JObject();
            // Page fields appear only when a pager is set; otherwise the wrapper holds just
            // "devices".
            if (Pager != null)
            {
                onj["totalPage"] = Pager.TotalPage;
                onj["pageNo"] = Pager.PageNo;
                onj["pageSize"] = Pager.PageSize;
            }
            onj["devices"] = jp.Data;
            jp.Data = onj;
            return jp;
        }

        protected override JObject ConvertTo(object item)
        {
            // Items that are not string-keyed dictionaries become null entries.
            IDictionary<string, object> model = item as IDictionary<string, object>;
            if (model == null) return null;

            JObject tn = new JObject();
            foreach (var f in model)
            {
                // Null stays null, DateTime becomes "yyyy-MM-dd HH:mm:ss", byte arrays become
                // Base64, JSON tokens are kept, and all other values become strings.
                if (f.Value == null)
                    tn[f.Key] = null;
                else if (f.Value is DateTime)
                    tn[f.Key] = ((DateTime)f.Value).ToString("yyyy-MM-dd HH:mm:ss");
                else if (f.Value is byte[])
                    tn[f.Key] = Convert.ToBase64String((byte[])f.Value);
                else if (f.Value is JToken)
                    tn[f.Key] = (JToken)f.Value;
                else
                    tn[f.Key] = f.Value.ToString();
            }
            // Because values are stringified first, a numeric 0 becomes "0"; a missing, empty or
            // "0" number is replaced by the total remaining count for the row's deviceId.
            if (tn["number"] == null || tn["number"].ToString() == "" || tn["number"].ToString() == "0")
            {
                // The factory is built on the handler's Conn.
                ParkFactory parkFactory = new ParkFactory(Conn);
                ILedService ledService = parkFactory.GetService<ILedService>();
                tn["number"] = ledService.GetRemainCarNumTotal(tn["deviceId"].ToString());
            }
            return tn;
        }
        #endregion
    }
}
