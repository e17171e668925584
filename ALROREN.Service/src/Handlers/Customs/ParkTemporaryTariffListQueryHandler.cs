/*
 * Lists every temporary-vehicle tariff from the park tariff service as a JSON array of tariff id,
 * area, car type, charge mode and maximum charge. A null or empty list is reported as a 500
 * failure rather than as an empty array. Any exception becomes a 500 response that carries its
 * message.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Tariff;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkTemporaryTariffListQueryHandler : HandlerBase
    {
        public ParkTemporaryTariffListQueryHandler(ServiceItemElement config)
            : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();
            JArray list = new JArray();
            try
            {
                ParkFactory parkFactory = new ParkFactory();
                ITariffService tariffService = parkFactory.GetService<ITariffService>();
                List<TemporaryTariffModel> tempList = tariffService.TemporaryTariffQuery();
                // Data, status and code are set only when at least one tariff exists; the empty
                // case returns a fresh failure packet instead.
                if (tempList != null && tempList.Count > 0)
                {
                    JObject info;
                    foreach (var temp in tempList)
                    {
                        info = new JObject();
                        info["tariffId"] = temp.TariffID;
                        info["areaNo"] = temp.AreaNo;
                        info["carType"] = temp.CarType;
                        info["chargeMode"] = temp.ChargeMode;
                        info["maxCharge"] = temp.MaxCharge;
                        list.Add(info);

                    }
                    ret.Data = list;
                    ret.Status = true;
                    ret.Code = 200;
                }
                else
                {
                    return new ResJsonPacket(false, 500, "临时车收费规则列表为空");
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }
            return ret;
        }
    }
}
