/*
 * Receives a parking-space status change from a sensor or camera and checks that the space exists.
 * It then forwards the change to a partner service and to the Baidu map service, depending on
 * configuration. Handle validates the request fields and throws on bad input. It then looks up the
 * space in the database named by the DB1 setting and passes the found space to AfterHandle. All
 * later steps share one ResJsonPacket: it starts as a 200 success, and each step can turn it into
 * a failure by setting Code, Status and Message.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;
using tordenia.os.Custom.Aibee;
using tordenia.os.Custom.Baidu;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Park.Car;
using ALROREN.Park.TollDevice;

using ALROREN.Center.Configurations;
using Logger = ALROREN.Center.Comm.Logger;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 上传车位状态到云泊通
    /// (各种客户上传车位状态的代码都在这里面)
    /// </summary>
    public class CatUploadParkLotStatusHandler : HandlerBase
    {

        public CatUploadParkLotStatusHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Validation failures below throw to the caller; only the lookup and the partner
            // pushes report errors through ret.
            Logger.GetRoot().Debug("Handle:保存车位状态变化信息");
            // The packet starts as success; the lookup and the pushes below can only turn it into
            // a failure, and a later success message can overwrite an earlier message.
            ResJsonPacket ret = new ResJsonPacket();
            ret.Code = 200;
            ret.Status = true;

            string from = ""; //来源（传感器变化/摄像头识别）
            string parkLotNo = ""; //车位号
            int status = -1; //状态
            string licensePlate = ""; //车牌
            string imgUrl = ""; //图片路径
            // MinValue is only a starting value, because an absent or badly formatted updateDate
            // throws before it is used.
            DateTime updateDate = DateTime.MinValue; //状态变化时间

            ALROREN.Park.Car.ParkLotModel parkLot = null;

            //变量赋值
            if (req.Data["from"] != null)
            {
                // from is optional and stays an empty string when absent, but a value that is
                // present must match "sensor" or "camera" exactly, including case.
                from = req.Data["from"].ToString();

                switch (from)
                {
                    case "sensor":
                    case "camera":
                        break;
                    default:
                        throw new Exception("未定义的来源");
                }
            }

            // An empty string counts as missing, so the space number always has some text before
            // the lookup.
            if (req.Data["parkLotNo"] != null && req.Data["parkLotNo"].ToString() != "")
            {
                parkLotNo = req.Data["parkLotNo"].ToString();
            }
            else
            {
                throw new Exception("车位编号为空");
            }

            // status must be present and parse as an integer; its value is not range-checked here.
            if (req.Data["status"] == null || req.Data["status"].ToString() == "" || !int.TryParse(req.Data["status"].ToString(), out status))
            {
                throw new Exception("状态值无效");
            }

            // licensePlate and imgUrl are optional and are passed on as empty strings when absent.
            if (req.Data["licensePlate"] != null)
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }

            if (req.Data["imgUrl"] != null)
            {
                imgUrl = req.Data["imgUrl"].ToString();
            }

            if (req.Data["updateDate"] == null || req.Data["updateDate"].ToString() == "")
            {
                throw new Exception("更新日期为空");
            }

            //格式：2018-06-26 17:00:00.000
            if (!DateTime.TryParseExact(req.Data["updateDate"].ToString(), "yyyy-MM-dd HH:mm:ss.fff", new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out updateDate))
            {
                throw new Exception("非法的日期格式");
            }


            //先判断该车位是否已经绑定在本停车场内
            try
            {


                // The parking-space lookup always uses the DB1 setting, not the Conn chosen from
                // this handler's configuration.
                ParkFactory factory = new ParkFactory(ConfigurationManager.AppSettings["DB1"]);
                ICarService carService = factory.GetService<ICarService>();

                // A null result is thrown inside this try, so an unknown space number comes back
                // as a 500 packet carrying "车位不存在" instead of reaching the caller as an exception.
                parkLot = carService.GetParkLotInfo(parkLotNo);
                if (parkLot == null)
                {
                    throw new Exception("车位不存在");
                }
            }
            catch (Exception e)
            {
                // After a lookup failure parkLot may still be null, which is why the push step
                // below is guarded by Status.
                ret.Status = false;
                ret.Code = 500;
                ret.Message = e.Message;
                Logger.GetRoot().Error("上传车位状态到云泊通时出现错误", e);
            }

            //推送信息到各合作伙伴
            if (ret.Status)
            {
                // AfterHandle runs only when the lookup succeeded, so the push methods always
                // receive a non-null parkLot from this path.
                AfterHandle(from, parkLot, status, licensePlate, imgUrl, updateDate, ret);
            }

            return ret;
        }

        private void AfterHandle(string from, ALROREN.Park.Car.ParkLotModel parkLot, int status, string licensePlate, string imgUrl, DateTime updateDate, ResJsonPacket ret)
        {
            //示例：爱泊车的处理
            switch (ReadDbSet.CustomerCode)
            {
                case "Aibee":
                    break;
            }
            // Only the partner code "Aibee" triggers a partner upload; any other code goes
            // straight to the optional map push.
            switch (ReadDbSet.PartnerCode)
            {
                case "Aibee":
                    UploadAibee(from, parkLot, status, licensePlate, imgUrl, updateDate, ret);
                    break;
            }

            // The map push runs even after a failed partner upload. If the map push then succeeds,
            // it replaces Message while Code and Status keep the partner failure.
            if (ConfigUtil.EnableBaiduMap)
            {
                PushBaidu(from, parkLot, status, licensePlate, imgUrl, updateDate, ret);
            }
        }

        /// <summary>
        /// 上传爱泊车
        /// </summary>
        /// <param name="parkLot"></param>
        /// <param name="status"></param>
        /// <param name="licensePlate"></param>
        /// <param name="imgUrl"></param>
        /// <param name="ret"></param>
        public static void UploadAibee(string from, ALROREN.Park.Car.ParkLotModel parkLot, int status, string licensePlate, string imgUrl, DateTime updateDate, ResJsonPacket ret)
        {
            // Failures never leave this method: a false result and any exception both become Code
            // 521 with Status false, and the exception is also logged. A success changes only
            // Message, so it does not undo an earlier failure.
            try
            {
                AibeeService service = ObjectFactory.GetService<AibeeService>();
                // The partner receives the configured PartnerParkCode together with the floor and
                // space names, not the internal space number.
                ResResult res = service.UploadParkLotStatus(from, ReadDbSet.PartnerParkCode, parkLot.FloorName, parkLot.ParkLotName, status, licensePlate, imgUrl, updateDate);
                if (res.Success)
                {
                    ret.Message = "推送车位信息成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                }

            }
            catch (Exception e)
            {
                Logger.GetRoot().Error("推送车位信息时出现错误", e);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = e.Message;
            }
        }

        /// <summary>
        /// 上传到百度地图
        /// </summary>
        /// <param name="parkLot"></param>
        /// <param name="status"></param>
        /// <param name="licensePlate"></param>
        /// <param name="imgUrl"></param>
        /// <param name="updateDate"></param>
        /// <param name="ret"></param>
        public static void PushBaidu(string from, ALROREN.Park.Car.ParkLotModel parkLot, int status, string licensePlate, string imgUrl, DateTime updateDate, ResJsonPacket ret)
        {
            // A missing "c" section leaves center null, so reading Branch.No throws; the catch
            // below reports that as a 522 like any other map-service error.
            try
            {
                // The parking id sent to the map service is the branch number from the "c"
                // configuration section.
                ALROREN.Center.Configurations.CenterSection center = ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;
                // The partner id and sk credentials come from configuration on every call, so a
                // change to the settings applies to the next push.
                string partnerId = ConfigUtil.Get("BaiduMap.partnerid");
                string sk = ConfigUtil.Get("BaiduMap.sk");
                string parkingId = center.Branch.No;

                // Status 2 is sent as 1; every other status is passed through unchanged.
                BaiduParkLotStatus bParkLotStatus = new BaiduParkLotStatus(
                            parkLot.ParkLotName, parkLot.FloorName, status == 2 ? 1 : status,
                            updateDate, 0,
                            parkLot.ParkLotNo, licensePlate, imgUrl);

                // Apart from the status mapping, the pushed record carries the space number along
                // with the names. It also carries the plate, the image path and a fixed 0 in the
                // fifth argument.
                BaiduMapService service = ObjectFactory.GetService<BaiduMapService>();
                ResResult res = service.PushParkLotStatus(partnerId, sk, parkingId, bParkLotStatus);
                if (res.Success)
                {
                    ret.Message = "推送停车位占用信息到百度地图成功";
                }
                else
                {
                    // Code 522 marks a map-service failure, separate from the partner's 521.
                    ret.Code = 522;
                    ret.Status = false;
                    ret.Message = res.ErrMsg;
                    Logger.GetRoot().Error(string.Format("推送停车位占用信息到百度地图失败: {0}", ret.Message));
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with their stack and turned into 522, so the map push
                // never throws back into AfterHandle.
                Logger.GetRoot().Error("推送停车位占用信息到百度地图时出现错误", e);
                ret.Code = 522;
                ret.Status = false;
                ret.Message = e.Message;
            }
        }

        /// <summary>
        /// 保存车位状态变化到数据库
        /// </summary>
        /// <param name="from"></param>
        /// <param name="parkLot"></param>
        /// <param name="status"></param>
        /// <param name="licensePlate"></param>
        /// <param name="imgUrl"></param>
        /// <param name="updateDate"></param>
        /// <param name="ret"></param>
        public static void SaveParkLotChangeState(string from, ALROREN.Park.Car.ParkLotModel parkLot, int status, string licensePlate, string imgUrl, DateTime updateDate, ResJsonPacket ret)
        {
            // Unlike the lookup in Handle, this method builds ParkFactory without arguments, so it
            // does not pass the DB1 setting. A false return from AddParkLotStatusChange and any
            // exception both give Code 521, the same code the partner upload uses, so 521 alone
            // does not tell which step failed.
            try
            {
                Logger.GetRoot().Debug("Save:保存车位状态变化信息");
                ParkFactory factory = new ParkFactory();
                ICarService carService = factory.GetService<ICarService>();
                // The change is stored under the space number with the plate, image path, raw
                // status and update time; here the status is not mapped from 2 to 1 as in the map
                // push.
                bool b = carService.AddParkLotStatusChange(parkLot.ParkLotNo, licensePlate, imgUrl, status, updateDate);
                if (b)
                {
                    ret.Message = "保存车位状态信息成功";
                }
                else
                {
                    ret.Code = 521;
                    ret.Status = false;
                    ret.Message = "保存车位状态信息失败";
                }
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error("保存车位状态信息时出现错误", e);
                ret.Code = 521;
                ret.Status = false;
                ret.Message = e.Message;
            }
        }

    }
}
