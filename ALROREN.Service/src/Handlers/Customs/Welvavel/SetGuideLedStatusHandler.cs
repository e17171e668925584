/*
 * Accepts a list of guide LED screen settings, turns each into a PLS_LedInfo and pushes them to
 * the file web service on a background thread. Entries missing deviceId, number, color or
 * directionDisplay, or missing direction data when the arrow is shown, are skipped without error.
 * An unknown screen, a non-numeric number or an unknown color ends the whole request with an error
 * packet before anything is sent. The response is returned as soon as the thread starts, so
 * success means the settings were accepted, not delivered; each screen is then sent in turn with
 * up to six attempts and doubling pauses.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.FileWebServices;
using ALROREN.Park;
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
    /// 设置引导屏状态
    /// </summary>
    public class SetGuideLedStatusHandler : HandlerBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">服务器配置</param>
        public SetGuideLedStatusHandler(ServiceItemElement config)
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
            // The request is expected to be a WelvavelReqJsonPacket.
            var reqPacket = req as WelvavelReqJsonPacket;
            if (reqPacket.Data == null || reqPacket.Data["devices"] == null)
            {
                throw new Exception("设备列表为空");
            }
            // A devices value that is not a JSON array becomes null here and is rejected as empty.
            var devices = req.Data["devices"] as JArray;
            if (devices == null || devices.Count == 0)
            {
                throw new Exception("设备列表为空");
            }
            List<ALROREN.Center.WSModel.PLS_LedInfo> list = new List<Center.WSModel.PLS_LedInfo>();
            foreach (var item in devices)
            {
                if (item["deviceId"] == null || item["deviceId"].ToString() == "")
                    continue;
                if (item["showInfo"] == null || item["showInfo"].ToString() == "")
                    continue;

                var showInfo = item["showInfo"];
                if (showInfo["number"] == null || showInfo["number"].ToString() == "")
                    continue;
                if (showInfo["color"] == null || showInfo["color"].ToString() == "")
                    continue;
                if (showInfo["directionDisplay"] == null || showInfo["directionDisplay"].ToString() == "")
                    continue;

                var number = showInfo["number"].ToString();
                var color = showInfo["color"].ToString();
                var directionDisplay = showInfo["directionDisplay"].ToString();
                string direction = "";
                string directionPosition = "";
                if (showInfo["direction"] != null)
                {
                    direction = showInfo["direction"].ToString();
                }
                // When the arrow is shown both direction and directionPosition must be present;
                // otherwise the entry is skipped.
                if (directionDisplay == "1" && string.IsNullOrEmpty(direction))
                {
                    continue;
                }
                if (showInfo["directionPosition"] != null)
                {
                    directionPosition = showInfo["directionPosition"].ToString();
                }
                if (directionDisplay == "1" && string.IsNullOrEmpty(directionPosition))
                {
                    continue;
                }

                try
                {
                    // Any exception inside this block, including a FormatException from int.Parse
                    // on number, is caught below and ends the whole request.
                    ParkFactory factory = new ParkFactory(Conn);

                    var deviceId = item["deviceId"].ToString();

                    var lesService = factory.GetService<ALROREN.Park.Led.ILedService>();
                    var led = lesService.GetLed(deviceId);
                    if (led == null)
                    {
                        throw new Exception(string.Format("引导屏不存在：{0}。", deviceId));
                    }

                    ALROREN.Center.WSModel.PLS_LedInfo info = new Center.WSModel.PLS_LedInfo();
                    info.LedNo = deviceId;
                    info.RemainCarNum = int.Parse(number);
                    // The arrow action comes from the stored screen record, not from the request.
                    info.ArrowAction = led.ArrowAction;
                    // With the arrow shown, each direction gives one code for a right position and
                    // another for any other position: right 0/4, left 1/5, front 2/6, back 3/7. A
                    // direction outside these four matches no case, so ArrowAspect is not set.
                    if (directionDisplay == "1")
                    {
                        switch (direction)
                        {
                            case "right":
                                if ("right".Equals(directionPosition))
                                    info.ArrowAspect = 0;
                                else
                                    info.ArrowAspect = 4;
                                break;
                            case "left":
                                if ("right".Equals(directionPosition))
                                    info.ArrowAspect = 1;
                                else
                                    info.ArrowAspect = 5;
                                break;
                            case "front":
                                if ("right".Equals(directionPosition))
                                    info.ArrowAspect = 2;
                                else
                                    info.ArrowAspect = 6;
                                break;
                            case "back":
                                if ("right".Equals(directionPosition))
                                    info.ArrowAspect = 3;
                                else
                                    info.ArrowAspect = 7;
                                break;
                        }
                    }
                    else
                    {
                        // 255 is used whenever directionDisplay is anything other than "1".
                        info.ArrowAspect = 255;
                    }
                    // Request color codes map to different screen values, so 02 (yellow) becomes 2
                    // and 04 (red) becomes 1; any other code throws.
                    switch (color)
                    {
                        case "01": //白
                            info.ArrowColor = 0;
                            break;
                        case "02": //黄
                            info.ArrowColor = 2;
                            break;
                        case "04": //红
                            info.ArrowColor = 1;
                            break;
                        case "07": //绿
                            info.ArrowColor = 3;
                            break;
                        default:
                            throw new Exception(string.Format("引导屏的字体颜色不存在：{0}=>{1}", deviceId, color));
                    }

                    list.Add(info);
                }
                catch (Exception ex)
                {
                    Logger.GetRoot().Error("获取引导屏信息时出现错误。", ex);
                    // Returns code 1 with the message of the first failing entry; entries already
                    // converted are discarded and nothing is sent.
                    return new WelvavelResJsonPacket(1, ex.Message);
                }
            }
            // Reached when every entry was skipped by the checks above.
            if (list.Count == 0)
            {
                throw new Exception("不存在有效的引导屏信息");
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
                    // tryIndex runs from 0 to 5, so at most six attempts; the pauses before
                    // attempts 1 to 5 are 1, 2, 4, 8 and 16 seconds, 31 seconds in the worst case.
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
                            var res = webProxy.SetLedRemain(info);
                            // Set as soon as the call returns, so a null or non-1 reply is logged
                            // and not retried; only an exception leads to another attempt.
                            result = true;
                            if (res == null)
                            {
                                Logger.GetRoot().Error(string.Format("设置引导屏状态失败：{1}[{0}]", tryIndex, info.LedNo));
                            }
                            else if (res.ResStatus != 1)
                            {
                                Logger.GetRoot().Error(string.Format("设置引导屏状态失败：{1}[{0}]: {2}", tryIndex, info.LedNo, res.ResStatusDesc));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.GetRoot().Error(string.Format("设置引导屏状态失败：{1}[{0}]", tryIndex, info.LedNo), ex);
                        }
                    }
                }
            });
            // A background thread does not keep the process alive, so pending sends are dropped if
            // the process exits.
            th.IsBackground = true;
            th.Start();

            return new WelvavelResJsonPacket() { Code = 0, Message = "成功" };
        }

    }
}
