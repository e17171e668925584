/*
 * Wraps payment-order database access for a parking system. Each method builds a SqlParameter
 * array or SQL text, passes it to a DbHelperMSSQL stored-procedure or query call, and maps the
 * returned rows to Entity.Pay_Order through its GetInfo and GetList helpers. Add creates an order
 * and returns the number written to an output parameter; Update, Get, GetByNumNo and CheckStatus
 * then work on a single order. GetHistory and GetHistoryList read Pay_Order and Pay_OrderHistory
 * together with UNION ALL. The class keeps no state beyond two SQL constants, and its single-row
 * lookups return a blank entity on no match, except GetHistory, which returns null.
 */
namespace ALROREN.Park.BLL
{
    using ALROREN.Park.Entity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using ALROREN.Center.WSModel;

    public class Pay_Order
    {
        /// <summary>
        /// Select list for the live table. Its columns are in the same order as SQL_GET_HISTORY so
        /// that GetHistory and GetHistoryList can join the two with UNION ALL.
        /// </summary>
        private const string SQL_GET = @"
            SELECT OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime,PurposeType
              FROM Pay_Order a
        ";

        /// <summary>
        /// Same columns as SQL_GET, read from the history table. UNION ALL needs the same column
        /// count and compatible types, so a change to one constant must be made in both.
        /// </summary>
        private const string SQL_GET_HISTORY = @"
            SELECT OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime,PurposeType
              FROM Pay_OrderHistory a
        ";

        /// <summary>
        /// Returns a new instance on every call; nothing is cached or shared between callers.
        /// </summary>
        public static Pay_Order Instance()
        {
            return new Pay_Order();
        }

        public Pay_Order() { }


        /// <summary>
        /// 新增Pay_Order，返回OrderNo
        /// </summary>
        public string Add(int cardMaterial, long cardInId, string barCode, int voucherType
            ,int ctrlAddr, string cardID, string cardNo, DateTime? chargeStartTime,string workstationNo = "", int operID = 0)
        {
            int r = 0;
            // Values below are set by array index, not by name, so inserting a parameter here
            // shifts every later p[n] assignment.
            SqlParameter[] p = {
                                   new SqlParameter(
                                       "@OrderNo", SqlDbType.VarChar, 32)                                       
                                   ,new SqlParameter(
                                       "@CardInId", SqlDbType.BigInt)
                                   ,new SqlParameter (
                                       "@BarCode", SqlDbType.VarChar, 30)
                                   ,new SqlParameter(
                                       "@VoucherType", SqlDbType.SmallInt)
                                   ,new SqlParameter(
                                       "@OperID", SqlDbType.Int, 4)
                                   ,new SqlParameter(
                                       "@WorkstationNo", SqlDbType.VarChar, 50)
                                   ,new SqlParameter(
                                       "@SourceFlag", SqlDbType.SmallInt)
                                   ,new SqlParameter(
                                       "@CardMaterial", SqlDbType.SmallInt)
                                   ,new SqlParameter(
                                       "@CardID", SqlDbType.VarChar, 20)
                                   ,new SqlParameter(
                                       "@CardNo", SqlDbType.VarChar, 20)
                                   ,new SqlParameter(
                                       "@Alipay", SqlDbType.VarChar, 128)
                                   ,new SqlParameter(
                                       "@ChargeStartTime",SqlDbType.DateTime)
                               };
            // @OrderNo is output-only: the procedure fills it, and Add returns its string form as
            // the new order number.
            p[0].Direction = ParameterDirection.Output;
            p[1].Value = cardInId;
            p[2].Value = barCode;
            p[3].Value = voucherType;
            p[4].Value = operID;
            p[5].Value = workstationNo;
            // The ctrlAddr argument is sent as @SourceFlag; there is no parameter under its own
            // name.
            p[6].Value = ctrlAddr;
            p[7].Value = cardMaterial;
            p[8].Value = cardID;
            p[9].Value = cardNo;
            // When ctrlAddr is -3, the workstationNo string is also sent as @Alipay. For example,
            // ctrlAddr -3 with workstationNo "X" puts "X" in both @WorkstationNo and @Alipay; any
            // other ctrlAddr sends an empty @Alipay.
            if (ctrlAddr == -3)
            {
                p[10].Value = workstationNo;
            }
            else
            {
                p[10].Value = "";
            }
            // Null and DateTime.MinValue both become a null parameter value, so callers may pass
            // MinValue to mean no start time.
            p[11].Value = chargeStartTime == null || chargeStartTime == DateTime.MinValue ? (DateTime?)null : chargeStartTime;
            
            TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_ADD", p, out r);
            return p[0].Value.ToString();
        }

