using System;
using System.Data;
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

        private CardModel QueryCard(string where)
        {
            DataTable dt = Db.QueryTable(string.Format(SQL_QUERY_CARD, where));
            if (dt.Rows.Count == 0)
                return null;
            DataRow row = dt.Rows[0];
            var card = new CardModel();
            card.CardNo = Convert.ToString(row["CardNo"]);
            card.CardID = Convert.ToString(row["CardID"]);
            card.NumNo = Convert.ToString(row["NumNo"]);
            if (DBNull.Value != row["CardMaterial"])
                card.CardMaterialID = Convert.ToInt32(row["CardMaterial"]);
            return card;
        }

        private static string Sql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        public CardModel GetCardInfo(string cardNo)
        {
            return QueryCard(string.Format("CardNo='{0}'", Sql(cardNo)));
        }

        public CardModel GetCardInfoByNumNo(string numNo)
        {
            return QueryCard(string.Format("NumNo='{0}'", Sql(numNo)));
        }

        public CardModel GetCardInfoByShortNumNo(string shortNumNo)
        {
            return QueryCard(string.Format("NumNo like '%{0}'", Sql(shortNumNo)));
        }
    }
}
