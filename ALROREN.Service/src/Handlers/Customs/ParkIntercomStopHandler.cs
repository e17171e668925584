/*
 * Asks a parking controller to hang up its intercom. The flow matches the intercom start handler
 * but without a room. controllerNo is required, the controller must be registered, the remote port
 * comes from System/AppPort and the local port from ConfigUtil, and an X5012 request is sent
 * synchronously to the controller's IP. GetResult maps the X5012 reply into the ResJsonPacket and
 * can be overridden.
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
    /// 客户端请求关闭对讲
    /// </summary>
    public class ParkIntercomStopHandler : HandlerBase
    {
        #region public ParkIntercomStopHandler(ServiceItemElement config)
        public ParkIntercomStopHandler(ServiceItemElement config)
            : base(config)
        {
        }
        #endregion

        #region public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            // Only controllerNo is validated, and the check throws before the try, so the caller
            // of Handle receives the exception.
            if (req.Data["controllerNo"] == null || req.Data["controllerNo"].ToString() == "")
            {
                throw new Exception("控制器编号为空");
            }
            string controllerNo = req.Data["controllerNo"].ToString();
            ResJsonPacket resJsonPacket = null;
            try
            {
                ParkFactory parkFac = new ParkFactory();
                IControllerService controllerService = parkFac.CreateControllerService();
                //判断控制器是否已登记
                var controller = controllerService.GetController(controllerNo);
                // An unregistered controller number throws inside the try and is returned as a 500
                // packet with this message.
                if (controller == null)
                {
                    throw new Exception("此控制机未登记");
                }

                PubFactory pubFac = new PubFactory();
                ISysInfoSetService sysInfoSetService = pubFac.GetService<ISysInfoSetService>();
                string appPort = sysInfoSetService.GetItemValue("System", "AppPort");
                // A blank AppPort falls back to 3700, the same default the start handler uses.
                if (string.IsNullOrEmpty(appPort))
                {
                    appPort = "3700";
                }
                string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();

                X5012ReqPackage reqPackage = new X5012ReqPackage();
                reqPackage.ControllerNo = controllerNo;
                // A null reply means the controller did not answer; GetResult reports that case
                // instead of throwing.
                X5012ResPackage retPackage = reqPackage.SyncSendInit<X5012ResPackage>(controller.IpAddress, appPort, localPort, 6000);
                resJsonPacket = this.GetResult(controllerNo, retPackage);
                // The reply message is logged at debug level for both success and failure.
                Logger.GetRoot().Debug(string.Format("对讲挂断的应答: 控制器={0},{1}", controllerNo, resJsonPacket.Message));
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("对讲挂断时出现错误：控制器={0},", controllerNo), ex);
                resJsonPacket = new ResJsonPacket();
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
            }

            return resJsonPacket;
        }
        #endregion

        #region protected virtual ALROREN.Center.Comm.Packets.ResJsonPacket GetResult(string controllerNo, X5012ResPackage retPackage)
        /// <summary>
        /// 获取应答
        /// </summary>
        /// <param name="controllerNo">控制器编号</param>
        /// <param name="retPackage">应答包</param>
        protected virtual ResJsonPacket GetResult(string controllerNo, X5012ResPackage retPackage)
        {
            // Result 0 is the only success (200, Status true). Result 2 becomes 620, any other
            // value such as 3 stays 500, and a missing reply stays 500 with the no-answer message.
            ResJsonPacket resJsonPacket = new ResJsonPacket();
            resJsonPacket.Code = 500;
            if (retPackage == null)
            {
                resJsonPacket.Message = "对讲挂断失败，控制机未应答";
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
            // Data always carries the controller number, so failures can also be matched to their
            // request.
            JObject joData = new JObject();
            joData["controllerNo"] = controllerNo;
            resJsonPacket.Data = joData;
            return resJsonPacket;
        }
        #endregion
    }
}
