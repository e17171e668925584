/*
 * Renews a group month card. After the base class records the charge, the new expiry is written to
 * this card and to every group-type card in the same user group.
 */
using System;
using System.Data.SqlClient;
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
            // The CardNo branch also covers the charged card if its own group fields differ. With
            // GroupID 5, every row with CardGroupType 1 and UserGroupID 5 gets the same date.
            Db.Excute(@"update Park_CardInfo set ExpiryDate=@ExpiryDate
                where CardNo=@CardNo or (CardGroupType=1 and UserGroupID=@GroupID)",
                new SqlParameter("@ExpiryDate", expiry), new SqlParameter("@CardNo", _card.CardNo), new SqlParameter("@GroupID", _card.GroupID));
        }
    }
}
