/*
 * Service over ScoreDataDao for inserting, deleting and listing unused member score records. Its
 * GetUnusedScoreData and DeleteScoreData match the calls the cancellation path in
 * ScoreCardProviderTelneVia makes through IScoreCardService. Every method forwards to the DAO and
 * returns its result unchanged. On any exception it logs a message naming the card number or auto
 * ID, then throws a new Exception with the same message that wraps the original. The DAO is
 * created lazily from the constructor's DbContext and reused afterwards.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;

namespace ALROREN.Park.ScoreCard
{
    /// <summary>
    /// 会员积分服务代理类
    /// </summary>
    public class ScoreCardService : IScoreCardService
    {
        private DbContext _db;
        protected DbContext Db
        {
            get { return _db; }
        }

        private ScoreDataDao _scoreCardDao;
        private ScoreDataDao ScoreCardDao
        {
            get
            {
                // The DAO is built on first use and cached, so every method on this instance
                // shares one DAO on the same context.
                if (_scoreCardDao == null)
                {
                    _scoreCardDao = ParkFactory.GetDao<ScoreDataDao>(Db);
                }
                return _scoreCardDao;
            }
        }

        public ScoreCardService(DbContext db)
        {
            this._db = db;
        }

        public int InsertScoreData(ScoreDataModel scoreCard)
        {
            try
            {
                return this.ScoreCardDao.InsertScoreData(scoreCard);
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error(string.Format("添加会员优惠记录时出现错误。"), e);
                // The original error is kept as InnerException. Callers only see a plain
                // Exception, so they must inspect InnerException to tell, for example, a
                // SqlException apart.
                throw new Exception(string.Format("添加会员优惠记录时出现错误。"), e);
            }
        }

        /// <summary>
        /// Deletes by card rather than by single record; the return value is whatever the DAO
        /// reports.
        /// </summary>
        public int DeleteScoreDataByCardID(string cardId)
        {
            try
            {
                return this.ScoreCardDao.DeleteScoreDataByCardID(cardId);
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error(string.Format("根据原始卡号【{0}】删除会员优惠记录时出现错误。", cardId), e);
                throw new Exception(string.Format("根据原始卡号【{0}】删除会员优惠记录时出现错误。", cardId), e);
            }
        }

        /// <summary>
        /// This is the per-record delete the provider's cancellation loop calls after each
        /// successful remote cancel.
        /// </summary>
        public int DeleteScoreData(int autoId)
        {
            try
            {
                return this.ScoreCardDao.DeleteScoreData(autoId);
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error(string.Format("根据自动编号【{0}】删除会员优惠记录时出现错误。", autoId), e);
                throw new Exception(string.Format("根据自动编号【{0}】删除会员优惠记录时出现错误。", autoId), e);
            }
        }

        public List<ScoreDataModel> GetUnusedScoreDataByCardId(string cardId)
        {
            try
            {
                return this.ScoreCardDao.GetUnusedScoreDataByCardId(cardId);
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error(string.Format("根据原始卡号【{0}】获取未使用的会员优惠记录时出现错误。", cardId), e);
                throw new Exception(string.Format("根据原始卡号【{0}】获取未使用的会员优惠记录时出现错误。", cardId), e);
            }
        }

        /// <summary>
        /// Both cardId and workStationNo go to the DAO, but only cardId appears in the error
        /// message.
        /// </summary>
        public List<ScoreDataModel> GetUnusedScoreData(string cardId, string workStationNo)
        {
            try
            {
                return this.ScoreCardDao.GetUnusedScoreData(cardId, workStationNo);
            }
            catch (Exception e)
            {
                Logger.GetRoot().Error(string.Format("根据原始卡号【{0}】获取未使用的会员优惠记录时出现错误。", cardId), e);
                throw new Exception(string.Format("根据原始卡号【{0}】获取未使用的会员优惠记录时出现错误。", cardId), e);
            }
        }
    }
}
