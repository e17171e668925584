/*
 * Reads a business's discount settings through a DAO, logging any failure and rethrowing it as a
 * new exception whose message names the business and discount numbers. The DAO is built lazily
 * from the DbContext given to the constructor and is then reused for every call on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using tordenia.os.Util;

namespace ALROREN.Park.DiscountSet
{
    public class DiscountSetService : IDiscountSetService
    {
        private DbContext _db;

        protected DbContext Db
        {
            get { return _db; }
        }

        private DiscountSetDao _discountSetDao;

        /// <summary>
        /// Created on first access through ParkFactory with the shared Db, then cached, so both
        /// query methods share one DAO per service instance.
        /// </summary>
        private DiscountSetDao DiscountSetDao
        {
            get
            {
                if (_discountSetDao == null)
                {
                    _discountSetDao = ParkFactory.GetDao<DiscountSetDao>(Db);
                }
                return _discountSetDao;
            }
        }

        public DiscountSetService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 获取商家消费折扣设置列表
        /// </summary>
        /// <param name="businessID">商家编号</param>
        /// <returns></returns>
        public List<DiscountSetModel> GetDiscountSetList(int businessID)
        {
            try
            {
                return this.DiscountSetDao.GetDiscountSetList(businessID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取商家【{0}】消费折扣设置列表时出现错误。", businessID), ex);
                // The rethrown exception carries only the message, not ex, so callers get no inner
                // exception; the original details reach only the log written just above.
                throw new Exception(string.Format("获取商家【{0}】消费折扣设置列表时出现错误。", businessID));
            }
        }

        /// <summary>
        /// 获取商家消费折扣设置
        /// </summary>
        /// <param name="businessID">商家编号</param>
        /// <param name="discountID">消费折扣编号</param>
        /// <returns></returns>
        public DiscountSetModel GetDiscountSet(int businessID, int discountID)
        {
            try
            {
                return this.DiscountSetDao.GetDiscountSet(businessID, discountID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取商家【{0}】消费折扣设置【{1}】时出现错误。", businessID, discountID), ex);
                throw new Exception(string.Format("获取商家【{0}】消费折扣设置【{1}】时出现错误。", businessID, discountID));
            }
        }
    }
}
