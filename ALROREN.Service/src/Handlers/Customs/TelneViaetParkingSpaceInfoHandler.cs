/*
 * Answers a parking-space query for a car number. It finds where the car is parked and, when
 * commType is 2, also computes its current charge, filling a LormeToChargeResJsonPacket. The
 * location comes first from reported parking-lot statuses, then from a SQL lookup of the car's
 * entry area, and then, when ConfigUtil.HasGroupDev is set, from group lot statuses; a lot found
 * through either status lookup is also written back to the entry data. All database work shares
 * one DbContext opened on this.Conn and disposed in finally. Errors inside the try block are not
 * rethrown: they set ShakeFlag to 0, are logged, and can invoke
 * ConfigUtil.OutOfMemoryExceptionHandler.
 */
using System;
using System.Data.SqlClient;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using TordeNia.Common;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 专为推送停车位置信息开发的
    /// </summary>
    public class TelneViaetParkingSpaceInfoHandler : HandlerBase
    {
        /// <summary>
        /// The section is read once in the constructor, and its branch number is reported as
        /// CompanyNo on every response.
        /// </summary>
        private CenterSection _section;

        public TelneViaetParkingSpaceInfoHandler(ServiceItemElement config)
            : base(config)
        {
            _section = System.Configuration.ConfigurationManager.GetSection("c") as CenterSection;
        }

        /// <summary>
        /// 处理
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            // IsSup gates the group-status fallback below. Without it the handler stops after the
            // SQL area lookup.
            bool IsSup = ALROREN.Center.Comm.ConfigUtil.HasGroupDev;//停车场是否已升级

            LormeToReqJsonPacket jreq = new LormeToReqJsonPacket();
            jreq.Data = req.Data;
            LormeToChargeResJsonPacket res = new LormeToChargeResJsonPacket();
            res.Method = "getParkingSpaceInfo";
            // ShakeFlag starts at 1 and is set to 0 by a rejected charge result or by any caught
            // exception.
            res.ShakeFlag = 1;
            // commType and carNo are read before the try block, so a missing key throws out of
            // Handle instead of becoming ShakeFlag 0.
            res.CommType = jreq.Data["commType"].ToString();
            res.CarNo = jreq.Data["carNo"].ToString();
            res.CompanyNo = _section.Branch.No;

            DbContext dbctx = new DbContext(this.Conn);
            ParkFactory parkFactory = new ParkFactory(dbctx);
            ICarService carService = parkFactory.GetService<ICarService>();

            try
            {
                // Single quotes are doubled because the car number is concatenated into SQL string
                // literals below; for example O'B becomes O''B.
                string safeCarNo = res.CarNo.Replace("'", "''");

                //调查询车位信息的SP取当前这辆车的车位信息

                ParkLotGroupStatusInfo pls = new ParkLotGroupStatusInfo();
                pls.LicensePlate = res.CarNo;
                // The same filter, the plate plus Statuses "1", is reused for the group-status
                // lookup further down.
                pls.Statuses = "1";

                var plss = carService.GetParkLotStatusInfos(pls);

                if (plss == null || plss.Count==0)
                {//如没有上报车位再检查一下车辆是不是在区域中的

                    #region 检查车辆是是不是在车位区域中的
                    // Takes the remark of the area recorded as the car's place on its entry row,
                    // joined to the entry detail on both card-in ID and entry time. Rows with an
                    // empty place or an empty remark are skipped.
                    string sql = @" SELECT top 1 Park_AreaParams.Remark AS  ParkAddress 
                                 FROM  Park_InData pkIn 
                                 inner join  Park_InDataDetail pkIn_detail on pkIn.CardInID=pkIn_detail.CardInID
                                 and pkIn.InDateTime=pkIn_detail.InDateTime
                                 Inner join Park_AreaParams on pkIn.CarPlace=Park_AreaParams.AreaNo
                                 where  IsNull(CarPlace,'')<>'' and Park_AreaParams.Remark<>'' and
                                 pkin.LicensePlate='" + safeCarNo + "' ";
                    res.PosNo = dbctx.GetSingle<string>(sql);
                    // The group fallback runs only when the area lookup found nothing and IsSup is
                    // set.
                    if (string.IsNullOrEmpty(res.PosNo) && IsSup)
                    {
                        var listinfo = carService.GetParkLotGroupStatusInfos(pls);
                        if (listinfo == null || listinfo.Count == 0)
                        {
                            res.PosNo = "未查到车位信息";
                        }
                        else
                        {
                            // With a related lot the text reads floor:lot followed by the word for
                            // nearby, otherwise floor:lot name followed by the word for zone, both
                            // taken from the first entry.
                            if (!string.IsNullOrEmpty(listinfo[0].RelationParkLot))
                            {
                                res.PosNo = string.Format("{0}:{1}附近", listinfo[0].FloorName, listinfo[0].RelationParkLot);
                            }
                            else
                            {
                                res.PosNo = string.Format("{0}:{1}区", listinfo[0].FloorName, listinfo[0].ParkLotName);
                            }
                        }

                        //引导加入场内
                        if (listinfo != null && listinfo.Count > 0)
                        {
                            // A write-back failure is only logged as a warning, so the location
                            // answer is still returned.
                            try
                            {
                                carService.UpdateParkIndataFromPls(res.CarNo, listinfo[0].ParkLotNo,
                                    listinfo[0].ImgPath, listinfo[0].InDate);
                            }
                            catch (Exception ex)
                            {
                                Logger.GetRoot().Warn(string.Format(
                                    "在区域中的车辆[{0}]加入到场内时出现错误",
                                    res.CarNo), ex);
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(res.PosNo) && (!IsSup))
                    {
                        res.PosNo = "未查到车位信息";
                    }
                    #endregion

                }
                else
                {
                    // Only the first reported status is used when several come back.
                    var ParkLotInfo = plss[0];
                    res.PosNo = ParkLotInfo.FloorName + " 车位号:" + ParkLotInfo.ParkLotName;
                    try
                    {
                        //引导加入场内
                        carService.UpdateParkIndataFromPls(res.CarNo, ParkLotInfo.ParkLotNo, 
                            ParkLotInfo.ImgPath, ParkLotInfo.InDate);
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot().Warn(string.Format(
                            "在车位上的车辆[{0}]加入到场内时出现错误",
                            res.CarNo), ex);
                    }
                }

                //收费
                if (res.CommType == "2")
                {
                    //检测是否已实时收费

                    CalcParameter calcpara = new CalcParameter();
                    CalcBase cb = parkFactory.CreateCalculator();
                    calcpara.Credential = res.CarNo;
                    calcpara.CredentialType = 1;
                    calcpara.CalcEndTime = Convert.ToDateTime("1970-01-01 00:00:00");

                    //当刷卡移通道且距离上次实时收费时长还不到5分钟时使用最后一次实时收费的计费时间为计费终止时间
                    long succdiff = 0;
                    // Gets the seconds between charge time and post time for the newest non-free
                    // central charge posted in the last 300 seconds, or null when there is none.
                    var lastSuccTime = dbctx.GetSingle<object>
                            (@" select Top 1 DATEDIFF(SS,ChargeDateTime,postdatetime) as SpaceSS 
                                from Park_InChargeCenter 
                                where CardNo ='" + safeCarNo + @"' and PayType <>" + ((int)PayType.Free).ToString() + @"  
                                and PostDateTime>DATEADD(ss,-300, GETDATE())
                                order by PostDateTime desc ");
                    if (lastSuccTime != null)
                    {
                        succdiff = Convert.ToInt64(lastSuccTime);
                    }
                    // Values outside 0 to 300 are treated as 0, so the window in the next query
                    // stays between 300 and 600 seconds.
                    if (succdiff<0 || succdiff >300)
                    {
                        succdiff = 0;
                    }

                    // Finds the newest temporary charge with a positive Aeceivable that is not of
                    // the InstantCalc type, made within the last 300 plus succdiff seconds;
                    // succdiff 120 gives a 420-second window. When one is found, its time,
                    // formatted with SQL Server style 120, replaces the default end time, so the
                    // fee is computed up to that earlier charge.
                    var lastchargeo=dbctx.GetSingle<object>
                                (@"select top 1 convert(varchar(20),chargedatetime,120) as chargedatetime from Park_InChargeTemp 
                                where CardNo ='" + safeCarNo + @"' and chargedatetime < getdate() and DATEDIFF(SS,chargedatetime,GETDATE())<" + (succdiff + 300).ToString()
                                + @" and CalcType<> " + ((int)CalcType.InstantCalc).ToString()
                                + @" and Aeceivable>0 order by ChargeDateTime desc");
                    if (lastchargeo!=null)
                    {
                        calcpara.CalcEndTime = Convert.ToDateTime(lastchargeo);
                    }


                    // The charge is computed with PayType.Free, zero free minutes and amount, an
                    // empty workstation and the LormeToDisSer source as control address.
                    calcpara.PayType = PayType.Free;
                    calcpara.WSNo = string.Empty;
                    calcpara.FreeMinutes = "0";
                    calcpara.FreeAmount = "0";
                    calcpara.CtrlAddr = (int)SourceType.LormeToDisSer;


                    CalcResult r = cb.Calc(calcpara);
                    // Exempt is accepted outright. Other failures pass only with status Finish and
                    // at least one bill discount, and a rejected result clears ShakeFlag and logs
                    // the message without throwing.
                    if (r.Status != ALROREN.Park.Status.Exempt && (!r.Success && 
                        (r.Status != ALROREN.Park.Status.Finish
                        || r.BillDiscounts == null || r.BillDiscounts.Count <= 0)))
                    {
                        res.ShakeFlag = 0;
                        Logger.GetRoot().Error(res.CarNo + ": " + r.Message);
                    }
                    else
                    {
                        // ToJObject gets a null currency. Each field is copied only when its key
                        // exists, and numeric fields are converted from their string form, so a
                        // non-numeric value throws into the general catch.
                        var r1 = r.ToJObject(null);

                        if (r1["entertime"] != null) res.BeginTime = r1["entertime"].ToString();
                        if (r1["parktime"] != null) res.PayTime = Convert.ToInt32(r1["parktime"].ToString());
                        if (r1["dayChargeTime"] != null) res.DayTime =
                            Convert.ToInt32(r1["dayChargeTime"].ToString());
                        if (r1["nightChargeTime"] != null) res.NightTime =
                            Convert.ToInt32(r1["nightChargeTime"].ToString());
                        if (r1["dayCharge"] != null) res.DaySum = Convert.ToDecimal(r1["dayCharge"].ToString());
                        if (r1["nightCharge"] != null) res.NightSum = Convert.ToDecimal(r1["nightCharge"].ToString());
                    }

                }
            }
            catch (OutOfMemoryException ex)
            {
                //内存溢出严重错误，发送信号
                res.ShakeFlag = 0;
                Logger.GetRoot().Error("星河查询停车位置及费用时内存溢出，准备重启程序...", ex);
                // The callback is optional; when none is registered, the error is only logged and
                // the response goes back with ShakeFlag 0.
                if (ALROREN.Center.Comm.ConfigUtil.OutOfMemoryExceptionHandler != null)
                {
                    ALROREN.Center.Comm.ConfigUtil.OutOfMemoryExceptionHandler(this, null);
                }
                
            }
            catch (Exception ex)
            {
                res.ShakeFlag = 0;
                // When WorkMode is 1 and a callback is registered, any error also invokes it and
                // returns at once, skipping the regular error log; finally still disposes the
                // context.
                if (System.Configuration.ConfigurationManager.AppSettings["WorkMode"] == "1")
                {
                    if (ALROREN.Center.Comm.ConfigUtil.OutOfMemoryExceptionHandler != null)
                    {
                        Logger.GetRoot().Error("测试时，星河查询停车位置及费用时出现错误，准备重启程序", ex);
                        ALROREN.Center.Comm.ConfigUtil.OutOfMemoryExceptionHandler(this, null); 
                        return res;
                    }
                }

                Logger.GetRoot().Error("星河查询停车位置及费用时出现错误", ex);
            }
            finally
            {
                // The context is disposed on every path, including the early return from the
                // catch.
                if (dbctx != null)
                {
                    dbctx.Dispose();
                }
            }
            return res;
        }
    }
}
