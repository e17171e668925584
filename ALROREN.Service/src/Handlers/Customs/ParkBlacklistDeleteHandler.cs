/*
 * Deletes one blacklist entry by its autoId: the id is parsed, its existence is checked through
 * the car service, and the row is deleted. A missing or non-integer autoId returns a 500 packet
 * before any service is created.
 */
using System;

using TordeNia.CardSystem.Server;
using TordeNia.Common;

using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Pub;
using ALROREN.Park.Car;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkBlacklistDeleteHandler : HandlerBase
    {
        public ParkBlacklistDeleteHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 删除黑名单
        /// </summary>
        /// <param name="req">请求</param>
        /// <returns>响应</returns>
        public override JsonPacket Handle(JsonPacket req)
        {

            ResJsonPacket resp = new ResJsonPacket();

            //参数检查
            int autoId = 0;
            if (req.Data["autoId"] == null || !Int32.TryParse(req.Data["autoId"].ToString(), out autoId))
            {
                return new ResJsonPacket(false, 500, "自动编号输入参数无效");
            }

            try
            {
                PubFactory pubf = new PubFactory();
                ICarService ics = pubf.GetService<ICarService>();

                //验证黑名单号存不存在
                if (!ics.ExistsAutoId(autoId))
                {
                    // Throwing here lands in the catch below, so an unknown id comes back as a 500
                    // reply with this message.
                    throw new Exception("该自动编号对应的黑名单不存在，请重新输入");
                }
                //删除黑名单
                int row = ics.DeleteParkBlackList(autoId);

                // Only a positive row count sets code 200 and success; a zero count leaves the
                // packet as it was constructed.
                if (row > 0)
                {
                    resp.Code = 200;
                    resp.Status = true;

                }
            }
            catch (Exception exp)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = exp.Message;
            }



            return resp;
        }
    }
}
