/*
 * Runs each card lookup through one parameterized "top 1" query on Pub_CardInfo. Each public
 * method supplies only the filter on @Value, and QueryCard maps the first row into a CardModel
 * holding card number, card ID, printed number and material. Status, dates and sub-cards are not
 * loaded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Card
{
    public class CardDaoSqlServer : CardDao
    {
        private const string SQL_QUERY_CARD = "select top 1 CardNo,CardID,NumNo,CardMaterial from Pub_CardInfo where {0} order by CardNo";

        private readonly DbContext _db;

        public CardDaoSqlServer(DbContext db)
        {
            _db = db;
        }

        protected DbContext Db
        {
            get { return _db; }
        }

        private CardModel QueryCard(string where, string value)
        {
            DataTable dt = Db.QueryTable(string.Format(SQL_QUERY_CARD, where), new SqlParameter("@Value", value ?? string.Empty));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            var card = new CardModel();
            card.CardNo = Convert.ToString(row["CardNo"]);
            card.CardID = Convert.ToString(row["CardID"]);
            card.NumNo = Convert.ToString(row["NumNo"]);
            // A NULL CardMaterial leaves CardMaterialID at its default of 0.
            if (DBNull.Value != row["CardMaterial"])
                card.CardMaterialID = Convert.ToInt32(row["CardMaterial"]);
            return card;
        }

        public CardModel GetCardInfo(string cardNo)
        {
            return QueryCard("CardNo=@Value", cardNo);
        }

        public CardModel GetCardInfoByNumNo(string numNo)
        {
            return QueryCard("NumNo=@Value", numNo);
        }

        public CardModel GetCardInfoByShortNumNo(string shortNumNo)
        {
            // Matches any NumNo that ends with the value. With "1234", both "A001234" and "1234"
            // match, and the lowest CardNo wins by the string order in the query. A null or empty
            // value matches every card whose NumNo is not NULL.
            return QueryCard("NumNo like '%'+@Value", shortNumNo);
        }
    }
}
