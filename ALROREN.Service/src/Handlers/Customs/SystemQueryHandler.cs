/*
 * Reads a SQL string from the request's data.sql field, runs it as a query on a DbContext opened
 * with Conn, and passes the rows and the request's QueryFormat to the inherited HandleCore.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using System.Collections.Generic;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// sql语句执行查询处理器
    /// </summary>
    public class SystemQueryHandler : DefaultHandler
    {
        public SystemQueryHandler(ServiceItemElement config) : base(config) { }

        public override JsonPacket Handle(JsonPacket req)
        {
            var jreq = req as ReqJsonPacketBase;
            // A non-ReqJsonPacketBase request, or a missing or empty data.sql, returns a 500
            // failure before any database access.
            if (jreq == null || jreq.Data == null || jreq.Data["data"] == null || jreq.Data["data"]["sql"] == null || jreq.Data["data"]["sql"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "sql参数为空");
            }

            // Declared outside the using block so the result can reach HandleCore after the
            // context is disposed.
            IEnumerable<object> ds;
            using (var ctx = new DbContext(Conn))
            {
                ds = ctx.Query(jreq.Data["data"]["sql"].ToString());
            }
            return HandleCore(ds, jreq.QueryFormat);
        }
    }
}
