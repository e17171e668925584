/*
 * Validates a client's parking-space upload, builds a ParkLotModel from it and the configured area
 * id, and sends it through the web service proxy returned by WSProxyFactory. The checks run in a
 * fixed order, and the first one that fails returns a 500 packet with its own message. Sync type 3
 * needs only the space number. Every other type also needs a name, a map number and a detection
 * device type, while height, width, coordinates, angle and space type are optional integers. The
 * remote ResResult is mapped onto the reply code, and both remote errors and exceptions are
 * logged.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 客户端请求上传车位信息
    /// </summary>
    public class CatUploadParkLotInfoHandler : HandlerBase
    {
        #region public CatUploadParkLotInfoHandler(ServiceItemElement config)
        public CatUploadParkLotInfoHandler(ServiceItemElement config)
            : base(config)
        {
        }
        #endregion

        #region public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            //获取接入区域
            int areaId = ConfigUtil.CatAreaID;
            //获取同步类型
            int syncType = 0;
            //获取车位高度
            int parkLotHeight = 0;
            //获取车位宽度
            int parkLotWidth = 0;
            //获取车位x坐标
            int parkLotX = 0;
            //获取车位y坐标
            int parkLotY = 0;
            //获取车位角度
            int parkLotAngle = 0;
            // This starting value is never sent. For any sync type other than 3 it is overwritten
            // by the required detectionDevType field, and for type 3 it is never copied to the
            // model.
            int detectionDevType = 1;
            // The size and position fields default to 0, but an absent or empty parkLotType is
            // sent as 1.
            int parkLotType = 1;

            // The null-data check comes before the feature switch, so an empty request is reported
            // as empty even when the integration is off.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            if (!ConfigUtil.CatEnabled)
            {
                return new ResJsonPacket(false, 500, "未接入泊联通");
            }

            // A missing key, or text that is not an integer such as "2a", is rejected; the parsed
            // value then decides which fields are required below.
            if (req.Data["syncType"] == null || !int.TryParse(req.Data["syncType"].ToString(), out syncType))
            {
                return new ResJsonPacket(false, 500, "同步类型为空或非整型数字");
            }

            if (req.Data["parkLotNo"] == null || string.IsNullOrEmpty(req.Data["parkLotNo"].ToString()))
            {
                return new ResJsonPacket(false, 500, "车位编号为空");
            }

            ParkLotModel parkLot = new ParkLotModel();
            parkLot.AreaID = areaId;
            parkLot.SyncType = syncType;
            parkLot.ParkLotNo = req.Data["parkLotNo"].ToString();
            // Sync type 3 skips this whole block. A request with only syncType 3 and parkLotNo
            // therefore goes to the web service with the name, size, map and device fields left
            // unset on the model.
            if (syncType != 3)
            {
                if (req.Data["parkLotName"] == null || string.IsNullOrEmpty(req.Data["parkLotName"].ToString()))
                {
                    return new ResJsonPacket(false, 500, "车位名称为空");
                }

                // Each optional integer follows one rule: absent or "" keeps the default 0, "12"
                // becomes 12, and text that does not parse, such as "1.5", fails the request.
                if (req.Data["parkLotHeight"] != null && req.Data["parkLotHeight"].ToString() != "" && !int.TryParse(req.Data["parkLotHeight"].ToString(), out parkLotHeight))
                {
                    return new ResJsonPacket(false, 500, "车位高度无效");
                }

                if (req.Data["parkLotWidth"] != null && req.Data["parkLotWidth"].ToString() != "" && !int.TryParse(req.Data["parkLotWidth"].ToString(), out parkLotWidth))
                {
                    return new ResJsonPacket(false, 500, "车位宽无效");
                }

                if (req.Data["parkLotX"] != null && req.Data["parkLotX"].ToString() != "" && !int.TryParse(req.Data["parkLotX"].ToString(), out parkLotX))
                {
                    return new ResJsonPacket(false, 500, "车位X坐标无效");
                }

                if (req.Data["parkLotY"] != null && req.Data["parkLotY"].ToString() != "" && !int.TryParse(req.Data["parkLotY"].ToString(), out parkLotY))
                {
                    return new ResJsonPacket(false, 500, "车位Y坐标无效");
                }

                if (req.Data["parkLotAngle"] != null && req.Data["parkLotAngle"].ToString() != "" && !int.TryParse(req.Data["parkLotAngle"].ToString(), out parkLotAngle))
                {
                    return new ResJsonPacket(false, 500, "车位角度无效");
                }

                // Required, but only compared with "", so a value made of spaces passes.
                if (req.Data["mapNo"] == null || req.Data["mapNo"].ToString() == "")
                {
                    return new ResJsonPacket(false, 500, "场图编号为空");
                }

                if (req.Data["parkLotType"] != null && req.Data["parkLotType"].ToString() != "" && !int.TryParse(req.Data["parkLotType"].ToString(), out parkLotType))
                {
                    return new ResJsonPacket(false, 500, "车位类型无效");
                }

                // Checked in two steps: absent or empty gives one message, while present but not
                // an integer gives another.
                if (req.Data["detectionDevType"] == null || string.IsNullOrEmpty(req.Data["detectionDevType"].ToString()))
                {
                    return new ResJsonPacket(false, 500, "车位检测器类型为空");
                }
                if (!int.TryParse(req.Data["detectionDevType"].ToString(), out detectionDevType))
                {
                    return new ResJsonPacket(false, 500, "车位检测器类型无效");
                }

                parkLot.ParkLotName = req.Data["parkLotName"].ToString();
                parkLot.ParkLotHeight = parkLotHeight;
                parkLot.ParkLotWidth = parkLotWidth;
                parkLot.ParkLotX = parkLotX;
                parkLot.ParkLotY = parkLotY;
                parkLot.ParkLotAngle = parkLotAngle;
                parkLot.MapNo = req.Data["mapNo"].ToString();
                parkLot.ParkLotType = parkLotType;
                parkLot.DetectionDevType = detectionDevType;
                // These four texts are optional. Each is copied whenever its key exists, including
                // an empty value, and an absent key leaves the model property unset.
                if (req.Data["areaNo"] != null)
                {
                    parkLot.AreaNo = req.Data["areaNo"].ToString();
                }
                if (req.Data["groupNo"] != null)
                {
                    parkLot.GroupNo = req.Data["groupNo"].ToString();
                }
                if (req.Data["probeNo"] != null)
                {
                    parkLot.ProbeNo = req.Data["probeNo"].ToString();
                }
                if (req.Data["licensePlate"] != null)
                {
                    parkLot.LicensePlate = req.Data["licensePlate"].ToString();
                }
            }

            ResJsonPacket resJsonPacket = new ResJsonPacket();
            resJsonPacket.Code = 200;
            resJsonPacket.Status = true;
            try
            {
                // The proxy is fetched inside the try, so a failure to create it also ends as a
                // 500 reply and a log entry.
                CAToneParkWebService webService = WSProxyFactory.GetCAToneParkWebService();
                ResResult result = webService.UploadParkLotInfo(parkLot);
                // A null result is turned into an exception so that it takes the same 500 path as
                // a transport failure.
                if (result == null)
                {
                    throw new Exception("上传失败");
                }

                // ErrCode 0 keeps the 200 reply. Any other code is passed through as the reply
                // code, except 200, which becomes 500 so a failed upload never reports 200; e.g.
                // ErrCode 3 gives Code 3 and ErrCode 200 gives Code 500.
                if (result.ErrCode != 0)
                {
                    if (result.ErrCode == 200)
                    {
                        resJsonPacket.Code = 500;
                    }
                    else
                    {
                        resJsonPacket.Code = result.ErrCode;
                    }
                    resJsonPacket.Status = false;
                    resJsonPacket.Message = result.ErrMsg;
                    tordenia.os.Util.Logger.GetRoot().Error(string.Format("上传车位信息到泊联通时出现错误：{0}", result.ErrMsg));
                }
            }
            catch (Exception ex)
            {
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("上传车位信息到泊联通时出现错误：", ex);
            }

            return resJsonPacket;
        }
        #endregion
    }
}
