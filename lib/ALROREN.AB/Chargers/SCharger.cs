using System.Globalization;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 储值卡充值: 写充值流水 (Park_Recharge) 并增加余额 (Park_RechargeBalance)，在调用者的事务中执行
    /// </summary>
    public class SCharger
    {
        private const string SQL_INSERT_BALANCE = @"insert into Park_RechargeBalance(CardNo,Balance,BalanceDatetime)
            select '{0}',0,GetDate() where not exists(select 1 from Park_RechargeBalance where CardNo='{0}')";

        private const string SQL_INSERT_RECHARGE = @"insert into Park_Recharge
                (CardNo,BuildDateTime,BuildMoney,PresentMoney,ActualMoney,BeforeMoney,AfterMoney
                ,Charger,ChargeWorkStationNo,RechargeMemo,BuildType,PaymentType)
            select '{0}',GetDate(),{1},{2},{1},isnull(Balance,0),isnull(Balance,0)+{3},0,'','{4}',1,{5}
            from Park_RechargeBalance where CardNo='{0}'";

        private const string SQL_UPDATE_BALANCE = @"update Park_RechargeBalance set Balance=isnull(Balance,0)+{1},BalanceDatetime=GetDate()
            where CardNo='{0}'";

        private readonly SCard _card;
        private readonly ChargeContext _context;
        private readonly DbContext _db;

        public SCharger(SCard card, ChargeContext context, DbContext db)
        {
            _card = card;
            _context = context;
            _db = db;
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="amount">充值金额</param>
        /// <param name="presentMoney">赠送金额</param>
        public void Charge(decimal amount, int presentMoney)
        {
            string cardNo = _card.CardNo.Replace("'", "''");
            string memo = _context.Memo == null ? string.Empty : _context.Memo.Replace("'", "''");
            string total = (amount + presentMoney).ToString(CultureInfo.InvariantCulture);
            _db.Excute(string.Format(SQL_INSERT_BALANCE, cardNo));
            _db.Excute(string.Format(SQL_INSERT_RECHARGE, cardNo, amount.ToString(CultureInfo.InvariantCulture), presentMoney, total, memo, _context.PayType));
            _db.Excute(string.Format(SQL_UPDATE_BALANCE, cardNo, total));
            _card.Balance += amount + presentMoney;
        }
    }
}
