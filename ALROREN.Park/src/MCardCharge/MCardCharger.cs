/*
 * Looks up month cards by license plate, card number or user number, and either reports their
 * details or renews them. GetCardInfo and Charge both start from GetCard. GetCard turns the
 * caller's credential into one card number through a SQL lookup that must match exactly one row,
 * builds the card through CardFactory and rejects anything that is not an MCard. GetCardInfo fills
 * an InfoResult from several follow-up queries and turns any exception into a failed result.
 * Charge works out the starting expiry and the amount, then hands the card to GMCharger or
 * MCharger inside one transaction on the shared DbContext.
 */
using ALROREN.AB.Recharge.Cards;
using ALROREN.AB.Recharge.Chargers;
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Park.MCardCharge
{
    class MCardCharger : ICharger
    {
        /// <summary>
        /// Shared card-number lookup. Each caller supplies the last condition through the {0}
        /// placeholder, which is appended after the fixed filters with and.
        /// </summary>
        private static readonly string SQL_TEMPLATE_FIND_CARDNO = @"select A.CardNo
                from Pub_CardInfo A
                inner join Park_CardInfo B on A.CardNo=B.CardNo
                Left Join Park_CarInfo C on A.CardNo=C.CardNo
                where A.CardStatus<>6 
	                and B.ParkCardTypeID=26
	                and {0}";
        /// <summary>
        /// Detail query for GetCardInfo, left open so a card-number condition can be appended with
        /// and. When joined rows are missing, isnull gives zero tariff, fee and balance, an empty
        /// name and plate, and a berth of one. Only cards whose Pub_CardInfo status is 3 or 1 are
        /// returned.
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY_MONTHCARD = @"Select A.CardNo,B.CardID,B.NumNo,B.CardMaterial,A.ParkCardTypeID
	            ,H.ItemValue as CardGroupTypeName,A.UserGroupID,A.CardGroupType
	            ,A.Reserved,isnull(A.MonthTariff,0) as MonthTariff
	            ,I.TariffName as MonthTariffName,isnull(I.Charge,0) as FeePerMonth
	            ,A.HasBasement,A.BasementExpiry,isnull(J.FstName,'') as UserName
	            ,isnull(C.LicensePlateNo,'') as LicensePlateNo,D.CarTypeName
	            ,G.BrandName,E.GroupName,isnull(E.GroupBerth,1) as Berth
	            ,F.GrantName,A.ExpiryDate,isNull(K.Balance,0.0) as Balance
	            ,K.BalanceDatetime ,A.StoredLtdCarTypeID as StoredCarTypeID
				,J.HomeAddr,J.Mobile,C.CarDot,B.CardStatus,A.SuspendDateTime,B.UserNo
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
            Where (B.CardStatus=3 or B.CardStatus=1) ";

        private DbContext _db;
        protected DbContext Db { get { return _db; } }
        protected int _expireType; //过期计算 0:月 1：日

        /// <summary>
        /// Defaults to expire type 0, so Charge keeps the card's own expiry as the starting point
        /// unless the caller supplies one.
        /// </summary>
        public MCardCharger(DbContext db)
            : this(db,0)
        {
        }

        public MCardCharger(DbContext db, int expireType)
        {
            _db = db;
            _expireType = expireType;
        }

        /// <summary>
        /// Lookup and query failures, including those thrown by GetCard, are caught and returned
        /// with Success false and the exception message.
        /// </summary>
        public InfoResult GetCardInfo(Parameter p)
        {
            var ret = new InfoResult() { Success = true };
            try
            {
                var card = GetCard(p);

                if (card == null)
                    throw new Exception("非月卡");

                // Every value pasted into a SQL literal in this class has its single quotes
                // doubled so that it stays inside the quotes.
                var sql = SQL_TEMPLATE_QUERY_MONTHCARD + " and A.CardNo='" + card.CardNo.Replace("'", "''") + "'";
                var ds = Db.Query(sql);

                if (ds == null || ds.Count() == 0)
                    throw new Exception("卡号不存在");

                dynamic dr = ds.FirstOrDefault();

                ret.Berth = dr.Berth;
                ret.CardNo = card.CardNo;
                ret.CardID = card.CardId;
                ret.MonthlyRent = card.MonthlyRent;
                ret.CarDot = dr.CarDot;
                ret.ExpiryDate = dr.ExpiryDate;
                ret.HomeAddr = dr.HomeAddr;
                ret.LicensePlate = dr.LicensePlateNo;
                ret.Mobile = dr.Mobile;
                ret.Name = dr.UserName;
                ret.TariffID = dr.MonthTariff;
                ret.TariffName = dr.MonthTariffName;
                ret.UserNo = dr.UserNo;


                // Status 3 maps to normal. The query admits only 3 and 1, so any other row that
                // reaches this point is reported as suspended.
                if (dr.CardStatus == 3)
                {
                    ret.CardStatus = 1;//月卡状态  1 正常  0 暂停
                }
                else
                {
                    //暂停日期
                    ret.SuspendDateTime = dr.SuspendDateTime;

                    ret.SuspendDay = 9999;

                    ret.CardStatus = 0;//月卡状态  1 正常  0 暂停
                }

                // A card counts as inside the car park when any row for its card number exists in
                // Park_InData.
                var sql2 = "Select * from Park_InData where CardNo='" + card.CardNo.Replace("'", "''") + "'";

                var ds2 = Db.Query(sql2);

                if (ds2 == null || ds2.Count() == 0)
                {
                    ret.InPark = "0";//1.已经驶入车场  0 尚未驶入车场
                }
                else
                {
                    ret.InPark = "1";//1.已经驶入车场  0 尚未驶入车场
                }


                // The lock check needs a plate, so a null or empty plate is reported as unlocked
                // without a query.
                if (card.LicensePlate != null && card.LicensePlate != "")
                {
                    var sql3 = "Select * from Park_LockCar where LicensePlate='" + card.LicensePlate.Replace("'", "''") + "' and Status=1";

                    var ds3 = Db.Query(sql3);
                    if (ds3 == null || ds3.Count() == 0)
                    {
                        ret.LockStatus = "0";
                    }
                    else
                    {
                        ret.LockStatus = "1";
                    }
                }
                else
                {
                    ret.LockStatus = "0";
                }


                // When the card has no user group, GroupID is left unset, and the group count
                // below is then skipped.
                if (dr.UserGroupID != null)
                {
                    ret.GroupID = (int)dr.UserGroupID;
                }


                // For cards of group type 1 with a positive group, counts the cards in the same
                // group whose Pub_CardInfo status is 3, the normal status by the mapping above.
                if (dr.CardGroupType != null && dr.CardGroupType == 1 && ret.GroupID > 0)
                {
                    var sql0 = string.Format(@"Select count(A.CardNo) 
                            From Park_CardInfo A
                            Inner Join Pub_CardInfo B on A.CardNo=B.CardNo
                            where A.CardGroupType=1
                            and B.CardStatus=3
                            and A.UserGroupID={0}"
                        , ret.GroupID);

                    ret.GroupCardNum = Db.GetSingle<int>(sql0);
                }

                // The inner select finds the card's latest PayDateTime and joins back to fetch
                // that payment's PreExpiry. When the card has no payment, PreExpiry and
                // PayDateTime stay unset.
                var sql1 = @"select M.PreExpiry,M.PayDateTime from Park_MonthlyCharge M 
 inner join 
 (
  select '" + card.CardNo.Replace("'", "''") + @"' as CardNo,max(PayDateTime) as MaxPayDateTime from Park_MonthlyCharge 
  where cardno='" + card.CardNo.Replace("'", "''") + @"'
 )T on M.CardNo=T.CardNo and M.PayDateTime=T.MaxPayDateTime ";

                var ds1 = Db.Query(sql1);

                if (ds1.Count() > 0)
                {
                    dynamic dr2 = ds1.FirstOrDefault();
                    ret.PreExpiry = dr2.PreExpiry;
                    ret.PayDateTime = dr2.PayDateTime;
                }

               
                // Runs only after every query has succeeded, so an override of SetChargeBy sees a
                // filled result.
                SetChargeBy(ret);
                ret.Success = true;
                ret.Message = "查询成功";
            }
            catch (Exception e)
            {
                ret.Success = false;
                ret.Message = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Throws NotSupportedException for credential types other than 1, 2 and 3. Throws a plain
        /// exception when no card number is found or when the factory builds a card that is not an
        /// MCard.
        /// </summary>
        protected MCard GetCard(Parameter p)
        {
            string cardNo = null;
            switch (p.CredentialType)
            {
                case 1://按照车牌查询
                    cardNo = GetCardByLicensePlate(p.Credential);
                    break;
                case 2://按照卡号查询
                    cardNo = GetCardByNumNo(p.Credential);
                    break;
                case 3://按照用户编号查询
                    cardNo = GetCardByUserNo(p.Credential);
                    break;
                default:
                    throw new NotSupportedException("不支持的凭证类型");
            }

            if (string.IsNullOrWhiteSpace(cardNo))
                throw new Exception("未找到卡片");
            CardFactory factory = new CardFactory((TordeNia.Common.Data.DbContext)Db);
            var card = factory.CreateCard(cardNo);

            if(card as MCard == null)
                throw new Exception("非月卡");
            else
                return card as MCard;
        }

        /// <summary>
        /// A plate matches either the CardID of material-4 cards or the car plate of other cards.
        /// Two or more rows are rejected as a duplicate and none as not found, so exactly one card
        /// number comes back.
        /// </summary>
        private string GetCardByLicensePlate(string licensePlate)
        {
            var sql = string.Format(SQL_TEMPLATE_FIND_CARDNO, 
                string.Format("(A.CardMaterial=4 and A.CardID='{0}') or (A.CardMaterial<>4 and C.LicensePlateNo='{0}')", licensePlate.Replace("'","''")));

            var ds = Db.Query(sql);
            if (ds != null && ds.Count() > 1)
                throw new Exception("车牌号重复");

            if (ds == null || ds.Count() == 0)
                throw new Exception("找不到车牌");

            dynamic dr = ds.FirstOrDefault();
            return dr.CardNo;
        }

        /// <summary>
        /// Same one-row rule as the plate lookup, but matching on NumNo.
        /// </summary>
        private dynamic GetCardByNumNo(string numNo)
        {
            var sql = string.Format(SQL_TEMPLATE_FIND_CARDNO, 
                string.Format("A.NumNo='{0}'", numNo.Replace("'", "''")));

            var ds = Db.Query(sql);
            if (ds != null && ds.Count() > 1)
                throw new Exception("卡号重复");

            if (ds == null || ds.Count() == 0)
                throw new Exception("卡号不存在");

            dynamic dr = ds.FirstOrDefault();
            return dr.CardNo;
        }

        /// <summary>
        /// Matches through the holder's user record instead of the shared template, with the same
        /// one-row rule.
        /// </summary>
        private dynamic GetCardByUserNo(string userNo)
        {
            var sql = string.Format(@"select A.CardNo
                from Pub_CardInfo A
                inner join Park_CardInfo B on A.CardNo=B.CardNo
                Left Join Park_CarInfo C on A.CardNo=C.CardNo
                Left Join Pub_HR_User D on A.UserNo=D.UserNo
                where A.CardStatus<>6 
	                and B.ParkCardTypeID=26
	                and D.UserNo='{0}'", userNo.Replace("'", "''"));

            var ds = Db.Query(sql);
            if (ds != null && ds.Count() > 1)
                throw new Exception("卡号重复");

            if (ds == null || ds.Count() == 0)
                throw new Exception("卡号不存在");

            dynamic dr = ds.FirstOrDefault();
            return dr.CardNo;
        }

        /// <summary>
        /// GetCard and the ChargeCategory 0 check run before the transaction and outside the try.
        /// Their exceptions therefore reach the caller instead of a failed ChargeResult. Failures
        /// after BeginTransaction are rolled back and returned with Success false.
        /// </summary>
        public virtual ChargeResult Charge(ChargeParameter p)
        {
            
            ChargeResult ret = new ChargeResult();
            MCard card = GetCard(p);
            if (card.ChargeCategory == 0)
            {
                //报错 未指定月卡缴费类型
                throw new Exception("未指定月卡缴费类型");
            }

            Db.BeginTransaction();

            try
            {
                var chargeContext = GetChargeContext(p);
            
                // An explicit, non-default PreExpiryDate from the caller always wins. Otherwise
                // the card's expiry is the starting point, except that with expire type 1 an
                // already expired card restarts from the database's current time.
                var preExpire = card.ExpireDate;
                if (!p.PreExpiryDate.HasValue || p.PreExpiryDate.Value == default(DateTime))
                {
                    if (_expireType == 1)
                    {
                        preExpire = DateTime.Now > card.ExpireDate ? Db.GetNow() : card.ExpireDate;
                    }
                }else {
                    preExpire = p.PreExpiryDate.Value;
                }

                // ret is replaced here, so the ChargeResult created above is only returned when
                // GetChargeContext throws.
                ret = GetChargeResult(p, card, preExpire);
                decimal rec = ret.Receivable;

                MChargerBase charger = null;

                // Group cards (GMCard) are charged by GMCharger and every other MCard by MCharger.
                // Both get the same context and DbContext, so their writes fall inside the open
                // transaction.
                GMCard gCard = card as GMCard;
                if (gCard != null)
                {
                    charger = new GMCharger(gCard, chargeContext, (DbContext)Db);
                }
                else {
                    charger = new MCharger(card, chargeContext, (DbContext)Db);
                }


                // The computed Receivable is passed for both amount arguments.
                var rtn = charger.Charge(
                    card.ChargeCategory,
                    preExpire,
                    ret.Days,
                    ret.Months,
                    ret.Receivable,
                    rec,
                    0,
                    p.OrderNo,
                    true,
                    0
                );

                // Commit comes before the charge time is read, so PayDateTime is set only once the
                // charge has been stored.
                Db.Commit();
               
                ret.PayDateTime = rtn.ChargeTime;
                ret.Success = true;
            }
            catch (Exception ex)
            {
                Db.Rollback();
                ret.Success = false;
                ret.Message = ex.Message;
            }

            return ret;
        }

        protected ChargeContext GetChargeContext(ChargeParameter p)
        {
            // Every charge made here is recorded with an empty invoice payer and the memo app.
            // Source and pay type come from the request.
            var chargeContext = new ChargeContext
            {
                InvoicePayer = "",
                Memo = "app",
                Source = p.Source,
                PayType = (int)p.PayType
            };

            return chargeContext;
        }

        /// <summary>
        /// Months and amount normally come straight from p.Number: Number 3 with rent 300 and berth
        /// 2 gives 3 months and a Receivable of 1800. Only when Number is 0 is the length derived
        /// from p.ExpiryDate, which must then be later than preExpire.
        /// </summary>
        protected ChargeResult GetChargeResult(ChargeParameter p, MCard card, DateTime preExpire)
        {
            var ret = new ChargeResult();
            ret.Days = 0;
            ret.Months = p.Number;
            ret.Receivable = p.Number * card.MonthlyRent * GetChargeBerth(card);

            if (ret.Months == 0)
            {
                if (preExpire >= p.ExpiryDate)
                    throw new Exception("指定过期时间必须大于当前过期时间");

                // Same day of month means whole months. From the 5th of month 3 to the 5th of
                // month 5 in the same year gives 0*12 + 2 = 2 months.
                if (preExpire.Day == p.ExpiryDate.Day)
                {
                    ret.Months = (p.ExpiryDate.Year - preExpire.Year) * 12 + (p.ExpiryDate.Month - preExpire.Month);
                    ret.Receivable = ret.Months * card.MonthlyRent * GetChargeBerth(card);
                }
                else
                {
                    // Otherwise the whole-day gap (partial days dropped) is charged as a fraction
                    // of the length of preExpire's month. Months is still 0 here, so 10 days from
                    // a date in a 30-day month, at rent 300 and berth 1, gives 10/30*300 = 100.
                    ret.Days = (p.ExpiryDate - preExpire).Days;
                    // The first day of preExpire's month plus one month minus one day is that
                    // month's last day, whose Day is the month's length.
                    int daysOfMonth = new DateTime(preExpire.Year, preExpire.Month, 1).AddMonths(1).AddDays(-1).Day;
                    ret.Receivable = ((decimal)ret.Months + (decimal)ret.Days / daysOfMonth) * card.MonthlyRent * GetChargeBerth(card);
                }
            }

            // Convert.ToInt32 rounds to the nearest whole amount, with halves going to the even
            // number, so 100.5 becomes 100 and 101.5 becomes 102.
            ret.Receivable = Convert.ToInt32(ret.Receivable);
            return ret;
        }

        /// <summary>
        /// Virtual, so a subclass can report a different charging mode than 1.
        /// </summary>
        protected virtual void SetChargeBy(InfoResult infoResult)
        {
            infoResult.ChargeBy = 1;
        }

        /// <summary>
        /// A berth of zero or less is charged as one, so the berth multiplier never zeroes or
        /// negates the amount.
        /// </summary>
        protected virtual int GetChargeBerth(MCard card)
        {
            return card.Berth <= 0 ? 1 : card.Berth;
        }
    }
}
