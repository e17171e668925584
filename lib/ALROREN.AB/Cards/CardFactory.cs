/*
 * Loads one card by its number with a single joined query and builds the matching object: a month
 * card, a group month card or a stored-value card. The card type column picks the class, and
 * type-specific fields are filled from the same row. The number, ID, plate and holder fields
 * shared by all cards are set last. Joined rows that are absent become defaults through isnull in
 * the SQL and through ToInt here.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.AB.Recharge.Cards
{
    /// <summary>
    /// 按卡号从数据库读出卡片: 月卡 (团体月卡) 或储值卡
    /// </summary>
    public class CardFactory
    {
        /// <summary>
        /// These are the Park_CardInfo.ParkCardTypeID values that CreateCard accepts; any other
        /// type throws NotSupportedException.
        /// </summary>
        private const int PARK_CARD_TYPE_MONTH = 26;
        private const int PARK_CARD_TYPE_STORED = 20;

        /// <summary>
        /// The left joins make car, group, tariff, holder and balance optional, and isnull supplies
        /// 0, 1 or '' for them. Cards whose Pub_CardInfo status is 6 are filtered out, so they read
        /// as not found.
        /// </summary>
        private const string SQL_QUERY_CARD = @"Select A.CardNo,B.CardID,A.ParkCardTypeID,A.CardGroupType,A.UserGroupID
                ,A.ExpiryDate,isnull(A.MonthTariff,0) MonthTariff,isnull(I.Charge,0) MonthlyRent,isnull(E.GroupBerth,1) Berth
                ,isnull(C.LicensePlateNo,'') LicensePlateNo,B.CardMaterial,isnull(J.FstName,'') UserName,isnull(K.Balance,0) Balance
            From Park_CardInfo A
            Inner Join Pub_CardInfo B on A.CardNo=B.CardNo
            Left Join Park_CarInfo C on A.CardNo=C.CardNo
            Left Join Park_UserGroupM E on A.UserGroupID=E.GroupID
            Left Join Park_MonthTariff I on A.MonthTariff=I.TariffID
            Left Join Pub_HR_User J on B.UserNo=J.UserNo
            Left Join Park_RechargeBalance K on A.CardNo=K.CardNo
            Where B.CardStatus<>6 and A.CardNo=@CardNo";

        private readonly DbContext _db;

        public CardFactory(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 读出卡片；卡不存在时为 null，既非月卡也非储值卡时抛出异常
        /// </summary>
        public Card CreateCard(string cardNo)
        {
            DataTable dt = _db.QueryTable(SQL_QUERY_CARD, new SqlParameter("@CardNo", cardNo));
            // If the joins return more than one row, only the first is read.
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            int parkCardType = ToInt(row["ParkCardTypeID"]);
            Card card;
            if (parkCardType == PARK_CARD_TYPE_MONTH)
            {
                MCard mCard;
                int groupId = ToInt(row["UserGroupID"]);
                // A group month card needs group type 1 and a positive group ID. Type 1 with group
                // 0 or a null group falls back to a plain month card.
                if (ToInt(row["CardGroupType"]) == 1 && groupId > 0)
                    mCard = new GMCard { GroupID = groupId };
                else
                    mCard = new MCard();
                // A null expiry becomes DateTime.MinValue instead of throwing.
                mCard.ExpireDate = DBNull.Value == row["ExpiryDate"] ? DateTime.MinValue : Convert.ToDateTime(row["ExpiryDate"]);
                mCard.ChargeCategory = ToInt(row["MonthTariff"]);
                mCard.MonthlyRent = Convert.ToDecimal(row["MonthlyRent"]);
                mCard.Berth = ToInt(row["Berth"]);
                card = mCard;
            }
            else if (parkCardType == PARK_CARD_TYPE_STORED)
            {
                card = new SCard { Balance = Convert.ToDecimal(row["Balance"]) };
            }
            else
            {
                throw new NotSupportedException("不支持的卡类型: " + parkCardType);
            }
            card.CardNo = Convert.ToString(row["CardNo"]);
            card.CardId = Convert.ToString(row["CardID"]);
            // With card material 4 the card ID itself is the plate and the car-info plate is
            // ignored; otherwise the joined plate is used, or '' when none exists.
            card.LicensePlate = ToInt(row["CardMaterial"]) == 4 ? card.CardId : Convert.ToString(row["LicensePlateNo"]);
            card.UserName = Convert.ToString(row["UserName"]);
            return card;
        }

        private static int ToInt(object value)
        {
            // DBNull and null map to 0; non-numeric text makes Convert.ToInt32 throw.
            return DBNull.Value == value || value == null ? 0 : Convert.ToInt32(value);
        }
    }
}
