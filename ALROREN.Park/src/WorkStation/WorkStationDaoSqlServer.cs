/*
 * Reads workstation rows from the Park_WorkStation table through the DbContext given at
 * construction, and turns them into WorkStationModel objects. Every query starts from the column
 * list in SQL_GET. Each single-record lookup adds a WHERE on one key and maps only the first row,
 * or returns null. The list lookup adds the clause built by GetWhere and maps every row.
 * ProcessResultSet is the one row mapper behind all of them, so any column it reads by name must
 * stay in SQL_GET, or the DataRow indexer throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordeNia.Common.Data;
using tordenia.os.Util;
using System.Data;
using System.Data.Common;
using TordeNia.Common;

namespace ALROREN.Park.WorkStation
{
    /// <summary>
    /// SQL Server实现
    /// </summary>
    public class WorkStationDaoSqlServer : WorkStationDao
    {
        #region 常量和变量

        /// <summary>
        /// 查询工作站的SQL
        /// </summary>
        private const string SQL_GET = @"
            SELECT WorkStationNo,PCNo,DeviceID,WorkStationType,KioskNo,WSWorkMode,RecogniseSever,PayTerm
                  ,CentralAddr,HasGPS,GPSCOM,StartUI,AutoRecognise,RecogniseMode,MajorRServer,MinorRServer,RecogniseCount,MCEntranceCompare
                  ,MCExitCompare,VideoReserveDay,LoginName,LoginPassword,MappedDirectory,FileServer,PhotoNetSave,PhotoPCIP,Status,StartDate,Remark
                  ,COperID,CDateTime,LMOperID,LMDateTime,FullName
              FROM Park_WorkStation
        ";

        #endregion


        #region 属性和字段

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        protected DbContext Db
        {
            // The same context instance serves every query this object runs.
            get { return _db; }
        }


        #endregion

        #region 构造器

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        public WorkStationDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        #endregion

        #region 工作站数据库操作

        /// <summary>
        /// 构造数据模型
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>对象</returns>
        public WorkStationModel ProcessResultSet(DataRow row)
        {
            // Columns checked against DBNull keep the model's default value when they are null.
            // String columns go straight to Convert.ToString, which turns DBNull into an empty
            // string.
            WorkStationModel result = new WorkStationModel();
            result.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            result.PCNo = Convert.ToString(row["PCNo"]);
            if (DBNull.Value != row["DeviceID"])
            {
                result.DeviceID = Convert.ToInt32(row["DeviceID"]);
            }

            result.FullName = Convert.ToString(row["FullName"]);
            if (DBNull.Value != row["WorkStationType"])
            {
                result.WorkStationType = Convert.ToInt32(row["WorkStationType"]);
            }

            result.KioskNo = Convert.ToString(row["KioskNo"]);
            if (DBNull.Value != row["WSWorkMode"])
            {
                result.WSWorkMode = Convert.ToInt32(row["WSWorkMode"]);
            }

            if (DBNull.Value != row["RecogniseSever"])
            {
                // RecogniseSever is read as a boolean, so a bit column maps 1 to true and 0 to
                // false.
                result.RecogniseSever = Convert.ToBoolean(row["RecogniseSever"]);
            }

            if (DBNull.Value != row["PayTerm"])
            {
                result.PayTerm = Convert.ToInt32(row["PayTerm"]);
            }

            result.MappedDirectory = Convert.ToString(row["MappedDirectory"]);
            result.FileServer = Convert.ToString(row["FileServer"]);
            if (DBNull.Value != row["Status"])
            {
                result.Status = Convert.ToInt32(row["Status"]);
            }

            if (DBNull.Value != row["StartDate"])
            {
                result.StartDate = Convert.ToDateTime(row["StartDate"]);
            }

            result.Remark = Convert.ToString(row["Remark"]);
            // The audit columns map onto differently named properties: COperID and CDateTime
            // become CreateOperID and CreateDate, and LMOperID and LMDateTime become UpdateOperID
            // and UpdateDate.
            if (DBNull.Value != row["COperID"])
            {
                result.CreateOperID = Convert.ToInt32(row["COperID"]);
            }

            if (DBNull.Value != row["CDateTime"])
            {
                result.CreateDate = Convert.ToDateTime(row["CDateTime"]);
            }

            if (DBNull.Value != row["LMOperID"])
            {
                result.UpdateOperID = Convert.ToInt32(row["LMOperID"]);
            }

            if (DBNull.Value != row["LMDateTime"])
            {
                result.UpdateDate = Convert.ToDateTime(row["LMDateTime"]);
            }

            return result;
        }

        /// <summary>
        /// 获取工作站数据模型
        /// </summary>
        /// <param name="workStationNo">工作站编编号</param>
        /// <returns>工作站数据模型</returns>
        public WorkStationModel GetWorkStation(string workStationNo)
        {
            // The workstation number passes through SqlUtil.GetValue4SqlServer and is then placed
            // inside single quotes in the WHERE text.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE WorkStationNo = '{1}'",
               SQL_GET, SqlUtil.GetValue4SqlServer(workStationNo)));

            WorkStationModel result = null;
            // A null table or zero rows gives null to the caller. If several rows share the key,
            // only the first returned row is mapped.
            if (dt != null && dt.Rows.Count > 0)
            {
                result = ProcessResultSet(dt.Rows[0]);
            }

            return result;
        }

        /// <summary>
        /// 通过PCNo，获取工作站数据模型
        /// </summary>
        /// <param name="pcNo">PCNo</param>
        /// <returns>工作站数据模型</returns>
        public WorkStationModel GetWorkStationByPCNo(string pcNo)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE PCNo = '{1}'",
               SQL_GET, SqlUtil.GetValue4SqlServer(pcNo)));

            WorkStationModel result = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                result = ProcessResultSet(dt.Rows[0]);
            }

            return result;

        }

        /// <summary>
        /// 通过设备ID，获取工作站数据模型
        /// </summary>
        /// <param name="deviceID">设备ID</param>
        /// <returns>工作站数据模型</returns>
        public WorkStationModel GetWorkStationByDeviceID(int deviceID)
        {
            // The device ID is an int, so it is written into the SQL unquoted.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE DeviceID = {1}",
               SQL_GET, deviceID));

            WorkStationModel result = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                result = ProcessResultSet(dt.Rows[0]);
            }

            return result;
        }

        /// <summary>
        /// 获取工作站数据模型列表
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>工作站数据模型列表</returns>
        public List<WorkStationModel> GetWorkStationList(WorkStationConditionModel condition)
        {
            // When the condition is null, GetWhere returns an empty string, so this query returns
            // every workstation.
            DataTable dt = Db.QueryTable(SQL_GET + GetWhere(condition));

            // The list is never null. Callers get an empty list when nothing matches.
            List<WorkStationModel> result = new List<WorkStationModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                result.AddRange(dt.Rows.Cast<DataRow>().Select(row => ProcessResultSet(row)));
            }

            return result;
        }

        /// <summary>
        /// 构造where条件
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>where条件</returns>
        private string GetWhere(WorkStationConditionModel condition)
        {
            if (condition == null)
            {
                return string.Empty;
            }

            // The always-true "1=1" lets each filter below start with AND. If a non-null condition
            // has no field set, no filter is added and all rows come back.
            string where = " WHERE 1=1";

            // String filters apply only when the value is non-empty and match exactly. Null and ""
            // both mean no filter on that field.
            if (!string.IsNullOrEmpty(condition.WorkStationNo))
            {
                where += string.Format(" AND WorkStationNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.WorkStationNo));
            }

            if (!string.IsNullOrEmpty(condition.PCNo))
            {
                where += string.Format(" AND PCNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.PCNo));
            }

            // Numeric filters apply only when the value is greater than zero, so zero or a
            // negative number means no filter. For example, DeviceID = 5 appends " AND DeviceID =
            // 5".
            if (condition.DeviceID > 0)
            {
                where += string.Format(" AND DeviceID = {0}", condition.DeviceID);
            }

            // FullName is a contains-match, unlike the other string fields. For example, "East"
            // appends " AND FullName like '%East%'".
            if (!string.IsNullOrEmpty(condition.FullName))
            {
                where += string.Format(" AND FullName like '%{0}%'", SqlUtil.GetValue4SqlServer(condition.FullName));
            }

            if (condition.WorkStationType > 0)
            {
                where += string.Format(" AND WorkStationType = {0}", condition.WorkStationType);
            }

            if (!string.IsNullOrEmpty(condition.KioskNo))
            {
                where += string.Format(" AND KioskNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.KioskNo));
            }

            if (condition.WSWorkMode > 0)
            {
                where += string.Format(" AND WSWorkMode = {0}", condition.WSWorkMode);
            }

            // RecogniseSever is nullable and has three states: true filters on 1, false filters on
            // 0, and null adds nothing.
            if (condition.RecogniseSever.HasValue)
            {
                where += string.Format(" AND RecogniseSever = {0}", condition.RecogniseSever.Value ? 1 : 0);
            }

            if (condition.PayTerm > 0)
            {
                where += string.Format(" AND PayTerm  = {0}", condition.PayTerm);
            }

            if (condition.Status > 0)
            {
                where += string.Format(" AND Status = {0}", condition.Status);
            }

            // StartDate is converted with style 120, which gives yyyy-mm-dd hh:mi:ss, and is
            // compared as text. The range therefore holds only if DateUtil.Format produces strings
            // that sort the same way. Both bounds are inclusive, and a bound that DateUtil.IsEmpty
            // treats as empty is skipped.
            if (!DateUtil.IsEmpty(condition.StartDateStart))
            {
                where += string.Format(" AND CONVERT(varchar,StartDate,120) >= '{0}'", DateUtil.Format(condition.StartDateStart));
            }

            if (!DateUtil.IsEmpty(condition.StartDateEnd))
            {
                where += string.Format(" AND CONVERT(varchar,StartDate,120) <= '{0}'", DateUtil.Format(condition.StartDateEnd));
            }

            // Filters are joined with AND in a fixed order, so setting several fields narrows the
            // result to rows that meet all of them.
            return where;
        }

        #endregion
    }
}
