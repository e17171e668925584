/*
 * Reports a car's lock state by license plate. A missing plate throws. A car not currently in the
 * park gets lockStatus "3". Otherwise the newest Park_LockCar row by LockDate decides the result:
 * "1" locked, "2" unlocked after a lock, and "0" when there is no row or any other status. Errors
 * in the query or reading steps become Code 500 with Status false instead of being thrown.
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkLockCarStatusGetHandler : HandlerBase
    {
        public ParkLockCarStatusGetHandler(Configurations.ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket jp = new ResJsonPacket();
            jp.Data = new JObject();
            jp.Code = 200;
            jp.Status = true;

            string licensePlate = null;

            //拼装sql
            if (req.Data["licensePlate"] == null || req.Data["licensePlate"].ToString() == "")
            {
                // This throws instead of returning Code 500, because it happens before the try
                // block.
                throw new Exception("车牌号为空");
            }
            licensePlate = req.Data["licensePlate"].ToString();
            jp.Data["licensePlate"] = licensePlate;
            ALROREN.Park.ParkFactory park = new ALROREN.Park.ParkFactory();
            var cs = park.GetService<ALROREN.Park.Car.ICarService>();
            var curIn = cs.GetCurrCarInByLicensePlate(licensePlate);

            //先查询车辆是否在场，不在场直接返回
            if (curIn == null)
            {
                jp.Data["lockStatus"] = "3";
                jp.Message = "车不在场内";
                return jp;
            }

            //在场内继续查询
            try
            {
                // Single quotes are doubled so the plate stays inside one SQL string literal, so
                // O'X becomes O''X.
                string sql = string.Format("Select top 1 LicensePlate,LockDate,ConfirmDate,UnlockDate,Status from Park_LockCar where LicensePlate='{0}' order by LockDate desc", licensePlate.Replace("'", "''"));
                var dc = new TordeNia.Common.Data.DbContext(Conn);
                var rows = dc.Query(sql);
                // A car with no lock record at all is reported as not locked.
                if (rows == null || rows.Count() == 0)
                {
                    //未锁定
                    jp.Data["lockStatus"] = "0";
                    jp.Message = "未锁定";
                    return jp;
                }
                dynamic car = rows.FirstOrDefault();
                //已确认取确认时间，否则取锁定时间
                DateTime lockDate = car.ConfirmDate != null ? car.ConfirmDate : car.LockDate;
                if (car.Status == 1)//锁定成功
                {
                    jp.Data["lockDate"] = lockDate.ToString("yyyy-MM-dd HH:mm:ss");
                    jp.Data["lockStatus"] = "1";
                }
                else if (car.Status == 2)//解锁
                {
                    jp.Data["lockDate"] = lockDate.ToString("yyyy-MM-dd HH:mm:ss");
                    // Only status 2 reports an unlock time, and it is formatted the same way as
                    // the lock time.
                    jp.Data["unlockDate"] = car.UnlockDate.ToString("yyyy-MM-dd HH:mm:ss");
                    jp.Data["lockStatus"] = "2";
                }
                else
                {
                    // Any status other than 1 or 2, for example 0, is reported as unlocked, with
                    // no dates.
                    jp.Data["lockStatus"] = "0";
                    jp.Message = "未锁定";
                }
                return jp;
            }
            catch (Exception ex)
            {
                // Code 500 and Status false replace the 200 and true set at the start, so the
                // caller can see the failure.
                jp.Code = 500;
                jp.Status = false;
                jp.Message = ex.Message;
                return jp;
            }
        }
    }
}
