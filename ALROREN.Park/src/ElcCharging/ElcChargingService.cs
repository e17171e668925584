/*
 * Records vehicle charging log entries in the database, optionally linking each one to the latest
 * parking-spot in/out record first. Both DAOs are created on first use through ParkFactory with
 * the same DbContext, so a service instance reuses one DAO of each kind.
 */
using System;
using ALROREN.Center.Comm;
using tordenia.os.Util;
using Logger = ALROREN.Center.Comm.Logger;
using ALROREN.Park.Order;
using RestSharp;
using Newtonsoft.Json.Linq;
using ALROREN.Park.EVChargingSpotInOutData;

namespace ALROREN.Park.ElcCharging
{
    public class ElcChargingService : IElcChargingService
    {
        private TordeNia.Common.Data.DbContext _db;
        private ElcChargingDao _elcChargingDao;
        private EVChargingSpotInOutDataDao _eVChargingSpotInOutDataDao;

        protected TordeNia.Common.Data.DbContext Db
        {
            get { return _db; }
        }

        private ElcChargingDao ElcChargingDao
        {
            get
            {
                if (_elcChargingDao == null)
                {
                    _elcChargingDao = ParkFactory.GetDao<ElcChargingDao>(Db);
                }
                return _elcChargingDao;
            }
        }

        private EVChargingSpotInOutDataDao EVChargingSpotInOutDataDao
        {
            get
            {
                if (_eVChargingSpotInOutDataDao == null)
                {
                    _eVChargingSpotInOutDataDao = ParkFactory.GetDao<EVChargingSpotInOutDataDao>(Db);
                }
                return _eVChargingSpotInOutDataDao;
            }
        }

        public ElcChargingService(TordeNia.Common.Data.DbContext db)
        {
            _db = db;
        }

        #region 插入充电日志数据

        /// <summary>
        /// 插入充电日志数据
        /// </summary>
        /// <param name="elcCharging">充电记录</param>
        /// <returns></returns>
        public int InsertElcChargingLog(ElcChargingModel elcCharging)
        {
            // When ReadDbSet.PlaceholderFee is on, the record is matched by plate, station and
            // start time. If a match exists, its AutoID and CardInId are copied onto the charging
            // record before insertion; otherwise those fields stay as the caller set them. This
            // lookup sits outside the try, so its errors propagate unwrapped.
            if (ReadDbSet.PlaceholderFee)
            {
                EVChargingSpotInOutDataModel eVChargingSpotInOutDataModel= EVChargingSpotInOutDataDao.GetLastEVChargingSpotInOutData(elcCharging.PlateNo, elcCharging.StationNo, elcCharging.StartTime);
                if (eVChargingSpotInOutDataModel != null)
                {
                    elcCharging.SpotInOutID = eVChargingSpotInOutDataModel.AutoID;
                    elcCharging.CardInId = eVChargingSpotInOutDataModel.CardInId;
                }
            }
            // Any insert failure is logged and rethrown as CenterException code 600, with the
            // original as the inner exception.
            try
            {
                return ElcChargingDao.InsertElcChargingLog(elcCharging);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("增加车辆充电记录时出现错误。"), ex);
                throw new CenterException(600, string.Format("增加车辆充电记录时出现错误。"), ex);
            }
        }
        #endregion
    }
}
