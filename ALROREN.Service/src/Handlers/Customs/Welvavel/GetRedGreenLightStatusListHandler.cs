/*
 * Formats a paged list of red/green light devices. ConvertTo turns each row dictionary into a
 * JObject with the fixed color list attached. HandleCore then wraps the base result's data under
 * devices, together with the paging fields.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Service.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    public class GetRedGreenLightStatusListHandler : WelvavelDefaultHandler {
        /// <summary>
        /// The same color codes are added to every converted row.
        /// </summary>
        private JArray Colors = JArray.Parse("[1,2,3,7]");
        public GetRedGreenLightStatusListHandler(ServiceItemElement config) : base(config)
        {
        }

        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            // Relies on the base returning a WelvavelResJsonPacket, because any other packet type
            // makes the as cast yield null.
            var res = base.HandleCore(list, queryFormat) as WelvavelResJsonPacket;
            var jobj = new JObject();
            // Paging fields are added only when Pager is set; devices is always written.
            if (Pager != null)
            {
                jobj["totalPage"] = Pager.TotalPage;
                jobj["pageNo"] = Pager.PageNo;
                jobj["pageSize"] = Pager.PageSize;
            }
            jobj["devices"] = res.Data;
            res.Data = jobj;
            return res;
        }

        protected override JObject ConvertTo(dynamic item) {
            // Rows that are not string-keyed dictionaries map to null.
            if (!(item is System.Collections.Generic.IDictionary<string, object>))
                return null;

            var res = new JObject();
            foreach (var kv in item as System.Collections.Generic.IDictionary<string, object>)
            {
                // Values are mapped by type: DateTime to text, byte arrays to Base64, JToken kept
                // as is, and anything else through ToString, so the number 5 becomes "5".
                if (kv.Value == null)
                    res[kv.Key] = null;
                else if (kv.Value is DateTime)
                    res[kv.Key] = ((DateTime)kv.Value).ToString("yyyy-MM-dd HH:mm:ss");
                else if (kv.Value is byte[])
                    res[kv.Key] = Convert.ToBase64String((byte[])kv.Value);
                else if (kv.Value is JToken)
                    res[kv.Key] = (JToken)kv.Value;
                else
                    res[kv.Key] = kv.Value.ToString();
            }
            res["color"] = Colors;
            return res;

        }
    }
}
