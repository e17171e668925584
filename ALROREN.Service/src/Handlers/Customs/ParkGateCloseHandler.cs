/*
 * Closes a gate remotely by sending an X5005 request to the IP address of the registered
 * controller. Handle looks up the controller by deviceID and reads the server port from the
 * System/AppPort setting, falling back to "3700". It checks that an optional openId is an integer
 * operator id, then calls CloseGate and retries once after two seconds if there is no reply or the
 * status is not Success. Code 200 means the controller acknowledged the request; otherwise the
 * result is code 500 with "关闸失败".
 */
using System;

using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;

using log4net;
using ALROREN.Center.Configurations;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Packages;
using ALROREN.Park.Controller;
using tordenia.os.Custom;
using TordeNia.Common;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSModel;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 远程关闸处理器
    /// </summary>
    public class ParkGateCloseHandler : HandlerBase
    {
        public ParkGateCloseHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket result = new ResJsonPacket();
            // Stays 0 when openId is absent or empty, and that value is sent as the operator id.
            int operId = 0;

            ParkFactory parkFactory = new ParkFactory();
            var controllerService = parkFactory.CreateControllerService();

            // A missing or non-numeric deviceID makes int.Parse throw before the lookup.
            var controller = controllerService.GetController(int.Parse(req.Data["deviceID"].ToString()));

            if (controller == null)
            {
                throw new Exception("此控制机未登记");
            }

            var pubFactory = new PubFactory();
            ISysInfoSetService sysService = pubFactory.GetService<ISysInfoSetService>();
            string serverPort = sysService.GetItemValue("System", "AppPort");
            if (string.IsNullOrEmpty(serverPort))
            {
                serverPort = "3700";
            }

            // openId is optional, but when present it must parse as an int, because it is used as
            // the operator id.
            if (req.Data["openId"] != null && req.Data["openId"].ToString() != "" && !int.TryParse(req.Data["openId"].ToString(), out operId))
            {
                throw new Exception("操作员ID无效");
            }

            string localPort = ConfigUtil.LocalPort4SyncSendInit.ToString();

            var retPackage = CloseGate(controller.DeviceID, controller.IpAddress, serverPort, localPort, operId);
            if (retPackage == null || retPackage.Status != (byte)PackageStatus.Success)
            {
                // Second and last attempt: the pause gives the controller time before the request
                // is resent.
                System.Threading.Thread.Sleep(2000);
                retPackage = CloseGate(controller.DeviceID, controller.IpAddress, serverPort, localPort, operId);
            }

            if (retPackage == null || retPackage.Status != (byte)PackageStatus.Success)
            {
                result.Code = 500;
                result.Status = false;
                result.Message = "关闸失败";
            }
            else
            {
                result.Code = 200;
                result.Status = true;
            }

            return result;
        }

        /// <summary>
        /// Builds the X5005 request with DeviceType 1 and sends it to the controller's IP, waiting
        /// for an X5005 reply with a timeout of 2000. A null result is treated by the caller as no
        /// reply.
        /// </summary>
        private Package CloseGate(int deviceID, string serverIP, string serverPort, string localPort, int operId)
        {
            X5005ReqPackage package = new X5005ReqPackage();
            package.DeviceID = deviceID;
            package.DeviceType = 1;
            package.OperID = operId;

            return package.SyncSendInit<X5005ResPackage>(serverIP, serverPort, localPort, 2000);
        }
    }
}
