using System;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 单张月卡续费
    /// </summary>
    public class MCharger : MChargerBase
    {
        public MCharger(MCard card, ChargeContext context, DbContext db)
            : base(card, context, db)
        {
        }

        protected override void UpdateExpiry(DateTime expiry)
        {
            Db.Excute(string.Format("update Park_CardInfo set ExpiryDate={0} where CardNo='{1}'", Time(expiry), Text(Card.CardNo)));
        }
    }
}
