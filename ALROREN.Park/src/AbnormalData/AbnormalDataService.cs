/*
 * Wraps a lazily created AbnormalDataDao and forwards each abnormal gate-opening query and each
 * upload-status update to it unchanged. Callers work through IAbnormalDataService while data
 * access stays behind ParkFactory, and the DbContext given to the constructor is the one the DAO
 * is built with.
 */
using System.Collections.Generic;
using TordeNia.Common.Data;

namespace ALROREN.Park.AbnormalData
{
    public class AbnormalDataService : IAbnormalDataService
    {
        private AbnormalDataDao _abnormalDataDao;
        /// <summary>
        /// Created on first use from ParkFactory with Db and then reused, so the constructor must
        /// have set the context before any query runs.
        /// </summary>
        private AbnormalDataDao AbnormalDataDao
        {
            get
            {
                if (_abnormalDataDao == null)
                {
                    _abnormalDataDao = ParkFactory.GetDao<AbnormalDataDao>(Db);
                }
                return _abnormalDataDao;
            }
        }

        private DbContext _db;
        protected DbContext Db { get { return _db; } }

        public AbnormalDataService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 取停车场异常开闸数据
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public List<AbnormalDataModel> GetAbnormalOpenGateListByTimeInterval(int seconds)
        {
            return this.AbnormalDataDao.GetAbnormalOpenGateListByTimeInterval(seconds);
        }

        public List<AbnormalDataModel> GetAbnormalOpenGateList(int dataCount)
        {
            return this.AbnormalDataDao.GetAbnormalOpenGateList(dataCount);
        }

        /// <summary>
        /// 按条件查询异常数据
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public List<AbnormalDataModel> GetAbnormalDataList(AbnormalDataConditionModel condition)
        {
            return this.AbnormalDataDao.GetAbnormalDataList(condition);
        }

        /// <summary>
        /// 更新异常数据上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="status">status=1:上传成功。status=2:上传失败</param>
        /// <returns></returns>
        public bool UpdateAbnormalDataUploadStatus(int autoId, int status)
        {
            // The status value is passed through unchecked, and the DAO's bool result is returned
            // as is.
            return this.AbnormalDataDao.UpdateAbnormalDataUploadStatus(autoId, status);
        }
    }
}
