/*
 * Service layer over the payment-terminal DAO: it fetches a lazily created DAO for its DbContext,
 * forwards each lookup, and turns any failure into a logged, wrapped exception.
 */
using System;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;


namespace ALROREN.Park.TollDevice
{
    /// <summary>
    /// 消费机设备业务
    /// </summary>
    public class TollDeviceService : ITollDeviceService
    {
        #region 字段
        private DbContext _db;
        private TollDeviceDao _tollDeviceDao;
        #endregion

        #region 属性  

        /// <summary>
        /// Db连接
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// 消费机设备Dao实例
        /// </summary>
        private TollDeviceDao TollDeviceDao
        {
            get
            {
                // Created on first access and reused afterwards, so construction touches neither
                // ParkFactory nor the database.
                if (_tollDeviceDao == null)
                {
                    _tollDeviceDao = ParkFactory.GetDao<TollDeviceDao>(Db);
                }
                return _tollDeviceDao;
            }
        }  
        #endregion

        //构造器
        public TollDeviceService(DbContext db)
        {
            _db = db;
        }

        #region 公开方法

        /// <summary>
        /// 根据地址获取消费机设备
        /// </summary>
        /// <param name="address">地址</param>
        /// <returns>消费机设备实例</returns>
        public TollDeviceModel GetTollDeviceByAddress(int address)
        {
            try
            {
                // A null from the DAO, meaning no device has that address, is returned as is and
                // is not treated as an error.
                return TollDeviceDao.GetTollDeviceByAddress(address);
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while creating the DAO, is logged on the
                // root logger and rethrown as a plain Exception with a fixed message and the
                // original as InnerException, so callers no longer see the specific exception
                // type.
                Logger.GetRoot().Error(string.Format("根据地址获取消费机设备时出现错误。"), ex);
                throw new Exception(string.Format("根据地址获取消费机设备时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 根据消费设备编号获取消费机设备
        /// </summary>
        /// <param name="tollDevID">消费设备编号</param>
        /// <returns></returns>
        public TollDeviceModel GetTollDeviceByDevID(int tollDevID)
        {
            try
            {
                return TollDeviceDao.GetTollDeviceByDevID(tollDevID);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("根据消费设备号获取消费机设备时出现错误。"), ex);
                throw new Exception(string.Format("根据消费设备号获取消费机设备时出现错误。"), ex);
            }
        }

        #endregion
    }
}
