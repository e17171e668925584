/*
 * Registers a mobile number against a shake id through the shake web service. It reports success,
 * or throws when the service refuses.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 摇一摇停车费处理
    /// </summary>
    public class ShakeAddHandler : HandlerBase
    {
        public ShakeAddHandler(ServiceItemElement config) : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            // mobile and shakeId are both required, because a missing field makes ToString run on
            // null.
            string mobile = req.Data["mobile"].ToString();
            string shakeId = req.Data["shakeId"].ToString();

            ResJsonPacket packet = new ResJsonPacket();
            ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient ws = WSProxyFactory.GetShakeWebService();

            if (ws.Add(mobile, shakeId))
            {
                packet.Code = (int)RestCode.SUCCESS;
                packet.Status = true;

            }
            else
            {
                // A false reply from Add becomes an exception for the caller instead of an error
                // packet.
                throw new Exception("没有权限");
            }
            return packet;
        }
    }
}
