/*
 * Tariff service that forwards each call for car types, monthly tariffs and temporary tariffs
 * straight to a TariffDao and returns the result unchanged. The DAO is created on first use from
 * the DbContext passed to the constructor, via ParkFactory.GetDao, and is then reused for the life
 * of the service instance.
 */
using System.Collections.Generic;
using TordeNia.Common.Data;

namespace ALROREN.Park.Tariff
{
    public class TariffService : ITariffService
    {
        #region 属性定义

        /// <summary>
        /// Set only by the constructor. A null context is not checked here and reaches ParkFactory
        /// on the first DAO use.
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// 数据库上下文对象
        /// </summary>
        protected DbContext Db
        {
            get { return this._db; }
        }


        private TariffDao _tariffDao;
        private TariffDao TariffDao
        {
            get
            {
                // The first access builds the DAO from the current Db, and later calls reuse it.
                // Because _db never changes after construction, the DAO always works on that one
                // context.
                if (_tariffDao == null)
                {
                    _tariffDao = ParkFactory.GetDao<TariffDao>(this.Db);
                }
                return _tariffDao;
            }
        }

        #endregion


        #region 构造根据
        /// <summary>
        /// 构造根
        /// </summary>
        /// <param name="db">数据库上下文对象</param>
        public TariffService(DbContext db)
        {
            this._db = db;
        }
        #endregion

        #region 获取车型

        /// <summary>
        /// 通过车类型表将车型查询出来
        /// </summary>
        /// <returns></returns>
        public List<ParkCarTypeModel>   GetParkCarTypeModelList()
        {
            // Each public method below is a single pass-through to the matching TariffDao method.
            // Behavior on missing ids, duplicates or failures is whatever the DAO does.
            return this.TariffDao.GetParkCarTypeModelList();
        }

        #endregion 获取车型
        

        #region 月票

        /// <summary>
        /// 月票类型添加
        /// </summary>
        /// <param name="monthTariffModel">月票model</param>
        /// <returns></returns>
        public int AddMonthTariff(MonthTariffModel monthTariffModel)
        {
            return TariffDao.AddMonthTariff(monthTariffModel);
        }

        /// <summary>
        /// 检查月票资费表是否存在TariffID
        /// </summary>
        /// <param name="tariffId">tariffId TariffId号</param>
        /// <returns></returns>
        public bool IsExistsMonthTariff(int tariffId)
        {
            // IsExistsMonthTariff and IsBindMothCard are separate queries. Nothing here runs them
            // before AddMonthTariff or DeleteMonthTariff, so callers decide whether to check
            // first.
            return TariffDao.IsExistsMonthTariff(tariffId);
        }

        /// <summary>
        /// 月票修改
        /// </summary>
        /// <param name="monthTariffModel">monthTariffModel</param>
        /// <returns></returns>
        public int UpdateMonthTariff(MonthTariffModel monthTariffModel)
        {
            return TariffDao.UpdateMonthTariff(monthTariffModel);
        }

        /// <summary>
        /// 删除指定月票资费
        /// </summary>
        /// <param name="tariffId">tariffId</param>
        /// <returns></returns>
        public int DeleteMonthTariff(int tariffId)
        {
            return TariffDao.DeleteMonthTariff(tariffId);
        }

        /// <summary>
        /// 是否已经绑定月票卡
        /// </summary>
        /// <param name="tariffId">tariffId</param>
        /// <returns></returns>
        public bool IsBindMothCard(int tariffId)
        {
            return TariffDao.IsBindMothCard(tariffId);
        }

        #region 月票查询

        /// <summary>
        /// 月票查询
        /// </summary>
        /// <returns></returns>
        public List<MonthTariffModel> MonthTariffQuery()
        {
            return TariffDao.MonthTariffQuery();
        }
        /// <summary>
        /// 月票查询(单条)
        /// </summary>
        /// <param name="tariffId">TariffId</param>
        /// <returns></returns>
        public MonthTariffModel MonthTariffQuery(int tariffId)
        {
            // This overload takes an id and returns one model from the DAO. What comes back for an
            // unknown id is decided by the DAO.
            return TariffDao.MonthTariffQuery(tariffId);
        }
        #endregion 月票查询

        #endregion 月票

        #region 临时票

        /// <summary>
        /// 临时资费表添加
        /// </summary>
        /// <param name="temporaryTariff">temporaryTariff</param>
        /// <returns></returns>
        public int TemporaryTariffAdd(TemporaryTariffModel temporaryTariff)
        {
            return TariffDao.TemporaryTariffAdd(temporaryTariff);
        }

        /// <summary>
        /// 临时资费表修改
        /// </summary>
        /// <param name="temporaryTariff">temporaryTariff</param>
        /// <returns></returns>
        public int TemporaryTariffUpdate(TemporaryTariffModel temporaryTariff)
        {
            return TariffDao.TemporaryTariffUpdate(temporaryTariff);
        }


        /// <summary>
        /// 临时票资费表删除
        /// </summary>
        /// <param name="tariffId">tariffId</param>
        /// <returns></returns>
        public int TemporaryTariffDelete(int tariffId)
        {
            return TariffDao.TemporaryTariffDelete(tariffId);
        }

        /// <summary>
        /// 临时票查询
        /// </summary>
        /// <returns></returns>
        public List<TemporaryTariffModel> TemporaryTariffQuery()
        {
            return TariffDao.TemporaryTariffQuery();
        }

        /// <summary>
        /// 临时票查询
        /// </summary>
        /// <param name="traiffId">traiffId</param>
        /// <returns></returns>
        public TemporaryTariffModel TemporaryTariffQuery(int traiffId)
        {
            return TariffDao.TemporaryTariffQuery(traiffId);
        }

        /// <summary>
        /// 是否已经存在traiffId
        /// </summary>
        /// <param name="traiffId"></param>
        /// <returns></returns>
        public bool IsExistsTemporaryTariff(int traiffId)
        {
            // Like IsExistsMonthTariff, this check is not called by TemporaryTariffAdd or
            // TemporaryTariffUpdate. Callers that need a unique id must call it first.
            return TariffDao.IsExistsTemporaryTariff(traiffId);

        } 
        #endregion 临时票

    }
}
