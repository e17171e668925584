/*
 * Gives callers a single service for center-payment transactions. It lists entry and entry/exit
 * transactions that match a condition and updates their upload status, each by passing the call
 * straight to a DAO. Both DAOs are created lazily through ParkFactory.GetDao on first use, each
 * from the same DbContext given to the constructor.
 */
using System.Collections.Generic;
using TordeNia.Common.Data;

namespace ALROREN.Park.Deal
{
    public class DealService : IDealService
    {
        /// <summary>
        /// 入场交易—(事实)Dao实现类变量
        /// </summary>
        private InChargeCenterDao _inChargeCenterDataDao;

        /// <summary>
        /// 入场交易—(事实)Dao实现类(属性)
        /// </summary>
        private InChargeCenterDao InChargeCenterDao
        {
            get
            {
                // The DAO is built on first access only and then reused for the life of this
                // service, so the DbContext it receives is the one held at that moment.
                if (_inChargeCenterDataDao == null)
                {
                    _inChargeCenterDataDao = ParkFactory.GetDao<InChargeCenterDao>(Db);
                }

                return _inChargeCenterDataDao;
            }
        }

        /// <summary>
        /// 入出场交易—(事实)Dao实现类变量
        /// </summary>
        private InOutChargeCenterDao _inOutChargeCenterDataDao;

        /// <summary>
        /// 入出场交易—(事实)Dao实现类(属性)
        /// </summary>
        private InOutChargeCenterDao InOutChargeCenterDao
        {
            get
            {
                if (_inOutChargeCenterDataDao == null)
                {
                    _inOutChargeCenterDataDao = ParkFactory.GetDao<InOutChargeCenterDao>(Db);
                }

                return _inOutChargeCenterDataDao;
            }
        }

        /// <summary>
        /// 数据库操作(变量)
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 数据库操作(属性)
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db"></param>
        public DealService(DbContext db)
        {
            // The context is stored as given and not checked here; it is first used when a DAO
            // property is read.
            _db = db;
        }


        #region 中心缴费-交易流水相关

        #region 入场交易

        /// <summary>
        /// 根据查询条件,取得未签到的入场交易列表
        /// </summary>
        /// <returns></returns>
        public List<InChargeCenterModel> GetInChargeCenterModelList(InChargeCenterConditionModel condition)
        {
            // The condition is passed through unchanged, so any filtering, including which rows
            // count as not yet uploaded, is done by the DAO.
            return InChargeCenterDao.GetInChargeCenterModelList(condition);
        }

        /// <summary>
        /// 更新入场交易签到状态
        /// </summary>
        /// <param name="autoId">自动编号</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public bool UpdateInChargeCenterUploaded(long autoId, int status)
        {
            // The DAO's result is returned unchanged; this class gives no meaning to particular
            // status values.
            return InChargeCenterDao.UpdateInChargeCenterUploaded(autoId, status);
        }
        #endregion

        #region 入出场交易

        /// <summary>
        /// 根据查询条件,取得未签到的入出场交易列表
        /// </summary>
        /// <returns></returns>
        public List<InOutChargeCenterModel> GetInOutChargeCenterModelList(InOutChargeCenterConditionModel condition)
        {
            return InOutChargeCenterDao.GetInOutChargeCenterModelList(condition);
        }

        /// <summary>
        /// 更新入出场交易签到状态
        /// </summary>
        /// <param name="autoId">自动编号</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public bool UpdateInOutChargeCenterUploaded(long autoId, int status)
        {
            return InOutChargeCenterDao.UpdateInOutChargeCenterUploaded(autoId, status);
        }
        #endregion

        #endregion
    }
}
