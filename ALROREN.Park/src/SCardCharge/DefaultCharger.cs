/*
 * Looks up a stored-value parking card by licence plate or card number and tops up its balance
 * inside one database transaction. GetCardInfo chooses a query by credential type and fills an
 * InfoResult from the single matching row. It turns any exception into Success false plus the
 * exception's message. Charge reuses that lookup, writes a recharge record priced from the current
 * balance, makes sure a balance row exists, adds the amount, and reads back the newest record's
 * before and after amounts before committing. Card numbers and credentials are put into the static
 * SQL templates as quoted literals with single quotes doubled.
 */
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Park.SCardCharge
{
    class DefaultCharger : ICharger
    {
        private DbContext _db;


        /// <summary>
        /// Gives subclasses the context passed to the constructor; every query and transaction in
        /// this class goes through it.
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        public DefaultCharger(DbContext db)
        {
            _db = db;
        }

        public InfoResult GetCardInfo(Parameter p)
        {
            var ret = new InfoResult();
            // Success is only cleared in the catch, so any result that returns without an
            // exception reports success.
            ret.Success = true;
            try
            {
                dynamic c;
                // Any credential type besides these two throws NotSupportedException, which the
                // catch below turns into a failed result.
                switch (p.CredentialType)
                {
                    case (int)CredentialTypes.LICENSE_PLATE_NO:
                        c = GetCardByLicensePlate(p.Credential);
                        break;
                    case (int)CredentialTypes.NUM_NO:
                        c = GetCardByNumNo(p.Credential);
                        break;
                    default:
                        throw new NotSupportedException("不支持的凭证类型");
                }

                // c is null when the query matched no row.
                if (c == null)
                    throw new Exception("未找到卡片");

                ret.Name = c.UserName;
                // For a plate lookup the supplied plate is echoed, since a row matched on CardID
                // can carry a null or different plate from the left-joined car table.
                ret.LicensePlate = (p.CredentialType == (int)CredentialTypes.LICENSE_PLATE_NO ? p.Credential : c.LicensePlateNo);
                ret.Balance = c.Balance;
                ret.CardNo = c.CardNo;
            }
            catch (Exception ex)
            {
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Matches CardID for cards with CardMaterial 4 and the car's plate for all others; two or
        /// more rows throw, so a shared plate fails instead of picking one card.
        /// </summary>
        private object GetCardByLicensePlate(string licensePlate)
        {
            // The condition is wrapped in parentheses, so its OR stays inside the template's "and
            // {0}" and cannot bypass the fixed filters before it.
            string sql = string.Format(SQL_TEMPLATE_QUERY_CARD, string.Format(@"(B.CardMaterial=4 and CardID='{0}' or B.CardMaterial<>4 and C.LicensePlateNo='{0}')", licensePlate.Replace("'", "''")));
            var cards = Db.Query(sql);
            if (cards != null && cards.Count() > 1)
                throw new Exception("车牌号重复");
            return cards.FirstOrDefault();
        }

        private object GetCardByNumNo(string numNo)
        {
            string sql = string.Format(SQL_TEMPLATE_QUERY_CARD, string.Format(@"B.NumNo='{0}'", numNo.Replace("'", "''")));
            var cards = Db.Query(sql);
            if (cards != null && cards.Count() > 1)
                throw new Exception("卡号重复");
            return cards.FirstOrDefault();
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null,
        /// which string.Format renders as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The lookup uses the credential fields of p; a failed lookup returns its message before
        /// any transaction is opened.
        /// </summary>
        public ChargeResult Charge(ChargeParameter p)
        {
            ChargeResult ret = new ChargeResult();

            var card = GetCardInfo(p);
            if (!card.Success)
            {
                ret.Success = false;
                ret.Message = card.Message;
                return ret;
            }

            string cardNo = EscapeSql(card.CardNo);

            // Example: balance 50 and PayAmount 20 give a record with BeforeMoney 50 and
            // AfterMoney 70. This insert must run before the balance update, or BeforeMoney would
            // already include the payment.
            string chargeSql = string.Format(SQL_TEMPLATE_CHARGE_FLOW, cardNo, p.PayAmount, p.PayType);

            string insertBalanceSql = string.Format(SQL_TEMPLATE_INSERT_CARD_BALANCE, cardNo);
            string updateBalanceSql = string.Format(SQL_TEMPLATE_UPDATE_CARD_BALANCE, p.PayAmount, cardNo);
            try
            {
                Db.BeginTransaction();
                Db.Excute(chargeSql);
                // Without this insert, a card that has no balance row would match nothing in the
                // UPDATE; the "C.CardNo is null" guard stops repeat charges from adding duplicate
                // rows.
                Db.Excute(insertBalanceSql);
                Db.Excute(updateBalanceSql);

                // Runs inside the same transaction, so it sees the record just inserted; if no row
                // comes back, BeforeMoney and AfterMoney keep their defaults.
                var rechargeResult = Db.Query(string.Format("select top 1 BeforeMoney,AfterMoney from Park_Recharge where CardNo = '{0}' order by BuildDateTime desc", cardNo));

                if (rechargeResult != null && rechargeResult.Any())
                {
                    dynamic result = rechargeResult.FirstOrDefault();
                    ret.BeforeMoney = Convert.ToDecimal(result.BeforeMoney);
                    ret.AfterMoney = Convert.ToDecimal(result.AfterMoney);
                }

                Db.Commit();
                ret.Success = true;
            }
            catch (Exception ex)
            {
                // Undoes every statement run since BeginTransaction, so a failure leaves neither a
                // recharge record nor a balance change.
                Db.Rollback();
                ret.Success = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// {0} takes the lookup condition; the left join to K makes Balance read 0.0 when the card
        /// has no balance row.
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY_CARD =
                @"Select A.CardNo,B.CardID,B.NumNo,A.ParkCardTypeID,H.ItemValue CardGroupTypeName,
	                A.CardGroupType,A.Reserved,A.MonthTariff,I.TariffName MonthTariffName,I.Charge FeePerMonth,
	                A.HasBasement,A.BasementExpiry,J.FstName UserName,C.LicensePlateNo,D.CarTypeName,
	                G.BrandName,E.GroupName,F.GrantName,A.ExpiryDate,
	                isNull(K.Balance,0.0) Balance,K.BalanceDatetime,K.CarTypeId StoredCarTypeID
                    
                From Park_CardInfo A
                Inner Join Pub_CardInfo B on A.CardNo=B.CardNo
                Left Join Park_CarInfo C on B.CardNo=C.CardNo
                Left Join Park_CarType D on C.CarType=D.CarTypeID
                Left Join Park_UserGroupM E on A.UserGroupID=E.GroupID
                Left Join Park_GrantM F on A.GrantID=F.AutoID
                Left Join Park_CarBrand G on C.BrandID=G.BrandID
                Left Join (Select * From Sys_TypeList Where SysType='CardGroupType' and LangID=1) H 
	                on A.CardGroupType=H.ItemID
                Left Join Park_MonthTariff I on A.MonthTariff=I.TariffID
                Left Join Pub_HR_User J on B.UserNo=J.UserNo
                Left Join Park_RechargeBalance K on A.CardNo=K.CardNo
                Where B.CardStatus<>6 and A.ParkCardTypeID=20 and {0}
                ";

        /// <summary>
        /// {0} is the card number, {1} the amount, {2} the payment type put in unquoted. A row is
        /// inserted only when the card exists and passes the same CardStatus filter as the lookup.
        /// </summary>
        private static readonly string SQL_TEMPLATE_CHARGE_FLOW =
            @"INSERT INTO [Park_Recharge]
                   ([CardNo]
                   ,[BuildDateTime]
                   ,[BuildMoney]
                   ,[PresentMoney]
                   ,[ActualMoney]
                   ,[BeforeMoney]
                   ,[AfterMoney]
                   ,[Charger]
                   ,[ChargeWorkStationNo]
                   ,[RechargeMemo]
                   ,[BuildType],[PaymentType])
             SELECT '{0}' [CardNo]
              ,GetDate() [BuildDateTime]
              ,'{1}' [BuildMoney]
              ,0 [PresentMoney]
              ,'{1}' [ActualMoney]
              ,isnull(C.Balance,0) [BeforeMoney]
              ,isnull(C.Balance,0)+{1} [AfterMoney]
              ,-1 [Charger]
              ,'' [ChargeWorkStationNo]
              ,'app' [RechargeMemo]
              ,1 [BuildType]
              ,{2}
	          from Park_CardInfo A
	          inner join Pub_CardInfo B on A.CardNo=B.CardNo
	          left join Park_RechargeBalance C on a.CardNo=C.CardNo
	          WHERE B.CardStatus<>6 and A.CardNo='{0}'";

        /// <summary>
        /// {0} is the amount added to the balance and {1} the card number; a null balance counts as
        /// 0.
        /// </summary>
        private static readonly string SQL_TEMPLATE_UPDATE_CARD_BALANCE =
            @"UPDATE [Park_RechargeBalance]
               SET [Balance] = isnull([Balance],0)+{0}
                  ,[BalanceDatetime] = GETDATE()                  
             WHERE CardNo='{1}'";

        private static readonly string SQL_TEMPLATE_INSERT_CARD_BALANCE =
            @"INSERT INTO [Park_RechargeBalance]
                (CardNo)
                Select '{0}' CardNo                    
                from Park_cardInfo A
                inner join Pub_CardInfo B on A.CardNo=B.CardNo
                left join Park_RechargeBalance C on A.CardNo=C.CardNo
                Where B.CardStatus<>6 and C.CardNo is null and A.CardNo='{0}'";
    }



}
