/*
 * Reads charge records from the Park_InOutChargeCenter table into InOutChargeCenterModel objects
 * and sets their upload status, building every statement as SQL text run through one shared
 * DbContext. GetInOutChargeCenterModelList joins the SQL_QUERY select with the WHERE clause that
 * GetWhere builds from a condition object, fills in an optional TOP clause, and maps each returned
 * row with ConvertToInOutChargeCenterModel. UpdateInOutChargeCenterUploaded writes a new Uploaded
 * value for one AutoID, and GetWhere's Uploaded filter reads that same column back, treating 0 and
 * NULL alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using TordeNia.Common.Data;
using ALROREN.Park.Entity;
using tordenia.os.Util;

namespace ALROREN.Park.Deal
{
    /// <summary>
    /// SQL Server version of InOutChargeCenterDao; it keeps no state beyond the DbContext handed to
    /// the constructor.
    /// </summary>
    public class InOutChargeCenterDaoSqlServer : InOutChargeCenterDao
    {
        private TordeNia.Common.Data.DbContext _db;
         
        /// <summary>
        /// Base select; {0} takes either "top N" or nothing, and the WHERE clause is appended
        /// straight after the alias a, so the text must end there. The subquery adds a CarTypeName
        /// column, which is NULL when no Park_CarType row has a matching CarTypeID.
        /// </summary>
        const string SQL_QUERY = @" 
            SELECT {0} a.*
            ,(select top 1 CarTypeName from Park_CarType where CarTypeID=a.CarType) CarTypeName 
            FROM Park_InOutChargeCenter a ";

        protected TordeNia.Common.Data.DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// The context is stored as given and used for every query and update this class runs.
        /// </summary>
        public InOutChargeCenterDaoSqlServer(TordeNia.Common.Data.DbContext db) {
            _db = db;
        }

        #region InOutChargeCenterDaoSqlServer

        /// <summary>
        /// Builds a model from one row, copying each column only when it is not DBNull, so NULL
        /// columns leave the model's defaults in place. Most columns are read without checking that
        /// they exist, so a row lacking one of them makes the DataRow indexer throw; only
        /// ChargeType, Remark, PayDateTime and CarTypeName are checked with Columns.Contains first.
        /// </summary>
        public InOutChargeCenterModel ConvertToInOutChargeCenterModel(DataRow row)
        {
            InOutChargeCenterModel model = new InOutChargeCenterModel();
            if (row["AutoId"] != DBNull.Value)
            {
                model.AutoId = Convert.ToInt64(row["AutoId"]);
            }
            if (row["CardNo"] != DBNull.Value)
            {
                model.CardNo = Convert.ToString(row["CardNo"]);
            }
            // LicensePlate comes from CardID; when that is NULL it takes CardNo, which is why
            // CardNo must be read first. If both are NULL, LicensePlate gets whatever CardNo was
            // left holding.
            if (row["CardID"] != DBNull.Value)
            {
                model.LicensePlate = Convert.ToString(row["CardID"]);
            }
            else
            {
                model.LicensePlate = model.CardNo;
            }
            if (row["CardInId"] != DBNull.Value)
            {
                model.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            if (row["ChargeDateTime"] != DBNull.Value)
            {
                model.ChargeDateTime =
                    Convert.ToDateTime(row["ChargeDateTime"]);
            }
            if (row["ChargeWorkStationNo"] != DBNull.Value)
            {
                model.ChargeWorkStationNo =
                    Convert.ToString(row["ChargeWorkStationNo"]);
            }
            if (row["CenterCharge"] != DBNull.Value)
            {
                model.CenterCharge =
                    Convert.ToBoolean(row["CenterCharge"]);
            }
            if (row["DeviceCharge"] != DBNull.Value)
            {
                model.DeviceCharge =
                    Convert.ToBoolean(row["DeviceCharge"]);
            }
            if (row["ParkTime"] != DBNull.Value)
            {
                model.ParkTime =
                    Convert.ToInt64(row["ParkTime"]);
            }
            if (row["ChargeInDateTime"] != DBNull.Value)
            {
                model.ChargeInDateTime =
                    Convert.ToDateTime(row["ChargeInDateTime"]);
            }
            if (row["ChargeOutDateTime"] != DBNull.Value)
            {
                model.ChargeOutDateTime =
                    Convert.ToDateTime(row["ChargeOutDateTime"]);
            }
            if (row["ChargeTime"] != DBNull.Value)
            {
                model.ChargeTime = Convert.ToInt64(row["ChargeTime"]);
            }
            if (row["Charge"] != DBNull.Value)
            {
                model.Charge =
                    Convert.ToDecimal(row["Charge"]);
            }
            if (row["Amount"] != DBNull.Value)
            {
                model.Amount =
                    Convert.ToDecimal(row["Amount"]);
            }
            if (row["Discount"] != DBNull.Value)
            {
                model.Discount =
                    Convert.ToDecimal(row["Discount"]);
            }
            if (row["DiscountParktime"] != DBNull.Value)
            {
                model.DiscountParktime =
                    Convert.ToInt32(row["DiscountParktime"]);
            }
            if (row["DiscountMoney"] != DBNull.Value)
            {
                model.DiscountMoney =
                    Convert.ToDecimal(row["DiscountMoney"]);
            }
            if (row["Aeceivable"] != DBNull.Value)
            {
                model.Aeceivable =
                    Convert.ToDecimal(row["Aeceivable"]);
            }
            if (row["Charger"] != DBNull.Value)
            {
                model.Charger =
                    Convert.ToInt32(row["Charger"]);
            }
            if (row["PayType"] != DBNull.Value)
            {
                model.PayType =
                    Convert.ToInt32(row["PayType"]);
            }
            if (row["IsFree"] != DBNull.Value)
            {
                model.IsFree =
                    Convert.ToBoolean(row["IsFree"]);
            }
            if (row["BusinessNumber"] != DBNull.Value)
            {
                model.BusinessNumber =
                    Convert.ToString(row["BusinessNumber"]);
            }
            if (row["POSNumber"] != DBNull.Value)
            {
                model.POSNumber = Convert.ToString(row["POSNumber"]);
            }
            if (row["ExchangeId"] != DBNull.Value)
            {
                model.ExchangeId = Convert.ToString(row["ExchangeId"]);
            }
            if (row["AdjustDiscount"] != DBNull.Value)
            {
                model.AdjustDiscount = Convert.ToBoolean(row["AdjustDiscount"]);
            }
            if (row["AdjustGap"] != DBNull.Value)
            {
                model.AdjustGap = Convert.ToDecimal(row["AdjustGap"]);
            }
            if (row["PrintBill"] != DBNull.Value)
            {
                model.PrintBill = Convert.ToBoolean(row["PrintBill"]);
            }
            if (row["AdjustFreeType"] != DBNull.Value)
            {
                model.AdjustFreeType = Convert.ToInt32(row["AdjustFreeType"]);
            }
            
            if (row["AdjustRcv"] != DBNull.Value)
            {
                model.AdjustRcv = Convert.ToDecimal(row["AdjustRcv"]);
            }
            if (row["AdjustFact"] != DBNull.Value)
            {
                model.AdjustFact = Convert.ToDecimal(row["AdjustFact"]);
            }
            if (row["ScoreDiscountMoney"] != DBNull.Value)
            {
                model.ScoreDiscountMoney =
                    Convert.ToDecimal(row["ScoreDiscountMoney"]);
            }
            if (row["ScoreDiscount"] != DBNull.Value)
            {
                model.ScoreDiscount =
                    Convert.ToDecimal(row["ScoreDiscount"]);
            }

            if (row["ShoppingBillDiscountMoney"] != DBNull.Value)
            {
                model.ShoppingBillDiscountMoney = Convert.ToDecimal(row["ShoppingBillDiscountMoney"]);
            }
            if (row["ShoppingBillDiscount"] != DBNull.Value)
            {
                model.ShoppingBillDiscount = Convert.ToDecimal(row["ShoppingBillDiscount"]);
            }
            
            if (row["CarType"] != DBNull.Value)
            {
                model.CarType = Convert.ToInt32(row["CarType"]);
            }          
            if (row["MobileChargeType"] != DBNull.Value)
            {
                model.MobileChargeType = Convert.ToInt32(row["MobileChargeType"]);
            }
            if (row.Table.Columns.Contains("ChargeType") && row["ChargeType"] != DBNull.Value)
            {
                model.ChargeType = Convert.ToInt32(row["ChargeType"]);
            }

            if (row.Table.Columns.Contains("Remark") && row["Remark"] != DBNull.Value)
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }

            if (row.Table.Columns.Contains("PayDateTime") && row["PayDateTime"] != DBNull.Value)
            {
                model.PayDateTime = Convert.ToDateTime(row["PayDateTime"]);
            }
            if (row["BillSN"] != DBNull.Value)
            {
                model.BillSN = Convert.ToString(row["BillSN"]);
            }
            if (row["OutRemarkID"] != DBNull.Value)
            {
                model.OutRemarkID = Convert.ToInt32(row["OutRemarkID"]);
            }
            if (row["FeiFanCalcCharge"] != DBNull.Value)
            {
                model.FeiFanCalcCharge = Convert.ToBoolean(row["FeiFanCalcCharge"]);
            }
            if (row["CalcChargeType"] != DBNull.Value)
            {
                model.CalcChargeType = Convert.ToInt32(row["CalcChargeType"]);
            }
            if (row["UpLoaded"] != DBNull.Value)
            {
                model.UpLoaded = Convert.ToInt32(row["UpLoaded"]);
            }
            // CarTypeName only exists when the row came from SQL_QUERY's subquery, so rows from
            // other selects skip it.
            if (row.Table.Columns.Contains("CarTypeName") && row["CarTypeName"] != DBNull.Value)
            {
                model.CarTypeName = Convert.ToString(row["CarTypeName"]);
            }
            return model;
        }
       
        /// <summary>
        /// Runs the filtered select and maps every row. With TopCount 20 the text starts "SELECT
        /// top 20 a.*"; without it {0} becomes empty and all matching rows come back. The result is
        /// an empty list, never null, when the query returns null or no rows.
        /// </summary>
        public List<InOutChargeCenterModel> GetInOutChargeCenterModelList(InOutChargeCenterConditionModel condition)
        {
            string strSql = string.Format(SQL_QUERY + GetWhere(condition), condition.TopCount.HasValue ? "top " + condition.TopCount : string.Empty);
            DataTable dt = Db.QueryTable(strSql);
            List<InOutChargeCenterModel> list = new List<InOutChargeCenterModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                // Rows are mapped in the order the table returns them; no ORDER BY is added, so
                // that order is whatever SQL Server yields.
                list.AddRange(dt.Rows.Cast<DataRow>().Select(row => ConvertToInOutChargeCenterModel(row)));
            }
            return list;
        }
        /// <summary>
        /// Sets Uploaded to status for the row whose AutoID matches and returns true when the
        /// database reports at least one affected row, false when no row matched.
        /// </summary>
        public bool UpdateInOutChargeCenterUploaded(long autoId,int status)
        {
            string strSql = string.Format(
           @" UPDATE Park_InOutChargeCenter SET Uploaded ={1} where AutoID = {0} ", autoId, status);
            int result = Db.Excute(strSql);
            return result > 0;
        }

        /// <summary>
        /// Builds the WHERE clause from the condition. It starts with "1=1" so every filter can be
        /// appended as " AND ..." without tracking which one comes first; a null condition
        /// therefore yields a clause that matches every row. Filters whose value is zero, null or
        /// empty are left out.
        /// </summary>
        private string GetWhere(InOutChargeCenterConditionModel condition)
        {
            StringBuilder sb = new StringBuilder(" WHERE 1=1 ");
            if (condition == null)
            {
                return sb.ToString();
            }
            if (condition.AutoId > 0)
            {
                sb.AppendFormat(" and AutoId = {0} ", condition.AutoId);
            }
            if (!string.IsNullOrEmpty(condition.CardNo))
            {
                sb.AppendFormat(" AND a.CardNo = '{0}' ", SqlUtil.GetValue4SqlServer(condition.CardNo));
            }
            if (condition.CardInId.HasValue && condition.CardInId.Value > 0)
            {
                sb.AppendFormat(" AND a.CardInId ={0} ", condition.CardInId);
            }
            if (!DateUtil.IsEmpty(condition.ChargeDateTime))
            {
                sb.AppendFormat(" AND a.ChargeDateTime = '{0}'", DateUtil.Format(condition.ChargeDateTime));
            }
            if (!string.IsNullOrEmpty(condition.BillSN))
            {
                sb.AppendFormat(" AND a.BillSN = '{0}' ", SqlUtil.GetValue4SqlServer(condition.BillSN));
            }
            // LastDays replaces any ChargeBeginDate and ChargeEndDate by writing them back onto
            // the caller's condition object. Example: at 15:30 with LastDays 3, the start is
            // midnight three days earlier and the end is the current moment, so the range spans
            // three days plus fifteen and a half hours.
            if (condition.LastDays != null)
            {
                DateTime now = DateTime.Now;
                DateTime startdate = now.AddDays(-1 * condition.LastDays.Value);
                condition.ChargeBeginDate = new DateTime(startdate.Year, startdate.Month, startdate.Day);
                condition.ChargeEndDate = now;
            }
            // Both range bounds are inclusive, and either can be used alone for an open-ended
            // range.
            if (!DateUtil.IsEmpty(condition.ChargeBeginDate))
            {
                sb.AppendFormat(" AND a.ChargeDateTime >= '{0}'", DateUtil.Format(condition.ChargeBeginDate));
            }
            if (!DateUtil.IsEmpty(condition.ChargeEndDate))
            {
                sb.AppendFormat(" AND a.ChargeDateTime <= '{0}'", DateUtil.Format(condition.ChargeEndDate));
            }
            // Uploaded 0 also matches rows where the column is NULL, so rows never marked count as
            // not uploaded; any other value must match exactly.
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
            return sb.ToString();
        }
        #endregion InOutChargeCenterDaoSqlServer
    }
}
