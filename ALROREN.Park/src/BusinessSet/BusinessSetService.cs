/*
 * Reads and updates a merchant's settings through a BusinessSetDao: fetching the merchant,
 * changing its password after checking the old one, updating its details, and adding gift amounts
 * or gift minutes. Each public method forwards to the DAO inside a try block. On failure it logs
 * the caught exception with the merchant ID and throws a new Exception that carries only the
 * message, so the cause is found in the log. The DbContext given to the constructor is kept and
 * handed to ParkFactory the first time the DAO is needed, and later calls on the same instance
 * reuse that DAO.
 */
using System;
using ALROREN.Center.Comm.Data;
using tordenia.os.Util;
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;

namespace ALROREN.Park.BusinessSet

{
    /// <summary>
    /// 停车场设置服务类
    /// </summary>
    public class BusinessSetService : IBusinessSetService
    {
        /// <summary>
        /// Connection supplied at construction, stored as given and only read through Db.
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// Cached DAO, null until the BusinessSetDao property is first read.
        /// </summary>
        private BusinessSetDao _businessSetDao;

        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext Db
        {
            get { return this._db; }
        }

        /// <summary>
        /// 停车场设置DAO
        /// </summary>
        private BusinessSetDao BusinessSetDao
        {
            get
            {
                // The DAO is created only on first use, so later calls reuse the same instance
                // bound to _db.
                if (_businessSetDao == null)
                {
                    _businessSetDao = ParkFactory.GetDao<BusinessSetDao>(Db);
                }
                return _businessSetDao;
            }
        }

        /// <summary>
        /// 停车场设置服务类 
        /// </summary>
        /// <param name="db">数据库连接</param>
        public BusinessSetService(DbContext db)
        {
            this._db = db;
        }

        #region 更改密码

        /// <summary>
        /// 更改密码
        /// </summary>
        /// <param name="businessID">商家ID</param>
        /// <param name="oldPassword">旧密码</param>
        /// <param name="newPassword">新密码</param>
        /// <returns>
        /// -999 => 该商家不存在
        /// -998 => 密码错误
        /// </returns>
        public int ChangePassword(int businessID, string oldPassword, string newPassword)
        {
            try
            {
                int backInt = 0;

                // If the lookup fails, GetBusinessSet logs and throws, and this method's handler
                // then logs again before throwing its own exception.
                BusinessSetModel model = GetBusinessSet(businessID);

                // The null check must come before reading Psw. Result codes are -999 when no
                // merchant exists and -998 when the stored Psw differs from oldPassword; the
                // string comparison is ordinal, so case matters.
                if (model == null)
                {
                    backInt = -999;
                }
                else if (model.Psw != oldPassword)
                {
                    backInt = -998;
                }
                else
                {
                    // Reached only when the old password matched; newPassword is passed on
                    // unchanged and the DAO's result is returned as is.
                    backInt = BusinessSetDao.ChangePassword(businessID, newPassword);
                }

                return backInt;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("修改商家【{0}】密码时出现错误。", businessID), ex);
                // The new exception is built from the message alone, with no inner exception; the
                // original is recorded by the log call above.
                throw new Exception(string.Format("修改商家【{0}】密码时出现错误。", businessID));
            }
        }

        #endregion 更改密码

        #region 更新商家信息

        /// <summary>
        /// 更新商家信息
        /// </summary>
        /// <param name="businessSet">商家信息</param>
        /// <returns>受影响的行数</returns>
        public int UpdateBusinessSet(BusinessSetModel businessSet)
        {
            try
            {
                // Returns the DAO's result, documented as the number of rows affected.
                return BusinessSetDao.UpdateBusinessSet(businessSet);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新商家信息【{0}】时出现错误。", businessSet.BusinessID), ex);
                throw new Exception(string.Format("更新商家信息【{0}】时出现错误。", businessSet.BusinessID));
            }
        }

        #endregion 更新商家信息

        #region 为商家增加赠送金额

        /// <summary>
        /// 为商家增加赠送金额
        /// </summary>
        /// <param name="businessID">商家ID</param>
        /// <param name="discountAmount">赠送金额（单位：分）</param>
        /// <returns>受影响的行数</returns>
        public int AddDiscountAmount(int businessID, int discountAmount)
        {
            try
            {
                // The amount is in cents (分), so 500 adds 5.00. No range or sign check is made
                // here before it reaches the DAO.
                return BusinessSetDao.AddDiscountAmount(businessID, discountAmount);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("为商家【{0}】增加赠送金额时出现错误。", businessID), ex);
                throw new Exception(string.Format("为商家【{0}】增加赠送金额时出现错误。", businessID));
            }
        }

        #endregion 为商家增加赠送金额

        #region 为商家增加赠送时间

        /// <summary>
        /// 为商家增加赠送时间
        /// </summary>
        /// <param name="businessID">商家ID</param>
        /// <param name="discountTime">赠送时间（单位：分钟）</param>
        /// <returns>受影响的行数</returns>
        public int AddDiscountTime(int businessID, int discountTime)
        {
            try
            {
                // The time is in minutes, so 90 adds one and a half hours. The value is passed on
                // without any check.
                return BusinessSetDao.AddDiscountTime(businessID, discountTime);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("为商家【{0}】增加赠送时间时出现错误。", businessID), ex);
                throw new Exception(string.Format("为商家【{0}】增加赠送时间时出现错误。", businessID));
            }
        }

        #endregion 为商家增加赠送时间

        #region 获取商家信息

        /// <summary>
        /// 获取商家信息
        /// </summary>
        /// <param name="businessID">商家ID</param>
        /// <returns>商家信息;不存在的情况下返回NULL</returns>
        public BusinessSetModel GetBusinessSet(int businessID)
        {
            try
            {
                // A null result means no such merchant, and ChangePassword relies on it to return
                // -999.
                return BusinessSetDao.GetBusinessSet(businessID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取商家信息【{0}】时出现错误。", businessID), ex);
                throw new Exception(string.Format("获取商家信息【{0}】时出现错误。", businessID));
            }
        }

        #endregion 获取商家信息
    }
}
