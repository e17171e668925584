/*
 * Reads and writes monthly charge records in the Park_MonthlyCharge table through a DbContext,
 * turning joined query rows into MonthlyPaymentModel objects. Every read builds on one shared
 * SELECT template whose {0} slot takes an optional TOP clause. Each read then appends its own
 * WHERE and ORDER BY text and hands each returned DataRow to ProcessResultSet, which may query the
 * car DAO for the row's user group. GetWhere assembles list filters from a condition object and
 * can overwrite that object's pay date range. Inserts use a parameterized statement, while the
 * upload pair lists records whose UploadStatus is null or 0 and sets a record's status to 1.
 */
using ALROREN.Park.Car;
using TordeNia.Common.Data;
using tordenia.os.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace ALROREN.Park.MCardCharge
{
    public class MonthlyPaymentDaoSqlServer : MonthlyPaymentDao
    {
        /// <summary>
        /// Context supplied at construction; every query in this class and the lazily created car
        /// DAO run through this same instance.
        /// </summary>
        private DbContext _db;
        private CarDao _carDao;

        /// <summary>
        /// Protected accessor that gives derived classes the same context the base queries use.
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// Created on first use through ParkFactory with this DAO's context and cached in _carDao
        /// afterwards; only ProcessResultSet uses it, for rows that belong to a user group.
        /// </summary>
        private CarDao CarDao
        {
            get
            {
                if (_carDao == null)
                {
                    _carDao = ParkFactory.GetDao<CarDao>(Db);
                }
                return _carDao;
            }
        }

        public MonthlyPaymentDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Shared SELECT with a {0} slot that callers fill with a TOP clause or an empty string
        /// before adding their own WHERE and ORDER BY. LicensePlateNo falls back from the charge
        /// row to Park_CarInfo, then to the card's NumNo when CardMaterial is 4, else ''. Berth
        /// takes the charge row's value unless it is NULL or 0, then the user group's GroupBerth.
        /// The company join matches the company AutoID, cast to text, against the HR user's
        /// CompanyName column.
        /// </summary>
        private const string SQL_GET =
            @"
            SELECT {0} a.MonthlyChargeID,a.ChargeSiteID,a.CardNo,a.CardSiteID,a.ParkCardTypeID
                  ,(case when isnull(a.LicensePlateNo,'')<>'' then a.LicensePlateNo else (
                    case when isnull(d.LicensePlateNo,'')<>'' then d.LicensePlateNo else (
                    case when b.CardMaterial=4 then b.NumNo else '' end) end) end) as LicensePlateNo
                  ,a.ChargeType AS ChargeTypeID,a.PayDateTime,a.PayMonth,a.CurExpiry
                  ,a.Preferential,a.Receivable,a.Paicl,a.PreExpiry,a.EffectiveTimes,a.CurrencyID,a.BankID,a.PaymentType,a.Account,a.PayerID
                  ,a.Payer,a.Charger,a.OperName,a.PayerPerNo,a.PayerDeptID,a.PayerDeptName,a.GiftMonth,a.CurBasementExpiry,a.PrvBasementExpiry,a.ChargeWorkStationNo
                  ,a.WorkStationName,a.Remark,a.UploadStatus,a.IsBack
                  ,(case when isnull(a.Berth,0)<>0 then a.Berth else m.GroupBerth end) as Berth
                  ,(SELECT TariffName FROM Park_MonthTariff WHERE TariffID = a.ChargeType) AS ChargeType
                  ,b.StartDateTime
                  ,e.AutoID as CompanyID, e.FullName as CompanyName
                  ,m.GroupID,m.GroupName
                  ,f.OperNo
              FROM Park_MonthlyCharge a
    left join Pub_CardInfo b on b.CardNo = a.CardNo
    left join Pub_HR_User c ON b.UserNo = c.UserNo
    left join Park_CarInfo d on d.CardNo = a.CardNo
    left join Pub_ExamineCompany e on cast(e.autoid as varchar) = c.CompanyName
    left join Pub_Operator f on f.OperID = a.Charger
	left join Park_CardInfo k on b.CardNo=k.CardNo
	left join Park_UserGroupM m on k.UserGroupID=m.GroupID";

        /// <summary>
        /// Maps one row of SQL_GET to a model. Nullable columns are copied only when not DBNull, so
        /// the model keeps its defaults for missing values, while string columns go through
        /// Convert.ToString, which yields an empty string for DBNull. The row must carry every
        /// column SQL_GET selects, or the indexer throws.
        /// </summary>
        public MonthlyPaymentModel ProcessResultSet(DataRow row)
        {
            MonthlyPaymentModel model = new MonthlyPaymentModel();
            // MonthlyChargeID has no DBNull check, so a row where it is NULL makes Convert.ToInt64
            // throw.
            model.SeqNo = Convert.ToInt64(row[@"MonthlyChargeID"]);
            if (DBNull.Value != row[@"ChargeSiteID"])
            {
                model.ChargeSiteID = Convert.ToInt32(row[@"ChargeSiteID"]);
            }
            model.WorkStationNo = Convert.ToString(row[@"ChargeWorkStationNo"]);
            model.WorkStationName = Convert.ToString(row[@"WorkStationName"]);
            if (DBNull.Value != row[@"Charger"])
            {
                model.OperID = Convert.ToInt32(row[@"Charger"]);
            }
            model.OperName = Convert.ToString(row[@"OperName"]);
            if (DBNull.Value != row[@"PayerID"])
            {
                model.PayerID = Convert.ToInt32(row[@"PayerID"]);
            }
            model.PayerName = Convert.ToString(row[@"Payer"]);
            model.PayerPerNo = Convert.ToString(row[@"PayerPerNo"]);
            if (DBNull.Value != row[@"PayerDeptID"])
            {
                model.PayerDeptID = Convert.ToInt32(row[@"PayerDeptID"]);
            }
            model.PayerDeptName = Convert.ToString(row[@"PayerDeptName"]);

            model.CardNo = Convert.ToString(row[@"CardNo"]);
            model.EffectiveTimes = Convert.ToString(row[@"EffectiveTimes"]);
            if (DBNull.Value != row[@"CardSiteID"])
            {
                model.CardSiteID = Convert.ToInt32(row[@"CardSiteID"]);
            }
            if (DBNull.Value != row[@"ParkCardTypeID"])
            {
                model.ParkCardTypeID = Convert.ToInt32(row[@"ParkCardTypeID"]);
            }
            // This is the fallback plate computed in SQL_GET, so it is an empty string when none
            // of the three sources has a value.
            model.LicensePlate = Convert.ToString(row[@"LicensePlateNo"]);
            if (DBNull.Value != row[@"ChargeTypeID"])
            {
                model.ChargeTypeID = Convert.ToInt32(row[@"ChargeTypeID"]);
            }
            model.ChargeType = Convert.ToString(row[@"ChargeType"]);
            if (DBNull.Value != row[@"PayDateTime"])
            {
                model.PayDate = Convert.ToDateTime(row[@"PayDateTime"]);
            }
            if (DBNull.Value != row[@"Preferential"])
            {
                model.Discount = Convert.ToInt32(row[@"Preferential"]);
            }
            if (DBNull.Value != row[@"Receivable"])
            {
                model.Receivable = Convert.ToDecimal(row[@"Receivable"]);
                // Amount in hundredths as an int; Convert.ToInt32 rounds a decimal to the nearest
                // integer with ties to even, so 12.345 becomes 1234.5 and then 1234.
                model.ReceivableAmount = Convert.ToInt32(model.Receivable * 100);
            }
            if (DBNull.Value != row[@"Paicl"])
            {
                model.Paicl = Convert.ToDecimal(row[@"Paicl"]);
                // Same hundredths conversion for the paid amount, e.g. Paicl 30.00 gives
                // RealAmount 3000.
                model.RealAmount = Convert.ToInt32(model.Paicl * 100);
            }
            if (DBNull.Value != row[@"PayMonth"])
            {
                model.PayMonth = Convert.ToDecimal(row[@"PayMonth"]);
            }
            if (DBNull.Value != row[@"CurExpiry"])
            {
                model.CurExpiry = Convert.ToDateTime(row[@"CurExpiry"]);
            }
            if (DBNull.Value != row[@"PreExpiry"])
            {
                model.PreExpiry = Convert.ToDateTime(row[@"PreExpiry"]);
            }
            if (DBNull.Value != row[@"CurrencyID"])
            {
                model.CurrencyID = Convert.ToInt32(row[@"CurrencyID"]);
            }
            if (DBNull.Value != row[@"BankID"])
            {
                model.BankID = Convert.ToInt32(row[@"BankID"]);
            }
            if (DBNull.Value != row[@"PaymentType"])
            {
                model.PayType = Convert.ToInt32(row[@"PaymentType"]);
            }
            model.PayAccount = Convert.ToString(row[@"Account"]);
            if (DBNull.Value != row[@"GiftMonth"])
            {
                model.PresentMonth = Convert.ToInt32(row[@"GiftMonth"]);
            }
            if (DBNull.Value != row[@"CurBasementExpiry"])
            {
                model.CurBasementExpiry = Convert.ToDateTime(row[@"CurBasementExpiry"]);
            }
            if (DBNull.Value != row[@"PrvBasementExpiry"])
            {
                model.PrvBasementExpiry = Convert.ToDateTime(row[@"PrvBasementExpiry"]);
            }
            model.Remark = Convert.ToString(row[@"Remark"]);
            if (DBNull.Value != row[@"IsBack"])
            {
                model.IsBack = Convert.ToBoolean(row[@"IsBack"]);
            }
            // Berth is already the group fallback from SQL_GET, so it can still be 0, or DBNull
            // and left unset, when the group has no berth count.
            if (DBNull.Value != row[@"Berth"])
            {
                model.Berth = Convert.ToInt32(row[@"Berth"]);
            }
            if (DBNull.Value != row["StartDateTime"])
            {
                model.StartDateTime = Convert.ToDateTime(row["StartDateTime"]);
            }
            if (DBNull.Value != row[@"GroupID"])
            {
                model.GroupID = Convert.ToInt32(row[@"GroupID"]);
            }
            if (DBNull.Value != row[@"GroupName"])
            {
                model.GroupName = Convert.ToString(row[@"GroupName"]);
            }

            // Unit price per month per berth, with a 0 month count or berth count treated as 1 to
            // avoid division by zero: Receivable 600, PayMonth 3, Berth 2 gives 100, and with
            // Berth 0 it gives 200. It depends on PayMonth and Berth having been read above; a
            // Receivable of 0 leaves Price at its default.
            if (model.Receivable != 0)
                model.Price = model.Receivable / (model.PayMonth == 0 ? 1 : model.PayMonth) / (model.Berth == 0 ? 1 : model.Berth);
            if (DBNull.Value != row["OperNo"])
            {
                model.OperNo = Convert.ToString(row["OperNo"]);
            }
            // Runs one extra query through CarDao for each row with a positive GroupID, so list
            // reads cost one more round trip per grouped row.
            if (model.GroupID > 0)
            {
                model.LicensePlates = CarDao.GetCarListByGroupID(model.GroupID);
            }

            // No DBNull check is needed because Convert.ToString maps a NULL from the company join
            // to an empty string.
            model.CompanyID = Convert.ToString(row["CompanyID"]);
            model.CompanyName = Convert.ToString(row["CompanyName"]);
            return model;
        }

        /// <summary>
        /// Loads the charge whose MonthlyChargeID equals seqNo, or returns null when no row
        /// matches; only the first row is mapped if several come back.
        /// </summary>
        public MonthlyPaymentModel GetMonthlyPayment(Int64 seqNo)
        {
            MonthlyPaymentModel model = null;

            // The inner Format empties the TOP slot; the outer one appends the WHERE with the
            // number written straight into the text.
            var dt = Db.QueryTable(string.Format("{0} WHERE MonthlyChargeID = {1}", string.Format(SQL_GET, string.Empty), seqNo));
            if (dt != null && dt.Rows.Count > 0)
            {
                model = ProcessResultSet(dt.Rows[0]);
            }
            return model;
        }

        /// <summary>
        /// Returns the most recent charge for a card number, or null when the card has none.
        /// </summary>
        public MonthlyPaymentModel GetLastMonthlyPaymentByCardNo(string cardNo)
        {
            MonthlyPaymentModel model = null;
            MonthlyPaymentConditionModel condition = new MonthlyPaymentConditionModel();
            condition.CardNo = cardNo;
            // TOP 1 together with ORDER BY PayDateTime DESC picks the newest row; the card number
            // passes through SqlUtil.GetValue4SqlServer before being placed in quotes.
            var dt = Db.QueryTable(
              string.Format("{0} WHERE a.CardNo = '{1}' ORDER BY PayDateTime DESC",
                string.Format(SQL_GET, @"TOP 1")
                , SqlUtil.GetValue4SqlServer(cardNo)
            ));
            if (dt != null && dt.Rows.Count > 0)
            {
                model = ProcessResultSet(dt.Rows[0]);
            }
            return model;
        }
        /// <summary>
        /// Builds the filtered list query from condition, newest payments first, and returns an
        /// empty list, not null, when nothing matches.
        /// </summary>
        public List<MonthlyPaymentModel> GetMonthlyPaymentList(MonthlyPaymentConditionModel condition)
        {
            List<MonthlyPaymentModel> list = new List<MonthlyPaymentModel>();

            StringBuilder builder = new StringBuilder();
            // A TopCount of 5 turns the slot into 'top 5'; without a value the query returns every
            // matching row.
            builder.AppendFormat(SQL_GET, condition.TopCount.HasValue ? @"top " + condition.TopCount
                : string.Empty);

            // The WHERE text goes after the formatted SELECT and before ORDER BY, which has to
            // stay last in the statement.
            builder.Append(GetWhere(condition));
            builder.Append(@" ORDER BY a.PayDateTime DESC ");
            var dt = Db.QueryTable(builder.ToString());
            if (dt != null && dt.Rows.Count > 0)
            {
                list = new List<MonthlyPaymentModel>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ProcessResultSet(row));
                }
            }
            return list;
        }

        /// <summary>
        /// Parameterized insert of one charge row; the column list and the VALUES list hold 29
        /// entries each and pair up by position.
        /// </summary>
        private const string SQL_INSERT =
