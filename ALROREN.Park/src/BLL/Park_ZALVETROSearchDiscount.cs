/*
 * Runs the stored procedure spZALVETRODiscount with the fields of a discount search entity plus a
 * waiting-post record id, and copies the first row it returns into a CalcResult with the amount,
 * receivable and discount parts. The class keeps no state: Instance and the public constructor
 * both give a fresh object, so each call to Get stands alone. The two query constants select the
 * same column list, one from Pay_Order and one from Pay_OrderHistory.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TordeNia.CardSystem.Function;
using ALROREN.Park.Entity;
using ALROREN.Park.Charge;

namespace ALROREN.Park.BLL {
    /// <summary> 
    /// 停车场电子抵扣券相关操作类
    /// </summary>
    public class Park_ZALVETROSearchDiscount {
        /// <summary>
        /// The column list matches SQL_GET_HISTORY below column for column, so a column added here
        /// needs adding there to keep both result shapes alike.
        /// </summary>
        private const string SQL_GET = @"
            SELECT OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime
              FROM Pay_Order a
        ";

        private const string SQL_GET_HISTORY = @"
            SELECT OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime
              FROM Pay_OrderHistory a
        ";

        /// <summary>
        /// 获取实例
        /// </summary>
        public static Park_ZALVETROSearchDiscount Instance() {
            // Gives a new object on each call, not a shared one; with no fields in the class,
            // nothing is lost between calls.
            return new Park_ZALVETROSearchDiscount();
        }

        public Park_ZALVETROSearchDiscount() {

        }

        /// <summary>
        /// Parameters are bound by array position below, so the array order, the index assignments
        /// and the names declared by spZALVETRODiscount must all agree. The decimal parameters set
        /// no precision or scale here.
        /// </summary>
        public CalcResult Get(ALROREN.Park.Entity.Park_ZALVETROSearchDiscount zalvetroSearchDiscount, long nWaitPostAutoID) {
            CalcResult result = new CalcResult();
            SqlParameter[] spParams = {
                                          new SqlParameter("@OrderNo",System.Data.SqlDbType.VarChar,50),
                                          new SqlParameter("@CardId",System.Data.SqlDbType.VarChar,20),
                                          new SqlParameter("@CardNo",System.Data.SqlDbType.VarChar,20),
                                          new SqlParameter("@CustomerNo",System.Data.SqlDbType.VarChar,50),
                                          new SqlParameter("@Tele",System.Data.SqlDbType.VarChar,30),
                                          new SqlParameter("@ZALVETROCardNo",System.Data.SqlDbType.VarChar,50),
                                          new SqlParameter("@PayMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@DisMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@Coupon",System.Data.SqlDbType.VarChar,50),
                                          new SqlParameter("@CouponMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@AccountMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@Score", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@ScoreMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@UnPayMoney", System.Data.SqlDbType.Decimal),
                                          new SqlParameter("@QusNow", System.Data.SqlDbType.DateTime),
                                          new SqlParameter("@nWaitPostAutoID", SqlDbType.BigInt)
                                      };
            // Indexes 0 to 15 follow the array order above; inserting a parameter in the middle
            // shifts every later index. nWaitPostAutoID goes last, at index 15.
            spParams[0].Value = zalvetroSearchDiscount.OrderNo;
            spParams[1].Value = zalvetroSearchDiscount.CardId;
            spParams[2].Value = zalvetroSearchDiscount.CardNo;
            spParams[3].Value = zalvetroSearchDiscount.CustomerNo;
            spParams[4].Value = zalvetroSearchDiscount.Tele;
            spParams[5].Value = zalvetroSearchDiscount.ZALVETROCardNo;
            spParams[6].Value = zalvetroSearchDiscount.PayMoney;
            spParams[7].Value = zalvetroSearchDiscount.DisMoney;
            spParams[8].Value = zalvetroSearchDiscount.Coupon;
            spParams[9].Value = zalvetroSearchDiscount.CouponMoney;
            spParams[10].Value = zalvetroSearchDiscount.AccountMoney;
            spParams[11].Value = zalvetroSearchDiscount.Score;
            spParams[12].Value = zalvetroSearchDiscount.ScoreMoney;
            spParams[13].Value = zalvetroSearchDiscount.UnPayMoney;
            spParams[14].Value = zalvetroSearchDiscount.QusNow;
            spParams[15].Value = nWaitPostAutoID;
            // The using block disposes the reader, which closes it, even when a conversion below
            // throws.
            using (IDataReader rdr = DbHelperMSSQL.RunProcedure("spZALVETRODiscount", spParams)) {
                // Only the first row is read. If the procedure returns no row, result keeps the
                // values the CalcResult constructor gave it. Convert.ToDecimal throws on a DBNull
                // column.
                if (rdr.Read()) {
                    result.Amount = Convert.ToDecimal(rdr["Amount"]);
                    result.Discount = Convert.ToDecimal(rdr["DiscountMoney"]);
                    result.Aeceivable = Convert.ToDecimal(rdr["Aeceivable"]);
                    // Column and property names differ: ScoreDiscountMoney goes to ScoreMoney,
                    // ShoppingBillDiscountMoney to ShoppingMoney, and DiscountMoney to Discount.
                    result.ScoreMoney = Convert.ToDecimal(rdr["ScoreDiscountMoney"]);
                    result.ShoppingMoney = Convert.ToDecimal(rdr["ShoppingBillDiscountMoney"]);
                }
            }
            return result;
        }
    }
}
