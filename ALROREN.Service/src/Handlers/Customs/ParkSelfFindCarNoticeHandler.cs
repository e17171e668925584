/*
 * Records a self-service find-car result for a device as a cloud async notice. Handle checks the
 * request fields and confirms the device is registered. Unless existRndOnCat is true, it then
 * looks up the current car-in record for the openId to settle the plate. The plate is stored as a
 * notice keyed by the device ID, and the response echoes it. Validation and lookup failures throw
 * out of Handle; only failures while saving the notice become a 500 packet.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.CloudAsyncNotice;
using ALROREN.Pub.Device;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkSelfFindCarNoticeHandler : HandlerBase
    {
        public ParkSelfFindCarNoticeHandler(ServiceItemElement config)
            : base(config)
        { }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            byte scanTool = 0;
            string openId = string.Empty;
            int deviceId = 0;
            string licensePlate = string.Empty;
            bool existRndOnCat = false;

            if (req.Data["openId"] != null && req.Data["openId"].ToString() != "")
            {
                openId = req.Data["openId"].ToString();
            }
            else
            {
                throw new Exception("openId为空");
            }

            if (req.Data["deviceId"] == null || req.Data["deviceId"].ToString() == "")
            {
                throw new Exception("设备ID为空");
            }
            // The ID must be integer text: "12" gives deviceId 12 and later the NoticeKey "12".
            if (!int.TryParse(req.Data["deviceId"].ToString(), out deviceId))
            {
                throw new Exception("设备ID无效");
            }

            // scanTool and existRndOnCat are optional, but a value that is given must parse as a
            // byte or a bool respectively, or Handle throws.
            if (req.Data["scanTool"] != null && req.Data["scanTool"].ToString() != ""
                && !byte.TryParse(req.Data["scanTool"].ToString(), out scanTool))
            {
                throw new Exception("扫码工具无效");
            }

            if (req.Data["licensePlate"] != null && req.Data["licensePlate"].ToString() != "")
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }

            if (req.Data["existRndOnCat"] != null && req.Data["existRndOnCat"].ToString() != ""
                && !bool.TryParse(req.Data["existRndOnCat"].ToString(), out existRndOnCat))
            {
                throw new Exception("非法的'在蓝桥通上存在入场记录'参数值");
            }

            ParkFactory pkFct = new ParkFactory();
            PubFactory pubFct = new PubFactory();
            IDeviceService deviceSvc = pubFct.GetService<IDeviceService>();
            DeviceModel dev = deviceSvc.GetDeviceByID(deviceId, false);
            // A null result means the device is not registered, and the request stops with an
            // exception.
            if (dev == null)
            {
                throw new Exception("此设备未登记");
            }

            //查找扫码入场记录
            if (!existRndOnCat)
            {
                ICarService carSvc = pkFct.GetService<ICarService>();
                CarInModel carInModel = carSvc.GetCurrCarIn(openId, licensePlate);
                if (carInModel == null)
                {
                    throw new Exception("未找到扫码入场记录，请使用其它方式寻车");
                }
                // The entry record's plate takes precedence over the caller's when it has one; an
                // empty plate on the record keeps the plate from the request.
                if (!string.IsNullOrEmpty(carInModel.LicensePlate))
                {
                    licensePlate = carInModel.LicensePlate;
                }
            }
            
            //保存记录
            ResJsonPacket res = new ResJsonPacket();
            CloudAsyncNoticeModel ann = new CloudAsyncNoticeModel();
            ann.NoticeKey = deviceId.ToString();
            ann.NoticeType = 1;
            ann.NoticeContent = licensePlate;

            try
            {
                ICloudAsyncNoticeService noticeSvc = pubFct.GetService<ICloudAsyncNoticeService>();
                // The delete by the same key and type runs before the add, so an earlier notice
                // for this device and type is cleared rather than kept next to the new one.
                noticeSvc.DeleteCloudAsyncNotice(ann.NoticeKey, ann.NoticeType);
                noticeSvc.AddCloudAsyncNotice(ann);
                res.Code = 200;
                res.Status = true;
                JObject data = new JObject();
                data["licensePlate"] = licensePlate;
                res.Data = data;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("【{0}】在【{1}】的自助寻车结果【{2}】保存失败", openId, deviceId, licensePlate), ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
          
    }
}
