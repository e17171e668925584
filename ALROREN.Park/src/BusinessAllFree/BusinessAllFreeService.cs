/*
 * Serves merchant full-waiver records by delegating to a BusinessAllFreeDao bound to the DbContext
 * given at construction. Both operations pass straight through to the DAO and return its result:
 * one lists the records, the other updates the time on a card in/out record.
 */
using System.Collections.Generic;
using TordeNia.Common.Data;
using System.Data.SqlClient;


namespace ALROREN.Park.BusinessAllFree
{
    /// <summary>
    /// 商家全免申请记录服务
    /// </summary>
    public class BusinessAllFreeService :IBusinessAllFreeService
    {
        private DbContext _db;
        private BusinessAllFreeDao _businessAllFreeDao;

        protected DbContext Db
        {
            get { return _db; }
        }

        private BusinessAllFreeDao BusinessAllFreeDao
        {
            get
            {
                // The DAO is created from ParkFactory on first use and reused for the life of this
                // service, always with the same Db.
                if (this._businessAllFreeDao == null)
                {
                    this._businessAllFreeDao = ParkFactory.GetDao<BusinessAllFreeDao>(Db);
                }
                return _businessAllFreeDao;
            }
        }

        public BusinessAllFreeService(DbContext db) 
        {
            _db = db;
        }

        /// <summary>
        /// 获取商家全免记录
        /// </summary>
        public List<BusinessAllFreeModel> Getbusinessallfree()
        {
            return this.BusinessAllFreeDao.Getbusinessallfree();
        }

        public int UpdateMTime(int cardInOutId)
        { 
            return this.BusinessAllFreeDao.UpdateMTime(cardInOutId);
        }
    }
}
