/*
 * Answers a park-status query as a JSON packet. Park name, address and coordinate come from the
 * "c" configuration section. Lot counts come from a database query whose argument, 1 or 0, depends
 * on whether Sys_InfoSet has MonthReserve set to '1'. Any exception turns the reply into a
 * code-500 failure.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSProxy;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using log4net;

using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;

using TordeNia.Common;
using TordeNia.Common.Data;
using ALROREN.Pub;
using ALROREN.Park;
using ALROREN.Center;
using System.Configuration;
using ALROREN.Center.Configurations;

namespace ALROREN.Service.Handlers.Customs
{
    public class EltaroGetParkInfoHandler : HandlerBase
    {
        public EltaroGetParkInfoHandler(ServiceItemElement config)
            : base(config)
        { }


        /// <summary>
        /// The packet starts as a success, and the catch block turns it into a failure, so the
        /// method returns a packet rather than throwing.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            var res = new ResJsonPacket() { Code = 200, Status = true  };

            try
            {

                var itemResult = new JObject();
                var con = new DbContext(Conn);
                // The incoming parkId is echoed back unchanged. The other values are not filtered
                // by it.
                itemResult["parkId"] = req.Data["parkId"];
                //获取停车场信息
                CenterSection config = ConfigurationManager.GetSection("c") as CenterSection;
                itemResult["parkname"] = config.Branch.Name;
                itemResult["address"] = config.Branch.ParkAddress;
                itemResult["coordinate"] = config.Branch.Coordinate;

                // If at least one matching row exists, the count query runs with argument 1;
                // otherwise it runs with 0.
                var sql = "select * from [dbo].[Sys_InfoSet]\twhere itemname='MonthReserve' and ItemValue='1'";

                var ar = con.Query(sql);
                if (ar.Count() > 0)
                {
                    sql = string.Format(SQL_TEMPLATE_QUERY, 1);

                    var result = con.Query(sql);
                    var item = result.FirstOrDefault();


                    itemResult["total_lot"] = item.Total;
                    // Left_lot is filled from UseLotNow, which the template computes as the sum of
                    // UseLot minus ReviseNumber.
                    itemResult["Left_lot"] = item.UseLotNow;
                    itemResult["in_fixcars"] = item.ReservUse;
                    // The sums are added together; for example, MonthNumber 40 and ReservUse 5
                    // give 45.
                    itemResult["Total_monthusrs"] = item.MonthNumber + item.ReservUse;
                    itemResult["in_tempcars"] = item.TempNumber;

                }
                else
                {
                    sql = string.Format(SQL_TEMPLATE_QUERY, 0);

                    var result = con.Query(sql);
                    var item = result.FirstOrDefault();


                    itemResult["total_lot"] = item.Total;
                    itemResult["Left_lot"] = item.UseLotNow;
                    itemResult["in_fixcars"] = item.ReservUse;
                    itemResult["Total_monthusrs"] = item.MonthNumber + item.ReservUse;
                    itemResult["in_tempcars"] = item.TempNumber;
                }

                res.Data = itemResult;

                res.Message = "查询成功";

            }
            catch (Exception ex)
            {
                // On failure, Data is left unset and the message carries the exception text.
                res.Code = 500;
                res.Status = false;
                res.Message = "查询失败，失败原因：" + ex.Message; 
            }

            return res;
        }

        /// <summary>
        /// {0} receives 0 or 1. Each column is summed over every row the function returns,
        /// producing one aggregate row.
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY = @"Select sum(Total) as Total,sum(Reserve) as Reserve,sum(MonthNumber) as MonthNumber,
	                sum(TempNumber) as TempNumber,sum(MonthReserved) as MonthReserved,sum(UseLot) as UseLot,sum(used) as used,sum(ReservUse) as ReservUse,
	                sum(ReviseNumber) as ReviseNumber, sum(ReviseNumber) as ParkCountNumber,
                    sum(UseLot -  ReviseNumber) as UseLotNow
              from  Fun_GetParkCarNumber({0}) A ";
    }
}
