/*
 * Looks up a monthly card by plate, card number or person number and charges it for a number of
 * months through a database context. GetCardInfo builds a row filter, inserts it into a shared
 * query template, and maps the single result row into an InfoResult. Charge reuses that lookup,
 * then runs an insert of the payment record and an update of the card's expiry date inside one
 * transaction. Failures are reported through Success and Message on the result objects rather than
 * thrown to the caller.
 */
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Park.MCardCharge
{
    internal class DefaultCharger : ICharger
    {
        /// <summary>
        /// Set only by the constructor; every query and the transaction in Charge go through this
        /// one context, which subclasses reach via Db.
        /// </summary>
        private DbContext _db;
        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db">数据库访问对象</param>
        public DefaultCharger(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 查询信息的SQL模板
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY_CARD =
                @"Select A.CardNo,B.CardID,B.NumNo,A.ParkCardTypeID,H.ItemValue CardGroupTypeName,
	                A.CardGroupType,A.Reserved,A.MonthTariff,I.TariffName MonthTariffName,I.Charge FeePerMonth,
	                A.HasBasement,A.BasementExpiry,J.FstName UserName,C.LicensePlateNo,D.CarTypeName,
	                G.BrandName,E.GroupName,F.GrantName,A.ExpiryDate,
	                isNull(K.Balance,0.0) BeforeMoney,K.BalanceDatetime,K.CarTypeId StoredCarTypeID
                    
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
                Where B.CardStatus<>6 and A.ParkCardTypeID=26 and {0}
                ";

        /// <summary>
        /// 充值的SQL模板
        /// </summary>
        private static readonly string SQL_TEMPLATE_CHARGE =
            @"insert into Park_MonthlyCharge 
	            (CardNo,ChargeType,PayDateTime,PayMonth,CurExpiry,Preferential,Receivable
	            ,Paicl,PreExpiry,PaymentType,Payer,Charger,Remark)
            select top 1 A.CardNo
	            ,D.TariffID ChargeType
	            ,GetDate() PayDateTime
	            ,'{0}' PayMonth
	            ,DATEADD(month,{0},case when GETDATE()>C.ExpiryDate then GetDate() else C.ExpiryDate end) CurExpiry
	            ,0 Preferential
	            ,'{1}' Receivable
	            ,'{1}' Paicl
	            ,C.ExpiryDate PreExpiry
	            ,9 PaymentType
	            ,E.FstName Payer
	            ,0 Charger
                ,'app' Remark
            from pub_cardInfo A
            inner join Park_CardInfo C on A.CardNo=C.CardNo
            inner join Park_MonthTariff D on C.MonthTariff=D.TariffID
            left join Pub_HR_User E on E.UserNo=A.UserNo
            where A.CardStatus<>6 and A.CardNo='{2}' ";

        /// <summary>
        /// 修改月卡到期日的SQL模板
        /// </summary>
        private static readonly string SQL_TEMPLATE_UPDATE_CARD_EXPIRYDATE =
            @"update Park_CardInfo 
                set --ExpiryDate=DATEADD(month,{0},ExpiryDate) 
                   ExpiryDate=DATEADD(month,{0},case when GETDATE()>ExpiryDate then GetDate() else ExpiryDate end)
                Where CardNo='{1}';";

        /// <summary>
        /// 获取月卡信息
        /// </summary>
        /// <param name="p">包含凭证类型和凭证的参数对象</param>
        /// <returns>返回月卡信息</returns>
        public InfoResult GetCardInfo(Parameter p)
        {
            // Success starts true and is cleared only by the catch, so any thrown error, including
            // an unsupported credential type or a missing card, becomes Success=false with the
            // exception text in Message.
            InfoResult o = new InfoResult(){Success = true};
            try
            {
                dynamic query;
                switch (p.CredentialType)
                {
                    case 1: //车牌号
                        query = GetCardByLicensePlate(p.Credential);
                        break;
                    case 2://卡号
                        query = GetCardByNumNo(p.Credential);
                        break;
                    case 3://人员编号
                        query = GetCardByUserNo(p.Credential);
                        break;
                    default:
                        throw new NotSupportedException("不支持的凭证类型");
                }
                // Each lookup returns null through FirstOrDefault when no row matches, so an
                // unknown credential ends here.
                if (query == null) throw new Exception("未找到卡片");
                o.Name = query.UserName;
                // For a plate lookup the credential is echoed back, since the row may have matched
                // on CardID rather than LicensePlateNo.
                o.LicensePlate = (p.CredentialType==1)?p.Credential:query.LicensePlateNo;
                o.ExpiryDate = query.ExpiryDate;
                o.MonthlyRent = query.FeePerMonth;
                o.CardNo = query.CardNo;
                o.TariffID = query.MonthTariff;
            }
            catch(Exception e)
            {
                o.Success = false;
                o.Message = e.Message;
            }
            return o;
        }
        
        /// <summary>
        /// 根据车牌号查询车辆
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>车辆信息</returns>
        private object GetCardByLicensePlate(string licensePlate)
        {
            // Card-material 4 rows are matched on CardID and the rest on the car's plate; single
            // quotes are doubled so the value stays inside the SQL string literal.
            string sql = string.Format(
                SQL_TEMPLATE_QUERY_CARD,
                string.Format(
                    "(B.CardMaterial=4 and CardID='{0}') or (B.CardMaterial<>4 and C.LicensePlateNo='{0}')",
                    licensePlate.Replace("'", "''")
                )
            );
            var result = Db.Query(sql);
            // More than one matching card is treated as an error rather than picking one.
            if(result!=null && result.Count()>1) throw new Exception("车牌号重复");
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 根据车卡号查询车辆
        /// </summary>
        /// <param name="numNo">卡号</param>
        /// <returns>车辆信息</returns>
        private object GetCardByNumNo(string numNo)
        {
            string sql = string.Format(
                SQL_TEMPLATE_QUERY_CARD,
                string.Format("B.NumNo='{0}'", numNo.Replace("'","''"))
            );
            var result=Db.Query(sql);
            // Same check as the plate lookup: a card number matching several rows throws.
            if (result != null && result.Count() > 1) throw new Exception("卡号重复");
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 根据人员编号查询车辆
        /// </summary>
        /// <param name="userNo">人员编号</param>
        /// <returns>车辆信息</returns>
        private object GetCardByUserNo(string userNo)
        {
            string sql = string.Format(
                SQL_TEMPLATE_QUERY_CARD,
                string.Format("J.UserNo='{0}'", userNo.Replace("'", "''"))
            );
            // Unlike the other two lookups there is no count check, so when a person has several
            // cards the first returned row is used.
            var result=Db.Query(sql);
            return result.FirstOrDefault();
        }
        
        /// <summary>
        /// 支付月卡费用
        /// </summary>
        /// <param name="p">支付参数</param>
        /// <returns>支付结果</returns>
        public ChargeResult Charge(ChargeParameter p)
        {
            ChargeResult o = new ChargeResult();
            //获取月卡信息
            InfoResult info = GetCardInfo(p);
            // A failed lookup returns at once, so no SQL is built or run.
            if (!info.Success)
            {
                o.Success = false;
                o.Message = info.Message;
                return o;
            }
            //月租金
            decimal total = info.MonthlyRent*p.Number;
            //出单SQL
            string chargeSql = string.Format(SQL_TEMPLATE_CHARGE, p.Number, total, info.CardNo);
            //修改月卡到期日
            string doSql = string.Format(SQL_TEMPLATE_UPDATE_CARD_EXPIRYDATE, p.Number, info.CardNo);
            // Both statements add Number months to the later of now and the current ExpiryDate:
            // with Number 3, a card that expired last month gets now plus 3 months, while one
            // still valid gets its expiry plus 3 months. The amount is FeePerMonth times Number,
            // e.g. 200 × 3 = 600, written as both Receivable and Paicl.
            try
            {
                Db.BeginTransaction();//启动事务
                // The insert must run before the update because it reads the old ExpiryDate as
                // PreExpiry and computes CurExpiry from it; running the update first would record
                // the new date and push CurExpiry forward twice.
                Db.Excute(chargeSql);
                Db.Excute(doSql);
                Db.Commit(); //提交事务
                o.Success = true;
            }
            catch (Exception e)
            {
                // Undoes the payment insert if the expiry update fails, so the payment record and
                // the expiry change are kept or dropped together.
                Db.Rollback();//回滚事务
                o.Success = false;
                o.Message = e.Message;
            }
            return o;
        }
    }
}
