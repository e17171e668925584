/*
 * Sends a voice prompt text to a parking controller. The request's hintVoice and deviceID fill an
 * X5009 package, the controller's IP address is looked up by device id, and the package is sent
 * synchronously to the configured application port. The response starts as success and is switched
 * to Code 500 with "下发失败" when no reply comes back or the reply Status is non-zero. An
 * unregistered controller throws instead.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Comm;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Packages;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using ALROREN.Park;
using ALROREN.Park.Controller;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 一体机播放语音信息
    /// </summary>
    public class ParkVoiceHandler : HandlerBase
    {
        /// <summary>
        /// 管理基础信息业务处理类
        /// </summary>
        /// <param name="config"></param>
        public ParkVoiceHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 重写业务处理方法
        /// </summary>
        /// <param name="req">请求JSON数据包</param>
        /// <returns>响应JSON数据包</returns>
		public override JsonPacket Handle(JsonPacket req)
        {
            Logger.GetRoot().InfoFormat("一体机播放语音信息：[{0}]", req.Data);
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;

            string hintVoice = req.Data["hintVoice"].ToString();
            // The package buffer is sized by the text's byte count in Encoding.Default, not by its
            // character count, so a multi-byte character takes more than one byte.
            X5009ReqPackage reqInput = new X5009ReqPackage(Encoding.Default.GetByteCount(hintVoice));
            reqInput.DeviceId = Convert.ToInt32(req.Data["deviceID"].ToString());
            reqInput.HintVoice = hintVoice;

            ParkFactory parkFactory = new ParkFactory();
            IControllerService controllerService = parkFactory.CreateControllerService();
            // deviceID goes through two int conversions; a non-numeric value throws
            // FormatException before any lookup.
            ControllerModel controllerInfo = controllerService.GetController(int.Parse(reqInput.DeviceId.ToString()));
            if (controllerInfo == null)
            {
                throw new Exception("此控制机未登记");
            }

            PubFactory pubFactory = new PubFactory(); 
            ALROREN.Pub.SysInfoSet.ISysInfoSetService sysInfoService = pubFactory.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService>();
            string appPort = sysInfoService.GetItemValue("System", "AppPort");
            // Falls back to port 3700 when the AppPort setting is missing or empty.
            if (string.IsNullOrEmpty(appPort))
            {
                appPort = "3700";
            }
            string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();
            var reqRet = reqInput.SyncSendInit<X5009ResPackage>(controllerInfo.IpAddress, appPort, localPort, 2000);
            if (reqRet == null || reqRet.Status != 0)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = "下发失败";
            }

            return ret;
        }
    }
}
