/*
 * Pushes temporary two-line text to a parking controller's display. An X5007 request is built from
 * deviceID, lin1, lin2, color and time. The controller is looked up by device ID, and the port
 * comes from the System/AppPort setting, falling back to "3700" when that is empty. The packet is
 * sent synchronously; no reply or a non-zero reply status gives a 500 response.
 */
using System;
using ALROREN.Park;
using ALROREN.Park.Controller;
using ALROREN.Park.Order;
using ALROREN.Park.Coupon;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Packages;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkLedTempHandler : HandlerBase
    {
        public ParkLedTempHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            Logger.GetRoot().InfoFormat("显示临时信息参数：[{0}]", req.Data);
            ResJsonPacket resP = new ResJsonPacket();
            resP.Code = 200;
            resP.Status = true;

            X5007ReqPackage reqPackage = new X5007ReqPackage();
            // None of these conversions is guarded. A missing key or a bad number throws out of
            // Handle. Color must fit a byte (0–255) and time must fit an Int16.
            reqPackage.DeviceId = Convert.ToInt32(req.Data["deviceID"].ToString());
            reqPackage.Line1 = req.Data["lin1"].ToString();
            reqPackage.Line2 = req.Data["lin2"].ToString();
            reqPackage.Color = byte.Parse(req.Data["color"].ToString());
            reqPackage.Time = Convert.ToInt16(req.Data["time"].ToString());

            ParkFactory parkFactory = new ParkFactory();
            IControllerService service = parkFactory.CreateControllerService();
            ControllerModel controller = service.GetController(int.Parse(reqPackage.DeviceId.ToString()));
            if (controller == null)
            {
                // An unregistered device is reported by throwing, not through the response packet.
                throw new Exception("此控制机未登记");
            }

            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysServ = pubFactory.GetService<ISysInfoSetService>();

            string port = sysServ.GetItemValue("System", "AppPort");

            if (string.IsNullOrEmpty(port))
            {
                port = "3700";
            }
            string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();
            X5007ResPackage resPackage = reqPackage.SyncSendInit<X5007ResPackage>(controller.IpAddress, port, localPort, 2000);
            // A null reply (nothing received) and a non-zero Status are both treated as a failed
            // send.
            if (resPackage == null || resPackage.Status != 0)
            {
                resP.Code = 500;
                resP.Status = false;
                resP.Message = "下发失败";
            }
            return resP;
        }
    }
}
