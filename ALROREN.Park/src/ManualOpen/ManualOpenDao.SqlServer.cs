/*
 * Reads manual opening records from Park_ManualOpen and marks their upload status.
 * GetManualOpenList and GetManualOpenListByTimeInterval both start from one SELECT template joined
 * to the controller, operator and workstation tables. Each adds a WHERE clause, runs the query
 * through the injected DbContext and maps every DataRow with ConvertToManualOpenModel; a null or
 * empty result yields an empty list. GetWhere turns a condition object into AND clauses.
 * UpdateManualOpenUploadStatus sets UploadStatus for one row by AutoID.
 */
using TordeNia.Common.Data;
using tordenia.os.Util;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALROREN.Park.ManualOpen
{
    public class ManualOpenDaoSqlServer : ManualOpenDao
    {
        /// <summary>
        /// The INNER JOIN drops records whose ControllerNo has no Park_Controller row, while a
        /// missing operator or workstation row only leaves those columns null. The {0} slot is left
        /// for an optional TOP clause.
        /// </summary>
        private const string SQL_GET = @"
            select {0}
                c.DeviceId
                ,c.FullName DeviceName 
                ,a.AutoID
                ,a.WorkStationNo
                ,c.Address ControlAddr
                ,a.OccurDateTime
                ,a.NearLicensePlate LicensePlate
                ,a.OperType
                ,(case when a.OperType=1 then '遥控器开闸' when a.OperType=2 then '界面点击开闸' when a.OperType=3 then '手工直接删除' else '' end) OperTypeName
                ,d.OperID
                ,a.Photo --手动开闸图片
                ,a.Remark
                ,a.OperName
                ,a.NearPhoto_Out as Photo_Out   --出场图片
                ,a.ControllerNo
                ,isnull(c.FullName,c.ControllerNO) as ControllerName
                ,c.InOutFlag
                ,e.FullName as WorkStationName
            from Park_ManualOpen a
            INNER JOIN Park_Controller c ON a.ControllerNo = c.ControllerNo
            LEFT JOIN Pub_Operator d ON a.OperName = d.OperName
            LEFT JOIN Park_WorkStation e ON c.WorkStationNo = e.WorkStationNo";

        private DbContext _db;
        protected DbContext Db { get { return this._db; } }

        public ManualOpenDaoSqlServer(DbContext db)
        {
            this._db = db;
        }

        public ManualOpenModel ConvertToManualOpenModel(DataRow row)
        {
            var p = new ManualOpenModel();

            // Each nullable column is copied only when present, leaving the model's default
            // otherwise.
            if (DBNull.Value != row["DeviceId"])
            {
                p.DeviceId = Convert.ToString(row["DeviceId"]);
            }

            if (DBNull.Value != row["DeviceName"])
            {
                p.DeviceName = Convert.ToString(row["DeviceName"]);
            }

            if (DBNull.Value != row["OperType"])
            {
                p.OperType = Convert.ToString(row["OperType"]);
            }

            // DataRow column names resolve without regard to case, so this reads the AutoID column
            // selected by the query.
            if (DBNull.Value != row["AutoId"])
            {
                p.AutoId = Convert.ToInt32(row["AutoId"]);
            }

            // Read without a DBNull check: Convert.ToString turns a null column into an empty
            // string instead of leaving the property unset. WorkStationNo and WorkStationName
            // below behave the same way.
            p.LicensePlate = Convert.ToString(row["LicensePlate"]);

            if (DBNull.Value != row["ControlAddr"])
            {
                p.ControlAddr = Convert.ToInt32(row["ControlAddr"]);
            }

            if (DBNull.Value != row["ControllerNo"])
            {
                p.ControllerNo = Convert.ToString(row["ControllerNo"]);
            }

            if (DBNull.Value != row["ControllerName"])
            {
                p.ControllerName = Convert.ToString(row["ControllerName"]);
            }

            if (DBNull.Value != row["OccurDateTime"])
            {
                p.OccurDateTime = Convert.ToDateTime(row["OccurDateTime"]);
            }

            // OperID comes from the LEFT JOIN on operator name, so it is null when no Pub_Operator
            // row has that name.
            if (DBNull.Value != row["OperID"])
            {
                p.OperID = Convert.ToInt32(row["OperID"]);
            }

            if (DBNull.Value != row["OperName"])
            {
                p.OperName = Convert.ToString(row["OperName"]);
            }

            if (DBNull.Value != row["Photo"])
            {
                p.Photo = Convert.ToString(row["Photo"]);
            }

            if (DBNull.Value != row["Photo_Out"])
            {
                p.Photo_Out = Convert.ToString(row["Photo_Out"]);
            }

            if (DBNull.Value != row["Remark"])
            {
                p.Remark = Convert.ToString(row["Remark"]);
            }

            p.WorkStationNo = Convert.ToString(row["WorkStationNo"]);

            p.WorkStationName = Convert.ToString(row["WorkStationName"]);

            if (DBNull.Value != row["InOutFlag"])
            {
                p.InOutFlag = Convert.ToInt32(row["InOutFlag"]);
            }

            return p;
        }

        protected virtual string GetQuerySQL(int langId, int topCount)
        {
            // A topCount of 0 leaves the slot empty, while 50 yields "select TOP 50 c.DeviceId
            // ...".
            var select = string.Format(SQL_GET, topCount == 0 ? string.Empty : "TOP " + topCount);
            return select;
        }

        /// <summary>
        /// Returns openings from the last given number of seconds up to the database clock; for
        /// example 60 selects rows whose OccurDateTime lies between one minute before getdate()
        /// and getdate().
        /// </summary>
        public List<ManualOpenModel> GetManualOpenListByTimeInterval(int seconds)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(GetQuerySQL(Config.LangID, 0));
            // Both bounds are computed from the database server clock, so no date string is
            // formatted on the local machine.
            sb.AppendFormat(" WHERE a.OccurDateTime between dateadd(second, {0}, getdate()) and getdate()", -seconds);

            var dt = Db.QueryTable(sb.ToString());
            var list = new List<ManualOpenModel>();
            // A null table and a table with zero rows both give an empty list, never null.
            if (dt != null && dt.Rows.Count > 0)
            {
                list.AddRange(
                    from DataRow row in dt.Rows
                    select this.ConvertToManualOpenModel(row));
            }

            return list;
        }

        public List<ManualOpenModel> GetManualOpenList(ManualOpenConditionModel condition)
        {
            // A null condition or a missing TopCount means no TOP limit. With a limit, the
            // ascending sort makes the query keep the oldest matching rows.
            var sb = new StringBuilder(GetQuerySQL(Config.LangID, condition != null && condition.TopCount.HasValue?condition.TopCount.Value:0));
            sb.Append(this.GetWhere(condition));
            sb.Append(" order by OccurDateTime asc ");

            var dt = Db.QueryTable(sb.ToString());
            var list = new List<ManualOpenModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                list.AddRange(
                    from DataRow row in dt.Rows
                    select this.ConvertToManualOpenModel(row));
            }

            return list;
        }

        public bool UpdateManualOpenUploadStatus(int autoId, int status)
        {
            var sql = string.Format(@" update Park_ManualOpen set UploadStatus = {1} where AutoID = {0} ", autoId,status);
            var result = Db.Excute(sql);
            // True when Db.Excute reports a count above zero, for example false for an AutoID that
            // matches no row.
            return result > 0;
        }

        private string GetWhere(ManualOpenConditionModel condition)
        {
            // 1=1 lets every filter start with AND, and a null condition yields just this clause,
            // which matches all rows.
            var sql = new StringBuilder(" WHERE 1=1 ");

            if (condition == null)
            {
                return sql.ToString();
            }

            // Only positive ids filter; 0 or a negative value means any record.
            if (condition.AutoId > 0)
            {
                sql.AppendFormat(" and AutoId = {0} ", condition.AutoId);
            }

            if (!string.IsNullOrEmpty(condition.ControllerNo))
            {
                sql.AppendFormat(" AND a.ControllerNo = '{0}' ", SqlUtil.GetValue4SqlServer(condition.ControllerNo));
            }

            if (condition.InOutFlag != null)
            {
                // InOutFlag is compared on the controller table, not on the manual-open row.
                sql.AppendFormat(" and c.InOutFlag = {0} ", condition.InOutFlag);
            }

            // LastDays overrides any OccurBeginDate and OccurEndDate and writes them back to the
            // caller's condition. At 10:30 with LastDays 3, the range runs from midnight three
            // days earlier to 10:30 today, and LastDays 0 means since today's midnight.
            if (condition.LastDays != null)
            {
                var now = DateTime.Now;
                var beginDate = now.AddDays(-1 * condition.LastDays.Value);
                condition.OccurBeginDate = new DateTime(beginDate.Year, beginDate.Month, beginDate.Day);
                condition.OccurEndDate = now;
            }

            // Both bounds are inclusive and are formatted from local time by DateUtil.Format,
            // unlike the server-clock bounds of GetManualOpenListByTimeInterval.
            if (!DateUtil.IsEmpty(condition.OccurBeginDate))
            {
                sql.AppendFormat(" AND a.OccurDateTime >= '{0}'", DateUtil.Format(condition.OccurBeginDate));
            }

            if (!DateUtil.IsEmpty(condition.OccurEndDate))
            {
                sql.AppendFormat(" AND a.OccurDateTime <= '{0}'", DateUtil.Format(condition.OccurEndDate));
            }

            if (condition.UploadStatus != null)
            {
                // Status 0 also matches rows whose UploadStatus was never set (null), while any
                // other value must match exactly.
                if (condition.UploadStatus == 0 && condition.UploadStatus != null)
                {
                    sql.Append(" AND (a.UploadStatus = 0 OR a.UploadStatus is null) ");
                }
                else
                {
                    sql.AppendFormat(" AND a.UploadStatus = {0} ", condition.UploadStatus);
                }
            }

            if (condition.PicUploadStatus != null)
            {
                // Same rule as UploadStatus: 0 also includes a null picture status.
                if (condition.PicUploadStatus == 0 && condition.PicUploadStatus != null)
                {
                    sql.Append(" AND (a.PicUploadStatus = 0 OR a.PicUploadStatus is null) ");
                }
                else
                {
                    sql.AppendFormat(" AND a.PicUploadStatus = {0} ", condition.PicUploadStatus);
                }
            }

            return sql.ToString();
        }
    }

    /// <summary>
    /// Adds nothing to the base DAO; the constructor only passes the context on.
    /// </summary>
    public class ManualOpenDaoCsSqlServer : ManualOpenDaoSqlServer
    {
        public ManualOpenDaoCsSqlServer(DbContext db)
            : base(db)
          {
        }
    }
}
