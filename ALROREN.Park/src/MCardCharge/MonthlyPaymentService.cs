/*
 * Thin service over MonthlyPaymentDao for reading, adding and marking monthly pass payment
 * records. Each public method passes its arguments straight to the DAO method of the same name and
 * returns that result unchanged. This class does no logging or exception handling of its own. The
 * DbContext given to the constructor is kept and handed to ParkFactory.GetDao the first time the
 * DAO is needed. That single DAO instance is then reused for every later call on this service
 * object.
 */
using System.Collections.Generic;

namespace ALROREN.Park.MCardCharge
{
    using tordenia.os.Util;
    using ALROREN.Pub;
    using TordeNia.Common.Data;
    using ALROREN.Center.Comm;

    /// <summary>
    /// 月票续费逻辑处理类
    /// </summary>
    public class MonthlyPaymentService : IMonthlyPaymentService
    {
        /// <summary>
        /// 数据库操作类
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// 月票缴费数据库访问对象
        /// </summary>
        private MonthlyPaymentDao _monthlyPaymentDao;

        /// <summary>
        /// 获取 数据库操作类
        /// </summary>
        protected DbContext Db
        {
            // Exposed so the DAO property can build its data access object on the same context the
            // service was constructed with.
            get { return _db; }
        }
        /// <summary>
        /// 获取 月票缴费数据库访问对象
        /// </summary>
        private MonthlyPaymentDao MonthlyPaymentDao
        {
            // The DAO is created on first access, not in the constructor, so building the service
            // does no factory work. Every later read returns the cached instance.
            get
            {
                if (_monthlyPaymentDao == null)
                {
                    _monthlyPaymentDao = ParkFactory.GetDao<MonthlyPaymentDao>(Db);
                }
                return _monthlyPaymentDao;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="db">数据库操作类</param>
        public MonthlyPaymentService(DbContext db)
        {
            // The context is only stored here and is not checked. It first reaches
            // ParkFactory.GetDao when a method is called.
            this._db = db;
        }

        /// <summary>
        /// 根据自动编号获取缴费记录
        /// </summary>
        /// <param name="seqNo">月票缴费自动编号</param>
        /// <returns>月票缴费记录</returns>
        public MonthlyPaymentModel GetMonthlyPayment(long seqNo)
        {
            // What an unknown seqNo returns is decided by the DAO.
            return this.MonthlyPaymentDao.GetMonthlyPayment(seqNo);
        }
        /// <summary>
        /// 获取月票的最后一次缴费记录
        /// </summary>
        /// <param name="cardNo">月票卡号</param>
        /// <returns>月票缴费记录</returns>
        public MonthlyPaymentModel GetLastMonthlyPaymentByCardNo(string cardNo)
        {
            return this.MonthlyPaymentDao.GetLastMonthlyPaymentByCardNo(cardNo);
        }
        /// <summary>
        /// 获取月票缴费记录集
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>月票缴费记录集</returns>
        public List<MonthlyPaymentModel> GetMonthlyPaymentList(MonthlyPaymentConditionModel condition)
        {
            return this.MonthlyPaymentDao.GetMonthlyPaymentList(condition);
        }
        /// <summary>
        /// 添加月票缴费记录
        /// </summary>
        /// <param name="model">月票缴费记录实体信息</param>
        /// <returns>1-成功，小于0-失败</returns>
        public int AddMonthlyCharge(MonthlyPaymentModel model)
        {
            return this.MonthlyPaymentDao.AddMonthlyCharge(model);
         }
        /// <summary>
        /// 查询待上传缴费记录
        /// </summary>
        /// <param name="count">记录数</param>
        /// <returns>月票缴费记录</returns>
        public List<MonthlyPaymentModel> GetUnuploadMonthlyChargeList(int count)
        {
            // count is passed through unchanged, and how it limits the list is up to the DAO.
            return this.MonthlyPaymentDao.GetUnuploadMonthlyChargeList(count);
        }

        /// <summary>
        /// 更新缴费记录为已上传
        /// </summary>
        /// <param name="chargeId">月票缴费编号</param>
        /// <returns>1-成功，小于0-失败</returns>
        public int UpdateMonthlyChargeUploadStatus(int chargeId)
        {
            // This is typically called for each record obtained from GetUnuploadMonthlyChargeList
            // after that record has been sent.
            return this.MonthlyPaymentDao.UpdateMonthlyChargeUploadStatus(chargeId);
        }
    }
}
