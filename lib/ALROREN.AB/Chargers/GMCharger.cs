using System;
using ALROREN.AB.Recharge.Cards;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Chargers
{
    /// <summary>
    /// 团体月卡续费: 用户组内的团体卡到期日一同延长
    /// </summary>
    public class GMCharger : MChargerBase
    {
        private readonly GMCard _card;

        public GMCharger(GMCard card, ChargeContext context, DbContext db)
            : base(card, context, db)
        {
            _card = card;
        }

        protected override void UpdateExpiry(DateTime expiry)
        {
            Db.Excute(string.Format(@"update Park_CardInfo set ExpiryDate={0}
                where CardNo='{1}' or (CardGroupType=1 and UserGroupID={2})", Time(expiry), Text(_card.CardNo), _card.GroupID));
        }
    }
}
