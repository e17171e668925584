/*
 * Locks or unlocks a car by plate through the Park_LockCar table and answers in the Zaltavo packet
 * format. Handle copies smallarea_number, plate_number and lock_status from the request. It then
 * inserts a lock row for status 1 and closes active locks for status 2. It reports status 0 for
 * any other value or on a database error.
 */
using System;
using ALROREN.Service.Configurations;
using tordenia.os.Util;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using ALROREN.Park.Car;
using ALROREN.Park;
using System.Data.SqlClient;
using TordeNia.Common.Data;


namespace ALROREN.Service.Handlers.Customs
{
    public class ZaltavoLockCarHandler:HandlerBase
    {

        public ZaltavoLockCarHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ZaltavoReqBaseJsonPacket req2 = new ZaltavoReqBaseJsonPacket();
            req2.ParkNo = req.Data["smallarea_number"].ToString();
            req2.PlateNo = req.Data["plate_number"].ToString();

            JObject data = new JObject();
            // ToObject<int> runs outside the try block, so a missing or non-integer lock_status
            // throws out of Handle.
            data["lock_status"] = req.Data["lock_status"].ToObject<int>(); //锁定状态 1：锁车 2：解锁
            req2.Data = data;


            ZaltavoResBaseJsonPacket json = new ZaltavoResBaseJsonPacket();
            string message = "";
            json.Status = 0; //status 如果值为1，则code 2001；如果值为0，则code回复2009；

            try
            {
                if(req2.Data["lock_status"].ToString()=="1")
                {
                    // Each lock adds a new row with Status 1 and the database server's current
                    // time, without checking for an existing active lock.
                    new DbContext(Conn).Excute("insert into Park_LockCar(LicensePlate,LockDate,Status) values (@LicensePlate,GETDATE(),1)", new SqlParameter("@LicensePlate", req2.PlateNo));
                    json.Status = 1;
                    json.Msg = "锁车成功";
                }
                else if (req2.Data["lock_status"].ToString() == "2")
                {
                    // Unlock touches only rows still at Status 1, setting them to 2 with an unlock
                    // time; a plate with no active lock updates nothing and still reports success.
                    new DbContext(Conn).Excute("update Park_LockCar set Status=2,UnlockDate=GETDATE() where LicensePlate=@LicensePlate and Status=1", new SqlParameter("@LicensePlate", req2.PlateNo));
                    json.Status = 1;
                    json.Msg = "解锁成功";
                }
                else
                {
                    json.Status = 0;
                    json.Msg = "无法识别的状态 " +req2.Data["lock_status"].ToString();
                }

                
            }
            catch (Exception ex)
            {
                json.Status = 0;
                json.Msg = ex.Message;
            }
              

            return json;
        }

        
    }
}
