/*
 * Renames a lane screen or a space-count screen. deviceType "1" updates through the parking light
 * service and "2" through the LED service, both obtained from a ParkFactory built on the handler's
 * Conn. Missing parameters throw before the try block and reach the caller as exceptions. Errors
 * inside the try block are logged and returned as Code 1 with the exception message, and Code 0
 * means success.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Led;
using ALROREN.Park.ParkingLight;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs.Welvavel
{
    /// <summary>
    /// 设置停车场车道屏/车位数屏名称
    /// </summary>
    public class SetDeviceInfoHandler : HandlerBase
    {
        /// <summary>
        /// 管理基础信息业务处理类
        /// </summary>
        /// <param name="config"></param>
        public SetDeviceInfoHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 重写业务处理方法
        /// </summary>
        /// <param name="req">请求JSON数据包</param>
        /// <returns>响应JSON数据包</returns>
		public override JsonPacket Handle(JsonPacket req)
        {
            WelvavelReqJsonPacket req2 = req as WelvavelReqJsonPacket;

            if (req2.Data == null)
            {
                throw new Exception("参数为空");
            }
            if (req2.Data["deviceId"] == null || req2.Data["deviceId"].ToString() == "")
            {
                throw new Exception("设备id为空");
            }
            if (req2.Data["deviceName"] == null || req2.Data["deviceName"].ToString() == "")
            {
                throw new Exception("设备名称为空");
            }
            // deviceType is only checked for null; an empty string passes here and is then
            // rejected as unsupported by the switch.
            if (req2.Data["deviceType"] == null)
            {
                throw new Exception("设备类型为空");
            }

            WelvavelResJsonPacket res2 = new WelvavelResJsonPacket();

            string devid = req2.Data["deviceId"].ToString();
            string devname = req2.Data["deviceName"].ToString();
            string devtype = req2.Data["deviceType"].ToString();

            try
            {
                ParkFactory pf = new ParkFactory(Conn);
                int updatecount = 0;
                switch (devtype)
                {
                    case "1":   //车道设备-车道屏
                        IParkingLightService pls = pf.GetService<IParkingLightService>();
                        updatecount = pls.UpdateName(devid, devname);
                        break;
                    case "2":   //车位数屏
                        ILedService ls = pf.GetService<ILedService>();
                        updatecount = ls.UpdateName(devid, devname);
                        break;
                    default:
                        throw new Exception("设备类型不支持");
                }

                // A zero update count means no device matched deviceId, and this is reported as a
                // failure in the same way as an exception.
                if (updatecount == 0)
                {
                    throw new Exception("设备不存在");
                }

                res2.Code = 0;
                res2.Message = "成功";
            }
            catch (Exception ex)
            {
                // Logs the device id and name together with the exception before converting it
                // into the error response.
                Logger.GetRoot().Error(string.Format("设置设备信息时出现错误：{0},{1}：", devid, devname), ex);
                res2.Code = 1;
                res2.Message = ex.Message;
            }

            return res2;
        }
    }
}
