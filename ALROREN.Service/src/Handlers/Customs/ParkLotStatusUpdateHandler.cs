/*
 * Updates the status of one parking space or one space group from a JSON request. A space number
 * or name, an integer status and an exact-format update date are checked first, and failures there
 * throw out of Handle. Once the service phase starts, any failure is caught, logged and returned
 * as code 500 with its message. The "PLS"/"ParkLocationType" setting decides whether a name-only
 * request means a single space or a group, and that choice picks the existence check and the write
 * call used.
 */
using System;
using ALROREN.Center.Comm.Packets;
using tordenia.os.Util;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 更新车位状态
    /// </summary>
    public class ParkLotStatusUpdateHandler : HandlerBase
    {
        /// <summary>
        /// 构造车位状态更新处理类
        /// </summary>
        /// <param name="config">配置</param>
        public ParkLotStatusUpdateHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// Sets the status of one parking space, or of a space group when ParkLocationType is
        /// non-zero. Failures return code 500 with the message instead of throwing.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket packet = new ResJsonPacket();
            // Code starts at 200 and is replaced by 500 only in the catch block, so validation
            // exceptions thrown before the try never reach this packet.
            packet.Code = 200;
            string parkLotNo = "";
            string parkLotName = "";
            // -1 is only an initial value, since a missing or non-integer status throws first.
            // Parsed values are not range-checked, so any integer reaches the service.
            int status = -1;
            string licensePlate = "";
            DateTime updateDate = DateTime.MinValue;

            //解析数据
            if (req.Data["parkLotNo"] != null && req.Data["parkLotNo"].ToString() != "")
            {
                parkLotNo = req.Data["parkLotNo"].ToString();
            }

            if (req.Data["parkLotName"] != null && req.Data["parkLotName"].ToString() != "")
            {
                parkLotName = req.Data["parkLotName"].ToString();
            }

            // Either the number or the name is enough; a number takes precedence over a name.
            if (string.IsNullOrEmpty(parkLotNo) && string.IsNullOrEmpty(parkLotName))
            {
                throw new Exception("车位编号与车位名称必须填写一个");
            }

            if (req.Data["status"] == null  || req.Data["status"].ToString() == "" || !int.TryParse(req.Data["status"].ToString(), out status))
            {
                throw new Exception("状态值无效");
            }

            // A present licensePlate is taken as sent, even when empty, so the default empty
            // string and an empty value behave the same.
            if (req.Data["licensePlate"] != null)
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }

            if (req.Data["updateDate"] == null || req.Data["updateDate"].ToString() == "")
            {
                throw new Exception("更新日期为空");
            }
            // updateDate must match "yyyy-MM-dd HH:mm:ss" exactly, unlike the looser parsing in
            // the face handler.
            if (!DateTime.TryParseExact(req.Data["updateDate"].ToString(), "yyyy-MM-dd HH:mm:ss",
                     new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out updateDate))
            {
                throw new Exception("非法的日期格式");
            }
            //更新状态
            try
            {
                var parkFactory = new ParkFactory(Conn);
                var carService = parkFactory.GetService<ICarService>();
                var sysInfoSetService = parkFactory.GetService<ISysInfoSetService>();
                //ParkLocationType 切换为是按组计数时
                string parkLocationType = sysInfoSetService.GetItemValue("PLS", "ParkLocationType");
                // A sent number always means a single space, whatever the setting. With only a
                // name, an empty or "0" setting resolves it as a space, and any other value
                // resolves it as a group. For example, name "A-01" with setting "1" calls
                // GetParkLotGroupInfoByName("A-01") and sets isGroup.
                bool isGroup = false;
                //ParkLocationType=0时必须传车位标识单个车位，ParkLocationType=1时可以不传车位标识为车位组，传车位标识为单个车位
                if(string.IsNullOrEmpty(parkLotNo) && (string.IsNullOrEmpty(parkLocationType) || parkLocationType == "0"))
                {
                    var parkLot = carService.GetParkLotInfoByName(parkLotName);
                    if (parkLot == null)
                    {
                        throw new Exception("车位不存在");
                    }
                    // The resolved number replaces parkLotNo, and the existence check below still
                    // runs on it.
                    parkLotNo = parkLot.ParkLotNo;
                }
                else if (string.IsNullOrEmpty(parkLotNo))
                {
                    var parkLotGroup = carService.GetParkLotGroupInfoByName(parkLotName);
                    if (parkLotGroup == null)
                    {
                        throw new Exception("车位分组不存在");
                    }
                    // On the group path parkLotNo holds a group number rather than a space number,
                    // and isGroup sends it to the group calls.
                    parkLotNo = parkLotGroup.GroupNo;
                    isGroup = true;
                }

                // One info object serves both paths, with InDate taken from the parsed updateDate.
                var info = new ParkLotGroupStatusInfo()
                {
                    ParkLotNo = parkLotNo,
                    Status = status,
                    LicensePlate = licensePlate,
                    InDate = updateDate
                };

                //如果不是按车位分组更新
                if (!isGroup)
                {
                    //判断车位是否存在
                    if (!carService.ExistsParkLotInfo(parkLotNo))
                    {
                        throw new Exception("车位不存在");
                    }
                    carService.UpdateParkLotStatus(info);
                }
                //如果分组也按分组
                else
                {
                    //判断车位分组是否存在
                    if (!carService.ExistsParkLotGroupInfo(parkLotNo))
                    {
                        throw new Exception("车位分组不存在");
                    }
                    carService.AddParkLotGroupStatus(info);
                }
                // Status becomes true only after the write call returns, so any exception above
                // leaves it unset.
                packet.Status = true;
            }
            catch (Exception ex)
            {
                packet.Code = 500;
                packet.Message = ex.Message;
                // The full exception goes to the log, while the caller sees only its message.
                Logger.GetRoot().Error("更新车位状态时出现错误。", ex);
            }
            return packet;
        }
    }
}
