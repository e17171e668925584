/*
 * Checks a temporary vehicle's charge after a given time. The licence plate, time and optional
 * payment type go into a CheckParameter, which is passed to the calculator that ParkFactory
 * creates, and the result is returned as JSON. When the result reports Exist, the FreeLeaveMinute
 * system setting is added to the response. Validation errors return a 500 packet directly, while
 * errors during the check are caught and turned into a 500 packet carrying the exception message.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Configurations;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 临时车收费
    /// </summary>
    public class ParkChargeExistHandler : HandlerBase
    {
        /// <summary>
        /// 管理基础信息业务处理类
        /// </summary>
        /// <param name="config"></param>
        public ParkChargeExistHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 重写业务处理方法
        /// </summary>
        /// <param name="req">请求JSON数据包</param>
        /// <returns>响应JSON数据包</returns>
		public override JsonPacket Handle(JsonPacket req)
        {
            CheckParameter p = new CheckParameter();
            ALROREN.Center.Comm.Packets.ResJsonPacket ret = new ALROREN.Center.Comm.Packets.ResJsonPacket();

            // Missing input returns a failure packet instead of throwing, so callers get a
            // ResJsonPacket either way.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            if (req.Data["licensePlate"] == null || req.Data["licensePlate"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "车牌号为空");
            }
            p.LicensePlate = req.Data["licensePlate"].ToString();

            if (req.Data["afterTime"] == null || req.Data["afterTime"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "指定时间为空");
            }
            DateTime afterTime;
            // Only the exact pattern year-month-day hour:minute:second is accepted, with two-digit
            // fields and a 24-hour clock. A value without seconds or with a T separator is
            // rejected.
            if (!DateTime.TryParseExact(req.Data["afterTime"].ToString(), "yyyy-MM-dd HH:mm:ss", new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out afterTime))
            {
                return new ResJsonPacket(false, 500, "非法的指定时间格式");
            }
            p.AfterTime = afterTime;

            // payType is optional; when it is absent or empty, p.PayType keeps its default.
            if (req.Data["payType"] != null && req.Data["payType"].ToString() != "")
            {
                p.PayType = req.Data["payType"].ToString();
            }

            try
            {
                ParkFactory parkSvcFactory = new ParkFactory();
                CalcBase calcService = parkSvcFactory.CreateCalculator();
                CheckResult result = calcService.Check(p);
                if (result.Success)
                {
                    ret.Data = result.ToJObject();
                    // This lookup has its own try so that a failure only logs a warning. The
                    // successful check result is still returned, just without freeLeaveMinutes.
                    try
                    {
                        if (result.Exist)
                        {
                            PubFactory pubFactory = new PubFactory();
                            ISysInfoSetService sysInfoService = pubFactory.GetService<ISysInfoSetService>();
                            ret.Data["freeLeaveMinutes"] = sysInfoService.GetItemValue("Parking", "FreeLeaveMinute");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.GetRoot().Warn("获取最迟离场时间时出现错误。", ex);
                    }

                    ret.Code = 200;
                    ret.Status = true;
                }
                else
                {
                    ret.Code = 500;
                    ret.Status = false;
                    // When Success is false, the calculator's own message is passed through to the
                    // caller.
                    ret.Message = result.Message;
                }
            }
            catch (Exception ex)
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            return ret;
        }
    }
}
