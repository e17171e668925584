/*
 * Reverses a payment identified by "glideNo" when "commType" is "6". It finds the bill serial in
 * one of two charge tables, records an abnormal-data entry with the order, plate and amount, and
 * deletes that table's rows for the serial. ShakeFlag in the "reversePay" response is 0 when no
 * row matches or any step throws, and stays 1 otherwise, including when commType is not "6".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Service;
using ALROREN.Service.Configurations;
using ALROREN.Service.Handlers;
using log4net;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 金银支付冲正
    /// </summary>
    public class LormeToReversePayHandler : HandlerBase
    {
        public LormeToReversePayHandler(ServiceItemElement config)
            :base(config)
        {

        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ALROREN.Center.Comm.Packets.LormeToPostReqJsonPacket pk = new ALROREN.Center.Comm.Packets.LormeToPostReqJsonPacket();
            pk.Data = req.Data;
            ALROREN.Center.Comm.Packets.LormeToChargeResJsonPacket res = new ALROREN.Center.Comm.Packets.LormeToChargeResJsonPacket();
            res.Method = "reversePay";
            res.ShakeFlag = 1;
            try
            {
                if (pk.Data["commType"].ToString() == "6")
                {
                    // Doubling single quotes keeps the serial inside the SQL string literals that
                    // are built below.
                    var glideNo = pk.Data["glideNo"].ToString().Replace("'", "''");
                    // Each branch of the UNION ALL tags its rows with InTab 1 or 2, so the later
                    // delete can target the table the row came from.
                    var sqlTest = "select 1 as InTab,CardId,BillSN,AutoId,Aeceivable from park_inchargecenter where BillSN='" + glideNo + "' Union all select 2 as InTab,CardId,BillSN,AutoId,Aeceivable from park_inOutchargecenter where BillSN='" + glideNo + "'";
                    var testRet = default(IEnumerable<dynamic>);
                    using (DbContext dc = new DbContext(Conn))
                    {
                        testRet = dc.Query(sqlTest);
                        if (testRet.Count() > 0)
                        {
                            // Only the first returned row supplies the plate, the amount and the
                            // table choice, while the delete removes every row with that serial in
                            // the chosen table.
                            var c = testRet.First();
                            // The insert and the delete are joined into one batch and sent in a
                            // single Excute call.
                            sqlTest = " Insert into Park_AbnormalData(WorkStationNo, ControlAddr,OccurDateTime, AbnormalType,OperID, Photo, Photo2, Remark, ControllerNo, OperName)Values('',0,GetDate(),99,0,'','','接口进行了冲正操作,订单:" + glideNo + ",车牌:" + Convert.ToString(c.CardId).Replace("'", "''") + ",金额:" + Convert.ToString(c.Aeceivable) + "','','')";
                            if (c.InTab == 1)
                            {
                                sqlTest += " delete from park_inchargecenter where BillSN='" + glideNo + "'";
                            }
                            else
                            {
                                sqlTest += " delete from park_inOutchargecenter where BillSN='" + glideNo + "'";
                            }
                            dc.Excute(sqlTest);
                        }
                        else
                        {
                            res.ShakeFlag = 0;
                        }
                    };
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing "commType" or "glideNo" key or a database error,
                // is reported through ShakeFlag 0 rather than thrown to the caller.
                res.ShakeFlag = 0;
            }
            return res;
        }
    }
}
