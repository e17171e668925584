using System.Collections.Generic;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片服务
    /// </summary>
    public interface ICardService
    {
        /// <summary>
        /// 人员的全部卡片 (按发卡时间)
        /// </summary>
        List<CardModel> GetCardInfosByUserNo(string userNo);
    }
}