        /// <summary>
        /// 更新Pay_Order状态
        /// </summary>
        public bool Update(Entity.Pay_Order entity)
        {
            // r receives the affected-row count from the procedure, and Update returns true only
            // when it is greater than zero.
            int r = 0;
            SqlParameter[] p = {
                                   new SqlParameter(
                                       "@OrderNo", SqlDbType.VarChar, 32)
                                   ,new SqlParameter(
                                       "@PayType", SqlDbType.SmallInt)
                                   ,new SqlParameter (
                                       "@Aeceivable", SqlDbType.Decimal)
                                   ,new SqlParameter(
                                       "@Amount", SqlDbType.Decimal)
                                   ,new SqlParameter(
                                       "@Status", SqlDbType.SmallInt)
                                   ,new SqlParameter(
                                       "@OutDate", SqlDbType.DateTime)
                                   ,new SqlParameter(
                                       "@ChargeSeqNo", SqlDbType.Int)
                                   ,new SqlParameter(
                                       "@CardID", SqlDbType.VarChar, 20)
                                   ,new SqlParameter(
                                       "@CardMaterial", SqlDbType.SmallInt)
                                   ,new SqlParameter(
                                       "@CardNo", SqlDbType.VarChar, 20)
                                   ,new SqlParameter(
                                       "@ScoreMoney", SqlDbType.Decimal)
                                   ,new SqlParameter(
                                       "@ShoppingMoney", SqlDbType.Decimal)
                                   ,new SqlParameter(
                                       "@DiscountMoney", SqlDbType.Decimal)
                                   ,new SqlParameter(
                                       "@Trade_No",SqlDbType.VarChar, 32)
                                   ,new SqlParameter(
                                       "@Trade_Time", SqlDbType.DateTime)
                                   ,new SqlParameter(
                                       "@Alipay", SqlDbType.VarChar, 128)
                                   ,new SqlParameter(
                                        "@ChargeStartTime", SqlDbType.DateTime)
                                   ,new SqlParameter(
                                       "@PayRequestSource", SqlDbType.SmallInt)
                               };
            // Every field is copied as it is, so the entity must carry the complete intended state
            // of the order, not only the fields that changed.
            p[0].Value = entity.OrderNo;
            p[1].Value = entity.PayType;
            p[2].Value = entity.Aeceivable;
            p[3].Value = entity.Amount;
            p[4].Value = entity.Status;
            p[5].Value = entity.OutDate;
            p[6].Value = entity.ChargeSeqNo;
            p[7].Value = entity.CardID;
            p[8].Value = entity.CardMaterial;
            p[9].Value = entity.CardNo;
            p[10].Value = entity.ScoreMoney;
            p[11].Value = entity.ShoppingMoney;
            p[12].Value = entity.DiscountMoney;
            p[13].Value = entity.Trade_No;
            p[14].Value = entity.Trade_Time;
            p[15].Value = entity.Alipay;
            // DateTime.MinValue is treated as no charge start time and sent as null, the same
            // convention Add uses.
            if (entity.ChargeStartTime == DateTime.MinValue)
                p[16].Value = null;
            else
                p[16].Value = entity.ChargeStartTime;
            // PayRequestSource goes through an int cast before it is bound to the SmallInt
            // parameter.
            p[17].Value = (int)entity.PayRequestSource;
            TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_Update", p, out r);
            return r > 0;
        }

