using System;
using System.Globalization;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 月卡续费: 写缴费记录 (Park_MonthlyCharge) 并延长到期日 (Park_CardInfo.ExpiryDate)，在调用者的事务中执行
    /// </summary>
    public abstract class MChargerBase
    {
        private const string SQL_INSERT_CHARGE = @"insert into Park_MonthlyCharge
                (CardNo,ChargeType,PayDateTime,PayMonth,CurExpiry,Preferential,Receivable,Paicl,PreExpiry
                ,Payer,Charger,Remark,Berth,Source,PayType,BillSN,HasSend,UploadStatus)
            values('{0}',{1},{2},{3},{4},{5},{6},{7},{8},'{9}',0,'{10}',{11},'{12}',{13},{14},{15},0)";

        protected MChargerBase(MCard card, ChargeContext context, DbContext db)
        {
            Card = card;
            Context = context;
            Db = db;
        }

        protected MCard Card { get; private set; }

        protected ChargeContext Context { get; private set; }

        protected DbContext Db { get; private set; }

        protected static string Text(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        protected static string Time(DateTime value)
        {
            return "'" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        protected static string Money(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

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
            record.ChargeTime = Db.GetNow();
            record.PreExpiry = preExpiry;
            record.CurExpiry = preExpiry.AddMonths(months).AddDays(days);

            Db.Excute(string.Format(SQL_INSERT_CHARGE, Text(Card.CardNo), chargeType, Time(record.ChargeTime), months,
                Time(record.CurExpiry), Money(preferential), Money(receivable), Money(paid), Time(preExpiry),
                Text(Context.InvoicePayer), Text(Context.Memo), Card.Berth <= 0 ? 1 : Card.Berth, Text(Context.Source), Context.PayType,
                billSN == null ? "null" : "'" + Text(billSN) + "'", hasSend));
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
