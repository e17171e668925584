/*
 * Turns requested parking space light colors into LightStatus values and sends them to the file
 * web service on a background thread. Each device's color code is mapped to an internal color and
 * then matched against the colors configured in ReadDbSet for a full and a non-full space. A code
 * or color that fits neither throws out of Handle before anything is sent, while entries without
 * deviceId or color are skipped. The reply is returned before delivery, and each light then gets
 * up to six attempts.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.FileWebServices;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    /// <summary>
    /// 设置车位指示灯状态
    /// </summary>
    public class SetRedGreenLightStatusHandler : HandlerBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">服务器配置</param>
        public SetRedGreenLightStatusHandler(ServiceItemElement config)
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
            #region 解析请求参数
            var reqPacket = req as WelvavelReqJsonPacket;
            if (reqPacket.Data == null || reqPacket.Data["devices"] == null)
            {
                throw new Exception("设备列表为空");
            }
            // A devices value that is not a JSON array becomes null here and is reported as an
            // empty list.
            var devices = req.Data["devices"] as JArray;
            if (devices == null || devices.Count == 0)
            {
                throw new Exception("设备列表为空");
            }
            var list = new List<ALROREN.Center.WSModel.PLS_ParkingLightInfo>();
            foreach (var item in devices)
            {
                if (item["deviceId"] == null || item["deviceId"].ToString() == "")
                    continue;
                if (item["color"] == null || item["color"].ToString() == "")
                    continue;

                var color = 0;
                var tmp = item["color"].ToString();
                // Request codes 1, 2, 3 and 7 map to 1, 0, 2 and 3; any other code throws, and
                // this exception is not caught inside Handle.
                switch (tmp)
                {
                    case "1": //绿
                        color = 1;
                        break;
                    case "2": //红
                        color = 0;
                        break;
                    case "3": //蓝
                        color = 2;
                        break;
                    case "7": //黄
                        color = 3;
                        break;
                    default:
                        throw new Exception(string.Format("车位指示灯的颜色不存在：{0}=>{1}", item["deviceId"].ToString(), item["color"].ToString()));
                }
                var info = new Center.WSModel.PLS_ParkingLightInfo();
                info.ParkingLightNo = item["deviceId"].ToString();
                // The full-space setting is checked first, so if both settings held the same color
                // every match would give LightStatus 1. For example, with the full-space color set
                // to 0, request color "2" maps to 0 and yields LightStatus 1.
                if (ReadDbSet.ParkingLightColorOnFullParking == color)
                {
                    info.LightStatus = 1;
                }
                else if (ReadDbSet.ParkingLightColorOnUnfullParking == color)
                {
                    info.LightStatus = 0;
                }
                else
                {
                    throw new Exception(string.Format("车位指示灯的颜色与系统设置不匹配：{0}=>{1}", item["deviceId"].ToString(), item["color"].ToString()));
                }

                list.Add(info);
            }
            // Reached only when every entry lacked deviceId or color.
            if (list.Count == 0)
            {
                throw new Exception("不存在有效的车位指示灯信息");
            }
            #endregion

            //启动一个线程发送设置到中间件
            Thread th = new Thread(() =>
            {
                foreach (var info in list)
                {
                    int tryIndex = 0;
                    var interval = 1000;//发送间隔时间
                    var result = false;

                    // At most six attempts, with pauses of 1, 2, 4, 8 and 16 seconds between them.
                    for (; tryIndex <= 5 && !result; tryIndex++)
                    {
                        if (tryIndex != 0)
                        {
                            System.Threading.Thread.Sleep(interval);//两次尝试之间间隔一段时间
                            interval *= 2;
                        }
                        try
                        {
                            var webProxy = WSProxyFactory.GetFileWebService();
                            var res = webProxy.SetParkingLightStatus(info);
                            // Only an exception causes a retry; a null or non-1 reply is logged
                            // once and the loop ends.
                            result = true;
                            if (res == null)
                            {
                                Logger.GetRoot().Error(string.Format("设置红绿灯状态失败：{1}[{0}]", tryIndex, info.ParkingLightNo));
                            }
                            else if (res.ResStatus != 1)
                            {
                                Logger.GetRoot().Error(string.Format("设置红绿灯状态失败：{1}[{0}]: {2}", tryIndex, info.ParkingLightNo, res.ResStatusDesc));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.GetRoot().Error(string.Format("设置红绿灯状态时出现错误：{1}[{0}]", tryIndex, info.ParkingLightNo), ex);
                        }
                    }
                }
            });
            // Being a background thread, it ends with the process even if some lights are still
            // unsent.
            th.IsBackground = true;
            th.Start();

            return new WelvavelResJsonPacket() { Code = 0, Message = "成功" };
        }

    }
}
