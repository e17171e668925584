/*
 * Exposes LED display lookups and updates as a thin pass-through. Every public method forwards its
 * arguments unchanged to a LedDao and returns that DAO's result. The DAO is built from the
 * injected DbContext through ParkFactory on first use and then reused, so it always works against
 * the context the service was built with.
 */
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using ALROREN.Pub;

namespace ALROREN.Park.Led
{
    public class LedService : ILedService
    {
        #region [field]
        private DbContext _db;
        private LedDao _ledDao;
        #endregion

        #region [property]
        public int SystemType { get; set; }

        protected DbContext Db { get { return this._db; } }

        /// <summary>
        /// Each public method reaches the DAO through this getter and never through _ledDao
        /// directly, so the lazy creation is never skipped.
        /// </summary>
        private LedDao LedDao
        {
            get
            {
                if (this._ledDao == null)
                {
                    this._ledDao = ParkFactory.GetDao<LedDao>(this.Db);
                }

                return this._ledDao;
            }
        }
        #endregion

        #region [constructor]
        public LedService(DbContext db)
        {
            this._db = db;
        }
        #endregion

        #region public methods
        public LedModel GetLed(string no)
        {
            return this.LedDao.GetLed(no);
        }

        public LedModel GetBookingLedByParkLotNo(string parkLotNo)
        {
            return LedDao.GetBookingLedByParkLotNo(parkLotNo);
        }

        public LedModel GetBookingLedByParkLotName(string parkLotName)
        {
            return LedDao.GetBookingLedByParkLotName(parkLotName);
        }

        public int GetRemainCarNumTotal(string no)
        {
            return LedDao.GetRemainCarNumTotal(no);
        }

        public bool ExistsLed(LedModel led)
        {
            return LedDao.ExistsLed(led);
        }

        public int UpdateLed(LedModel led)
        {
            return LedDao.UpdateLed(led);
        }

        public int UpdateName(string no, string name)
        {
            return LedDao.UpdateName(no, name);
        }
        #endregion
    }
}
