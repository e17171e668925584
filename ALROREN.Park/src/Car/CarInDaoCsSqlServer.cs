/*
 * Counts vehicle traffic for a time window for this deployment, overriding the base SQL Server
 * data access class. GetTraffic runs one query with three subqueries: entries in Park_InData,
 * exits by leave time in the in/out view, and in/out records by entry time. It then folds these
 * into a TrafficModel.
 */
using System;
using System.Linq;
using TordeNia.Common.Data;
using ALROREN.AB.Recharge.Cards;
using System.Data;
using tordenia.os.Util;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 国美车辆数据访问SQLSERVER
    /// </summary>
    public class CarInDaoCsSqlServer: CarInDaoSqlServer
    {
        public CarInDaoCsSqlServer(DbContext db) : base(db) { }

        /// <summary>
        /// 按时间段统计出场/入场量(包括入出场量)
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        public override TrafficModel GetTraffic(DateTime startTime, DateTime endTime)
        {
            TrafficModel model = new TrafficModel();
            model.StartTime = startTime;
            model.EndTime = endTime;

            // Both bounds are inclusive (>= and <=), so a record stamped exactly at endTime is
            // counted, and both times go through DateUtil.Format before they are placed in the
            // text.
            var sql = string.Format(@"select
                (select Count(CardinId) from Park_InData
		                    where InDateTime>='{0}'
			                and InDateTime<='{1}'
                ) as InNum
                ,(select Count(CardinOutId) from vw_Park_InOutData
		                    where LeaveDateTime>='{0}'
			                and LeaveDateTime<='{1}'
                ) as OutNum
                ,(select Count(CardinOutId) from vw_Park_InOutData
		                    where InDateTime>='{0}'
			                and InDateTime<='{1}'
                ) as InOutNum"
                , DateUtil.Format(startTime)
                , DateUtil.Format(endTime)
                );

            DataTable dt = Db.QueryTable(sql);
            // With no rows, the model is returned with only StartTime and EndTime set and the
            // counts left at their defaults.
            if (dt != null && dt.Rows.Count > 0)
            {
                if (!DBNull.Value.Equals(dt.Rows[0]["OutNum"]))
                {
                    model.OutNum = Convert.ToInt32(dt.Rows[0]["OutNum"]);
                }
                // A DBNull InNum skips this whole assignment, so InOutNum is then ignored even if
                // it has a value; a DBNull InOutNum alone adds zero.
                if (!DBNull.Value.Equals(dt.Rows[0]["InNum"]))
                {
                    // InNum adds the departed vehicles that entered in the period, so it counts all entries in the period;
                    // example: 40 still inside and 25 entered and departed gives 65.
                    model.InNum = Convert.ToInt32(dt.Rows[0]["InNum"])
                        + (DBNull.Value.Equals(dt.Rows[0]["InOutNum"]) ? 0 : Convert.ToInt32(dt.Rows[0]["InOutNum"]));
                }
            }
            return model;
        }
    }
}
