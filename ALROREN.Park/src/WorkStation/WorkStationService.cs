/*
 * Gives callers workstation lookups by station number, PC number, device ID or a condition model.
 * It holds the DbContext passed to its constructor and creates a WorkStationDao over that context
 * on first use. Each public method passes its argument straight to the matching DAO method and
 * returns that result unchanged.
 */
using System.Collections.Generic;

using TordeNia.Common.Data;
using ALROREN.Center.WSModel;
using ALROREN.Pub;

namespace ALROREN.Park.WorkStation
{
    public class WorkStationService : IWorkStationService
    {
        private DbContext _db;

        /// <summary>
        /// 数据库操作上下文对象
        /// </summary>
        protected DbContext Db { get { return _db; } }

        WorkStationDao _workStationDao;
        private WorkStationDao WorkStationDao
        {
            get
            {
                // The DAO is built by PubFactory from this service's context only on first access
                // and then reused for every later call on this instance.
                if (_workStationDao == null)
                {
                    _workStationDao = PubFactory.GetDao<WorkStationDao>(Db);
                }
                return _workStationDao;
            }
        }

        /// <summary>
        /// 使用数据库上下文实例化业务逻辑操作对象
        /// </summary>
        public WorkStationService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 获取工作站信息
        /// </summary>
        /// <param name="workStationNo">工作站编号</param>
        /// <returns>成功返回工作站信息对象，失败返回null</returns>
        public WorkStationModel GetWorkStation(string workStationNo)
        {
            // Adds no checks of its own, so null and not-found results come straight from the DAO.
            return this.WorkStationDao.GetWorkStation(workStationNo);
        }

        /// <summary>
        /// 根据PCNo获取工作站信息
        /// </summary>
        /// <param name="pcNo">工作站编号</param>
        /// <returns>成功返回工作站信息对象，失败返回null</returns>
        public WorkStationModel GetWorkStationByPCNo(string pcNo)
        {
            return this.WorkStationDao.GetWorkStationByPCNo(pcNo);
        }

        /// <summary>
        /// 获取工作站信息
        /// </summary>
        /// <param name="deviceID">工作站id</param>
        /// <returns>成功返回工作站信息对象，失败返回null</returns>
        public WorkStationModel GetWorkStationByDeviceID(int deviceID)
        {
            return this.WorkStationDao.GetWorkStationByDeviceID(deviceID);
        }

        /// <summary>
        /// 获取工作站信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>发生异常返回null，成功返回查询结果</returns>
        public List<WorkStationModel> GetWorkStationList(WorkStationConditionModel condition)
        {
            return this.WorkStationDao.GetWorkStationList(condition);
        }
    }
}
