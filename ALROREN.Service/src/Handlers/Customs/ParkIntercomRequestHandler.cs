/*
 * Asks a parking controller to open an intercom with a room. Handle validates controllerNo and
 * roomId and looks up the registered controller. It takes the remote port from the System/AppPort
 * setting and the local port from ConfigUtil, then sends an X5011 request synchronously to the
 * controller's IP and waits for an X5011 reply. GetResult turns that reply into the ResJsonPacket,
 * and it is virtual so a subclass can map the result codes differently. Errors after validation
 * are logged and returned as a 500 packet.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Controller;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Configurations;
using ALROREN.Service.Packages;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 客户端请求开启对讲
    /// </summary>
    public class ParkIntercomRequestHandler : HandlerBase
    {
        #region public ParkIntercomRequestHandler(ServiceItemElement config)
        public ParkIntercomRequestHandler(ServiceItemElement config)
            : base(config)
        {
        }
        #endregion

        #region public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            // Validation throws outside the try, so a missing controller or room number reaches
            // the caller of Handle as an exception rather than a packet.
            if (req.Data["controllerNo"] == null || req.Data["controllerNo"].ToString() == "")
            {
                throw new Exception("控制器编号为空");
            }
            if (req.Data["roomId"] == null || req.Data["roomId"].ToString() == "")
            {
                throw new Exception("房间编号为空");
            }

            string controllerNo = req.Data["controllerNo"].ToString();
            string roomId = req.Data["roomId"].ToString();
            ResJsonPacket resJsonPacket = null;
            try
            {
                ParkFactory parkFac = new ParkFactory();
                IControllerService controllerService = parkFac.CreateControllerService();
                //判断控制器是否已登记
                var controller = controllerService.GetController(controllerNo);
                // An unknown controller number is thrown inside the try, so it ends as a 500
                // packet with this message.
                if (controller == null)
                {
                    throw new Exception("此控制机未登记");
                }

                PubFactory pubFac = new PubFactory();
                ISysInfoSetService sysInfoSetService = pubFac.GetService<ISysInfoSetService>();
                string appPort = sysInfoSetService.GetItemValue("System", "AppPort");
                // A missing or empty AppPort setting falls back to port 3700.
                if (string.IsNullOrEmpty(appPort))
                {
                    appPort = "3700";
                }
                string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();

                X5011ReqPackage reqPackage = new X5011ReqPackage();
                reqPackage.ControllerNo = controllerNo;
                reqPackage.RoomID = roomId;
                // The reply may be null when the controller does not answer; GetResult handles
                // that case.
                X5011ResPackage retPackage = reqPackage.SyncSendInit<X5011ResPackage>(controller.IpAddress, appPort, localPort, 6000);
                resJsonPacket = this.GetResult(controllerNo, roomId, retPackage);
                Logger.GetRoot().Debug(string.Format("对讲邀请的应答: 控制器={0},房间={1},{2}", controllerNo, roomId, resJsonPacket.Message));
            }
            catch(Exception ex)
            {
                Logger.GetRoot().Error(string.Format("对讲邀请时出现错误：控制器={0},房间={1},", controllerNo, roomId), ex);
                resJsonPacket = new ResJsonPacket();
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
            }

            return resJsonPacket;
        }
        #endregion

        #region protected virtual ALROREN.Center.Comm.Packets.ResJsonPacket GetResult(string controllerNo, string roomId, X5011ResPackage retPackage)
        /// <summary>
        /// 获取应答
        /// </summary>
        /// <param name="controllerNo">控制器编号</param>
        /// <param name="roomId">房间编号</param>
        /// <param name="retPackage">应答包</param>
        protected virtual ResJsonPacket GetResult(string controllerNo, string roomId, X5011ResPackage retPackage)
        {
            // Code starts at 500, and Status is never set on the failure paths. No reply gives the
            // no-answer message; Result 0 gives 200 with Status true; Result 2 gives 620; any
            // other value, e.g. 1, keeps 500. Whenever a reply exists, its GetResultDesc text
            // becomes the message.
            ResJsonPacket resJsonPacket = new ResJsonPacket();
            resJsonPacket.Code = 500;
            if (retPackage == null)
            {
                resJsonPacket.Message = "对讲邀请失败，控制机未应答";
            }
            else
            {
                if (retPackage.Result == 0)
                {
                    resJsonPacket.Code = 200;
                    resJsonPacket.Status = true;
                }
                else if (retPackage.Result == 2)
                {
                    resJsonPacket.Code = 620;
                }
                resJsonPacket.Message = retPackage.GetResultDesc();
            }
            // Data echoes controllerNo and roomId on every outcome, success or not, so the client
            // can match the answer to its request.
            JObject joData = new JObject();
            joData["controllerNo"] = controllerNo;
            joData["roomId"] = roomId;
            resJsonPacket.Data = joData;
            return resJsonPacket;
        }
        #endregion
    }
}
