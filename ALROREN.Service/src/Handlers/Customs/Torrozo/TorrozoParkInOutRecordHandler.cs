/*
 * Lists vehicle entry and exit records as JSON. Handle requires a timein value, takes timeout as
 * optional with the current time as the default, and hands the window to GetInOutDataList. That
 * method asks the car service for up to the configured number of records and turns each one into a
 * JSON item. The park name, the address and the picture URL prefix come from configuration keys.
 * Records without an entry photo are logged and left out.
 */
using System;
using ALROREN.Service.Configurations;
using tordenia.os.Util;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;
using DateUtil = ALROREN.Center.Comm.DateUtil;
namespace ALROREN.Service.Handlers.Customs.Torrozo
{
    public class TorrozoParkInOutRecordHandler : HandlerBase
    {
        public TorrozoParkInOutRecordHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Null Data and a missing timein throw before the try block, so they leave Handle as
            // exceptions rather than as a 500 packet.
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            ResJsonPacket rep = new ResJsonPacket();

            DateTime starttime;
            DateTime endTime = DateTime.Now;

            if (req.Data["timein"] != null && req.Data["timein"].ToString() != "")
            {
                starttime = DateUtil.FromLong(req.Data["timein"].ToString());
            }
            else
            {
                throw new Exception("入场时间为空");
            }
            if (req.Data["timeout"] != null && req.Data["timeout"].ToString() != "")
            {
                // Without a timeout value, the window ends at the moment of the call.
                endTime = DateUtil.FromLong(req.Data["timeout"].ToString());
            }
            try
            {

                JArray data = new JArray();
                GetInOutDataList(starttime, endTime, data);

                rep.Data = data;
                rep.Code = 200;
                rep.Status = true;
            }
            catch (Exception ex)
            {
                // Status is left at its default on this path; only Code and Message are set.
                rep.Code = 500;
                rep.Message = ex.Message;
                Logger.GetRoot().Error("车辆进出记录时出现错误", ex);
            }
            return rep;
        }

        private void GetInOutDataList(DateTime startDate, DateTime endDate, JArray list)
        {
            ParkFactory fac = new ParkFactory();
            ICarService carService = fac.GetService<ICarService>();
            // The record limit is parsed from the torrozo.uploadmaxnum setting on each call; a
            // non-numeric value throws, and Handle then reports 500.
            var allRecode = carService.GetUploadCarOutByDataCount(int.Parse(tordenia.os.Util.Config.Get("torrozo.uploadmaxnum")), startDate, endDate);
            if (allRecode == null || allRecode.Count == 0)
            {
                return;
            }

            foreach (var recode in allRecode)
            {
                var inPhoto = recode.InPhoto;

                JObject item = new JObject();
                item["id"] = recode.CardInOutID;//返回记录ID,一定不能为空(主键)
                item["parkname"] = tordenia.os.Util.Config.Get("torrozo.parkname");//返回停车场名称
                item["parkadress"] = tordenia.os.Util.Config.Get("torrozo.parkadress");//返回停车场地址
                item["plateid"] = recode.LicensePlate;//返回车牌号
                item["cllb"] = recode.FuncType;//返回车辆类别名称（免费车、业务车等二十一种）
                item["cllx"] = recode.CarType;//返回车辆类型（小车、摩托车等五种）
                item["timein"] = DateUtil.Format(recode.InDate);//返回进场时间
                // The first 14 characters of the stored photo path are dropped and the rest is
                // appended to the picture URL prefix; backslashes then become slashes across the
                // joined string. A path shorter than 14 characters throws and fails the whole
                // response.
                item["picinlink"] = string.IsNullOrWhiteSpace(recode.InPhoto) ? "" : string.Format("{0}{1}", tordenia.os.Util.Config.Get("torrozo.picture.url"), recode.InPhoto.Substring(14, recode.InPhoto.Length - 14)).Replace('\\', '/');//返回进场照片URL连接
                item["lanein"] = recode.InControllerName;//返回进场车道
                // Exit time, exit photo and exit lane are filled only when an exit photo exists;
                // otherwise all three are empty strings.
                if (!string.IsNullOrWhiteSpace(recode.OutPhoto))
                {
                    item["timeout"] = DateUtil.Format(recode.OutDate);//返回出场时间
                    item["picoutlink"] = string.Format("{0}{1}", tordenia.os.Util.Config.Get("torrozo.picture.url"), recode.OutPhoto.Substring(14, recode.OutPhoto.Length - 14)).Replace('\\', '/');//返回出场照片url连接
                    item["laneout"] = recode.OutControllerName;//返回出场车道
                }
                else
                {
                    item["timeout"] = "";//返回出场时间
                    item["picoutlink"] = "";//返回出场照片url连接
                    item["laneout"] = "";//返回出场车道
                }

                if (!string.IsNullOrWhiteSpace(recode.OutPhoto))
                {
                    // (int)TotalHours keeps whole days in the hour count, so 1 day 2 h 5 min 3 s
                    // gives 26时5分3秒. Without an exit photo, the parktime key is omitted.
                    TimeSpan ts = recode.OutDate - recode.InDate;
                    item["parktime"] = string.Format("{0}时{1}分{2}秒", (int)ts.TotalHours, ts.Minutes, ts.Seconds);//返回停车时长
                }
                // The item is built either way but is added only when the entry photo is
                // non-empty.
                if (string.IsNullOrEmpty(inPhoto))
                {
                    ALROREN.Center.Comm.Logger.GetRoot().Warn(string.Format("未找到{0}记录的相片:CardInOutID---{1}", recode.LicensePlate, recode.CardInOutID));
                }
                else list.Add(item);


            }
        }
    }
}
