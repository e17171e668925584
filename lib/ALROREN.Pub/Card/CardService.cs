using System.Collections.Generic;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片服务 (created by name through PubFactory/AcssFactory.GetService)
    /// </summary>
    public class CardService : ICardService
    {
        private readonly DbContext _db;

        public CardService(DbContext db)
        {
            _db = db;
        }

        public List<CardModel> GetCardInfosByUserNo(string userNo)
        {
            var list = new List<CardModel>();
            foreach (dynamic row in _db.Query("select CardNo,CardID,NumNo,CardMaterial from Pub_CardInfo where UserNo=@UserNo order by IssueDateTime",
                new[] { new SqlParameter("@UserNo", userNo) }))
            {
                list.Add(new CardModel
                {
                    CardNo = row.CardNo,
                    CardID = row.CardID,
                    NumNo = row.NumNo,
                    CardMaterialID = row.CardMaterial == null ? 0 : (int)row.CardMaterial
                });
            }
            return list;
        }
    }
}
