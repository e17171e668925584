/*
 * Reads and writes Park_ShoppingBill rows in SQL Server through a DbContext, building the SQL text
 * with string.Format. Every query reuses SQL_GET, appends a WHERE and ORDER BY, and maps each
 * returned DataRow through ProcessResultSet into a ShoppingBillModel. Inserts, updates and deletes
 * go through Db.Excute and return its result. Many filters treat a row as unused when Used is null
 * or anything other than 1. Quoted string values pass through EscapeSql or
 * TSqlBuilder.GetValue4SqlServer before being placed in the text.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ALROREN.Park.ShoppingBill
{
    public class ShoppingBillDaoSqlServer : ShoppingBillDao
    {
        /// <summary>
        /// Base select shared by every list and single-row query; callers append clauses after the
        /// last join, so it must end without WHERE or ORDER BY. The LEFT JOINs keep bills with no
        /// discount, card or in-data match and yield nulls in those columns, and a bill matching
        /// several joined rows comes back once per match. CalcFlag here is the constant 1, not a
        /// table column.
        /// </summary>
        protected const string SQL_GET = @"
            SELECT a.ShoppingBillID,a.BarCode,a.ShoppingBillNumber,a.ShoppingDateTime,a.ShoppingMoney,a.CardID
                   ,a.CardNo,a.BusinessID,a.DiscountID,a.ShoppingDevID,a.RecordType,a.CalcAmount,a.RealAmount,a.UsedType
                   ,a.CalcDatetime,a.WorkstationNo,a.ChargeSeqNo,a.Used,a.UseDatetime,a.SourceFlag,a.OrderNo,1 as CalcFlag
                   ,d.LicensePlate
                   ,b.DiscountName,b.PresentType,b.DiscountRate
                   ,c.NumNo
              FROM Park_ShoppingBill a LEFT JOIN Park_DiscountSet b ON a.BusinessID=b.BusinessID AND a.DiscountID=b.DiscountID 
         LEFT JOIN pub_cardinfo c ON a.CardNo=c.CardNo
         LEFT JOIN Park_InData d ON a.CardNo=d.CardNo";


        /// <summary>
        /// The {0} placeholder receives the value list built by InsertShoppingBill, which must give
        /// values in exactly this column order; ShoppingBillID is absent from the list.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Park_ShoppingBill
                       (BarCode,ShoppingBillNumber,ShoppingDateTime,ShoppingMoney,CardID
                        ,CardNo,BusinessID,DiscountID,ShoppingDevID,RecordType,CalcAmount,RealAmount,UsedType
                        ,CalcDatetime,WorkstationNo,ChargeSeqNo,Used,UseDatetime,SourceFlag,OrderNo)
                 VALUES
                       ({0})";

        /// <summary>
        /// Set once by the constructor and used for every statement this class runs.
        /// </summary>
        readonly TordeNia.Common.Data.DbContext _db;
        protected TordeNia.Common.Data.DbContext Db { get { return _db; } }


        public ShoppingBillDaoSqlServer(TordeNia.Common.Data.DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted literal, e.g. O'Neil becomes
        /// O''Neil; null stays null, which then appends as nothing, leaving '' in the SQL.
        /// </summary>
        static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// Maps one SQL_GET row to a model. Nullable columns are copied only when not DBNull, so
        /// the model keeps its defaults otherwise. ShoppingBillID is converted without that check,
        /// and string columns go through Convert.ToString, which turns DBNull into an empty string.
        /// </summary>
        public ShoppingBillModel ProcessResultSet(System.Data.DataRow row)
        {
            ShoppingBillModel res = new ShoppingBillModel();
            res.ShoppingBillID = Convert.ToInt64(row["ShoppingBillID"]);
            res.BarCode = Convert.ToString(row["BarCode"]);
            res.ShoppingBillNumber = Convert.ToString(row["ShoppingBillNumber"]);
            if (DBNull.Value != row["ShoppingDateTime"])
            {
                res.ShoppingDateTime = Convert.ToDateTime(row["ShoppingDateTime"]);
            }
            if (DBNull.Value != row["ShoppingMoney"])
            {
                res.ShoppingMoney = Convert.ToDecimal(row["ShoppingMoney"]);
            }
            res.CardID = Convert.ToString(row["CardID"]);
            res.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["BusinessID"])
            {
                res.BusinessID = Convert.ToInt32(row["BusinessID"]);
            }
            if (DBNull.Value != row["DiscountID"])
            {
                res.DiscountID = Convert.ToInt32(row["DiscountID"]);
            }
            if (DBNull.Value != row["ShoppingDevID"])
            {
                res.ShoppingDevID = Convert.ToInt32(row["ShoppingDevID"]);
            }
            if (DBNull.Value != row["RecordType"])
            {
                res.RecordType = Convert.ToInt32(row["RecordType"]);
            }
            if (DBNull.Value != row["CalcAmount"])
            {
                res.CalcAmount = Convert.ToDecimal(row["CalcAmount"]);
            }
            if (DBNull.Value != row["RealAmount"])
            {
                res.RealAmount = Convert.ToDecimal(row["RealAmount"]);
            }
            if (DBNull.Value != row["UsedType"])
            {
                res.UsedType = Convert.ToInt32(row["UsedType"]);
            }
            if (DBNull.Value != row["CalcDateTime"])
            {
                res.CalcDateTime = Convert.ToDateTime(row["CalcDateTime"]);
            }
            if (DBNull.Value != row["WorkStationNo"])
            {
                res.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            }
            if (DBNull.Value != row["ChargeSeqNo"])
            {
                res.ChargeSeqNo = Convert.ToInt32(row["ChargeSeqNo"]);
            }
            if (DBNull.Value != row["Used"])
            {
                res.Used = Convert.ToBoolean(row["Used"]);
            }
            if (DBNull.Value != row["UseDatetime"])
            {
                res.UseDatetime = Convert.ToDateTime(row["UseDatetime"]);
            }
            if (DBNull.Value != row["SourceFlag"])
            {
                res.SourceFlag = Convert.ToInt32(row["SourceFlag"]);
            }
            res.OrderNo = Convert.ToString(row["OrderNo"]);
            res.NumNo = Convert.ToString(row["NumNo"]);
            // NumNo comes from the card-info join; with no matching card it is empty, and the
            // bill's CardID is used instead, e.g. CardID C01 with no pub_cardinfo row gives NumNo
            // C01.
            if (string.IsNullOrEmpty(res.NumNo))
            {
                res.NumNo = res.CardID;
            }
            res.DiscountName = Convert.ToString(row["DiscountName"]);
            if (DBNull.Value != row["PresentType"])
            {
                res.PresentType = Convert.ToInt32(row["PresentType"]);
            }
            if (DBNull.Value != row["DiscountRate"])
            {
                res.DiscountRate = Convert.ToInt32(row["DiscountRate"]);
            }
            // Rows from SQL_GET always carry 1 here, so every model mapped from them has CalcFlag
            // 1.
            if (DBNull.Value != row["CalcFlag"])
            {
                res.CalcFlag = Convert.ToInt32(row["CalcFlag"]);
            }
            return res;
        }

        /// <summary>
        /// Builds the VALUES list field by field in SQL_INSERT's column order: text goes in single
        /// quotes, numbers are appended as their ToString text, and empty dates become null.
        /// </summary>
        public int InsertShoppingBill(ShoppingBillModel tollDataModel)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("'").Append(ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(tollDataModel.BarCode)).Append("',");
            builder.Append("'").Append(EscapeSql(tollDataModel.ShoppingBillNumber)).Append("',");
            // DateUtil.IsEmpty decides whether a date is written as SQL null rather than a
            // literal; CalcDateTime and UseDatetime below follow the same rule.
            if (ALROREN.Center.Comm.DateUtil.IsEmpty(tollDataModel.ShoppingDateTime))
            {
                builder.Append("null,");
            }
            else
            {
                builder.Append("").Append(ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(tollDataModel.ShoppingDateTime)).Append(",");
            }
            // Numeric fields go in unquoted, using the default ToString text of each value.
            builder.Append("").Append(tollDataModel.ShoppingMoney).Append(",");
            builder.Append("'").Append(EscapeSql(tollDataModel.CardID)).Append("',");
            builder.Append("'").Append(EscapeSql(tollDataModel.CardNo)).Append("',");
            builder.Append("").Append(tollDataModel.BusinessID).Append(",");
            builder.Append("").Append(tollDataModel.DiscountID).Append(",");
            builder.Append("").Append(tollDataModel.ShoppingDevID).Append(",");
            builder.Append("").Append(tollDataModel.RecordType).Append(",");
            builder.Append("").Append(tollDataModel.CalcAmount).Append(",");
            builder.Append("").Append(tollDataModel.RealAmount).Append(",");
            builder.Append("").Append(tollDataModel.UsedType).Append(",");
            if (ALROREN.Center.Comm.DateUtil.IsEmpty(tollDataModel.CalcDateTime))
            {
                builder.Append("null,");
            }
            else
            {
                builder.Append("").Append(ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(tollDataModel.CalcDateTime)).Append(",");
            }
            builder.Append("'").Append(EscapeSql(tollDataModel.WorkStationNo)).Append("',");
            builder.Append("").Append(tollDataModel.ChargeSeqNo).Append(",");
            // The bool is stored as 1 or 0, which matches the ISNULL(Used,0)<>1 test that the
            // unused filters apply.
            builder.Append("").Append(tollDataModel.Used ? 1 : 0).Append(",");
            if (ALROREN.Center.Comm.DateUtil.IsEmpty(tollDataModel.UseDatetime))
            {
                builder.Append("null,");
            }
            else
            {
                builder.Append("").Append(ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(tollDataModel.UseDatetime)).Append(",");
            }
            builder.Append("").Append(tollDataModel.SourceFlag).Append(",");
            // The last value has no trailing comma because it closes the list.
            builder.Append("'").Append(EscapeSql(tollDataModel.OrderNo)).Append("'");
            return Db.Excute(string.Format(SQL_INSERT, builder));
        }

        /// <summary>
        /// Removes every bill with this bar code, whatever its Used state.
        /// </summary>
        public int DeleteShoppingBillByBarCode(string barcode)
        {
            return Db.Excute(string.Format("DELETE FROM Park_ShoppingBill WHERE BarCode='{0}'", ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(barcode)));
        }

        /// <summary>
        /// Only rows whose Used is null or not 1 are removed, so bills already used are kept.
        /// </summary>
        public int DeleteUnusedShoppingBillByCardId(string workStationNo, string cardId)
        {
            return Db.Excute(string.Format("DELETE FROM Park_ShoppingBill WHERE CardID='{0}' and WorkStationNo='{1}' and ISNULL(Used,0)<>1", EscapeSql(cardId), EscapeSql(workStationNo)));
        }

        public int DeleteUnusedShoppingBillByOrderNo(string orderNo)
        {
            return Db.Excute(string.Format("DELETE FROM Park_ShoppingBill WHERE OrderNo='{0}' and ISNULL(Used,0)<>1", EscapeSql(orderNo)));
        }

        /// <summary>
        /// Placeholders are {0} workstation, {1} card and {2} order, matching the argument order
        /// given to string.Format; change the two together.
        /// </summary>
        public int UpdateUnusedOrderNoByCardId(string workStationNo, string cardId, string orderNo)
        {
            return Db.Excute(string.Format("UPDATE Park_ShoppingBill SET OrderNo='{2}' WHERE CardId='{1}' and WorkStationNo='{0}' and ISNULL(Used,0)<>1", EscapeSql(workStationNo), EscapeSql(cardId), EscapeSql(orderNo)));
        }

        /// <summary>
        /// Same update as the overload above, but across every workstation for the card.
        /// </summary>
        public int UpdateUnusedOrderNoByCardId(string cardId, string orderNo)
        {
            return Db.Excute(string.Format("UPDATE Park_ShoppingBill SET OrderNo='{1}' WHERE CardId='{0}' and ISNULL(Used,0)<>1", EscapeSql(cardId), EscapeSql(orderNo)));
        }

        /// <summary>
        /// Each list method returns an empty list rather than null when the query yields no rows,
        /// and puts the newest ShoppingDateTime first.
        /// </summary>
        public List<ShoppingBillModel> GetShoppingBillListByCardId(string cardId)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId)));
            List<ShoppingBillModel> tollDataList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    tollDataList.Add(ProcessResultSet(row));
                }
            }
            return tollDataList;
        }

        /// <summary>
        /// Like GetShoppingBillListByCardId, but limited to rows whose Used is null or not 1.
        /// </summary>
        public List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string cardId)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' and ISNULL(a.Used,0)<>1 ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId)));
            List<ShoppingBillModel> billList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    billList.Add(ProcessResultSet(row));
                }
            }
            return billList;
        }

        /// <summary>
        /// Adds a workstation match to the card and unused filters.
        /// </summary>
        public List<ShoppingBillModel> GetUnusedShoppingBillListByCardId(string workStationNo, string cardId)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' and a.WorkStationNo='{2}' and ISNULL(a.Used,0)<>1 ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId), EscapeSql(workStationNo)));
            List<ShoppingBillModel> billList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    billList.Add(ProcessResultSet(row));
                }
            }
            return billList;
        }

        /// <summary>
        /// Keeps only bills for the order whose CardId differs from BarCode, so rows where the two
        /// are equal are left out; under SQL null rules, a row with either value null also fails
        /// the &lt;&gt; test.
        /// </summary>
        public List<ShoppingBillModel> GetShoppingBillListWithoutLPByOrderNo(string orderNo)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.OrderNo='{1}' and a.CardId<>a.BarCode ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(orderNo)));
            List<ShoppingBillModel> tollDataList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    tollDataList.Add(ProcessResultSet(row));
                }
            }
            return tollDataList;
        }

        /// <summary>
        /// Same CardId-differs-from-BarCode filter, keyed by card instead of by order.
        /// </summary>
        public List<ShoppingBillModel> GetShoppingBillListWithoutLP(string cardId)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' and a.CardId<>a.BarCode ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId)));
            List<ShoppingBillModel> tollDataList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    tollDataList.Add(ProcessResultSet(row));
                }
            }
            return tollDataList;
        }

        /// <summary>
        /// Combines the card, workstation, CardId-differs-from-BarCode and unused filters.
        /// </summary>
        public List<ShoppingBillModel> GetUnusedShoppingBillListWithoutLP(string workStationNo, string cardId)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' and a.WorkStationNo='{2}' and a.CardId<>a.BarCode and ISNULL(a.Used,0)<>1 ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId), EscapeSql(workStationNo)));
            List<ShoppingBillModel> billList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    billList.Add(ProcessResultSet(row));
                }
            }
            return billList;
        }

        public List<ShoppingBillModel> GetCalcedShoppingBillListByCardId(string workStationNo, string cardId)
        {
            // Besides the card, workstation and unused tests, requires the table's CalcFlag column
            // to equal 1.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.CardId='{1}' and a.WorkStationNo='{2}' and a.CalcFlag=1 and ISNULL(a.Used,0)<>1 ORDER BY a.ShoppingDateTime DESC", SQL_GET, EscapeSql(cardId), EscapeSql(workStationNo)));
            List<ShoppingBillModel> billList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    billList.Add(ProcessResultSet(row));
                }
            }
            return billList;
        }

        /// <summary>
        /// Counts the matching unused rows through Db.GetSingle&lt;int&gt; and returns true for one
        /// or more.
        /// </summary>
        public bool ExistCalcedShoppingBill(string workStationNo, string cardId)
        {
            int count = Db.GetSingle<int>(string.Format("SELECT COUNT(*) FROM Park_ShoppingBill WHERE CardId='{0}' and WorkStationNo='{1}' and CalcFlag=1 and ISNULL(Used,0)<>1", EscapeSql(cardId), EscapeSql(workStationNo)));
            return count > 0;
        }

        /// <summary>
        /// Same check, keyed only by order number.
        /// </summary>
        public bool ExistCalcedShoppingBill(string orderNo)
        {
            int count = Db.GetSingle<int>(string.Format("SELECT COUNT(*) FROM Park_ShoppingBill WHERE OrderNo='{0}' and CalcFlag=1 and ISNULL(Used,0)<>1", EscapeSql(orderNo)));
            return count > 0;
        }

        /// <summary>
        /// Returns the bill with the latest ShoppingDateTime among those with this bar code, or
        /// null when there is none.
        /// </summary>
        public ShoppingBillModel GetShoppingBillByBarCode(string barcode)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.BarCode='{1}' ORDER BY a.ShoppingDateTime DESC", SQL_GET, ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(barcode)));
            if (dt != null && dt.Rows.Count > 0)
            {
                return ProcessResultSet(dt.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// recordType is formatted as an unquoted integer, and only the order's unused rows are
        /// returned.
        /// </summary>
        public List<ShoppingBillModel> GetShoppingBillByRecordType(string orderNo, int recordType)
        {
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE a.RecordType={1} and a.OrderNo='{2}' and ISNULL(a.Used,0)<>1 ORDER BY a.ShoppingDateTime DESC", SQL_GET, recordType, EscapeSql(orderNo)));
            List<ShoppingBillModel> billList = new List<ShoppingBillModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    billList.Add(ProcessResultSet(row));
                }
            }
            return billList;
        }
    }
}
