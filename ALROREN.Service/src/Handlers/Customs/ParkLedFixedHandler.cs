/*
 * Sends two fixed text lines to a registered parking controller's LED. The handler reads deviceID,
 * lin1 and lin2 from the request and looks up the controller. It takes the app port from system
 * settings, falling back to 3700, and sends an X5008 request synchronously. A missing reply or a
 * non-zero reply status becomes a 500 "下发失败" response.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Packages;
using ALROREN.Park;
using ALROREN.Pub;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using System.Net.Sockets;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkLedFixedHandler : HandlerBase
    {
       

        public ParkLedFixedHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // The raw data is logged before any checks. A missing deviceID, lin1 or lin2 key makes
            // the ToString calls below throw.
            Logger.GetRoot().InfoFormat("LED下发固定信息：[{0}]",req.Data);
            var res = new ResJsonPacket { Code = 200, Status = true };

            var reqPack = new X5008ReqPackage();
            reqPack.DeviceId = Convert.ToInt32(req.Data["deviceID"].ToString());
            reqPack.Line1 = req.Data["lin1"].ToString();
            reqPack.Line2 = req.Data["lin2"].ToString();

            var factory = new ParkFactory();
            var controllerService = factory.CreateControllerService();
            // An unregistered device throws instead of returning an error packet.
            var controller = controllerService.GetController(int.Parse(reqPack.DeviceId.ToString()));
            if (controller == null)
            {
                throw new Exception("此控制机未登记");
            }

            var comFactory = new PubFactory();
            var paramService = comFactory.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService>();
            string appPort = paramService.GetItemValue("System", "AppPort");
            // A null or empty System/AppPort setting falls back to port 3700.
            if (string.IsNullOrEmpty(appPort))
            {
                appPort = "3700";
            }
            string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();
            X5008ResPackage cRes = reqPack.SyncSendInit<X5008ResPackage>(controller.IpAddress, appPort, localPort, 2000);
            // No reply, or any status other than 0, marks the send as failed.
            if (cRes == null || cRes.Status != 0)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = "下发失败";
            }
            return res;
        }
    }
}
