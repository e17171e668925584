/*
 * Deletes a monthly tariff rule by id, but only when the id exists and no monthly card is bound to
 * it. Each refusal returns a 500 packet with its own message, and exceptions from the tariff
 * service become a 500 packet.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;

using ALROREN.Park;
using ALROREN.Park.Tariff;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 删除月卡收费规则
    /// </summary>
    public class ParkMonthTariffDeleteHandler : HandlerBase
    {

        public ParkMonthTariffDeleteHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 服务调用时，
        /// 请求参数：{"tariffId":1013}
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();

            if (req.Data == null)
                throw new Exception("请求参数为空");

            int tariffId;
            // A missing or empty id returns a 500 packet. A non-numeric id makes Convert.ToInt32
            // throw here, outside the try block, so that exception leaves Handle.
            if (req.Data["tariffId"] != null && req.Data["tariffId"].ToString() != "")
                tariffId = Convert.ToInt32(req.Data["tariffId"].ToString());
            else
                return new ResJsonPacket(false, 500, "月卡收费规则编号不能为空");

            // The existence check runs first, then the bound-card check, and deletion happens only
            // if both pass.
            try
            {
                ParkFactory parkFactory = new ParkFactory();
                ITariffService tariffService = parkFactory.GetService<ITariffService>();
                //判断编号是否存在
                if (!tariffService.IsExistsMonthTariff(tariffId))
                    return new ResJsonPacket(false, 500, "该月卡收费规则编号不存在");
                //根据月卡收费规则编号查询是否绑定了月卡，若绑定了则提示
                if (tariffService.IsBindMothCard(tariffId))
                    return new ResJsonPacket(false, 500, "该月卡收费规则已绑定月卡，不允许删除！");
                //删除月卡
                if (tariffService.DeleteMonthTariff(tariffId) > 0)
                {
                    res.Code = 200;
                    res.Status = true;
                    res.Message = "月卡收费规则删除成功";
                }

            }
            catch (Exception ex)
            {
                // Any exception from the service calls is caught here and returned with its
                // message instead of propagating.
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            // If the delete reports 0 rows, no code, status or message is set on the packet before
            // it is returned.
            return res;
        }

    }
}
