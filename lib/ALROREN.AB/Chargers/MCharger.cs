/*
 * Renews a single month card. The base class writes the charge record and, when asked, calls
 * UpdateExpiry here, which sets the new expiry only on the row whose CardNo matches the card.
 */
using System;
using System.Data.SqlClient;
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
            Db.Excute("update Park_CardInfo set ExpiryDate=@ExpiryDate where CardNo=@CardNo",
                new SqlParameter("@ExpiryDate", expiry), new SqlParameter("@CardNo", Card.CardNo));
        }
    }
}
