/*
 * Offers parking light operations over a ParkingLightDao that is created on first use from the
 * DbContext given to the constructor. At present the only operation renames a light by its number.
 * SystemType is stored here, but no code in this class reads it.
 */
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;
using tordenia.os.Util;

namespace ALROREN.Park.ParkingLight
{
    /// <summary>
    /// 车位灯服务
    /// </summary>
    public class ParkingLightService : IParkingLightService
    {
        private int _systemType;

        /// <summary>
        /// 系统类型
        /// </summary>
        public int SystemType { get { return _systemType; } set { _systemType = value; } }


        private DbContext _db;
        private ParkingLightDao _parkingLightDao;

        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext Db
        {
            get { return this._db; }
        }

        private ParkingLightDao ParkingLightDao
        {
            get
            {
                // Lazy creation builds the DAO once per service instance and reuses it afterwards.
                if (this._parkingLightDao == null)
                {
                    this._parkingLightDao = ParkFactory.GetDao<ParkingLightDao>(Db);
                }
                return this._parkingLightDao;
            }
        }

        public ParkingLightService(DbContext db)
        {
            this._db = db;
        }

        /// <summary>
        /// 更新车位灯名称
        /// </summary>
        /// <param name="no">车位灯编号</param>
        /// <param name="name">车位灯名称</param>
        /// <returns>影响的记录数</returns>
        public int UpdateName(string no, string name)
        {
            // There is no try/catch here, so DAO exceptions reach the caller unchanged, and the
            // DAO's record count is returned as is.
            return this.ParkingLightDao.UpdateName(no, name);
        }
    }
}
