/*
 * Reads and updates LCD workstation status rows in Park_LcdStatusInfo, using SQL text built by
 * string formatting and run through the shared DbContext. GetCheckTimeoutWorkStations selects
 * stale rows and maps each one with ProcessResultSet. UpdateWorkStationStatus marks a single row
 * offline by its two timestamps, and FixWorkStationStatus resets long-running repair entries.
 * Dates are embedded as text, so their formats must match what the SQL compares against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using TordeNia.Common.Data;

namespace ALROREN.Park.LCD
{
    /// <summary>
    /// LCD工作站管理数据访问
    /// </summary>
    public class LCDStationDaoSqlServer : LCDStationDao
    {
        #region SQL定义语句
        /// <summary>
        /// GetCheckTimeoutWorkStations appends its WHERE clause to this column list.
        /// </summary>
        private const string SQL_GET =
                       "\r\n             SELECT AutoID,ControllerNo,OperTime,DevType,ComNo,Event,EventResult,CreateDateTime" +
                       "\r\n               FROM Park_LcdStatusInfo";
        #endregion        

        private DbContext _db;

        protected DbContext Db
        {
            get { return _db; }
        }   

        public LCDStationDaoSqlServer(DbContext db) 
        {
             _db = db;
        }

        /// <summary>
        /// 将结果行映射到业务对象
        /// </summary>
        /// <param name="row">结果行</param>
        public LCDStationModel ProcessResultSet(DataRow row)
        {
            // AutoID and OperTime are converted without a null check, so those columns must hold
            // values. The remaining columns are copied only when not DBNull and are otherwise left
            // unset on the model.
            LCDStationModel model = new LCDStationModel();
            model.AutoID = Convert.ToInt32(row["AutoID"]);
            model.ControllerNo = Convert.ToString(row["ControllerNo"]);
            model.OperTime = Convert.ToDateTime(row["OperTime"]);
            
            if (System.DBNull.Value != row["DevType"])
            {
                model.DevType = Convert.ToInt16(row["DevType"]);
            }
            if (System.DBNull.Value != row["ComNo"])
            {
                model.ComNo = Convert.ToString(row["ComNo"]);
            }
            if (System.DBNull.Value != row["Event"])
            {
                model.Event = Convert.ToInt16(row["Event"]);
            }
            if (System.DBNull.Value != row["EventResult"])
            {
                model.EventResult = Convert.ToInt16(row["EventResult"]);
            }
            if (System.DBNull.Value != row["CreateDateTime"])
            {
                model.CreateDateTime = Convert.ToDateTime(row["CreateDateTime"]);
            }
            return model;
        }

        /// <summary>
        /// 查询超时应该关闭的工作站状态
        /// </summary>
        /// <param name="expireDate">查询截止日期</param>
        /// <returns>返回结果为工作站状态记录列表</returns>
        public List<LCDStationModel> GetCheckTimeoutWorkStations(DateTime expireDate) 
        {
            // A row qualifies when EventResult is 1, 3, 4 or 5, CurrentState is null or non-zero,
            // and OperTime is earlier than expireDate. Style 120 renders OperTime as 'yyyy-mm-dd
            // hh:mi:ss', the same shape as the formatted expireDate, so the text comparison
            // follows time order: ...09:59:59 sorts before ...10:00:00.
            string strSql = string.Format("{0} where " +
                                            "(EventResult = 1 or EventResult = 3 or " +
                                            "EventResult = 4 or EventResult = 5) " +
                                            "and isnull(CurrentState,1) <> 0 "+
                                            "and CONVERT(varchar,OperTime,120)<'{1}';",
                                            SQL_GET,
                                            expireDate.ToString("yyyy-MM-dd HH:mm:ss"));

            DataTable dt = Db.QueryTable(strSql);
            List<LCDStationModel> modelList = new List<LCDStationModel>();
            // Returns an empty list, not null, when the query yields no table or no rows.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    modelList.Add(ProcessResultSet(dr));
                }
            }
            return modelList;
        }

        /// <summary>
        /// 更新工作站状态至离线状态
        /// </summary>
        /// <param name="operTime">状态操作时间</param>
        /// <param name="creaDateTime">状态新建时间</param>
        /// <returns>修改影响的行数</returns>
        public int UpdateWorkStationStatus(DateTime operTime, DateTime creaDateTime) 
        {
            // Both timestamps keep milliseconds so the equality match hits the exact row; without
            // them, rows whose stored times carry a fraction of a second would not match.
            string strOperTime=operTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
            string strCreaDateTime=creaDateTime.ToString("yyyy-MM-dd HH:mm:ss:fff");
            string strSql = string.Format("UPDATE Park_LcdStatusInfo "+
                "SET CurrentState = 0 where OperTime = '{0}' and CreateDateTime = '{1}'", 
                strOperTime, strCreaDateTime);
           // Returns the affected row count, which is 0 when no row has both times.
           return Db.Excute(strSql); 
        }

        /// <summary>
        /// 修改超时的维修中工作站状态
        /// </summary>        
        /// <returns>修改影响的行数</returns>
        public int FixWorkStationStatus(int validTime)
        {
            // Only entries with Event 2 and EventResult 1 whose OperTime is older than validTime
            // minutes get EventResult 0; Event is written back unchanged as 2.
            string strSql = 
                    "UPDATE Park_LcdStatusInfo SET Event=2,EventResult={0} "+
                                         "where Event = 2 and EventResult ={1} "+
                                         "and CONVERT(varchar,OperTime,120)<'{2}';";
            // e.g. validTime 30 at 10:00:00 sets the cutoff to 09:30:00.
            string strSql2 = string.Format(strSql, 0, 1, 
                DateTime.Now.AddMinutes(-validTime).ToString("yyyy-MM-dd HH:mm:ss"));                         
            return Db.Excute(strSql2);
        }
    }
}
