/*
 * Reads booking orders from dbo.Park_BookingOrder by building SELECT text on a shared column list
 * and turning each returned DataRow into a BookingOrderModel. Both queries run through the
 * DbContext given to the constructor and pass their rows through ProcessResultSet. A column added
 * to the model must therefore be added to the SELECT list and to the mapper together. String
 * inputs are embedded as literals with single quotes doubled.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using System.Data;

namespace ALROREN.Park.BookingOrder
{
    public class BookingOrderDaoSqlServer : BookingOrderDao
    {
        private DbContext _db;
        protected DbContext Db { get { return _db; } }

        public BookingOrderDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// ProcessResultSet reads each column by name, so removing a column from this list makes
        /// mapping throw.
        /// </summary>
        private const string SQL_GET_BOOKINGORDER = @"SELECT OrderNo,StoreNo,Credential,CredentialType,StartTime,EndTime,Type,Status
            ,CardInId,CDateTime,LMDateTime,ApplyCausation,COperID,MOperId,InOutCount,ApplyDate,ApplyComp,CertificateType
            ,CertificateNo,ApplyPerson,BookingDeptName,BookingPerson,BookingPersonTel,Telphone,Buffer,Remark,OrderClose
            ,ApplyNo,Period,InTime FROM dbo.Park_BookingOrder";

        /// <summary>
        /// Text columns go through Convert.ToString, which turns DBNull into an empty string.
        /// Numeric, date and bit columns are assigned only when they are not DBNull; otherwise the
        /// model keeps its property defaults.
        /// </summary>
        private BookingOrderModel ProcessResultSet(DataRow row)
        {
            BookingOrderModel ie = new BookingOrderModel();

            ie.OrderNo = Convert.ToString(row["OrderNo"]);
            ie.StoreNo = Convert.ToString(row["StoreNo"]);
            ie.Credential = Convert.ToString(row["Credential"]);

            if (row["CredentialType"] != DBNull.Value)
            {
                ie.CredentialType = Convert.ToInt32(row["CredentialType"]);
            }

            if (row["StartTime"] != DBNull.Value)
            {
                ie.StartTime = Convert.ToDateTime(row["StartTime"]);
            }
            if (row["EndTime"] != DBNull.Value)
            {
                ie.EndTime = Convert.ToDateTime(row["EndTime"]);
            }
            if (row["Type"] != DBNull.Value)
            {
                ie.Type = Convert.ToInt32(row["Type"]);
            }
            if (row["Status"] != DBNull.Value)
            {
                ie.Status = Convert.ToInt32(row["Status"]);
            }
            if (row["CardInId"] != DBNull.Value)
            {
                // CardInId is read as a 64-bit value, unlike the other integer columns.
                ie.CardInId = Convert.ToInt64(row["CardInId"]);
            }

            ie.ApplyCausation = Convert.ToString(row["ApplyCausation"]);

            if (row["InOutCount"] != DBNull.Value)
            {
                ie.InOutCount = Convert.ToInt32(row["InOutCount"]);
            }
            if (row["ApplyDate"] != DBNull.Value)
            {
                ie.ApplyDate = Convert.ToDateTime(row["ApplyDate"]);
            }

            ie.ApplyComp = Convert.ToString(row["ApplyComp"]);
            ie.CertificateType = Convert.ToString(row["CertificateType"]);
            ie.CertificateNo = Convert.ToString(row["CertificateNo"]);
            ie.ApplyPerson = Convert.ToString(row["ApplyPerson"]);
            ie.BookingDeptName = Convert.ToString(row["BookingDeptName"]);
            ie.BookingPerson = Convert.ToString(row["BookingPerson"]);
            ie.BookingPersonTel = Convert.ToString(row["BookingPersonTel"]);
            ie.Telphone = Convert.ToString(row["Telphone"]);
            if (row["Buffer"] != DBNull.Value)
            {
                ie.Buffer = Convert.ToInt32(row["Buffer"]);
            }
            if (row["OrderClose"] != DBNull.Value)
            {
                ie.OrderClose = Convert.ToBoolean(row["OrderClose"]);
            }

            ie.Remark = Convert.ToString(row["Remark"]);

            if (row["COperID"] != DBNull.Value)
            {
                ie.COperID = Convert.ToInt32(row["COperID"]);
            }

            if (row["Period"] != DBNull.Value)
            {
                ie.Period = Convert.ToInt32(row["Period"]);
            }

            ie.ApplyNo = Convert.ToString(row["ApplyNo"]);

            if (row["InTime"] != DBNull.Value)
            {
                ie.InTime = Convert.ToDateTime(row["InTime"]);
            }

            if (row["CDateTime"] != DBNull.Value)
            {
                ie.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }

            if (row["MOperId"] != DBNull.Value)
            {
                ie.MOperId = Convert.ToInt32(row["MOperId"]);
            }

            if (row["LMDateTime"] != DBNull.Value)
            {
                ie.LMDateTime = Convert.ToDateTime(row["LMDateTime"]);
            }

            return ie;
        }

        /// <summary>
        /// 根据预约单号获取预约单
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public virtual BookingOrderModel GetBookingOderByOrderNo(string no)
        {
            // Returns null when no row matches; if several rows share the order number, only the
            // first one returned is mapped.
            BookingOrderModel model = null;
            // A null order number is queried as an empty literal.
            string sqlCmd = string.Format("{0} WHERE OrderNo='{1}' ", SQL_GET_BOOKINGORDER, (no ?? string.Empty).Replace("'", "''"));

            DataTable databl = this.Db.QueryTable(sqlCmd);//查记录
            if (databl != null && databl.Rows.Count > 0)
            {
                model = ProcessResultSet(databl.Rows[0]);
            }

            return model;
        }

        /// <summary>
        /// 根据车牌和来访时间获取满足条件的预约单集合
        /// </summary>
        /// <param name="plate"></param>
        /// <param name="visitTime"></param>
        /// <returns></returns>
        public virtual List<BookingOrderModel> GetBookingOderList(string plate, DateTime visitTime)
        {
            // Returns an empty list, not null, when nothing matches.
            List<BookingOrderModel> list = new List<BookingOrderModel>();

            // Both bounds are inclusive: a booking from 08:00 to 10:00 matches a visit at exactly
            // 10:00 but not one at 10:01. The same formatted visit time fills both {2} slots.
            string sqlCmd = string.Format("{0} WHERE Credential='{1}' and StartTime<='{2}' and EndTime>='{2}' ",
                SQL_GET_BOOKINGORDER, (plate ?? string.Empty).Replace("'", "''"), tordenia.os.Util.DateUtil.Format(visitTime));

            DataTable databl = this.Db.QueryTable(sqlCmd);
            if (databl != null && databl.Rows.Count > 0)
            {
                // Rows are mapped in the order the query returns them, since the SELECT has no
                // ORDER BY.
                for (int i = 0; i < databl.Rows.Count; i++)
                {
                    list.Add(ProcessResultSet(databl.Rows[i]));
                }
            }

            return list;
        }


    }
}
