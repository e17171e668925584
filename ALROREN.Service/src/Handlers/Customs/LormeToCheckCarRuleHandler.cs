/*
 * Validates a pass-through request carrying a plate number, a pass time and an entry/exit flag,
 * forwards them to the TelneVia service's car-rule check, and maps that result onto the response
 * packet. A missing field throws out of Handle rather than producing an error packet.
 */
using System;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Service.Configurations;
using ALROREN.Pub.TelneVia;
using ALROREN.Pub;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 车辆检测计费规则接口
    /// </summary>
    public class LormeToCheckCarRuleHandler : HandlerBase
    {
        public LormeToCheckCarRuleHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
           
            // Each of the three fields must be present and non-empty; the checks run in order, so
            // only the first missing field is reported.
            if (req.Data["carNo"] == null || req.Data["carNo"].ToString() == "")
            {
                throw new Exception("车牌号为空");
            }
            if (req.Data["passTime"] == null || req.Data["passTime"].ToString() == "")
            {
                throw new Exception("时间戳为空");
            }
            if (req.Data["flag"] == null || req.Data["flag"].ToString() == "")
            {
                throw new Exception("进出场标识为空");
            }
            string carNo = req.Data["carNo"].ToString();
            string passTime = req.Data["passTime"].ToString();
            string flag = req.Data["flag"].ToString();

            ResJsonPacket res = new ResJsonPacket();
            TelneViaService srv = ObjectFactory.GetService<TelneViaService>();
            // passTime and flag are passed on as the raw request strings; nothing is parsed or
            // range-checked here.
            CheckCarRuleRes r =  srv.CheckCarRule(carNo, passTime, flag);
            // Only a service code of 1 counts as success; any other value becomes a 500 packet
            // carrying the service's message and no Data.
            if (r.Code == 1)
            {
                res.Code = 200;
                res.Status = true;
                res.Message = r.Msg;
                JObject data = new JObject();
                // AfterPay is the only value from the service result that is copied into the
                // response data.
                data["afterPay"] = r.AfterPay;
                res.Data = data;

            }
            else
            {
                res.Code = 500;
                res.Status = false;
                res.Message = r.Msg;
            }

                return res;
        }
    }
}
