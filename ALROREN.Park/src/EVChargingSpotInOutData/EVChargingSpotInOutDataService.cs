/*
 * Service for electric-vehicle charging spot entry and exit records that forwards each call
 * unchanged to a DAO obtained from ParkFactory for the DbContext given at construction.
 */
using System;
using TordeNia.Common.Data;
using ALROREN.Park;

namespace ALROREN.Park.EVChargingSpotInOutData
{
   public  class EVChargingSpotInOutDataService:IEVChargingSpotInOutDataService
    {
        private DbContext _db;
        private EVChargingSpotInOutDataDao _inOutDataDao;
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }

        private EVChargingSpotInOutDataDao EVChargingSpotInOutDataDao
        {
            get
            {
                // The DAO is created on first use and then reused, so every call on this instance
                // shares one DAO bound to the same DbContext.
                if (_inOutDataDao == null)
                {
                    _inOutDataDao = ParkFactory.GetDao<EVChargingSpotInOutDataDao>(Db);
                }
                return _inOutDataDao;
            }
        }

        public EVChargingSpotInOutDataService(DbContext db)
        {
            this._db = db;
        }
     
        public int AddEVChargingSpotInOutData(EVChargingSpotInOutDataModel inOutData)
        {
            return EVChargingSpotInOutDataDao.AddEVChargingSpotInOutData(inOutData);
        }

        /// <summary>
        /// Lookup by plate, station number and charging start time is left entirely to the DAO;
        /// this method adds no checks or error handling.
        /// </summary>
        public EVChargingSpotInOutDataModel GetLastEVChargingSpotInOutData(string licensePlate, string stationNo, DateTime chargingStartTime)
        {
            return EVChargingSpotInOutDataDao.GetLastEVChargingSpotInOutData(licensePlate, stationNo, chargingStartTime);
        }
    }
}