@"INSERT INTO Park_MonthlyCharge
                                                 (
	                                               CardNo,ChargeType,PayDateTime,PayMonth,CurExpiry
                                                   ,Preferential,Receivable,Paicl,PreExpiry,CurrencyID
                                                   ,BankID,PaymentType,Account,Payer,Charger
                                                   ,Remark,CurBasementExpiry,PrvBasementExpiry,GiftMonth,ChargeWorkStationNo
                                                   ,Invoice,HasSend,PayDay,Berth,Source
                                                   ,PayType,PayTypeId,BillSN,UploadStatus
                                               )
                                                 VALUES
                                                 (
                                                	@CardNo,@ChargeType,@PayDateTime,@PayMonth,@CurExpiry,
                                                	@Preferential,@Receivable,@Paicl,@PreExpiry,@CurrencyID,
                                                    @BankID,@PaymentType,@Account,@Payer, @Charger,
                                                  	@Remark,@CurBasementExpiry,@PrvBasementExpiry,@GiftMonth,@ChargeWorkStationNo,
                                                	@Invoice,@HasSend,@PayDay,@Berth,@Source,
                                                   	@PayType,@PayTypeId,@BillSN,@UploadStatus
                                                   )";
        /// <summary>
        /// Inserts one charge from the model and returns the constant 1; the result of Db.Query is
        /// not inspected and the new MonthlyChargeID is not read back.
        /// </summary>
        public int AddMonthlyCharge(MonthlyPaymentModel model)
        {
            // Parameters bind by name, not by position. Several columns take differently named
            // properties: Account from PayAccount, Payer from PayerName, Charger from OperID and
            // ChargeWorkStationNo from WorkStationNo.
            SqlParameter[] parameter = new SqlParameter[]{
                 new SqlParameter(@"@CardNo", model.CardNo),
                 new SqlParameter(@"@ChargeType", model.ChargeType),
                 new SqlParameter(@"@PayDateTime", model.PayDateTime),
                 new SqlParameter(@"@PayMonth", model.PayMonth),
                 new SqlParameter(@"@CurExpiry", model.CurExpiry),
                 new SqlParameter(@"@Preferential", model.Preferential),
                 new SqlParameter(@"@Receivable", model.Receivable),
                 new SqlParameter(@"@Paicl", model.Paicl),
                 new SqlParameter(@"@PreExpiry", model.PreExpiry),
                 new SqlParameter(@"@CurrencyID", model.CurrencyID),
                 new SqlParameter(@"@BankID", model.BankID),
                 new SqlParameter(@"@PaymentType", model.PaymentType),
                 new SqlParameter(@"@Account", model.PayAccount),
                 new SqlParameter(@"@Payer", model.PayerName),
                 new SqlParameter(@"@Charger", model.OperID),
                 new SqlParameter(@"@Remark", model.Remark),
				new SqlParameter(@"@CurBasementExpiry", model.CurBasementExpiry),
                new SqlParameter(@"@PrvBasementExpiry", model.PrvBasementExpiry),
                 new SqlParameter(@"@GiftMonth", model.GiftMonth),
                 new SqlParameter(@"@ChargeWorkStationNo", model.WorkStationNo),
                 new SqlParameter(@"@Invoice", model.Invoice),
                 new SqlParameter(@"@HasSend", model.HasSend),
                 new SqlParameter(@"@PayDay", model.PayDay),
                 new SqlParameter(@"@Berth", model.Berth),
                 new SqlParameter(@"@Source", model.Source),
                new SqlParameter(@"@PayType", model.PayType),
                new SqlParameter(@"@PayTypeId", model.PayTypeId),
                new SqlParameter(@"@BillSN", model.BillSN),
                new SqlParameter(@"@UploadStatus", SqlDbType.BigInt)};

            Db.Query(SQL_INSERT, parameter);

            return 1;
        }
        /// <summary>
        /// Turns the set fields of condition into a WHERE clause for SQL_GET, or an empty string
        /// when condition is null. Numeric filters apply only when greater than 0 and text filters
        /// only when non-empty; text values pass through SqlUtil.GetValue4SqlServer before being
        /// quoted.
        /// </summary>
        private string GetWhere(MonthlyPaymentConditionModel condition)
        {
            if (condition == null) return string.Empty;
            // 1=1 lets every later filter start with AND no matter which filters are present.
            string where = @" WHERE 1=1";
            if (condition.SeqNo > 0)
            {
                where += string.Format(" AND MonthlyChargeID = {0}", condition.SeqNo);
            }
            // Strictly later than the sync time, so a record paid exactly at SyncTime is not
            // returned again.
            if (!DateUtil.IsEmpty(condition.SyncTime))
            {
                where += string.Format(" AND CONVERT(varchar,PayDateTime,120) > '{0}'", DateUtil.Format(condition.SyncTime));
            }
            if (!string.IsNullOrEmpty(condition.WorkStationNo))
            {
                where += string.Format(" AND ChargeWorkStationNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.WorkStationNo));
            }
            if (condition.OperID > 0)
            {
                where += string.Format(" AND Charger = {0}", condition.OperID);
            }
            // Substring match: OperName 'ab' matches any operator name that contains 'ab'.
            if (!string.IsNullOrEmpty(condition.OperName))
            {
                where += string.Format(" AND OperName like '%{0}%'", SqlUtil.GetValue4SqlServer(condition.OperName));
            }
            if (condition.PayerID > 0)
            {
                where += string.Format(" AND PayerID = {0}", condition.PayerID);
            }
            if (!string.IsNullOrEmpty(condition.PayerName))
            {
                where += string.Format(" AND Payer like '%{0}%'", SqlUtil.GetValue4SqlServer(condition.PayerName));
            }

            if (!string.IsNullOrEmpty(condition.PayerPerNo))
            {
                where += string.Format(" AND PayerPerNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.PayerPerNo));
            }
            // The card code is resolved to card numbers through Pub_CardInfo.NumNo in a subquery,
            // so all cards sharing that NumNo match.
            if (!string.IsNullOrEmpty(condition.CardCode))
            {
                where += string.Format(" AND a.CardNo IN ({0})", string.Format(@"SELECT CardNo FROM Pub_CardInfo WHERE NumNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.CardCode)));
            }

            if (!string.IsNullOrEmpty(condition.CardNo))
            {
                where += string.Format(" AND a.CardNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.CardNo));
            }
            if (!string.IsNullOrEmpty(condition.LicensePlate))
            {
                where += string.Format(" AND LicensePlateNo = '{0}'", SqlUtil.GetValue4SqlServer(condition.LicensePlate));
            }
            if (condition.ChargeTypeID > 0)
            {
                where += string.Format(" AND ChargeType = {0}", condition.ChargeTypeID);
            }
            // LastDays overrides any PayDateStart and PayDateEnd and writes the new values back
            // into the caller's condition object: LastDays 3 at 15:20 sets the start to midnight
            // three days earlier and the end to the current moment.
            if (condition.LastDays != null)
            {
                var t = DateTime.Now.AddDays(-1 * condition.LastDays.Value);
                condition.PayDateStart = new DateTime(t.Year, t.Month, t.Day);
                condition.PayDateEnd = DateTime.Now;
            }
            // Dates are compared as text after CONVERT style 120 (yyyy-mm-dd hh:mi:ss), so the
            // comparison orders correctly only if DateUtil.Format produces that same layout.
            if (!DateUtil.IsEmpty(condition.PayDateStart))
            {
                where += string.Format(" AND CONVERT(varchar,PayDateTime,120) >= '{0}'", DateUtil.Format(condition.PayDateStart));
            }
            if (!DateUtil.IsEmpty(condition.PayDateEnd))
            {
                where += string.Format(" AND CONVERT(varchar,PayDateTime,120) <= '{0}'", DateUtil.Format(condition.PayDateEnd));
            }
            if (!DateUtil.IsEmpty(condition.CurExpiryStart))
            {
                where += string.Format(" AND CONVERT(varchar,CurExpiry,120) >= '{0}'", DateUtil.Format(condition.CurExpiryStart));
            }
            if (!DateUtil.IsEmpty(condition.CurExpiryEnd))
            {
                where += string.Format(" AND CONVERT(varchar,CurExpiry,120) <= '{0}'", DateUtil.Format(condition.CurExpiryEnd));
            }
            if (!DateUtil.IsEmpty(condition.PreExpiryStart))
            {
                where += string.Format(" AND CONVERT(varchar,PreExpiry,120) >= '{0}'", DateUtil.Format(condition.PreExpiryStart));
            }
            if (!DateUtil.IsEmpty(condition.PreExpiryEnd))
            {
                where += string.Format(" AND CONVERT(varchar,PreExpiry,120) <= '{0}'", DateUtil.Format(condition.PreExpiryEnd));
            }
            if (condition.PayType > 0)
            {
                where += string.Format(" AND PaymentType = {0}", condition.PayType);
            }
            if (!string.IsNullOrEmpty(condition.PayAccount))
            {
                where += string.Format(" AND Account like '%{0}%'", SqlUtil.GetValue4SqlServer(condition.PayAccount));
            }

            // An UploadStatus of 0 also matches rows where the column is NULL, the same
            // not-uploaded set GetUnuploadMonthlyChargeList reads; any other value must match
            // exactly.
            if (condition.UploadStatus != null)
            {
                if (condition.UploadStatus == 0 && condition.UploadStatus != null)
                {
                    where += @" AND (a.UploadStatus = 0 OR a.UploadStatus is null) ";
                }
                else
                {
                    where += string.Format(@" AND a.UploadStatus = {0} ", condition.UploadStatus);
                }
            }

            return where;
        }

        /// <summary>
        /// Picks up to count charges that are not yet uploaded and returns null, rather than an
        /// empty list, when there are none; UpdateMonthlyChargeUploadStatus takes a record out of
        /// this set.
        /// </summary>
        public List<MonthlyPaymentModel> GetUnuploadMonthlyChargeList(int count)
        {
            List<MonthlyPaymentModel> list = null;

            string top = string.Format(@" top {0} ", count);
            var sql = string.Format(SQL_GET, top);
            // No ORDER BY follows, so the database decides which rows TOP returns.
            sql += @" where a.UploadStatus IS NULL OR a.UploadStatus = 0";
            var dt = Db.QueryTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = new List<MonthlyPaymentModel>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ProcessResultSet(row));
                }
            }
            return list;
        }


        /// <summary>
        /// Marks one charge as uploaded and returns Db.Excute's result; the value 1 moves the row
        /// out of the null-or-0 set that GetUnuploadMonthlyChargeList reads.
        /// </summary>
        public int UpdateMonthlyChargeUploadStatus(int chargeId)
        {
            return Db.Excute(@"Update Park_MonthlyCharge SET UploadStatus=1 WHERE MonthlyChargeID=" + chargeId);
        }


    }

}
