/*
 * Reads and updates the Park_InChargeCenter table on SQL Server through the DbContext handed to
 * the constructor. GetInChargeCenterModelList puts the WHERE text from GetWhere after SQL_QUERY,
 * fills in an optional TOP clause, runs the query and turns each row into a model with
 * ConvertToInChargeCenterModel. ConvertToInChargeCenterModel2 maps a smaller set of columns from a
 * row. UpdateInChargeCenterUploaded writes a status code into the Uploaded column of a single row.
 * All SQL is built as text, and string filter values go through SqlUtil.GetValue4SqlServer before
 * they are quoted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using TordeNia.Common.Data;
using ALROREN.Park.Deal;

namespace ALROREN.Park.Deal
{
    /// <summary>
    /// 功能描述 : 中心收费表Dao类
    /// </summary>
    public class InChargeCenterDaoSqlServer : InChargeCenterDao
    {
        /// <summary>
        /// Db
        /// </summary>
        private DbContext _db = null;

        /// <summary>
        /// Db
        /// </summary>
        protected DbContext Db
        {
            // Returns the context stored by the constructor; there is no null check here.
            get { return _db; }
        }
        /// <summary>
        /// The {0} placeholder receives either "top N" or an empty string. The correlated subquery
        /// adds CarTypeName by matching Park_CarType.CarTypeID to a.CarType. "top 1" keeps it a
        /// single value when several rows match, and it is NULL when none match.
        /// </summary>
        private String SQL_QUERY = @" 
            SELECT {0} a.*
            ,(select top 1 CarTypeName from Park_CarType where CarTypeID=a.CarType) CarTypeName 
            FROM Park_InChargeCenter a ";


        /// <param name="db">数据库访问类</param>
        public InChargeCenterDaoSqlServer(DbContext db)
        {
            // Every query and update in this class runs through this context.
            _db = db;
        }

        /// <summary>
        /// 转换成对象
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public InChargeCenterModel ConvertToInChargeCenterModel(DataRow row)
        {
            // AutoId is read with no DBNull check, so the row must have a non-null AutoId;
            // Convert.ToInt64 throws on DBNull.
            InChargeCenterModel p = new InChargeCenterModel();
            p.AutoId = Convert.ToInt64(row["AutoId"]);
            // Each column after AutoId is copied only when it is not DBNull, so the model keeps
            // its default value for a NULL column. Every column named here must exist in the row's
            // table, or the DataRow indexer throws.
            if (row["CardNo"] != DBNull.Value)
                p.CardNo = Convert.ToString(row["CardNo"]);
            if (row["CardInId"] != DBNull.Value)
                p.CardInId = Convert.ToInt64(row["CardInId"]);
            if (row["ChargeDateTime"] != DBNull.Value)
                p.ChargeDateTime = Convert.ToDateTime(row["ChargeDateTime"]);
            if (row["ChargeWorkStationNo"] != DBNull.Value)
                p.ChargeWorkStationNo = Convert.ToString(row["ChargeWorkStationNo"]);
            if (row["CenterCharge"] != DBNull.Value)
                p.CenterCharge = Convert.ToBoolean(row["CenterCharge"]);
            if (row["DeviceCharge"] != DBNull.Value)
                p.DeviceCharge = Convert.ToBoolean(row["DeviceCharge"]);
            if (row["ParkTime"] != DBNull.Value)
                p.ParkTime = Convert.ToInt64(row["ParkTime"]);
            if (row["ChargeInDateTime"] != DBNull.Value)
                p.ChargeInDateTime = Convert.ToDateTime(row["ChargeInDateTime"]);
            if (row["ChargeOutDateTime"] != DBNull.Value)
                p.ChargeOutDateTime = Convert.ToDateTime(row["ChargeOutDateTime"]);
            if (row["ChargeTime"] != DBNull.Value)
                p.ChargeTime = Convert.ToInt64(row["ChargeTime"]);
            if (row["Charge"] != DBNull.Value)
                p.Charge = Convert.ToDecimal(row["Charge"]);
            if (row["Amount"] != DBNull.Value)
                p.Amount = Convert.ToDecimal(row["Amount"]);
            if (row["Discount"] != DBNull.Value)
                p.Discount = Convert.ToDecimal(row["Discount"]);
            if (row["DiscountParktime"] != DBNull.Value)
                p.DiscountParktime = Convert.ToInt32(row["DiscountParktime"]);
            if (row["DiscountMoney"] != DBNull.Value)
                p.DiscountMoney = Convert.ToDecimal(row["DiscountMoney"]);
            if (row["Aeceivable"] != DBNull.Value)
                p.Aeceivable = Convert.ToDecimal(row["Aeceivable"]);
            if (row["Charger"] != DBNull.Value)
                p.Charger = Convert.ToInt32(row["Charger"]);
            if (row["PayType"] != DBNull.Value)
                p.PayType = Convert.ToInt32(row["PayType"]);
            if (row["IsFree"] != DBNull.Value)
                p.IsFree = Convert.ToBoolean(row["IsFree"]);
            if (row["BusinessNumber"] != DBNull.Value)
                p.BusinessNumber = Convert.ToString(row["BusinessNumber"]);
            if (row["POSNumber"] != DBNull.Value)
                p.POSNumber = Convert.ToString(row["POSNumber"]);
            if (row["ExchangeId"] != DBNull.Value)
                p.ExchangeId = Convert.ToString(row["ExchangeId"]);
            if (row["AdjustDiscount"] != DBNull.Value)
                p.AdjustDiscount = Convert.ToBoolean(row["AdjustDiscount"]);
            if (row["AdjustGap"] != DBNull.Value)
                p.AdjustGap = Convert.ToDecimal(row["AdjustGap"]);
            if (row["PrintBill"] != DBNull.Value)
                p.PrintBill = Convert.ToBoolean(row["PrintBill"]);
            if (row["AdjustFreeType"] != DBNull.Value)
                p.AdjustFreeType = Convert.ToInt32(row["AdjustFreeType"]);
            if (row["AdjustRcv"] != DBNull.Value)
                p.AdjustRcv = Convert.ToDecimal(row["AdjustRcv"]);
            if (row["AdjustFact"] != DBNull.Value)
                p.AdjustFact = Convert.ToDecimal(row["AdjustFact"]);
            if (row["ScoreDiscountMoney"] != DBNull.Value)
                p.ScoreDiscountMoney = Convert.ToDecimal(row["ScoreDiscountMoney"]);
            if (row["ScoreDiscount"] != DBNull.Value)
                p.ScoreDiscount = Convert.ToDecimal(row["ScoreDiscount"]);
            if (row["ShoppingBillDiscountMoney"] != DBNull.Value)
                p.ShoppingBillDiscountMoney = Convert.ToDecimal(row["ShoppingBillDiscountMoney"]);
            if (row["ShoppingBillDiscount"] != DBNull.Value)
                p.ShoppingBillDiscount = Convert.ToDecimal(row["ShoppingBillDiscount"]);
            if (row["CarType"] != DBNull.Value)
                p.CarType =  Convert.ToInt32(row["CarType"]);
            if (row["MobileChargeType"] != DBNull.Value)
                p.MobileChargeType = Convert.ToInt32(row["MobileChargeType"]);
            if (row["ChargeType"] != DBNull.Value)
                p.ChargeType = Convert.ToInt32(row["ChargeType"]);
            if (row["Remark"] != DBNull.Value)
                p.Remark = Convert.ToString(row["Remark"]);
            if (row["PayDateTime"] != DBNull.Value)
                p.PayDateTime = Convert.ToDateTime(row["PayDateTime"]);
            if (row["BillSN"] != DBNull.Value)
                p.BillSN = Convert.ToString(row["BillSN"]);
            if (row["OutRemarkID"] != DBNull.Value)
                p.OutRemarkID = Convert.ToInt32(row["OutRemarkID"]);
            if (row["FeiFanCalcCharge"] != DBNull.Value)
                p.FeiFanCalcCharge = Convert.ToBoolean(row["FeiFanCalcCharge"]);
            if (row["CalcChargeType"] != DBNull.Value)
                p.CalcChargeType =  Convert.ToInt32(row["CalcChargeType"]);
            if (row["UpLoaded"] != DBNull.Value)
                p.UpLoaded = Convert.ToInt32(row["UpLoaded"]);
            // CarTypeName does not come from Park_InChargeCenter itself but from the subquery in
            // SQL_QUERY, so a row from a query without that column fails here.
            if (row["CarTypeName"] != DBNull.Value)
                p.CarTypeName = Convert.ToString(row["CarTypeName"]);
            return p;
        }

        /// <summary>
        /// 转换成对象(字段精简)
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public InChargeCenterModel ConvertToInChargeCenterModel2(DataRow row)
        {
            // Maps only the columns listed below. It needs LicensePlate and EInvoiceID to be
            // present, and ConvertToInChargeCenterModel does not read either of them.
            InChargeCenterModel p = new InChargeCenterModel();
            if (row["CardInId"] != DBNull.Value)
                p.CardInId = Convert.ToInt64(row["CardInId"]);
            // ThirdBusinessId is the only column checked for existence, so this mapper accepts
            // result sets with or without it; every other column here must be present.
            if (row.Table.Columns.Contains("ThirdBusinessId"))
            {
                if (row["ThirdBusinessId"] != DBNull.Value)
                    p.ThirdBusinessId = Convert.ToString(row["ThirdBusinessId"]);
            }
            if (row["CardNo"] != DBNull.Value)
                p.CardNo = Convert.ToString(row["CardNo"]);

            if (row["LicensePlate"] != DBNull.Value)
                p.LicensePlate = Convert.ToString(row["LicensePlate"]);

            if (row["ChargeDateTime"] != DBNull.Value)
                p.ChargeDateTime = Convert.ToDateTime(row["ChargeDateTime"]);

            if (row["ParkTime"] != DBNull.Value)
                p.ParkTime = Convert.ToInt64(row["ParkTime"]);
            if (row["Charge"] != DBNull.Value)
                p.Charge = Convert.ToDecimal(row["Charge"]);
            if (row["Amount"] != DBNull.Value)
                p.Amount = Convert.ToDecimal(row["Amount"]);
            if (row["PayType"] != DBNull.Value)
                p.PayType = Convert.ToInt32(row["PayType"]);
            if (row["BillSN"] != DBNull.Value)
                p.BillSN = Convert.ToString(row["BillSN"]);
            if (row["EInvoiceID"] != DBNull.Value)
                p.EInvoiceID = Convert.ToInt64(row["EInvoiceID"]);
            return p;
        }

        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public List<InChargeCenterModel> GetInChargeCenterModelList(InChargeCenterConditionModel condition)
        {
            // GetWhere's text is appended before formatting. With TopCount = 10 the query begins
            // "SELECT top 10 a.*"; with TopCount null, {0} becomes empty and every matching row is
            // returned.
            string strSQL = string.Format(this.SQL_QUERY + GetWhere(condition),
            condition.TopCount.HasValue ? "top " + condition.TopCount : string.Empty);
            DataTable dt = Db.QueryTable(strSQL);
            List<InChargeCenterModel> list = new List<InChargeCenterModel>();
            // When the table is null or has no rows, the result is an empty list, never null.
            if (dt != null && dt.Rows.Count > 0)
            {
                list.AddRange(dt.Rows.Cast<DataRow>().Select(row => ConvertToInChargeCenterModel(row)));
            }

            return list;
        }

        /// <summary>
        /// 修改指定的中心收费记录的状态
        /// </summary>
        /// <param name="autoId">中心收费AUTOID</param>
        /// <param name="status">状态码 0:未上传1:已上传2:正在上传</param>
        /// <returns>修改是否成功</returns>
        public bool UpdateInChargeCenterUploaded(long autoId, int status)
        {
            // {0} is the AutoID and {1} is the status. Both are numbers, so neither is quoted.
            string strSQL = string.Format(" UPDATE Park_InChargeCenter SET Uploaded ={1} where AutoID = {0} ", autoId, status);
            int result = Db.Excute(strSQL);

            // True when at least one row was changed; false when no row has that AutoID.
            return result > 0;
        }

        /// <summary>
        /// 拼出sql的where条件
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private string GetWhere(InChargeCenterConditionModel condition)
        {
            // "1=1" lets every later filter start with AND, without tracking whether it is the
            // first one.
            StringBuilder sb = new StringBuilder(" WHERE 1=1 ");
            // A null condition returns the bare "WHERE 1=1", which adds no filtering.
            if (condition == null)
            {
                return sb.ToString();
            }

            // Numeric IDs filter only when positive, so 0 or a negative value means "any".
            if (condition.AutoId > 0)
            {
                sb.AppendFormat(" and AutoId = {0} ", condition.AutoId);
            }
            if (!String.IsNullOrEmpty(condition.CardNo))
            {
                // The card number is passed through GetValue4SqlServer and then wrapped in single
                // quotes as a string literal.
                sb.AppendFormat(" AND a.CardNo = '{0}' ", tordenia.os.Util.SqlUtil.GetValue4SqlServer(condition.CardNo));
            }
            if (condition.CardInId > 0)
            {
                sb.AppendFormat(" AND a.CardInId ={0} ", condition.CardInId);
            }
            // This is an exact match on the charge time, unlike the range filter from
            // ChargeBeginDate and ChargeEndDate below; both can apply at once.
            if (!tordenia.os.Util.DateUtil.IsEmpty(condition.ChargeDateTime))
            {
                sb.AppendFormat(" AND a.ChargeDateTime = '{0}'", tordenia.os.Util.DateUtil.Format(condition.ChargeDateTime));
            }

            if (!String.IsNullOrEmpty(condition.BillSN))
            {
                sb.AppendFormat(" AND a.BillSN = '{0}' ", tordenia.os.Util.SqlUtil.GetValue4SqlServer(condition.BillSN));
            }
            // LastDays replaces any ChargeBeginDate and ChargeEndDate given, and writes the new
            // values back into the caller's condition object. For example, at 15:30 with LastDays
            // = 3, the begin date is midnight three days earlier and the end date is 15:30 today;
            // LastDays = 0 covers today from midnight.
            if (condition.LastDays != null)
            {
                DateTime now = DateTime.Now;
                DateTime start = now.AddDays(-1 * condition.LastDays.Value);
                condition.ChargeBeginDate = new DateTime(start.Year, start.Month, start.Day);
                condition.ChargeEndDate = now;
            }
            // Both bounds are inclusive, and either one may be given alone.
            if (!tordenia.os.Util.DateUtil.IsEmpty(condition.ChargeBeginDate))
            {
                sb.AppendFormat(" AND a.ChargeDateTime >= '{0}'", tordenia.os.Util.DateUtil.Format(condition.ChargeBeginDate));
            }
            if (!tordenia.os.Util.DateUtil.IsEmpty(condition.ChargeEndDate))
            {
                sb.AppendFormat(" AND a.ChargeDateTime <= '{0}'", tordenia.os.Util.DateUtil.Format(condition.ChargeEndDate));
            }
            // Uploaded = 0 also matches NULL, so rows never given a status count as not uploaded.
            // Any other value, such as 1 or 2, must match exactly.
            if (condition.Uploaded != null)
            {
                if (condition.Uploaded == 0)
                {
                    sb.Append(" AND (a.Uploaded = 0 OR a.Uploaded is null) ");
                }
                else
                {
                    sb.AppendFormat(" AND a.Uploaded = {0} ", condition.Uploaded);
                }
            }

            // The text starts with " WHERE". The caller appends it directly after SQL_QUERY's
            // alias "a", so the filters can refer to a.* columns.
            return sb.ToString();
        }
    }
}
