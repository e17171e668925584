/*
 * Tops up a stored-value card with three statements in a fixed order. The first makes sure a
 * balance row exists. The second writes a recharge entry that reads the current balance, and the
 * third raises that balance. The in-memory card balance is updated last to match.
 */
using System.Data.SqlClient;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 储值卡充值: 写充值流水 (Park_Recharge) 并增加余额 (Park_RechargeBalance)，在调用者的事务中执行
    /// </summary>
    public class SCharger
    {
        /// <summary>
        /// Creates a zero balance row only when none exists. The recharge insert below selects from
        /// this table and would insert nothing without that row.
        /// </summary>
        private const string SQL_INSERT_BALANCE = @"insert into Park_RechargeBalance(CardNo,Balance,BalanceDatetime)
            select @CardNo,0,GetDate() where not exists(select 1 from Park_RechargeBalance where CardNo=@CardNo)";

        /// <summary>
        /// BeforeMoney and AfterMoney are read from the balance before it is raised, so this must
        /// run before SQL_UPDATE_BALANCE. ActualMoney is the paid amount without the gift.
        /// </summary>
        private const string SQL_INSERT_RECHARGE = @"insert into Park_Recharge
                (CardNo,BuildDateTime,BuildMoney,PresentMoney,ActualMoney,BeforeMoney,AfterMoney
                ,Charger,ChargeWorkStationNo,RechargeMemo,BuildType,PaymentType)
            select @CardNo,GetDate(),@Amount,@PresentMoney,@Amount,isnull(Balance,0),isnull(Balance,0)+@Total,0,'',@Memo,1,@PayType
            from Park_RechargeBalance where CardNo=@CardNo";

        private const string SQL_UPDATE_BALANCE = @"update Park_RechargeBalance set Balance=isnull(Balance,0)+@Total,BalanceDatetime=GetDate()
            where CardNo=@CardNo";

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
            // Example: amount 100 and presentMoney 20 give a total of 120. The entry then shows
            // before B and after B+120, and the balance rises by 120.
            decimal total = amount + presentMoney;
            _db.Excute(SQL_INSERT_BALANCE, new SqlParameter("@CardNo", _card.CardNo));
            _db.Excute(SQL_INSERT_RECHARGE, new SqlParameter("@CardNo", _card.CardNo), new SqlParameter("@Amount", amount),
                new SqlParameter("@PresentMoney", presentMoney), new SqlParameter("@Total", total),
                new SqlParameter("@Memo", _context.Memo ?? string.Empty), new SqlParameter("@PayType", _context.PayType));
            _db.Excute(SQL_UPDATE_BALANCE, new SqlParameter("@CardNo", _card.CardNo), new SqlParameter("@Total", total));
            // Mirrors the database change on the object, so a caller holding this card sees the
            // new balance without reloading it.
            _card.Balance += amount + presentMoney;
        }
    }
}
