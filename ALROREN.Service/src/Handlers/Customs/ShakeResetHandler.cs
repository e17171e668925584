/*
 * Rebinds a mobile number to a new shake ID through the shake SOAP web service. A true result
 * yields a 200 response with no data. A false result throws an exception with the message "没有权限"
 * (no permission).
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using System;
using ALROREN.Center.WSProxy;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 摇一摇手机与车牌的绑定修改
    /// </summary>
    public class ShakeResetHandler : HandlerBase
    {
        public ShakeResetHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            // Missing `mobile` or `newShakeId` keys make these lines fail before the service is
            // called.
            string mobile = req.Data["mobile"].ToString();
            string currShakeId = req.Data["newShakeId"].ToString();
            
            ResJsonPacket res = new ResJsonPacket();

            ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient shake = ALROREN.Center.WSProxy.WSProxyFactory.GetShakeWebService();

            bool flag = shake.Update(mobile, currShakeId);
            if (flag)
            {
                res.Code = 200;
                res.Status = true;
            }
            else
            {
                // There is no try/catch in this method, so this exception and any service error
                // propagate to whatever calls `Handle`.
                throw new Exception("没有权限");     
            }

            return res;
        }
    }
}
