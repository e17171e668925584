/*
 * Forwards manual gate-opening queries and upload-status updates to a ManualOpenDao, which is
 * built on first use from ParkFactory with the DbContext passed to the constructor. No method adds
 * logic of its own, so results and failures come straight from the DAO.
 */
using System.Collections.Generic;
using TordeNia.Common.Data;

namespace ALROREN.Park.ManualOpen
{
    public class ManualOpenService : IManualOpenService
    {
        /// <summary>
        /// Holds the ManualOpenDao despite its name, and is read and set only through the
        /// ManualOpenDao property below.
        /// </summary>
        private ManualOpenDao _abnormalDataDao;
        private ManualOpenDao ManualOpenDao
        {
            get
            {
                if (_abnormalDataDao == null)
                {
                    _abnormalDataDao = ParkFactory.GetDao<ManualOpenDao>(Db);
                }
                return _abnormalDataDao;
            }
        }


        private DbContext _db;
        protected DbContext Db { get { return _db; } }

        public ManualOpenService(DbContext db)
        {
            _db = db;
        }


        /// <summary>
        /// 取手动开闸明细数据
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public List<ManualOpenModel> GetManualOpenListByTimeInterval(int seconds)
        {
            return this.ManualOpenDao.GetManualOpenListByTimeInterval(seconds);
        }

        /// <summary>
        /// 按条件查询手动开闸明细数据
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public List<ManualOpenModel> GetManualOpenList(ManualOpenConditionModel condition)
        {
            return this.ManualOpenDao.GetManualOpenList(condition);
        }

        /// <summary>
        /// 更新手动开闸明细数据上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="status">status=1:上传成功。status=2:上传失败</param>
        /// <returns></returns>
        public bool UpdateManualOpenUploadStatus(int autoId, int status)
        {
            // The status is passed through unchecked, and the DAO's result is returned as is.
            return this.ManualOpenDao.UpdateManualOpenUploadStatus(autoId, status);
        }
    }
}
