/*
 * Sends a voice hint, two display lines and a gate command to one lane controller and waits for
 * its answer. Request fields are read into an X5010 package, the controller's IP is looked up by
 * device id, the target port comes from the system settings, and the package is sent
 * synchronously. The reply starts as success and is switched to code 500 only when the controller
 * gives no answer or a non-zero status.
 */
using System;
using System.Text;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.MCardCharge;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Center.WSModel;
using ALROREN.Service.Packages;
using TordeNia.CardSystem.Server;


namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 语音提示开闸处理类
    /// </summary>
    public class ParkAllinoneHandler : HandlerBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config">本地访问配置地址</param>
        public ParkAllinoneHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理内容
        /// </summary>
        /// <param name="req">请求包</param>
        /// <returns>响应包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ALROREN.Center.Comm.Logger.GetRoot().InfoFormat("播放语音提示文字并开闸：[{0}]", req.Data);


            ResJsonPacket resp = new ResJsonPacket();
            resp.Code = 200;
            resp.Status = true;


            // All request fields are read and converted outside any try, so a missing key or
            // non-numeric value throws out of Handle instead of producing an error packet.
            string hintVoice = req.Data["hintVoice"].ToString();


            // The package is sized from the byte count of hintVoice under the default code page,
            // not its character count; under a double-byte code page, four Chinese characters give
            // 8.
            X5010ReqPackage reqPackage = new X5010ReqPackage(System.Text.Encoding.Default.GetByteCount(hintVoice));
            reqPackage.DeviceId = Convert.ToInt32(req.Data["deviceID"].ToString());
            reqPackage.Line1 = req.Data["lin1"].ToString();
            reqPackage.Line2 = req.Data["lin2"].ToString();
            reqPackage.Color = byte.Parse(req.Data["color"].ToString());
            reqPackage.Time = Convert.ToInt16(req.Data["time"].ToString());
            reqPackage.OpenGate = byte.Parse(req.Data["openGate"].ToString());
            reqPackage.HintVoice = hintVoice;

            //查询控制机IP
            ParkFactory pf = new ParkFactory();
            Park.Controller.IControllerService icServ = pf.CreateControllerService();
            Park.Controller.ControllerModel cm = icServ.GetController(int.Parse(reqPackage.DeviceId.ToString()));
            if (cm == null)
            {
                throw new Exception("此控制机未登记");
            }
           
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService ssis = pubFactory.GetService<ISysInfoSetService>();
            string appPort = ssis.GetItemValue("System", "AppPort");
            // An empty AppPort setting falls back to a fixed default port.
            if (string.IsNullOrEmpty(appPort))
            {
                appPort = "3700";
            }
            string localPort = ConfigUtil.GetLocalPortOnSyncSend().ToString();
            X5010ResPackage reqPackageResult = reqPackage.SyncSendInit<X5010ResPackage>(cm.IpAddress,  appPort, localPort, 2000);
            if (reqPackageResult == null || reqPackageResult.Status != 0)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = "下发失败";
            }

            return resp;
        }
    }

}
