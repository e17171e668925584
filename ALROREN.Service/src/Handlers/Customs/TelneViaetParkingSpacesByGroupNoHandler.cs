/*
 * Returns the UseLot value of every area as a JSON array of Floor and Nums pairs. The values come
 * from one SQL query over Fun_GetParkCarNumber2(0) and the counter record table, run through a
 * DbContext on the handler's connection. The reply is a charge packet whose ShakeFlag and
 * ResultCode are 1 on success and 0 on failure.
 */
using ALROREN.Center.Comm.Packets;
using TordeNia.Common.Data;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 根据组编号查询组内车位余位的处理器
    /// </summary>
    public class TelneViaetParkingSpacesByGroupNoHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public TelneViaetParkingSpacesByGroupNoHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            //实例化返回对象
            LormeToPostReqJsonPacket reqjson = new LormeToPostReqJsonPacket();
            reqjson.Data = req.Data;
            LormeToChargeResJsonPacket res = new LormeToChargeResJsonPacket();
            res.Method = "getParkingSpacesByGroupNo";
            res.ShakeFlag = 1;
            // The packet starts in the success state. An empty result only clears ShakeFlag, while
            // an exception clears ShakeFlag and ResultCode and replaces the message.
            res.ResultCode = 1;
            res.ResultMessage = "查询每个楼层的余位成功";
            try
            {
                // Only A.AreaNo and A.UseLot are selected, so the joined counter sums do not reach
                // the reply. Each join adds up Park_CounterRecord per in or out area ID, leaving
                // out ID 0.
                string countsql = @"Select A.AreaNo,A.UseLot  from  Fun_GetParkCarNumber2(0) A Left Join(
                                     select InAreaID as AreaID,sum(LastIn) as LastIn from Park_CounterRecord
                                         where  InAreaID<>0 group by InAreaID
                                      ) B on A.AreaID=B.AreaId
                                    Left Join
                                   (
                                     select OutAreaID as AreaID,sum(LastOut) as LastIn     from Park_CounterRecord
                                     where OutAreaID<>0 group by OutAreaID
                                   ) C on A.AreaID=C.AreaId
                                    Left Join
                                   (
                                     select OutAreaID as AreaID,sum(LastIn) as LastOut     from Park_CounterRecord
                                     where  OutAreaID<>0 group by OutAreaID
                                   ) D on A.AreaID=D.AreaId
                                   Left Join
                                   (
                                     select InAreaID as AreaID,sum(LastOut) as LastOut     from Park_CounterRecord
                                    where  InAreaID<>0 group by InAreaID
                                   ) E on A.AreaID=E.AreaId ";

                DataTable dt = new DataTable();
                DbContext dbcontext = new DbContext(Conn);
                dt = dbcontext.QueryTable(countsql);
                // With no rows, Data is left unset and the message still reads as success, while
                // ShakeFlag becomes 0.
                if (dt.Rows.Count > 0)
                {
                    DataRow[] dr = dt.Select();    //可以类似dt.Select("id>10")之形式达到筛选效果  
                    if (dr.Count() > 0)
                    {
                        JArray jarr = new JArray();
                        foreach (DataRow row in dr)
                        {
                            JObject jo = new JObject();
                            jo["Floor"] = row["AreaNo"].ToString();
                            // UseLot goes through its string form into Convert.ToInt32, so a NULL
                            // or non-integer value throws and the whole reply becomes the failure
                            // message. A row with AreaNo B1 and UseLot 25 becomes
                            // {"Floor":"B1","Nums":25}.
                            jo["Nums"] = Convert.ToInt32(row["UseLot"].ToString());
                            jarr.Add(jo);//转换为json数据

                        }
                        res.Data = jarr;//json数组，转译为json对象的Data

                    }
                }
                else
                {
                    res.ShakeFlag = 0;
                }

            }
            catch (Exception)
            {
                res.ShakeFlag = 0;
                res.ResultCode = 0;
                res.ResultMessage = "查询每个楼层的余位失败";
            }

            return res;
        }

    }
}
