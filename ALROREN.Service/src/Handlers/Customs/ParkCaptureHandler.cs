/*
 * Asks a registered parking controller to take a capture for a given id by sending an X5013
 * request to the controller's IP address and waiting synchronously for the reply. The controller
 * number is looked up through the park controller service. The destination port comes from the
 * System/AppPort setting, with a fallback, and the local port comes from ConfigUtil. Failures
 * during the lookup or the send are logged and turned into a 500 packet; only missing input throws
 * out of Handle.
 */
using System;
using ALROREN.Center.Comm.Packets;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using ALROREN.Park.Controller;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Packages;
using ALROREN.Center.Comm;
using ALROREN.Park;
namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 抓拍照片处理器
    /// </summary>
    public class ParkCaptureHandler : HandlerBase
    {

        public ParkCaptureHandler(ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// 处理业务
        /// </summary>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            Logger.GetRoot().InfoFormat("抓拍照片请求参数：[{0}]",req.Data);
            // The response starts as success and is downgraded only when the controller's reply is
            // unusable or an exception occurs.
            ResJsonPacket res = new ResJsonPacket();
            res.Code = 200;
            res.Status = true;
            // These checks run outside the try block, so their exceptions reach the caller instead
            // of becoming a 500 packet.
            if (req.Data["controllerNo"] == null || req.Data["controllerNo"].ToString() == "")
            {
                throw new Exception("控制器编号为空");
            }
            if (req.Data["id"] == null || req.Data["id"].ToString() == "")
            {
                throw new Exception("抓拍ID号为空");
            }

            string controllerNo = req.Data["controllerNo"].ToString();
            string id = req.Data["id"].ToString();
            try
            {
                ParkFactory fac = new ParkFactory();
                IControllerService controllerService = fac.CreateControllerService();
                ControllerModel controller = controllerService.GetController(controllerNo);
                // Throwing here sends the unregistered-controller case into the catch block below,
                // so the caller gets this message with code 500 and the case is logged.
                if (controller == null)
                {
                    throw new Exception("此控制机未登记");
                }

                PubFactory pubFac = new PubFactory();
                ISysInfoSetService syse = pubFac.GetService<ISysInfoSetService>();
                string serverport = syse.GetItemValue("System", "AppPort");
                // An unset or empty AppPort setting falls back to port 3700.
                if (string.IsNullOrEmpty(serverport))
                    serverport = "3700";

                string localport = ConfigUtil.GetLocalPortOnSyncSend().ToString();
                
                // 下发抓拍照片到控制机
                X5013ResPackage res1 = new X5013ReqPackage()
                {
                    ControllerNo = controllerNo,
                    Id = id
                }.SyncSendInit<X5013ResPackage>(controller.IpAddress, serverport, localport, 2000);

                // A null reply or any nonzero Status marks the request as failed without throwing,
                // and the message names both the controller and the capture id.
                if (res1 == null || res1.Status != 0)
                {
                    res.Code = 500;
                    res.Status = false;
                    res.Message = string.Format("抓拍照片时下发控制机失败：控制器={0}抓拍ID={1},", controllerNo,id);
                }

            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("抓拍照片时出现错误：控制器={0}抓拍ID={1},", controllerNo,id), ex);
                // The catch replaces the packet with a fresh one, so any earlier failure message
                // from this request is discarded in favour of the exception text.
                res = new ResJsonPacket();
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
    }
}
