/*
 * Removes a blacklist entry by its autoId. The request must carry an integer autoId; the car
 * service must report that id as existing, and then DelSetStatus is called with the current time.
 * Validation failures return code 500, and service errors are caught and returned as code 500 with
 * the exception message.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Car;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 解除黑名单
    /// </summary>
    public class ParkBlacklistLiftHandler : HandlerBase
    {
        public ParkBlacklistLiftHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket ret = new ResJsonPacket();
            
            int autoId;                  //自动编号

            DateTime currentDateTime = DateTime.Now;//解除时间
            // A missing or non-integer autoId returns a 500 packet straight away, before any
            // service is created.
            if (req.Data["autoId"] == null || !int.TryParse(req.Data["autoId"].ToString(), out autoId))
            {
                return new ResJsonPacket(false, 500, "自动编号输入参数无效");
            }
            try
            {

                PubFactory pubFactory = new PubFactory();
                ICarService carService = pubFactory.GetService<ICarService>();
                if (!carService.ExistsAutoId(autoId))
                {
                    // Thrown inside the try, so it ends up as a 500 response carrying this
                    // message.
                    throw new Exception("该自动编号对应的黑名单不存在，请重新输入");
                }

                // Only a positive affected count sets code 200 and success; otherwise the packet
                // keeps its defaults.
                int delCheckOutNum=carService.DelSetStatus(currentDateTime,autoId);
                //判断操作是否成功
                if (delCheckOutNum > 0)
                {

                    ret.Code = 200;
                    ret.Status = true;
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }
            return ret;//返回json

        }      
    
    }
}
