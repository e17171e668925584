/*
 * Adds a plate to the blacklist. It validates the plate number, the start and end times, the
 * optional type and hint ids, and the remark from the request. Through ICarService it then checks
 * that any non-zero type and hint ids exist, and, for a plate already listed, that
 * CarUtil.CheckTimeValid accepts the new period against the record found. Finally it inserts the
 * record and returns its autoId. Missing or invalid parameters return 500 before any service call.
 * Later failures are thrown, logged and returned as 500 with the message.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using System;
using ALROREN.Park.Car;
using ALROREN.Pub;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 黑名单新增
    /// </summary>
    public class ParkBlacklistAddHandler : HandlerBase
    {
        public ParkBlacklistAddHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// This instance field starts at 0. It is passed to GetBlackListByPlateNo and then
        /// overwritten with the found record's AutoID, so its value carries over to later requests
        /// handled by the same instance.
        /// </summary>
        private  long AutoId =0;

        /// <summary>
        /// 黑名单新增处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();

            //用于解析
            string plateNo = "";
            DateTime startDateTime ;
            DateTime endDateTime;
            int blackHintID = 0;
            int blackType = 0;
            string remark = "";
            // The creation time is taken once, when handling starts, and is stored as CDateTime.
            DateTime cDateTime = DateTime.Now;              //当前时间

            #region 获取并判断需要判断的参数

            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                plateNo = req.Data["plateNo"].ToString();
            }
            else 
            {
                return new ResJsonPacket(false,500,"车牌号不能为空");
            }

            //黑名单生效时间
            if (req.Data["startDateTime"] != null && req.Data["startDateTime"].ToString() != "")
            {
                // Convert.ToDateTime parses with the current culture. It runs outside the try
                // block, so unparseable text throws out of Handle.
                startDateTime =Convert.ToDateTime(req.Data["startDateTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "黑名单生效时间不能为空"); 
            }

            //黑名单失效时间
            if (req.Data["endDateTime"] != null && req.Data["endDateTime"].ToString() != "")
            {
                endDateTime = Convert.ToDateTime(req.Data["endDateTime"].ToString());
            }
            else
            {
                return new ResJsonPacket(false, 500, "黑名单失效时间不能为空");
            }

            //种类ID判断是否为null  是否可以转换为整型数据  否-终止  是-空白或合理数字-继续往下走
            if (req.Data["blackType"] != null && !int.TryParse(req.Data["blackType"].ToString(), out blackType))
            {
                return new ResJsonPacket(false, 500, "黑名单种类ID输入参数无效");
            }

            //提示信息ID判断是否为null                             
            if (req.Data["blackHintId"] != null && !int.TryParse(req.Data["blackHintId"].ToString(), out blackHintID))
            {
                return new ResJsonPacket(false, 500, "黑名单提示信息ID输入参数无效");
            }

            //备注
            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                remark = req.Data["remark"].ToString();
            }

            #endregion

            //处理逻辑
            try
            {
                #region 处理逻辑

                //黑名单的生效时间不能晚或等于失效时间
                if (endDateTime <= startDateTime)
                {
                    throw new Exception("黑名单失效时间必须大于黑名单生效时间！"); 
                }

                PubFactory pubFactory = new PubFactory();
                ICarService carService = pubFactory.GetService<ICarService>();

                //不是默认表ID需要判断此表中是否存在此表ID
                if (blackType != 0)
                {
                    if (!carService.ExistsBlackRemark(blackType))
                    {
                        throw new Exception("不存在该黑名单种类ID，请重新输入");
                    }
                }

                //不是默认表ID需要判断此表中是否存在此表ID
                if (blackHintID != 0)
                {
                    if (!carService.ExistsBlackHint(blackHintID))
                    {
                        throw new Exception("不存在该黑名单提示信息ID，请重新输入"); 
                    }
                }
                
                //要新增的黑名单模型
                ParkBlackList parkBlack = new ParkBlackList();

                //判断要新增的黑名单的车牌号是否存在
                if (carService.ExistsPlateNo(plateNo))
                {
                    parkBlack = carService.GetBlackListByPlateNo(plateNo, AutoId);

                    //判断要新增的黑名单的时间段是否合理
                    if (parkBlack != null)
                    {
                        AutoId = parkBlack.AutoID;

                        if (!CarUtil.CheckTimeValid(parkBlack, startDateTime, endDateTime))
                        {
                            throw new Exception("黑名单时段重复");
                        }
                    }                        
                }
                

                //以上判断通过后将要新增的模型各属性值赋值
                parkBlack.BlackHintID = blackHintID;
                parkBlack.BlackType = blackType;
                parkBlack.CDateTime = cDateTime;
                parkBlack.EndDateTime = endDateTime;
                parkBlack.PlateNo = plateNo;
                parkBlack.Remark = remark;
                parkBlack.StartDateTime = startDateTime;    

                //插入数据库并记录返回值
                int returnValue = carService.AddParkBlackList(parkBlack);

                //返回值大于0查询新增黑名单的AoutID
                if (returnValue > 0)
                {
                    // The new id is found again by start, end and plate. When the insert returns 0
                    // or less, no data, code or status is set here.
                    long autoId = carService.GetAutoId(parkBlack.StartDateTime, parkBlack.EndDateTime, parkBlack.PlateNo);
                    resp.Data = new Newtonsoft.Json.Linq.JObject();
                    resp.Data["autoId"] = autoId;                    
                    resp.Code = 200;
                    resp.Status = true;
                }


                #endregion
            }
            catch (Exception e)
            {
                //返回500,具体原因是e.Message
                resp.Code = 500;
                resp.Status = false;
                resp.Message = e.Message;
                // Failures are logged as well as being returned to the caller.
                Logger.GetRoot().Error("新增黑名单时出现错误：", e);

            }

            return resp;
        }
    }
}
