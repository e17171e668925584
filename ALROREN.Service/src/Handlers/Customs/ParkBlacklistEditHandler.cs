/*
 * Updates an existing parking blacklist entry, identified by autoId, with values from the request.
 * Handle validates the fields first and returns a 500 packet for a missing autoId or period bound,
 * or for a non-integer type or hint ID. Inside the try block it checks with the car service that
 * the entry exists, that the new period passes CarUtil.CheckTimeValid against the plate's returned
 * entries, and that any non-zero type and hint IDs exist. It then loads the stored entry,
 * overwrites its fields and saves it. Any thrown check becomes a 500 packet carrying the exception
 * message.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Car;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkBlacklistEditHandler : HandlerBase
    {
        public ParkBlacklistEditHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
           
            ResJsonPacket json = new ResJsonPacket();
            #region  输入参数校验
            
            string plateNo= "";
            DateTime startDateTime = new DateTime(), endDateTime = new DateTime();
            int blackType = 0;
            int blackHintId = 0;
            string remark = "";
            // Captured once at the start of Handle and later stored as the entry's LMDateTime.
            DateTime lmDateTime = DateTime.Now;
            int autoId=0;
            if (req.Data["autoId"] == null || !int.TryParse(req.Data["autoId"].ToString(), out autoId))
            {
                return new ResJsonPacket(false, 500, "自动编号输入参数无效");
            }
            
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                plateNo = req.Data["plateNo"].ToString();
            }

            // Convert.ToDateTime throws on unparsable text, and this runs outside the try block,
            // so such input escapes Handle as an exception.
            if (req.Data["startDateTime"] != null && req.Data["startDateTime"].ToString() != "")
            {
                startDateTime = Convert.ToDateTime(req.Data["startDateTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "黑名单生效时间不能为空");
            }

            if (req.Data["endDateTime"] != null && req.Data["endDateTime"].ToString() != "")
            {
                endDateTime = Convert.ToDateTime(req.Data["endDateTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "黑名单失效时间不能为空");
            }
            // blackType and blackHintId are optional; when absent they stay 0, which later skips
            // their existence checks and is stored as 0.
            if (req.Data["blackType"] != null && !int.TryParse(req.Data["blackType"].ToString(), out blackType))
            {
                return new ResJsonPacket(false, 500, "黑名单种类ID输入参数无效");
            }
            if (req.Data["blackHintId"] != null && !int.TryParse(req.Data["blackHintId"].ToString(), out blackHintId))
            {
                return new ResJsonPacket(false, 500, "黑名单提示信息ID输入参数无效");
            }
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                remark = req.Data["remark"].ToString();
            }

           

            #endregion

            try
            {
                PubFactory fac = new PubFactory();
                ICarService carServcie = fac.GetService<ICarService>();
                ParkBlackList parkBlackListModel = new ParkBlackList();
                if (!carServcie.ExistsAutoId(autoId))
                {
                    throw new Exception("该自动编号对应的黑名单不存在，请重新输入");
                }
                parkBlackListModel = carServcie.GetBlackListByAutoID(autoId);
                // When ExistsPlateNo reports entries for the plate and autoId,
                // CarUtil.CheckTimeValid compares those entries with the new start and end; a
                // false result rejects the update as an overlapping period.
                if (carServcie.ExistsPlateNo(plateNo, autoId))
                {
                    if (!CarUtil.CheckTimeValid(carServcie.GetBlackListByPlateNo(plateNo, autoId), startDateTime, endDateTime))
                    {
                        throw new Exception("黑名单时段重复");
                    }
                }
                parkBlackListModel.AutoID=autoId;
                if (blackHintId!= 0)
                {
                    if (!carServcie.ExistsBlackHint(blackHintId))
                    {
                        throw new Exception("不存在该黑名单提示信息ID，请重新输入");
                    }
                }
                parkBlackListModel.BlackHintID=blackHintId;
                if (blackType != 0)
                {
                    if (!carServcie.ExistsBlackRemark(blackType))
                    {
                        throw new Exception("不存在该黑名单种类ID，请重新输入");
                    }
                }
                parkBlackListModel.BlackType=blackType;
                parkBlackListModel.EndDateTime=endDateTime;
                // An empty plate keeps the plate already stored on the loaded entry.
                if (plateNo!="")
                {
                    parkBlackListModel.PlateNo=plateNo;
                }
                parkBlackListModel.Remark=remark;
                parkBlackListModel.StartDateTime=startDateTime;
                parkBlackListModel.LMDateTime=lmDateTime;
                int rs =carServcie.UpdateParkBlackList(parkBlackListModel);
                // A zero row count leaves json at its ResJsonPacket defaults instead of setting
                // 200 or 500.
                if (rs > 0)
                {
                    json.Code = 200;
                    json.Status = true;
                }
            }
            catch (Exception ex)
            {
                json.Code = 500;
                json.Status = false;
                json.Message = ex.Message;
            }

            return json;
        }
    }
}
