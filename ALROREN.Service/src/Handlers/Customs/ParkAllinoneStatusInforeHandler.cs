/*
 * Reads the live status of a registered vehicle all-in-one controller and returns it as JSON.
 * Handle looks up the controller by controllerNo, takes the reply port from the System/AppPort
 * setting and the local port from ConfigUtil, then sends an X5015 request through
 * AllinoneStatusInfor. A missing reply or a non-zero Status triggers one retry after a two-second
 * pause. If the retry also fails the response is 500 with a message; otherwise queryTime and four
 * status fields are copied into Data.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using TordeNia.CardSystem.Server.Packages;
using TordeNia.Common.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using ALROREN.Center.Comm;
using ALROREN.Park;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Packages;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取车辆一体机状态接口
    /// </summary>
    public class ParkAllinoneStatusInforeHandler : HandlerBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">服务器配置</param>
        public ParkAllinoneStatusInforeHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 处理请求包的实现方法
        /// </summary>
        /// <param name="req">请求包信息</param>
        /// <returns>响应包信息</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            var res = new ResJsonPacket();

            var fac = new ParkFactory();
            var ctrlService = fac.CreateControllerService();
            // An unregistered controllerNo gives null and ends the request with an exception
            // rather than a response packet.
            var ctrl = ctrlService.GetController(req.Data["controllerNo"].ToString());
            if (ctrl == null)
            {
                throw new Exception("此控制机未登记");
            }

            //获取系统配置信息
            var acc = new PubFactory();
            var sys = acc.GetService<ISysInfoSetService>();
            var serverPort = sys.GetItemValue("System", "AppPort");
            if (string.IsNullOrEmpty(serverPort))
                serverPort = "3700";
            var localPort = Center.Comm.ConfigUtil.LocalPort4SyncSendInit.ToString();


            // The controller's IP address is passed as the serverIP argument.
            var package = AllinoneStatusInfor(ctrl.ControllerNo,ctrl.IpAddress, serverPort, localPort);
            //如果获取失败，则重试一次
            if (package == null || package.Status != 0)
            {
                //文档要求间隔2秒再重试
                System.Threading.Thread.Sleep(2000);
                package = AllinoneStatusInfor(ctrl.ControllerNo, ctrl.IpAddress, serverPort, localPort);
            }

            // Checked again after the retry; a null reply and a non-zero Status count equally as
            // failure.
            if (package == null || package.Status != 0)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = "获取一体机状态信息失败";
            }
            else
            {
                res.Code = 200;
                res.Status = true;

                // The cast relies on SyncSendInit having been called with X5015ResPackage as its
                // type argument.
                var statusPackage = (X5015ResPackage)package;
                var data = new JObject();
                data["queryTime"] = statusPackage.queryTime;
                data["camStatus"] = statusPackage.camStatus.ToString();
                data["gateStatus"] = statusPackage.gateStatus.ToString();
                data["gateLimitState"] = statusPackage.gateLimitState.ToString();
                data["gateSensingState"] = statusPackage.gateSensingState.ToString();
                res.Data = data;
            }

            return res;
        }

        //获取车辆一体机状态接口
        private Package AllinoneStatusInfor(string controllerNo,string serverIP,string serverPort,string localPort)
        {
            var reqp = new X5015ReqPackage() { ControllerNo = controllerNo };
            // Returns the reply typed as the base Package; 4000 is passed as the final argument.
            return reqp.SyncSendInit<X5015ResPackage>(serverIP, serverPort, localPort, 4000);
        }
    }
}
