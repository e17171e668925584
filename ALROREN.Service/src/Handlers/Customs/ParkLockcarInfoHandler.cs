/*
 * Reports whether a licence plate has an active lock, meaning a `Park_LockCar` row with
 * `Status=1`. When such rows exist it returns `lockStatus` "1" and the first row's `LockDate`;
 * otherwise it returns "0" with an empty date. Any exception becomes a 500 carrying the raw
 * exception message.
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using TordeNia.Common.Data;
using ALROREN.Center.Configurations;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 锁车信息查询 (提供给无主板的室外机轮询用)
    /// </summary>
    public class ParkLockcarInfoHandler : HandlerBase
    {
        public ParkLockcarInfoHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ALROREN.Center.Comm.Packets.ResJsonPacket();
            // `Data` is created before the query so both result branches can write keys into it
            // directly.
            res.Data = new JObject();
            res.Code = 200;
            res.Status = true;

            try
            {
               // Quotes in the plate are doubled so the value cannot end the SQL string literal
               // early.
               string query = "Select LockDate from Park_LockCar where LicensePlate='" + req.Data["credential"].ToString().Replace("'", "''") + "' and Status=1";
               

               TordeNia.Common.Data.DbContext context = new DbContext(Conn);

               var queryvalue = context.Query(query);
               // Both a null result and an empty result mean the plate is not locked.
               if (queryvalue == null || queryvalue.Count() == 0)
               {
                   res.Data["lockStatus"] = "0";
                   res.Data["lockDateTime"] = "";
               }
               else
               {
                   // If several active locks exist, only the first row returned is reported.
                   dynamic lockvalue = queryvalue.FirstOrDefault();
                   res.Data["lockStatus"] = "1";
                   // `LockDate` is read dynamically from the row and formatted with seconds before
                   // being stored as a JSON string.
                   res.Data["lockDateTime"] = (JToken)lockvalue.LockDate.ToString("yyyy-MM-dd HH:mm:ss");
               }
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }

            return res;
        }
    }
}
