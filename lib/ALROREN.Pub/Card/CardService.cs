/*
 * Reads and writes cards in Pub_CardInfo, their parking, access and elevator sub-cards, and
 * parking user groups, through one shared DbContext. It also runs the existence and name lookups
 * used when issuing cards. All SQL is parameterized through P, which turns null and unset dates
 * into database NULL. Rows are read back through ToInt, ToDate and ToStr, so NULL columns become
 * 0, the default date or null. The parking and access sub-cards use one column list each to build
 * their select, insert and update statements. Parameter names must therefore match the column
 * names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片服务
    /// </summary>
    public class CardService : ICardService
    {
        /// <summary>
        /// The left join gives a NULL ParkCardNo when the card has no parking sub-card. The
        /// ordering puts cancelled cards (status 6) after all others, so a live card wins over a
        /// cancelled one with the same key, and ties fall back to the lowest CardNo.
        /// </summary>
        private const string SQL_QUERY_CARD = @"select top 1 A.CardNo,A.CardID,A.NumNo,A.CardMaterial,A.CardStatus,A.UserNo
                ,A.IssueDateTime,A.StartDateTime,A.ExpiryDateTime,A.RelateCardID,A.RelateCardNo
                ,B.CardNo as ParkCardNo,B.ParkCardTypeID,B.CardGroupType,B.UserGroupID,B.MonthTariff,B.ExpiryDate
                from Pub_CardInfo A
                left join Park_CardInfo B on A.CardNo=B.CardNo
                where {0}
                order by case when A.CardStatus=6 then 1 else 0 end,A.CardNo";

        /// <summary>
        /// AND binds tighter than OR, so a plate matches either a licence-plate card (material 4)
        /// by its CardID, or any other card whose CardNo has a vehicle record with the plate in
        /// either plate column. Cancelled cards are excluded in both cases. BindUser reuses this
        /// text after removing every "A.", so it must keep no other "A." and no alias except A.
        /// </summary>
        private const string WHERE_LICENSE_PLATE = @"A.CardStatus<>6 and (A.CardMaterial=4 and A.CardID=@Value
                or A.CardMaterial<>4 and A.CardNo in (select CardNo from Park_CarInfo where LicensePlateNo=@Value or LicensePlateNo2=@Value))";

        private readonly DbContext _db;

        public CardService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Only null and default(DateTime) become DBNull, so an unset StartDate is stored as NULL.
        /// Zero ints and false bools are sent as they are.
        /// </summary>
        private static SqlParameter P(string name, object value)
        {
            if (value == null || (value is DateTime && (DateTime)value == default(DateTime)))
            {
                value = DBNull.Value;
            }
            return new SqlParameter(name, value);
        }

        /// <summary>
        /// The SQL must return a single count. The result is true when that count is above zero.
        /// </summary>
        private bool Any(string sql, params SqlParameter[] parameters)
        {
            return _db.GetSingle<int>(sql, parameters) > 0;
        }

        private static int ToInt(object value)
        {
            return DBNull.Value == value || value == null ? 0 : Convert.ToInt32(value);
        }

        private static DateTime ToDate(object value)
        {
            return DBNull.Value == value || value == null ? default(DateTime) : Convert.ToDateTime(value);
        }

        private static string ToStr(object value)
        {
            return DBNull.Value == value ? null : Convert.ToString(value);
        }

        /// <summary>
        /// Loads the core card and, when one exists, a parking sub-card holding only type, group
        /// type, group, tariff and expiry. Its other fields stay default, and access and elevator
        /// sub-cards are not loaded. For the full parking row, use GetParkCardInfo.
        /// </summary>
        private CardModel QueryCard(string where, string value)
        {
            DataTable dt = _db.QueryTable(string.Format(SQL_QUERY_CARD, where), P("@Value", value ?? string.Empty));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            var card = new CardModel();
            card.CardNo = ToStr(row["CardNo"]);
            card.CardID = ToStr(row["CardID"]);
            card.NumNo = ToStr(row["NumNo"]);
            card.CardMaterialID = ToInt(row["CardMaterial"]);
            card.Status = ToInt(row["CardStatus"]);
            card.UserNo = ToStr(row["UserNo"]);
            card.IssueDate = ToDate(row["IssueDateTime"]);
            card.StartDate = ToDate(row["StartDateTime"]);
            card.ExpiryDate = ToDate(row["ExpiryDateTime"]);
            card.RelateCardID = ToStr(row["RelateCardID"]);
            card.RelateCardNo = ToStr(row["RelateCardNo"]);
            // The sub-card is built only when the joined row exists. Its CardNo is taken from the
            // core card.
            if (DBNull.Value != row["ParkCardNo"])
            {
                var park = new ParkCardModel();
                park.CardNo = card.CardNo;
                park.ParkCardTypeID = ToInt(row["ParkCardTypeID"]);
                park.CardGroupTypeID = ToInt(row["CardGroupType"]);
                park.GroupID = ToInt(row["UserGroupID"]);
                park.MonthTariffID = ToInt(row["MonthTariff"]);
                park.ExpiryDate = ToDate(row["ExpiryDate"]);
                card.ParkCardInfo = park;
            }
            return card;
        }

        /// <summary>
        /// Returns an empty list when the user has no cards. Only four columns are read, so status,
        /// dates and sub-cards stay default. A null userNo becomes NULL, which the equality test
        /// never matches.
        /// </summary>
        public List<CardModel> GetCardInfosByUserNo(string userNo)
        {
            var list = new List<CardModel>();
            foreach (DataRow row in _db.QueryTable("select CardNo,CardID,NumNo,CardMaterial from Pub_CardInfo where UserNo=@UserNo order by IssueDateTime",
                P("@UserNo", userNo)).Rows)
            {
                list.Add(new CardModel
                {
                    CardNo = ToStr(row["CardNo"]),
                    CardID = ToStr(row["CardID"]),
                    NumNo = ToStr(row["NumNo"]),
                    CardMaterialID = ToInt(row["CardMaterial"])
                });
            }
            return list;
        }

        public CardModel GetCardInfoByNumNo(string numNo)
        {
            return QueryCard("A.NumNo=@Value", numNo);
        }

        public CardModel GetCardInfoByLicensePlate(string licensePlate)
        {
            // The filter refers to @Value several times, and the single parameter from QueryCard
            // serves every use.
            return QueryCard(WHERE_LICENSE_PLATE, licensePlate);
        }

        /// <summary>
        /// True only when the live card found by plate has a Park_CardInfo row.
        /// </summary>
        public bool IsChargeCard(string licensePlate)
        {
            CardModel card = GetCardInfoByLicensePlate(licensePlate);
            return card != null && card.ParkCardInfo != null;
        }

        /// <summary>
        /// Unlike ExistsNumNo and ExistsCardID, this also counts cancelled cards, so a cancelled
        /// card's number is never reissued.
        /// </summary>
        public bool Exists(string cardNo)
        {
            return Any("select count(1) from Pub_CardInfo where CardNo=@CardNo", P("@CardNo", cardNo));
        }

        public bool ExistsNumNo(string numNo)
        {
            return Any("select count(1) from Pub_CardInfo where NumNo=@NumNo and CardStatus<>6", P("@NumNo", numNo));
        }

        public bool ExistsCardID(string cardId)
        {
            return Any("select count(1) from Pub_CardInfo where CardID=@CardID and CardStatus<>6", P("@CardID", cardId));
        }

        /// <summary>
        /// Takes the largest CardNo that parses as a long and skips non-numeric ones, then adds 1
        /// and pads to at least 8 digits. If the maximum is "00000123", the result is "00000124".
        /// An empty table gives "00000001". The number is not reserved, so it stays unused only
        /// until another card is inserted.
        /// </summary>
        public string GetNewCardNo()
        {
            long max = 0;
            foreach (DataRow row in _db.QueryTable("select CardNo from Pub_CardInfo").Rows)
            {
                long no;
                if (long.TryParse(Convert.ToString(row["CardNo"]), out no) && no > max)
                    max = no;
            }
            return (max + 1).ToString("D8");
        }

        /// <summary>
        /// Writes the core row first, then any parking, access and elevator sub-cards. The stored
        /// status is always Normal, whatever card.Status holds. Each non-null sub-card has
        /// card.CardNo copied into it before its insert, so the caller's sub-card objects are
        /// changed.
        /// </summary>
        public void AddCardInfo(CardModel card)
        {
            _db.Excute(@"insert into Pub_CardInfo(CardNo,CardID,NumNo,CardMaterial,CardStatus,UserNo,IssueDateTime,StartDateTime,ExpiryDateTime,RelateCardID,RelateCardNo)
                values(@CardNo,@CardID,@NumNo,@CardMaterial,@CardStatus,@UserNo,@IssueDate,@StartDate,@ExpiryDate,@RelateCardID,@RelateCardNo)",
                P("@CardNo", card.CardNo), P("@CardID", card.CardID), P("@NumNo", card.NumNo), P("@CardMaterial", card.CardMaterialID),
                P("@CardStatus", (int)CardStatus.Normal), P("@UserNo", card.UserNo), P("@IssueDate", card.IssueDate), P("@StartDate", card.StartDate),
                P("@ExpiryDate", card.ExpiryDate), P("@RelateCardID", card.RelateCardID), P("@RelateCardNo", card.RelateCardNo));
            ParkCardModel park = card.ParkCardInfo;
            if (park != null)
            {
                park.CardNo = card.CardNo;
                AddParkCardInfo(park);
            }
            AcssCardModel acss = card.AcssCardInfo;
            if (acss != null)
            {
                acss.CardNo = card.CardNo;
                AddAcssCardInfo(acss);
            }
            ElevCardModel elev = card.ElevCardInfo;
            if (elev != null)
            {
                // The elevator sub-card has no separate add method and is inserted here. GrantID
                // values of 0 are stored as 0, not NULL, because P converts only null and unset
                // dates.
                _db.Excute(@"insert into Elev_CardInfo(CardNo,CardTypeID,CardStatus,IssueDate,StartDate,ExpiryDate
                    ,GrantID1,GrantID2,GrantID3,GrantID4,GrantID5,GrantID6,GrantID7,GrantID8)
                    values(@CardNo,@CardTypeID,@CardStatus,@IssueDate,@StartDate,@ExpiryDate
                    ,@GrantID1,@GrantID2,@GrantID3,@GrantID4,@GrantID5,@GrantID6,@GrantID7,@GrantID8)",
                    P("@CardNo", card.CardNo), P("@CardTypeID", elev.CardTypeID), P("@CardStatus", elev.CardStatus), P("@IssueDate", elev.IssueDate),
                    P("@StartDate", elev.StartDate), P("@ExpiryDate", elev.ExpiryDate), P("@GrantID1", elev.GrantID1), P("@GrantID2", elev.GrantID2),
                    P("@GrantID3", elev.GrantID3), P("@GrantID4", elev.GrantID4), P("@GrantID5", elev.GrantID5), P("@GrantID6", elev.GrantID6),
                    P("@GrantID7", elev.GrantID7), P("@GrantID8", elev.GrantID8));
            }
        }

        /// <summary>
        /// Changes only status, user and the two dates. CardID, NumNo, material and all sub-cards
        /// are left as they are.
        /// </summary>
        public void UpdateCardInfo(CardModel card)
        {
            _db.Excute("update Pub_CardInfo set CardStatus=@CardStatus,UserNo=@UserNo,StartDateTime=@StartDate,ExpiryDateTime=@ExpiryDate where CardNo=@CardNo",
                P("@CardNo", card.CardNo), P("@CardStatus", card.Status), P("@UserNo", card.UserNo), P("@StartDate", card.StartDate), P("@ExpiryDate", card.ExpiryDate));
        }

        /// <summary>
        /// The list must start with "CardNo,", because SetList cuts exactly that prefix to build
        /// the update's SET clause. Each column name also serves as its parameter name in both
        /// insert and update.
        /// </summary>
        private const string PARK_COLUMNS = "CardNo,ParkCardTypeID,CardGroupType,UserGroupID,MonthTariff,StoredLtdCarTypeID,TimeLtdCarTypeID,DiscountSetID"
            + ",AllGrant,GrantID,ParkingArea,RelateCardID,RelateCardNo,IssueDate,StartDate,ExpiryDate";

        private const string ACSS_COLUMNS = "CardNo,CardTypeID,AllGrant,GrantID,IssueDate,StartDate,ExpiryDate";

        private static SqlParameter[] ParkParameters(ParkCardModel park)
        {
            return new[]
            {
                P("@CardNo", park.CardNo), P("@ParkCardTypeID", park.ParkCardTypeID), P("@CardGroupType", park.CardGroupTypeID), P("@UserGroupID", park.GroupID > 0 ? (object)park.GroupID : null),
                P("@MonthTariff", park.MonthTariffID), P("@StoredLtdCarTypeID", park.StoredLtdCarTypeID), P("@TimeLtdCarTypeID", park.TimeLtdCarTypeID),
                P("@DiscountSetID", park.DiscountSetID), P("@AllGrant", park.AllGrant == true), P("@GrantID", park.GrantID), P("@ParkingArea", park.ParkingArea),
                P("@RelateCardID", park.RelateCardID), P("@RelateCardNo", park.RelateCardNo), P("@IssueDate", park.IssueDate), P("@StartDate", park.StartDate),
                P("@ExpiryDate", park.ExpiryDate)
            };
        }

        private static SqlParameter[] AcssParameters(AcssCardModel acss)
        {
            return new[]
            {
                P("@CardNo", acss.CardNo), P("@CardTypeID", acss.CardTypeID), P("@AllGrant", acss.AllGrant == true), P("@GrantID", acss.GrantID),
                P("@IssueDate", acss.IssueDate), P("@StartDate", acss.StartDate), P("@ExpiryDate", acss.ExpiryDate)
            };
        }

        private static string SetList(string columns)
        {
            return string.Join(",", Array.ConvertAll(columns.Substring("CardNo,".Length).Split(','), c => c + "=@" + c));
        }

        /// <summary>
        /// A NULL UserGroupID reads back as GroupID 0, which ParkParameters writes back as NULL, so
        /// a read followed by an update keeps the group empty. A NULL AllGrant stays null here.
        /// </summary>
        public ParkCardModel GetParkCardInfo(string cardNo)
        {
            DataTable dt = _db.QueryTable("select " + PARK_COLUMNS + " from Park_CardInfo where CardNo=@CardNo", P("@CardNo", cardNo));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            return new ParkCardModel
            {
                CardNo = ToStr(row["CardNo"]),
                ParkCardTypeID = ToInt(row["ParkCardTypeID"]),
                CardGroupTypeID = ToInt(row["CardGroupType"]),
                GroupID = ToInt(row["UserGroupID"]),
                MonthTariffID = ToInt(row["MonthTariff"]),
                StoredLtdCarTypeID = ToInt(row["StoredLtdCarTypeID"]),
                TimeLtdCarTypeID = ToInt(row["TimeLtdCarTypeID"]),
                DiscountSetID = ToInt(row["DiscountSetID"]),
                AllGrant = DBNull.Value == row["AllGrant"] ? (bool?)null : Convert.ToBoolean(row["AllGrant"]),
                GrantID = ToInt(row["GrantID"]),
                ParkingArea = ToStr(row["ParkingArea"]),
                RelateCardID = ToStr(row["RelateCardID"]),
                RelateCardNo = ToStr(row["RelateCardNo"]),
                IssueDate = ToDate(row["IssueDate"]),
                StartDate = ToDate(row["StartDate"]),
                ExpiryDate = ToDate(row["ExpiryDate"])
            };
        }

        public void AddParkCardInfo(ParkCardModel park)
        {
            // Turns the column list into the value list: "CardNo,ParkCardTypeID" becomes
            // "@CardNo,@ParkCardTypeID". park.CardNo must already be set.
            _db.Excute("insert into Park_CardInfo(" + PARK_COLUMNS + ") values(@" + PARK_COLUMNS.Replace(",", ",@") + ")", ParkParameters(park));
        }

        public void UpdateParkCardInfo(ParkCardModel park)
        {
            _db.Excute("update Park_CardInfo set " + SetList(PARK_COLUMNS) + " where CardNo=@CardNo", ParkParameters(park));
        }

        /// <summary>
        /// Null when the card has no access row. AllGrant is null only when the column is NULL.
        /// </summary>
        public AcssCardModel GetAcssCardInfo(string cardNo)
        {
            DataTable dt = _db.QueryTable("select " + ACSS_COLUMNS + " from Acss_CardInfo where CardNo=@CardNo", P("@CardNo", cardNo));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            return new AcssCardModel
            {
                CardNo = ToStr(row["CardNo"]),
                CardTypeID = ToInt(row["CardTypeID"]),
                AllGrant = DBNull.Value == row["AllGrant"] ? (bool?)null : Convert.ToBoolean(row["AllGrant"]),
                GrantID = ToInt(row["GrantID"]),
                IssueDate = ToDate(row["IssueDate"]),
                StartDate = ToDate(row["StartDate"]),
                ExpiryDate = ToDate(row["ExpiryDate"])
            };
        }

        public void AddAcssCardInfo(AcssCardModel acss)
        {
            _db.Excute("insert into Acss_CardInfo(" + ACSS_COLUMNS + ") values(@" + ACSS_COLUMNS.Replace(",", ",@") + ")", AcssParameters(acss));
        }

        public void UpdateAcssCardInfo(AcssCardModel acss)
        {
            _db.Excute("update Acss_CardInfo set " + SetList(ACSS_COLUMNS) + " where CardNo=@CardNo", AcssParameters(acss));
        }

        /// <summary>
        /// Writes the plate into both CardID and NumNo, so later plate lookups by CardID and
        /// printed-number lookups both find the card.
        /// </summary>
        public void UpdateLicensePlate(string cardNo, string licensePlate)
        {
            _db.Excute("update Pub_CardInfo set CardID=@LicensePlate,NumNo=@LicensePlate where CardNo=@CardNo",
                P("@CardNo", cardNo), P("@LicensePlate", licensePlate));
        }

        /// <summary>
        /// Uses the same plate rule as GetCardInfoByLicensePlate on the unaliased table. It may
        /// update several cards and returns the count that Excute reports.
        /// </summary>
        public int BindUser(string userNo, string licensePlate)
        {
            return _db.Excute("update Pub_CardInfo set UserNo=@UserNo where " + WHERE_LICENSE_PLATE.Replace("A.", ""),
                P("@UserNo", userNo), P("@Value", licensePlate));
        }

        public bool ExistsTariffID(int tariffId)
        {
            return Any("select count(1) from Park_MonthTariff where TariffID=@TariffID", P("@TariffID", tariffId));
        }

        /// <summary>
        /// A value that parses as an int is looked up by AreaID, and any other value by AreaNo.
        /// "12" and "012" both check AreaID 12, while "B1" checks AreaNo "B1".
        /// </summary>
        public bool ExistsParkingArea(string parkingArea)
        {
            int areaId;
            if (int.TryParse(parkingArea, out areaId))
                return Any("select count(1) from Park_AreaParams where AreaID=@AreaID", P("@AreaID", areaId));
            return Any("select count(1) from Park_AreaParams where AreaNo=@AreaNo", P("@AreaNo", parkingArea));
        }

        public bool ExistsStoredLtdCarTypeID(int carTypeId)
        {
            return Any("select count(1) from Park_CarType where CarTypeID=@CarTypeID and StoredLtd=1", P("@CarTypeID", carTypeId));
        }

        public bool ExistsTimeLtdCarTypeID(int carTypeId)
        {
            return Any("select count(1) from Park_CarType where CarTypeID=@CarTypeID and TimeLtd=1", P("@CarTypeID", carTypeId));
        }

        public bool ExistsDiscountSet(int discountSetId)
        {
            return Any("select count(1) from Park_DiscountSet where AutoID=@AutoID", P("@AutoID", discountSetId));
        }

        public bool ExistsDiscountSet(int businessId, int discountId)
        {
            return Any("select count(1) from Park_DiscountSet where BusinessID=@BusinessID and DiscountID=@DiscountID",
                P("@BusinessID", businessId), P("@DiscountID", discountId));
        }

        /// <summary>
        /// Any stored value that does not parse as an int gives 0.
        /// </summary>
        public int GetDefaultMonthTariffID()
        {
            int tariffId;
            string value = _db.GetSingle<string>("select ItemValue from Sys_InfoSet where SysType='Parking' and ItemName='DefaultMonthTariffID'");
            return int.TryParse(value, out tariffId) ? tariffId : 0;
        }

        public string GetMonthTariffName(int tariffId)
        {
            return _db.GetSingle<string>("select TariffName from Park_MonthTariff where TariffID=@TariffID", P("@TariffID", tariffId));
        }

        public string GetParkGrantName(int grantId)
        {
            return _db.GetSingle<string>("select GrantName from Park_GrantM where AutoID=@AutoID", P("@AutoID", grantId));
        }

        public string GetAcssGrantName(int grantId)
        {
            return _db.GetSingle<string>("select GrantName from Acss_GrantM where AutoID=@AutoID", P("@AutoID", grantId));
        }

        public bool ExistsGroupName(string groupName)
        {
            return Any("select count(1) from Park_UserGroupM where GroupName=@GroupName", P("@GroupName", groupName));
        }

        public bool ExistsGroupId(int groupId)
        {
            return Any("select count(1) from Park_UserGroupM where GroupID=@GroupID", P("@GroupID", groupId));
        }

        /// <summary>
        /// Only parking sub-cards whose core card is not cancelled count. A group used only by
        /// cancelled cards reports false.
        /// </summary>
        public bool IsUserGroupId(int groupId)
        {
            return Any(@"select count(1) from Park_CardInfo A inner join Pub_CardInfo B on A.CardNo=B.CardNo
                where A.UserGroupID=@GroupID and B.CardStatus<>6", P("@GroupID", groupId));
        }

        /// <summary>
        /// The new GroupID is computed inside the same insert as the current maximum plus 1. On an
        /// empty table, max is NULL and isnull makes it 0, so the first group gets 1. The aggregate
        /// always yields one row, so one group is inserted each call.
        /// </summary>
        public int AddUserGroupM(ParkUserGroupMModel model)
        {
            return _db.Excute(@"insert into Park_UserGroupM(GroupID,GroupName,GroupTypeID,GroupBerth,MaxChargeOfMonth,Remark)
                select isnull(max(GroupID),0)+1,@GroupName,@GroupTypeID,@GroupBerth,@MaxChargeOfMonth,@Remark from Park_UserGroupM",
                P("@GroupName", model.GroupName), P("@GroupTypeID", model.GroupTypeId), P("@GroupBerth", model.GroupBerth),
                P("@MaxChargeOfMonth", model.MaxChargeOfMonth), P("@Remark", model.Remark));
        }

        /// <summary>
        /// Returns -1 when no group has the name. If several do, the first row returned is used.
        /// </summary>
        public int GetGroupId(string groupName)
        {
            DataTable dt = _db.QueryTable("select GroupID from Park_UserGroupM where GroupName=@GroupName", P("@GroupName", groupName));
            return dt.Rows.Count == 0 ? -1 : ToInt(dt.Rows[0]["GroupID"]);
        }

        /// <summary>
        /// Null when the group does not exist. NULL numeric columns read as 0.
        /// </summary>
        public ParkUserGroupMModel GetUserGroupModel(int groupId)
        {
            DataTable dt = _db.QueryTable("select GroupID,GroupName,GroupTypeID,GroupBerth,MaxChargeOfMonth,Remark from Park_UserGroupM where GroupID=@GroupID",
                P("@GroupID", groupId));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            var model = new ParkUserGroupMModel();
            model.GroupID = ToInt(row["GroupID"]);
            model.GroupName = ToStr(row["GroupName"]);
            model.GroupTypeId = ToInt(row["GroupTypeID"]);
            model.GroupBerth = ToInt(row["GroupBerth"]);
            model.MaxChargeOfMonth = ToInt(row["MaxChargeOfMonth"]);
            model.Remark = ToStr(row["Remark"]);
            return model;
        }

        /// <summary>
        /// The row is chosen by the groupId argument, not model.GroupID. GroupTypeID is not
        /// changed.
        /// </summary>
        public int UpdateByGroupId(int groupId, ParkUserGroupMModel model)
        {
            return _db.Excute(@"update Park_UserGroupM set GroupName=@GroupName,GroupBerth=@GroupBerth,MaxChargeOfMonth=@MaxChargeOfMonth,Remark=@Remark
                where GroupID=@GroupID",
                P("@GroupID", groupId), P("@GroupName", model.GroupName), P("@GroupBerth", model.GroupBerth),
                P("@MaxChargeOfMonth", model.MaxChargeOfMonth), P("@Remark", model.Remark));
        }

        /// <summary>
        /// Deletes whether or not cards still use the group. IsUserGroupId tells whether live cards
        /// refer to it.
        /// </summary>
        public int DeleteUserGroupM(int groupId)
        {
            return _db.Excute("delete from Park_UserGroupM where GroupID=@GroupID", P("@GroupID", groupId));
        }

        /// <summary>
        /// The groupId is written as given, so 0 is stored as 0, not as the NULL that
        /// ParkParameters writes for it.
        /// </summary>
        public int UpdateUserGroupId(string cardNo, int groupId, int groupType)
        {
            return _db.Excute("update Park_CardInfo set UserGroupID=@GroupID,CardGroupType=@GroupType where CardNo=@CardNo",
                P("@CardNo", cardNo), P("@GroupID", groupId), P("@GroupType", groupType));
        }

        /// <summary>
        /// Counts present-vehicle rows whose parking sub-card is in the group, without checking
        /// whether the core card is cancelled.
        /// </summary>
        public int GetUsedBerthNum(int groupId)
        {
            return _db.GetSingle<int>(@"select count(1) from Park_InData A inner join Park_CardInfo B on A.CardNo=B.CardNo
                where B.UserGroupID=@GroupID", P("@GroupID", groupId));
        }
    }
}
