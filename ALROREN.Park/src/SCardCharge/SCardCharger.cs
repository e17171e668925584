/*
 * Implements ICharger for stored-value cards: it finds a card by licence plate or by NumNo, loads
 * it through CardFactory, and either reports its details or tops it up. GetCard serves both public
 * methods and throws on every lookup failure. GetCardInfo turns such an exception into Success
 * false with its message. Charge runs the lookup, the SCharger top-up and the read-back of the
 * newest Park_Recharge row inside one transaction on the shared DbContext, and rolls back on any
 * exception.
 */
using System;
using System.Linq;
using TordeNia.Common.Data;
using ALROREN.AB.Recharge.Chargers;
using ALROREN.AB.Recharge.Cards;

namespace ALROREN.Park.SCardCharge
{
    class SCardCharger:ICharger
    {
        private DbContext _db;
        protected DbContext Db { get { return _db; } }

        public SCardCharger(DbContext db)
        {
            _db = db;
        }

        public InfoResult GetCardInfo(Parameter p)
        {
            InfoResult result = new InfoResult();
            // Success starts true and is cleared only in the catch below.
            result.Success = true;
            try
            {
                var card = GetCard(p);
                result.CardNo = card.CardNo;
                result.Name = card.UserName;
                result.LicensePlate = card.LicensePlate;
                result.Balance = card.Balance;                
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }
            return result;
        }

        private SCard GetCard(Parameter p)
        {
            string cardNo = null;
            // CredentialType 1 is a licence plate and 2 is a NumNo; any other value throws
            // NotSupportedException, which both public methods report as a failure message.
            switch (p.CredentialType)
            {
                case 1:
                    cardNo = GetCardByLicensePlate(p.Credential);
                    break;
                case 2:
                    cardNo = GetCardByNumNo(p.Credential);
                    break;
                default:
                    throw new NotSupportedException("不支持的凭证类型");
            }
            // Both lookup helpers already throw when no row is found, so this catches a found row
            // whose CardNo is empty or whitespace.
            if (String.IsNullOrWhiteSpace(cardNo))
            {
                throw new Exception("未找到卡片");
            }
            CardFactory factory = new CardFactory(Db);
            var card = factory.CreateCard(cardNo);
            // The factory can give other card kinds; anything that is not an SCard is turned down.
            var sCard = card as SCard;
            if (sCard == null)
            {
                throw new Exception("非储值卡");
            }
            return sCard;
        }

        /// <summary>
        /// {0} takes a WHERE fragment. Only cards whose status is not 6 and whose park card type is
        /// 20 match. The left join lets cards with no Park_CarInfo row still match through CardID.
        /// </summary>
        private static readonly string SQL_TEMPLATE_FIND_CARDNO =
            @"select A.CardNo
                from Pub_CardInfo A
                inner join Park_CardInfo B on A.CardNo=B.CardNo
                Left Join Park_CarInfo C on A.CardNo=C.CardNo
                where A.CardStatus<>6 
	                and B.ParkCardTypeID=20
	                and {0}";
                
        private string GetCardByLicensePlate(string licensePlate)
        {
            // Single quotes are doubled before embedding, so A'1 appears as A''1 in the SQL text.
            // For CardMaterial 4 the credential is compared with CardID, otherwise with the car's
            // LicensePlateNo.
            string sql = String.Format(SQL_TEMPLATE_FIND_CARDNO,
                String.Format(
                @"(A.CardMaterial=4 and A.CardID='{0}' or A.CardMaterial<>4 and C.LicensePlateNo='{0}')",
                licensePlate.Replace("'", "''"))
                );
            var res = Db.Query(sql);
            // More than one row throws instead of picking one; a card joined to two Park_CarInfo
            // rows also yields two rows here.
            if (res != null && res.Count() > 1) {
                throw new Exception("车牌号重复");
            }
            if (res == null || res.Count() == 0)
            {
                throw new Exception("找不到车牌");
            }
            var t = res.FirstOrDefault();
            return t.CardNo;       
        }

        /// <summary>
        /// Returns dynamic; GetCard assigns it to a string, so the conversion is checked at run
        /// time.
        /// </summary>
        private dynamic GetCardByNumNo(string numNo)
        {
            string sql = String.Format(SQL_TEMPLATE_FIND_CARDNO,
                String.Format(
                @"A.NumNo='{0}'",
                numNo.Replace("'", "''"))
                );
            var res = Db.Query(sql);
            if (res != null && res.Count() > 1)
            {
                throw new Exception("卡号重复");
            }
            if (res == null || res.Count() == 0)
            {
                throw new Exception("卡号不存在");
            }
            var t = res.FirstOrDefault();
            return t.CardNo;         
        }

        public ChargeResult Charge(ChargeParameter p)
        {
            ChargeResult result = new ChargeResult();
            try
            {
                // The transaction opens before the lookup, so reading the card, charging it and
                // reading back the recharge row share one transaction.
                Db.BeginTransaction();
                var card = GetCard(p);                
                ChargeContext context = new ChargeContext();
                context.InvoicePayer = "";
                context.Memo = "app";
                context.Source = p.Source;
                context.PayType = (int)p.PayType;
                SCharger charger = new SCharger(card, context, Db);
                charger.Charge(p.PayAmount, 0);

                // The newest Park_Recharge row by BuildDateTime, read inside the same transaction,
                // supplies the before and after balances; with no row both stay unset, and a null
                // column makes the decimal cast throw.
                string sql = String.Format(@"select BeforeMoney,AfterMoney from Park_Recharge where CardNo = '{0}' order by BuildDateTime desc", card.CardNo.Replace("'", "''"));
                var rechargeRecord = Db.Query(sql);
                if (rechargeRecord != null && rechargeRecord.Any())
                {
                    var row = rechargeRecord.FirstOrDefault();
                    result.BeforeMoney = (decimal)row.BeforeMoney;
                    result.AfterMoney = (decimal)row.AfterMoney;
                }

                // Commit is reached only if every step above succeeded; any exception goes to the
                // catch, which rolls back and reports the message.
                Db.Commit();
                result.Success = true;
            }
            catch (Exception ex)
            {
                Db.Rollback();
                result.Success = false;
                result.Message = ex.Message;
            }
            return result;
        }
    }
}