        /// <summary>
        /// 获取Pay_Order实体
        /// </summary>
        public Entity.Pay_Order Get(string OrderNo)
        {
            // Starts from a blank entity, so a missing order yields an object with default fields
            // instead of null. Only the first row read is mapped.
            Entity.Pay_Order m = new Entity.Pay_Order();
            SqlParameter[] p = { 
								   new SqlParameter(
                                       "@OrderNo", SqlDbType.VarChar, 32)
                               };
            p[0].Value = OrderNo;
            using (IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_Get", p))
            {
                if (dr.Read())
                {
                    m = Entity.Pay_Order.GetInfo(dr);
                }
            }
            return m;
        }

       
        public Entity.Pay_Order GetByNumNo(string NumNo)
        {
            Entity.Pay_Order m = new Entity.Pay_Order();
            SqlParameter[] p = {                                    
								   new SqlParameter(
                                       "@NumNo", SqlDbType.VarChar, 20)
                               };
            p[0].Value = NumNo;
            using (IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_GetByNumNo", p))
            {
                if (dr.Read())
                {
                    m = Entity.Pay_Order.GetInfo(dr);
                }
            }
            return m;
        }

        /// <summary>
        /// Reads OutDate from the first row of Pay_Order_GetOutDate and falls back to the current
        /// local time when there is no row.
        /// </summary>
        public DateTime GetOutDate()
        {
            Entity.Pay_Order m = new Entity.Pay_Order();
            SqlParameter[] p = { };
            using (IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_GetOutDate", p))
            {
                if (dr.Read())
                {
                    // Formatting to "yyyy-MM-dd HH:mm:ss" and parsing back drops fractions of a
                    // second, so 10:15:30.750 comes back as 10:15:30.
                    return Convert.ToDateTime(Convert.ToDateTime(dr["OutDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            return DateTime.Now;
        }
        
        /// <summary>
        /// Runs Pay_Order_Get_Cancel with no parameters and maps the first result table. It returns
        /// an empty list when no DataSet comes back.
        /// </summary>
        public IList<Entity.Pay_Order> GetListForCancel()
        {
            SqlParameter[] p = { 
                            };
            DataSet ds = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_Get_Cancel", p, "ds");
            IList<Entity.Pay_Order> list = new List<Entity.Pay_Order>();
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    list = Entity.Pay_Order.GetList(ds.Tables[0]);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取Pay_Order实体列表
        /// </summary>
        public IList<Entity.Pay_Order> GetListVW(int PageSize, int PageIndex, string Where, string OrderBy, ref int RecordCount)
        {
            // An empty filter becomes an always-true clause, so the paging procedure always
            // receives a condition. Callers must pass a complete clause that includes the "where"
            // keyword, as the default does.
            if (string.IsNullOrWhiteSpace(Where))
            {
                Where = " where 2>1 ";
            }
            SqlParameter[] p = { 
								   new SqlParameter(
                                       "@PageSize", SqlDbType.Int, 4)
								   ,new SqlParameter (
                                       "@PageIndex", SqlDbType.Int, 4)
								   ,new SqlParameter (
                                       "@Condition", SqlDbType.VarChar, 8000)
								   ,new SqlParameter (
                                       "@TheTable", SqlDbType.VarChar, 8000)
								   ,new SqlParameter (
                                       "@SelectField", SqlDbType.VarChar, 8000)
								   ,new SqlParameter (
                                       "@OrderBy", SqlDbType.VarChar, 8000)
								   ,new SqlParameter (
                                       "@TableID", SqlDbType.VarChar, 8000)
							   };
            p[0].Value = PageSize;
            p[1].Value = PageIndex;
            p[2].Value = Where;
            // The paging procedure is told to read every column of Pay_Order and to use OrderNo as
            // its key column.
            p[3].Value = "Pay_Order";
            p[4].Value = "*";
            p[5].Value = OrderBy;
            p[6].Value = "OrderNo";
            DataSet ds = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pageation", p, "ds");
            IList<Entity.Pay_Order> list = new List<Entity.Pay_Order>();
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    list = Entity.Pay_Order.GetList(ds.Tables[0]);
                }
                // The second result table holds the total row count in its first cell, which goes
                // back to the caller through ref. The code expects this table whenever a DataSet
                // is returned.
                RecordCount = Convert.ToInt32(ds.Tables[1].Rows[0][0].ToString());
            }
            return list;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; "ab'c"
            // becomes "ab''c", and null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Searches both tables for the same order number and maps only the first row the reader
        /// yields. There is no ORDER BY, so the SQL does not fix which table that row comes from.
        /// Returns null when neither table matches.
        /// </summary>
        public Entity.Pay_Order GetHistory(string orderNo)
        {
            Entity.Pay_Order m = null;
            string sql = string.Format("{0} WHERE OrderNo = '{2}' UNION ALL {1} WHERE OrderNo = '{2}'", SQL_GET, SQL_GET_HISTORY, EscapeSql(orderNo));
            using (IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.ExecuteReader(sql))
            {
                if (dr.Read())
                {
                    m = Entity.Pay_Order.GetInfo(dr);
                }
            }
            return m;
        }
        /// <summary>
        /// 根据操作员和工作时间获取
        /// </summary>
        public IList<Entity.Pay_Order> GetHistoryList(string operId, string workDate)
        {
            IList<Entity.Pay_Order> list = new List<Entity.Pay_Order>();
            // Keeps rows for the operator with OutDate on or after workDate and Status 1. CONVERT
            // style 111 reads the date text as year/month/day separated by slashes.
            string condition = string.Format("WHERE OperID = '{0}' AND OutDate >= CONVERT(DATETIME, '{1}', 111) AND Status = 1", EscapeSql(operId), EscapeSql(workDate));
            // The same condition follows both selects. Here {0} is the history table and {1} the
            // live table, and the final ORDER BY sorts the combined result by order number,
            // descending.
            string sql = string.Format("{0} {2} UNION ALL {1} {2} ORDER BY orderNo DESC", SQL_GET_HISTORY, SQL_GET, condition);
            DataSet ds = TordeNia.CardSystem.Function.DbHelperMSSQL.Query(sql);
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    list = Entity.Pay_Order.GetList(ds.Tables[0]);
                }
            }
            return list;
        }

        /// <summary>
        /// Looks up an order by card-entry id through Pay_Order_StatusCheck and returns a blank
        /// entity when no row comes back.
        /// </summary>
        public Entity.Pay_Order CheckStatus(long CardInID)
        {
            Entity.Pay_Order m = new Entity.Pay_Order();
            SqlParameter[] p = { 								   
								   new SqlParameter(
                                       "@CardInID", SqlDbType.BigInt)
							   };
            p[0].Value = CardInID;
            using (IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_StatusCheck", p))
            {
                if (dr.Read())
                {
                    m = Entity.Pay_Order.GetInfo(dr);
                }
            }
            return m;
        }

        /// <summary>
        /// Runs Pay_Order_OrderHistory with no parameters; the row count it reports is not passed
        /// back to the caller.
        /// </summary>
        public void BackToHistory()
        {
            int r = 0;
            SqlParameter[] p = { };
            TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Pay_Order_OrderHistory", p, out r);
        }

        /// <summary>
        /// Returns true when Park_ChargeCalcIng has at least one row for the card id; a null
        /// DataSet or an empty first table gives false.
        /// </summary>
        public bool ExistTempOrder(string cardId)
        {
            string sql = string.Format("select CalcTime from Park_ChargeCalcIng Where CardId='{0}'", EscapeSql(cardId));

            DataSet ds = TordeNia.CardSystem.Function.DbHelperMSSQL.Query(sql);

            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0;
        }

        public void CancelOrder(string cardId,PayType payType)
        {
            // These constructors infer the SQL type from the value. Convert.ToInt16(0) is passed
            // instead of a bare 0, because a literal 0 would bind to the SqlDbType overload.
            SqlParameter[] p = {								   
								   new SqlParameter(
                                       "@CardId", cardId)
                                   ,new SqlParameter(
                                       "@PostFlag", Convert.ToInt16(0))
                                   ,new SqlParameter(
                                       "@PayType", (Int32)payType)
							   };
            if (!ExistTempOrder(cardId))        //判断有没有临时单，没有直接退出
            {
                // The message reads "cancel failed, charge record not found"; the procedure is not
                // run in this case.
                throw new Exception("取消失败,未找到计费记录");
            }
            // The reader is closed at once; its result set is never read.
            IDataReader dr = TordeNia.CardSystem.Function.DbHelperMSSQL.RunProcedure("Post_ParkingCharge", p);
            dr.Close();
        }
    }
}
