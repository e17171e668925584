/*
 * Deletes a temporary-vehicle tariff by id after confirming that it exists. It returns 500 packets
 * for a missing id, an unknown tariff or a delete that affects no rows. Null Data throws, and so
 * does a tariffId that cannot be parsed, because parsing happens before the try block.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Tariff;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
        /// <summary>
        /// 临时车收费规则定义-删除处理器
        /// </summary>
        public class ParkTemporaryTariffDeleteHandler : HandlerBase
        {
            public ParkTemporaryTariffDeleteHandler(ServiceItemElement config)
                : base(config)
            {
            }

            public override JsonPacket Handle(JsonPacket req)
            {
                ResJsonPacket res = new ResJsonPacket();
                if (req.Data == null)
                {
                    throw new Exception("请求参数为空");
                }
                int tariffId;
                if (req.Data["tariffId"] != null && req.Data["tariffId"].ToString() != "")
                {
                    // Non-numeric or out-of-range text throws here, outside the try block, so the
                    // error is not converted into a packet.
                    tariffId = Convert.ToInt32(req.Data["tariffId"].ToString());
                    
                }
                else
                {
                    return new ResJsonPacket(false, 500, "临时车收费规则编号不能为空");
                }


                try
                {
                    ParkFactory fac = new ParkFactory();
                    ITariffService tariffService = fac.GetService<ITariffService>();
                    // A tariff missing from Park_TariffM stops the delete with the message shown.
                    if (!tariffService.IsExistsTemporaryTariff(tariffId))
                    {
                        return new ResJsonPacket(false, 500, "该临时车收费规则不存在");
                    }

                    // A positive result is success, while zero or less returns a separate
                    // database-failure packet. The catch therefore only handles exceptions thrown
                    // by the factory or the service calls.
                    if (tariffService.TemporaryTariffDelete(tariffId) > 0)
                    {
                        res.Code = 200;
                        res.Status = true;
                        res.Message = "临时车收费规则删除成功";
                    }
                    else
                    {
                        return new ResJsonPacket(false, 500, "数据库删除临时车收费规则失败");
                    }

                }
                catch (Exception ex)
                {
                    res.Code = 500;
                    res.Status = false;
                    res.Message = ex.Message;
                }
                return res;
            }
        }
}
