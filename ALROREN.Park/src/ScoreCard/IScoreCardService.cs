using System.Collections.Generic;

namespace ALROREN.Park.ScoreCard
{
    /// <summary>
    /// Score-ticket data. Tickets are grouped by the acceptance number cardId and counted as unused
    /// until they are consumed.
    /// </summary>
    public interface IScoreCardService
    {
        /// <summary>
        /// 添加记点票数据
        /// </summary>
        /// <param name="scoreCard"></param>
        /// <returns></returns>
        int InsertScoreData(ScoreDataModel scoreCard);
        /// <summary>
        /// 根据受理号删除点票数据
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        int DeleteScoreDataByCardID(string cardId);
         /// <summary>
        /// 根据流水号删除点票记录
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        int DeleteScoreData(int autoId);

        /// <summary>
        /// 根据受理号获取点票列表
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        List<ScoreDataModel> GetUnusedScoreDataByCardId(string cardId);

        /// <summary>
        /// 根据受理号获取点票列表
        /// </summary>
        /// <param name="cardId">受理号</param>
        /// <param name="workStationNo">工作站编号</param>
        /// <returns></returns>
        List<ScoreDataModel> GetUnusedScoreData(string cardId, string workStationNo);
    }
}
