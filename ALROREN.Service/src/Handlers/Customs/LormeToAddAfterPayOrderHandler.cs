/*
 * Forwards a post-payment parking order to TelneViaService.AddAfterPayOrder and turns its result
 * into a ResJsonPacket. The order carries the plate, day and night times, day and night sums, and
 * entry and exit times. Only carNo, enterTime and outTime are checked for presence, and a missing
 * one throws instead of returning an error packet. A service result Code of 1 becomes Code 200
 * with the new order number in Data; any other value becomes Code 500.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using Newtonsoft.Json.Linq;
using ALROREN.Pub.TelneVia;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.Customs
{
    public class LormeToAddAfterPayOrderHandler : HandlerBase
    {
        public LormeToAddAfterPayOrderHandler(ServiceItemElement config)
            : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            #region 数据解析
            if (req.Data["carNo"] == null || req.Data["carNo"].ToString() == "")
            {
                throw new Exception("车牌号为空");
            }

            if (req.Data["enterTime"] == null || req.Data["enterTime"].ToString() == "")
            {
                throw new Exception("入场时间为空");
            }

            if (req.Data["outTime"] == null || req.Data["outTime"].ToString() == "")
            {
                throw new Exception("出场时间为空");
            }

            #endregion

            // All seven fields go to the service as strings exactly as received; no parsing or
            // format checking of times or amounts happens here.
            var carNo = req.Data["carNo"].ToString();
            var dayTime = req.Data["dayTime"].ToString();
            var nightTime = req.Data["nightTime"].ToString();
            var daySum = req.Data["daySum"].ToString();
            var nightSum = req.Data["nightSum"].ToString();
            var enterTime = req.Data["enterTime"].ToString();
            var outTime = req.Data["outTime"].ToString();
            
            //返回信息
            ResJsonPacket retPacket = new ResJsonPacket();
            
            TelneViaService telneviaService = ObjectFactory.GetService<TelneViaService>();
            AddAfterPayOrderRes ret = telneviaService.AddAfterPayOrder(carNo, dayTime, nightTime, daySum, nightSum,enterTime,outTime);

            // The service's Msg is returned as the message on both branches. The failure branch
            // leaves Data unset, so orderNo is present only on success.
            if (ret.Code == 1)
            {
                #region 返回值
                retPacket.Code = 200;
                retPacket.Status = true;
                retPacket.Message = ret.Msg;

                JObject jao = new JObject();
                jao["orderNo"] = ret.OrderNo;
                retPacket.Data = jao;
                #endregion
            }
            else
            {
                #region 返回值
                retPacket.Code = 500;
                retPacket.Status = false;
                retPacket.Message = ret.Msg;

                #endregion
            }
            return retPacket;
        }
    }
}
