/*
 * Charges monthly card renewals for one card or for every card in a user group inside one database
 * transaction. Charge checks the card, works out the date the renewal starts from and gets the fee
 * from GetChargeResult. It then calls MCharger.Charge for the card or for each group card. Group
 * cards all reuse the first result's days, months and receivable, and the receivable is summed.
 * Exceptions inside the transaction roll it back and come back in Message instead of being thrown.
 */
using ALROREN.AB.Recharge.Cards;
using ALROREN.AB.Recharge.Chargers;
using TordeNia.Common.Data;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace ALROREN.Park.MCardCharge
{
    /// <summary>
    /// 国美团体月卡收费、共享续期
    /// </summary>
    internal class CsMCardCharger : MCardCharger
    {
        /// <summary>
        /// The single-argument form uses expire type 0, under which a lapsed card's renewal starts
        /// from its old expiry date and not from today.
        /// </summary>
        public CsMCardCharger(DbContext db) : this(db, 0) { }
        public CsMCardCharger(DbContext db, int expireType) : base(db, expireType) { }

        /// <summary>
        /// 收费
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public override ChargeResult Charge(ChargeParameter p)
        {
            string[] cardNos = null;

            ChargeResult result = new ChargeResult();
            // The two checks below run before the try block, so they throw to the caller instead
            // of returning a failed result.
            MCard card = this.GetCard(p);

            if (card.ChargeCategory == 0)
            {
                throw new Exception("未指定月卡缴费类型");
            }

            if (p.IsGroupCharge && p.GroupID <= 0)
            {
                throw new Exception("月卡组号为空");
            }

            this.Db.BeginTransaction();

            try
            {
                ChargeContext cc = this.GetChargeContext(p);

                DateTime preDate = card.ExpireDate;
                // A PreExpiryDate from the caller wins. Without one, expire type 1 restarts a
                // lapsed card from the database's current time: a card that expired last month and
                // is renewed today starts from today. Type 0 keeps the old expiry date.
                if (!p.PreExpiryDate.HasValue || p.PreExpiryDate.Value == default(DateTime))
                {
                    if (this._expireType == 1)
                    {
                        //已过期，则续费当前日期到期
                        preDate = (DateTime.Now > card.ExpireDate) ? this.Db.GetNow() : card.ExpireDate;
                    }
                }
                else
                {
                    preDate = p.PreExpiryDate.Value;
                }

                result = this.GetChargeResult(p, card, preDate);

                // The deposit keeps this first receivable and is passed unchanged to every group
                // card.
                decimal deposit = result.Receivable;

                MChargerBase charger = null;
                MChargeRecord chargeRecord = null;

                if (p.IsGroupCharge) //团体卡续费
                {
                    cardNos = this.GetCardNosByGroupID(p.GroupID); //查询相关卡中的卡号列表
                    decimal allReceivable = 0;
                    if (cardNos == null || cardNos.Length == 0)
                    {
                        throw new Exception("未找到相关卡片信息");
                    }
                    foreach (string cardNo in cardNos)
                    {
                        #region 卡操作

                        // This overwrites p so each card is looked up by its number; afterward p
                        // holds the last card's values.
                        p.CredentialType = 2;
                        p.Credential = cardNo;
                        card = this.GetCard(p);

                        charger = new MCharger(card, cc, this.Db);

                        if (card.ChargeCategory == 0)
                        {
                            throw new Exception("团体卡中存在未指定月卡缴费类型");
                        }

                        // In a group charge the start date is worked out again for each card and
                        // PreExpiryDate is ignored. Under type 0, a lapsed card restarts from now
                        // only when Number > 0 and ExpiryDate is in the future.
                        preDate = card.ExpireDate;
                        if (this._expireType == 1)
                        {
                            //续费时已过期，将按当前日期初始加月卡有效期
                            preDate = (DateTime.Now > card.ExpireDate) ? this.Db.GetNow() : card.ExpireDate;
                        }
                        else if (p.Number > 0 && p.ExpiryDate > DateTime.Now)
                        {
                            //增加卡数量，且已过期，将按当前日期初始加月卡有效期
                            preDate = (DateTime.Now > card.ExpireDate) ? this.Db.GetNow() : card.ExpireDate;
                        }
                        chargeRecord = charger.Charge(card.ChargeCategory, preDate, result.Days, result.Months,
                            result.Receivable, deposit, 0, p.OrderNo, true, JobTime.CenterSync);
                        // Example: three cards with a receivable of 100 each make
                        // result.Receivable 300 after the loop.
                        allReceivable = allReceivable + result.Receivable; //大于0累加
                        #endregion
                    }
                    result.Receivable = allReceivable; //更新应收
                }
                else
                {
                    charger = new MCharger(card, cc, this.Db);
                    chargeRecord = charger.Charge(card.ChargeCategory, preDate, result.Days, result.Months,
                        result.Receivable, deposit, 0, p.OrderNo, true, JobTime.CenterSync);
                }

                // The commit comes only after every card is charged, so one failing card undoes
                // the whole group.
                this.Db.Commit();

                // For a group, PayDateTime comes from the last card's charge record.
                result.PayDateTime = chargeRecord.ChargeTime;
                result.Success = true;
            }
            catch (Exception ex)
            {
                this.Db.Rollback();

                result.Success = false;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// 设置续期前先设置查询结果的缴费类型
        /// </summary>
        /// <param name="infoResult"></param>
        protected override void SetChargeBy(InfoResult infoResult)
        {
            infoResult.ChargeBy = 0; //按月卡续费
        }

        /// <summary>
        /// 收费，所有月卡均按月缴费
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        protected override int GetChargeBerth(MCard card)
        {
            return 1;
        }

        /// <summary>
        /// 获取指定团体组号下的所有会员卡信息
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        private string[] GetCardNosByGroupID(int groupID)
        {
            // Returns the NumNo of cards in the group with CardGroupType 1 and CardStatus 3. When
            // none match it returns null and not an empty array; Charge treats both as not found.
            string[] cardNos = null;
            System.Collections.Generic.IEnumerable<dynamic> q = null;

            string sql = string.Format(@"Select B.NumNo
                From Park_CardInfo A
          Inner Join Pub_CardInfo B on A.CardNo=B.CardNo
               where A.CardGroupType=1
                 and B.CardStatus=3
                 and A.UserGroupID={0}"
                , groupID);
            q = Db.Query(sql);
            if (q != null && q.Count() > 0)
            {
                cardNos = new string[q.Count()];
                int i = 0;
                foreach (var item in q)
                {
                    cardNos[i] = (String)item.NumNo; //获取卡号
                    i++;
                }
            }
            return cardNos;
        }
    }
}
