/*
 * Reads unpaid, not-yet-uploaded dodged-toll records from Park_DodgingToll for an entry-time
 * window and lets the caller set a record's upload status afterwards. GetUnUploadDodgingList runs
 * the query through the injected DbContext and turns each returned DataRow into a DodgingTollModel
 * with ConvertToDodgingTollModel. UpdateDodgingTollUploadStatus writes the UploadStatus column,
 * which the query filters on. Once a row's status is set to any nonzero value, later calls to the
 * list method no longer return it. Both methods use the one DbContext given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using TordeNia.Common.Data;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.DodgingToll
{
    /// <summary>
    /// 逃费统计服务类
    /// </summary>
    public class DodgingTollService : IDodgingTollService
    {
        /// <summary>
        /// Assigned only in the constructor. The query reads this field directly while the update
        /// goes through Db, but both reach the same object.
        /// </summary>
        private DbContext _db;

        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// The context is stored without a null check, so a null db only fails later, when either
        /// method is called.
        /// </summary>
        public DodgingTollService(DbContext db) 
        {
           _db = db;
        }


        /// <summary>
        /// 查询未上传的逃费记录
        /// </summary>
        /// <param name="inTimeStart">车辆驶入起始时间</param>
        /// <param name="inTimeEnd">车辆驶入截止时间</param>
        /// <returns>未上传的逃费记录</returns>
        public List<DodgingTollModel> GetUnUploadDodgingList(DateTime inTimeStart, DateTime inTimeEnd)
        {
            // Returns unpaid (PayStatus 0) rows whose UploadStatus is 0 or null and whose
            // InDateTime lies in the range, both ends included; the dates are formatted as
            // culture-independent ISO 8601 text.
            string strSql = string.Format(CultureInfo.InvariantCulture, "select * from Park_DodgingToll where isnull(UploadStatus,0) = 0 and InDateTime between '{0:yyyy-MM-ddTHH:mm:ss.fff}' and '{1:yyyy-MM-ddTHH:mm:ss.fff}' and PayStatus = 0",inTimeStart, inTimeEnd);
            // The query has no ORDER BY, so the list that follows keeps whatever row order the
            // database returns.
            DataTable dt = _db.QueryTable(strSql);
            List<DodgingTollModel> lsDt = new List<DodgingTollModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    lsDt.Add(ConvertToDodgingTollModel(row));
                }
            }
            // Returns an empty list, never null, when nothing matches.
            return lsDt;
        }

        /// <summary>
        /// 更新逃费记录上传状态
        /// </summary>
        /// <param name="cardInOutId">车辆流水id</param>
        /// <param name="uploadStatus">上传状态</param>
        /// <returns>修改结果</returns>
        public int UpdateDodgingTollUploadStatus(long cardInOutId,int uploadStatus)
        {
            // Updates every row with this CardInOutId, and returns the number of rows affected,
            // which is 0 if none match.
            string strSql = string.Format("update Park_DodgingToll set UploadStatus = {0} where CardInOutId = {1} ", uploadStatus,cardInOutId);
            // For example, uploadStatus 1 and cardInOutId 42 produce "update Park_DodgingToll set
            // UploadStatus = 1 where CardInOutId = 42".
            return Db.Excute(strSql);
        }

        /// <summary>
        /// 将结果数据映射为类：DodgingTollModel
        /// </summary>
        /// <param name="row">结果集</param>
        /// <returns>逃费记录类型</returns>
        private DodgingTollModel ConvertToDodgingTollModel(DataRow row)
        {
            // A column holding DBNull leaves its property as the new model has it, so a null in
            // the database and an unset field look the same to callers.
            DodgingTollModel model = new DodgingTollModel();
            // Every column named in this method must be present in the row. The DataRow indexer
            // throws for an unknown column name, so the select * query only works while the table
            // keeps all of these columns.
            if (System.DBNull.Value != row["CardInOutId"])
            {
                model.CardInOutId = Convert.ToInt64(row["CardInOutId"]);
            }
            if (System.DBNull.Value != row["CardNo"])
            {
                model.CardNo = Convert.ToString(row["CardNo"]);
            }
            if (System.DBNull.Value != row["LicensePlate"])
            {
                model.LicensePlate = Convert.ToString(row["LicensePlate"]);
            }
            if (System.DBNull.Value != row["InDateTime"])
            {
                model.InDateTime = Convert.ToDateTime(row["InDateTime"]);
            }
            if (System.DBNull.Value != row["OutDateTime"])
            {
                model.OutDateTime = Convert.ToDateTime(row["OutDateTime"]);
            }
            if (System.DBNull.Value != row["Photo_In"])
            {
                model.Photo_In = Convert.ToString(row["Photo_In"]);
            }
            if (System.DBNull.Value != row["Photo_Out"])
            {
                model.Photo_Out = Convert.ToString(row["Photo_Out"]);
            }
            if (System.DBNull.Value != row["InControllerNo"])
            {
                model.InControllerNo = Convert.ToString(row["InControllerNo"]);
            }
            if (System.DBNull.Value != row["OutControllerNo"])
            {
                model.OutControllerNo = Convert.ToString(row["OutControllerNo"]);
            }
            // Convert.ToInt32 throws OverflowException if the stored value is outside the int
            // range, and the whole list call fails with it.
            if (System.DBNull.Value != row["ParkTime"])
            {
                model.ParkTime = Convert.ToInt32(row["ParkTime"]);
            }
            if (System.DBNull.Value != row["TotalAmount"])
            {
                model.TotalAmount = Convert.ToDecimal(row["TotalAmount"]);
            }
            if (System.DBNull.Value != row["PaidAmount"])
            {
                model.PaidAmount = Convert.ToDecimal(row["PaidAmount"]);
            }
            if (System.DBNull.Value != row["DodgingTollAmount"])
            {
                model.DodgingTollAmount = Convert.ToDecimal(row["DodgingTollAmount"]);
            }
            // PayStatus is narrowed to Int16. A stored value outside −32768 to 32767 throws rather
            // than being truncated.
            if (System.DBNull.Value != row["PayStatus"])
            {
                model.PayStatus = Convert.ToInt16(row["PayStatus"]);
            }
            if (System.DBNull.Value != row["PayOrder"])
            {
                model.PayOrder = Convert.ToString(row["PayOrder"]);
            }
            if (System.DBNull.Value != row["PayAmount"])
            {
                model.PayAmount = Convert.ToDecimal(row["PayAmount"]);
            }
            if (System.DBNull.Value != row["PayDateTime"])
            {
                model.PayDateTime = Convert.ToDateTime(row["PayDateTime"]);
            }
            if (System.DBNull.Value != row["PayType"])
            {
                // The stored integer is cast straight to PayType, so a number with no matching
                // enum member is kept as is.
                model.PayType = (PayType)Convert.ToInt32(row["PayType"]);
            }
            return model;
        }
    }
}
