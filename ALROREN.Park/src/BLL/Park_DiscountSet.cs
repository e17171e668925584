/*
 * Loads discount settings through stored procedures and turns one of them into a toll result,
 * adding a toll record when the order has a card entry. Check and Get each run a procedure and map
 * only its first row into the entity. When no row comes back they return a blank entity instead.
 * GetInfo builds on Get together with Pay_Order, Calc_ParkingCharge and Park_TollData, and takes
 * its message text from Park_ShoppingBill.
 */
using System;
using ALROREN.Park.Entity;
using TordeNia.CardSystem.Function;
using System.Data.SqlClient;
using System.Data;
using ALROREN.Center.Comm;

namespace ALROREN.Park.BLL
{
    public class Park_DiscountSet
    {
        #region Instance

        /// <summary>
        /// Returns a new object on every call; the class holds no state, so any instance behaves
        /// the same.
        /// </summary>
        public static Park_DiscountSet Instance()
        {
            return new Park_DiscountSet();
        }

        #endregion

        #region 默认构造函数
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public Park_DiscountSet()
        { }
        #endregion 

        #region 检查是否存在免费时长折扣
        /// <summary>
        ///  检查是否存在免费时长折扣
        /// </summary>
        public ALROREN.Park.Entity.Park_DiscountSet Check()
        {
            // Starts blank so the caller gets a non-null entity with default fields when the
            // procedure returns no row.
            ALROREN.Park.Entity.Park_DiscountSet model = new ALROREN.Park.Entity.Park_DiscountSet();

            SqlParameter[] para = new SqlParameter[]{
                new SqlParameter("@SourceFlag",SqlDbType.SmallInt)
            };
            // The source flag is fixed, and the procedure receives no other input.
            para[0].Value = -3;

            IDataReader dataReader = DbHelperMSSQL.RunProcedure("Pay_Park_DiscountSet_Check", para);
            try
            {
                if (dataReader.Read())
                {
                    model = EntityBase<ALROREN.Park.Entity.Park_DiscountSet>.GetInfo(dataReader);
                }
            }
            finally
            {
                // Runs even if mapping throws, so the reader and its connection resources are
                // always released.
                if (dataReader!=null) dataReader.Dispose();
            }
            
            return model;
        }
        #endregion

        #region 根据ID查询折扣信息
        /// <summary>
        /// 根据ID查询折扣信息
        /// </summary>
        public ALROREN.Park.Entity.Park_DiscountSet Get(int AutoID)
        {
            ALROREN.Park.Entity.Park_DiscountSet model = new ALROREN.Park.Entity.Park_DiscountSet();
            SqlParameter[] para = new SqlParameter[]{
                new SqlParameter("@AutoID",SqlDbType.SmallInt)
            };
            para[0].Value = AutoID;
            // Only the first row is mapped; any later rows are ignored.
            IDataReader dataReader = DbHelperMSSQL.RunProcedure("Pay_Park_DiscountSet_Get", para);
            try
            {
                if (dataReader.Read())
                {
                    model = EntityBase<ALROREN.Park.Entity.Park_DiscountSet>.GetInfo(dataReader);
                }
            }
            finally
            {
                if (dataReader!=null) dataReader.Dispose();
            }
            return model;
        }
        #endregion

        #region GetInfo
        public ALROREN.Park.Entity.TollInfo GetInfo(int AutoID, int Address, string OrderNo, string barCode = null)
        {
            ALROREN.Park.Entity.TollInfo TollInfo = new ALROREN.Park.Entity.TollInfo();
            // Result starts at 4 and drops to 0 only after a discount with a positive AutoID is
            // found; any exception resets it to 4 with zero money.
            TollInfo.Result = 4;

            // The order lookup sits outside the try, so an exception from it reaches the caller
            // instead of becoming result 4.
            Entity.Pay_Order OrderModel = Pay_Order.Instance().Get(OrderNo);

            try
            {
                ALROREN.Park.Entity.Park_DiscountSet DisSet = Get(AutoID);
                // Get never returns null, so the AutoID test is what actually detects a missing
                // discount.
                if (DisSet != null && DisSet.AutoID > 0)
                {
                    TollInfo.Result = 0;
                    // Money carries the discount rate, e.g. a stored rate of 10 gives Money 10.0.
                    TollInfo.Money = Convert.ToDouble(DisSet.DiscountRate);
                }

                //新增缴费记录
                if (TollInfo.Result == 0 && OrderModel != null && OrderModel.CardInId > 0)
                {
                    Entity.Park_InData InData = new Entity.Park_InData();
                    // GetCardID fills InData by ref from the order's bar code and voucher type;
                    // its card ID, card number and first in-time then feed the toll record.
                    Calc_ParkingCharge.Instance().GetCardID(OrderModel.BarCode, OrderModel.VoucherType, ref InData);
                    Park_TollData.Instance().Add(Address, InData.CardID, InData.CardNo, DisSet.DiscountID, InData.InTime1,barCode);
                }

            }
            catch (Exception)
            {
                TollInfo.Result = 4;
                TollInfo.Money = 0;
            }

            // The message is looked up from the final result code, so it matches that code even
            // after a failure.
            TollInfo.Msg = Park_ShoppingBill.Instance().GetResultMsg(TollInfo.Result);
            return TollInfo;
        }
        #endregion
    }
}
