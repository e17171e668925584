/*
 * Shared renewal logic for month cards. Charge works out the new expiry from the previous one,
 * writes one Park_MonthlyCharge row, and can then let the subclass update the card's expiry
 * through UpdateExpiry. The two subclasses differ only in which Park_CardInfo rows get the new
 * date. Every statement goes through the supplied DbContext; nothing here opens or commits a
 * transaction.
 */
using System;
using System.Data.SqlClient;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 月卡续费: 写缴费记录 (Park_MonthlyCharge) 并延长到期日 (Park_CardInfo.ExpiryDate)，在调用者的事务中执行
    /// </summary>
    public abstract class MChargerBase
    {
        /// <summary>
        /// Charger and UploadStatus are always written as 0, while HasSend comes from the caller.
        /// </summary>
        private const string SQL_INSERT_CHARGE = @"insert into Park_MonthlyCharge
                (CardNo,ChargeType,PayDateTime,PayMonth,CurExpiry,Preferential,Receivable,Paicl,PreExpiry
                ,Payer,Charger,Remark,Berth,Source,PayType,BillSN,HasSend,UploadStatus)
            values(@CardNo,@ChargeType,@PayDateTime,@PayMonth,@CurExpiry,@Preferential,@Receivable,@Paicl,@PreExpiry
                ,@Payer,0,@Remark,@Berth,@Source,@PayType,@BillSN,@HasSend,0)";

        protected MChargerBase(MCard card, ChargeContext context, DbContext db)
        {
            Card = card;
            Context = context;
            Db = db;
        }

        protected MCard Card { get; private set; }

        protected ChargeContext Context { get; private set; }

        protected DbContext Db { get; private set; }

        /// <summary>
        /// 续费
        /// </summary>
        /// <param name="chargeType">缴费类型 (月租收费标准)</param>
        /// <param name="preExpiry">续费前的到期日</param>
        /// <param name="days">续费天数</param>
        /// <param name="months">续费月数</param>
        /// <param name="receivable">应收</param>
        /// <param name="paid">实收</param>
        /// <param name="preferential">优惠</param>
        /// <param name="billSN">订单号</param>
        /// <param name="updateExpiry">是否更新卡片的到期日</param>
        /// <param name="hasSend">同步标志 (JobTime)</param>
        public MChargeRecord Charge(int chargeType, DateTime preExpiry, int days, int months, decimal receivable, decimal paid,
            decimal preferential, string billSN, bool updateExpiry, int hasSend)
        {
            var record = new MChargeRecord();
            record.CardNo = Card.CardNo;
            // The same value is stored as PayDateTime and returned on the record.
            record.ChargeTime = Db.GetNow();
            record.PreExpiry = preExpiry;
            // AddNaturalMonths applies the months first, and the days are added to that result, so
            // the day count always counts from the month-shifted date.
            record.CurExpiry = ALROREN.Center.Comm.DateUtil.AddNaturalMonths(preExpiry, months).AddDays(days);

            // Null context strings are stored as '', a berth of 0 or less as 1, and a null bill
            // number as DBNull. A plain null value would leave the parameter unsent instead of
            // writing SQL NULL.
            Db.Excute(SQL_INSERT_CHARGE, new SqlParameter("@CardNo", Card.CardNo), new SqlParameter("@ChargeType", chargeType),
                new SqlParameter("@PayDateTime", record.ChargeTime), new SqlParameter("@PayMonth", months),
                new SqlParameter("@CurExpiry", record.CurExpiry), new SqlParameter("@Preferential", preferential),
                new SqlParameter("@Receivable", receivable), new SqlParameter("@Paicl", paid), new SqlParameter("@PreExpiry", preExpiry),
                new SqlParameter("@Payer", Context.InvoicePayer ?? string.Empty), new SqlParameter("@Remark", Context.Memo ?? string.Empty),
                new SqlParameter("@Berth", Card.Berth <= 0 ? 1 : Card.Berth), new SqlParameter("@Source", Context.Source ?? string.Empty),
                new SqlParameter("@PayType", Context.PayType), new SqlParameter("@BillSN", (object)billSN ?? DBNull.Value),
                new SqlParameter("@HasSend", hasSend));
            // When updateExpiry is false, only the charge row is written and the card keeps its
            // old expiry, but the returned record still carries the computed CurExpiry.
            if (updateExpiry)
            {
                UpdateExpiry(record.CurExpiry);
            }
            return record;
        }

        /// <summary>
        /// 更新到期日
        /// </summary>
        protected abstract void UpdateExpiry(DateTime expiry);
    }
}
