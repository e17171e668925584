/*
 * Reads abnormal events from Park_AbnormalData joined to Park_Controller, turns them into
 * AbnormalDataModel objects, and sets a row's upload status. Each reader gets its SELECT from
 * GetQuerySQL, which fills in the language id and an optional TOP clause. The reader then appends
 * its own WHERE and ORDER BY, runs the query through the shared DbContext, and converts each
 * DataRow with ConvertToAbnormalDataModel. GetAbnormalDataList gets its filters from GetWhere,
 * which can write date bounds back into the caller's condition object. All statements are built as
 * text, with the values formatted directly into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using TordeNia.Common.Data;
using tordenia.os.Util;

namespace ALROREN.Park.AbnormalData
{
    public class AbnormalDataDaoSqlServer:AbnormalDataDao
    {
        #region const

        /// <summary>
        /// {1} comes right after select, so it is either empty or "TOP n", and {0} picks the
        /// language for the localized type name. The inner join drops events whose ControllerNo has
        /// no controller. The TOP 1 subquery yields null when no name matches. Callers append
        /// clauses that start with a space, so the template must end open after the join.
        /// </summary>
        private const string SQL_GET = @"
            select {1}
                c.DeviceId
                ,c.ControllerNO DeviceName 
                ,a.AutoID
                ,a.WorkStationNo
                ,a.ControlAddr
                ,a.OccurDateTime
                ,a.LicensePlate
                ,a.AbnormalType
                ,(SELECT TOP 1 ItemName from Sys_TypeList where LangID = {0} and SysType = 'AbnormalType' AND ItemID = a.AbnormalType) as AbnormalTypeName
                ,a.OperID
                ,a.Photo
                ,a.Remark
                ,a.OperName
                ,a.Photo2 
                ,a.ControllerNo
                ,isnull(c.FullName,c.ControllerNO) as ControllerName
                ,c.InOutFlag
            from Park_AbnormalData a
            INNER JOIN Park_Controller c ON a.ControllerNo = c.ControllerNo ";
        #endregion

        #region property

        /// <summary>
        /// Set once by the constructor; subclasses reach it through Db.
        /// </summary>
        private TordeNia.Common.Data.DbContext _db;
        protected TordeNia.Common.Data.DbContext Db
        {
            get { return _db; }
        }

        #endregion

        #region constructor
        public AbnormalDataDaoSqlServer(TordeNia.Common.Data.DbContext db)
        {
            _db = db;
        }
        #endregion

        #region Convert
        /// <summary>
        /// Copies each selected column into a new model. DBNull values are skipped, so the model
        /// keeps its default for them. The row must contain every column that SQL_GET selects,
        /// because a missing column makes the indexer throw. "AutoId" finds the AutoID column
        /// because DataRow column lookup falls back to a case-insensitive match.
        /// </summary>
        public AbnormalDataModel ConvertToAbnormalDataModel(DataRow row)
        {
            AbnormalDataModel model = new AbnormalDataModel();

            if (!DBNull.Value.Equals(row["DeviceId"]))
            {
                model.DeviceId = Convert.ToString(row["DeviceId"]);
            }

            if (!DBNull.Value.Equals(row["DeviceName"]))
            {
                model.DeviceName = Convert.ToString(row["DeviceName"]);
            }

            if (!DBNull.Value.Equals(row["AbnormalType"]))
            {
                model.AbnormalType = Convert.ToString(row["AbnormalType"]);
            }

            if (!DBNull.Value.Equals(row["AbnormalTypeName"]))
            {
                model.AbnormalTypeName = Convert.ToString(row["AbnormalTypeName"]);
            }

            if (!DBNull.Value.Equals(row["AutoId"]))
            {
                model.AutoId = Convert.ToInt32(row["AutoId"]);
            }

            // Unlike the other columns, this one is not checked for DBNull, and Convert.ToString
            // turns DBNull into an empty string.
            model.LicensePlate = Convert.ToString(row["LicensePlate"]);

            if (!DBNull.Value.Equals(row["ControlAddr"]))
            {
                model.ControlAddr = Convert.ToInt32(row["ControlAddr"]);
            }

            if (!DBNull.Value.Equals(row["ControllerNo"]))
            {
                model.ControllerNo = Convert.ToString(row["ControllerNo"]);
            }

            if (!DBNull.Value.Equals(row["ControllerName"]))
            {
                model.ControllerName = Convert.ToString(row["ControllerName"]);
            }

            if (!DBNull.Value.Equals(row["OccurDateTime"]))
            {
                model.OccurDateTime = Convert.ToDateTime(row["OccurDateTime"]);
            }

            if (!DBNull.Value.Equals(row["OperID"]))
            {
                model.OperID = Convert.ToInt32(row["OperID"]);
            }

            if (!DBNull.Value.Equals(row["OperName"]))
            {
                model.OperName = Convert.ToString(row["OperName"]);
            }

            if (!DBNull.Value.Equals(row["Photo"]))
            {
                model.Photo = Convert.ToString(row["Photo"]);
            }
            if (!DBNull.Value.Equals(row["Photo2"]))
            {
                model.Photo2 = Convert.ToString(row["Photo2"]);
            }

            if (!DBNull.Value.Equals(row["Remark"]))
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }

            if (!DBNull.Value.Equals(row["WorkStationNo"]))
            {
                model.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            }
            if (!DBNull.Value.Equals(row["InOutFlag"]))
            {
                model.InOutFlag = Convert.ToInt32(row["InOutFlag"]);
            }

            return model;
        }
        #endregion

        #region protected
        /// <summary>
        /// Example: langId 1 and topCount 20 give "select TOP 20 c.DeviceId ..." filtered on LangID
        /// = 1. A topCount of 0 leaves the select list unprefixed, so no row cap applies. The
        /// method is virtual, so a subclass can supply different query text.
        /// </summary>
        protected virtual string GetQuerySQL(int langId,int topCount)
        {
            return string.Format(SQL_GET, langId, topCount == 0 ? string.Empty : ("TOP " + topCount));
        }
        #endregion

        #region 读取异常开闸列表
        /// <summary>
        /// 读取异常开闸列表
        /// </summary>
        public List<AbnormalDataModel> GetAbnormalOpenGateListByTimeInterval(int seconds)
        {
            StringBuilder sql = new StringBuilder();
            // The formatted query is itself used as a format string, so it must contain no braces.
            sql.AppendFormat(GetQuerySQL(tordenia.os.Util.Config.LangID, 0));

            // Both ends of the window come from the database clock; for example, seconds = 30
            // gives a window from getdate() minus 30 s to getdate().
            sql.AppendFormat(" WHERE a.OccurDateTime between dateadd(second, {0}, getdate()) and getdate() and exists (select 1 from Sys_TypeList b where b.SysType = 'AbnormalType' and a.AbnormalType = b.ItemID and b.ItemName='手工开闸') and c.address =a.ControlAddr", -seconds);

            // A null table and an empty table both give an empty list below, never null.
            DataTable table = Db.QueryTable(sql.ToString());

            List<AbnormalDataModel> list = new List<AbnormalDataModel>();

            if (table!=null&&table.Rows.Count>0)
            {
                list.AddRange(table.Rows.Cast<DataRow>().Select(row => ConvertToAbnormalDataModel(row)));
            }

            return list;
        }
        #endregion

        #region 读取异常开闸列表
        /// <summary>
        /// 读取异常开闸列表
        /// </summary>
        public List<AbnormalDataModel> GetAbnormalOpenGateList(int dataCount)
        {
            // dataCount becomes the TOP cap through GetQuerySQL.
            StringBuilder sql = new StringBuilder(GetQuerySQL(tordenia.os.Util.Config.LangID, dataCount));

            // Covers the last 24 hours of the database clock. dataCount caps the rows, and 0
            // returns them all.
            sql.AppendFormat(" WHERE a.OccurDateTime between dateadd(day, -1, getdate()) and getdate() and exists (select 1 from Sys_TypeList b where b.SysType = 'AbnormalType' and a.AbnormalType = b.ItemID and b.ItemID in(1,2,3,4,16)) and c.address =a.ControlAddr ");

            // With ascending order and a TOP cap, the oldest events in the 24-hour window are the
            // ones kept; for example, dataCount 5 returns the first five.
            sql.Append(" order by OccurDateTime asc ");

            DataTable table = Db.QueryTable(sql.ToString());

            List<AbnormalDataModel> list = new List<AbnormalDataModel>();

            if (table != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataRow>().Select(row => ConvertToAbnormalDataModel(row)));
            }

            return list;
        }
        #endregion

        #region 读取异常数据列表
        /// <summary>
        /// 读取异常数据列表
        /// </summary>
        public List<AbnormalDataModel> GetAbnormalDataList(AbnormalDataConditionModel condition)
        {
            // A null condition or a null TopCount becomes 0, which means no row cap.
            StringBuilder sql = new StringBuilder(GetQuerySQL(tordenia.os.Util.Config.LangID, condition != null && condition.TopCount.HasValue ? condition.TopCount.Value : 0));

            // GetWhere always returns at least " WHERE 1=1 ", so the ORDER BY that follows has a
            // valid clause before it.
            sql.Append(GetWhere(condition));

            sql.Append(" order by OccurDateTime asc ");

            DataTable table = Db.QueryTable(sql.ToString());

            List<AbnormalDataModel> list = new List<AbnormalDataModel>();

            if (table != null && table.Rows.Count > 0)
            {
                list.AddRange(table.Rows.Cast<DataRow>().Select(row => ConvertToAbnormalDataModel(row)));
            }

            return list;
        }
        #endregion

        #region 更新异常数据上传状态
        /// <summary>
        /// 更新异常数据上传状态
        /// </summary>
        /// <param name="status">1为已上传</param>
        public bool UpdateAbnormalDataUploadStatus(int autoId,int status)
        {
            // The placeholders are in reverse order: {1} is the status and {0} the id. For
            // example, autoId 42 and status 1 give "set UploadStatus = 1 where AutoID = 42".
            string sql = string.Format(" update Park_AbnormalData set UploadStatus = {1} where AutoID = {0} ",autoId,status);
            int result = Db.Excute(sql);
            // True when at least one row changed, and false when no row has that AutoID.
            return result > 0;
        }
        #endregion

        #region 获取where

        private string GetWhere(AbnormalDataConditionModel condition)
        {
            // 1=1 lets every later filter be appended with a leading AND, whichever filters end up
            // applied.
            StringBuilder sql = new StringBuilder(" WHERE 1=1 ");

            if (condition == null)
            {
               return sql.ToString();
            }

            // An AutoId of zero or less means no id filter.
            if (condition.AutoId > 0)
            {
                sql.AppendFormat(" and AutoId = {0} ",condition.AutoId);
            }

            if (!string.IsNullOrEmpty(condition.ControllerNo))
            {
                // The value passes through SqlUtil.GetValue4SqlServer before it is placed inside
                // the quotes.
                sql.AppendFormat(" AND a.ControllerNo = '{0}' ",SqlUtil.GetValue4SqlServer(condition.ControllerNo));
            }

            if (condition.InOutFlag != null)
            {
                sql.AppendFormat(" and InOutFlag = {0} ", condition.InOutFlag);
            }

            // LastDays replaces any begin and end dates the caller set and writes the new values
            // back into the condition. For example, LastDays 3 sets the begin to midnight three
            // days before today and the end to now, and LastDays 0 covers today from midnight.
            // These times come from the application clock, unlike the getdate() windows used by
            // the other readers.
            if (condition.LastDays != null)
            {
                DateTime now = DateTime.Now;
                DateTime entTime = now.AddDays(-1 * condition.LastDays.Value);
                condition.OccurBeginDate = new DateTime(entTime.Year, entTime.Month, entTime.Day);
                condition.OccurEndDate = now;
            }

            // Each bound is added only when DateUtil.IsEmpty reports it as set, and both bounds
            // are inclusive.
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
                // Status 0 also matches null, so rows that were never marked count as not
                // uploaded; any other value must match exactly.
                if (condition.UploadStatus == 0)
                {
                    sql.Append(" AND (a.UploadStatus = 0 OR a.UploadStatus is null) ");
                }
                else
                {
                    sql.AppendFormat(" AND a.UploadStatus = {0} ", condition.UploadStatus);
                }   
            }

            // The picture status follows the same rule: 0 also matches null, and other values must
            // match exactly.
            if (condition.PicUploadStatus != null)
            {
                if (condition.PicUploadStatus == 0)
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
        #endregion
    }
}
