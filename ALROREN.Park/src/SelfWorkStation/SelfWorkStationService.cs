/*
 * Lists self-service workstations whose check has timed out, bulk-corrects their statuses, and
 * updates one workstation's status, first inserting a monitoring notice row when the new status is
 * NoStartApp. Each call goes through a DAO built lazily from the constructor's DbContext; failures
 * are logged and rethrown as a new exception that keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using ALROREN.Park;
namespace ALROREN.Park.SelfWorkStation
{
    public class SelfWorkStationService : ISelfWorkStationService
    {
        private DbContext _db;
          
        protected DbContext Db
        {
            get { return _db; }
        }

        private SelfWorkStationDao _workStationDao;

        /// <summary>
        /// Built once on first use from Db and cached for the life of the instance.
        /// </summary>
        private SelfWorkStationDao SelfWorkStationDao
        {
            get
            {
                if (_workStationDao == null)
                {
                    _workStationDao = ParkFactory.GetDao<SelfWorkStationDao>(Db);
                }
                return _workStationDao;
            }
        }

        public SelfWorkStationService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 获取检查超时的自助机列表
        /// </summary>
        /// <returns></returns>
        public List<SelfWorkStationModel> GetCheckTimeoutWorkStations(DateTime expireDate)
        {
            try
            {
                return this.SelfWorkStationDao.GetCheckTimeoutWorkStations(expireDate);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取检查超时的自助机列表时出现错误。"), ex);
                throw new Exception(string.Format("获取检查超时的自助机列表时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 更新自助机状态
        /// </summary>
        /// <param name="workStation">自助机信息</param>
        /// <param name="status">自助机状态</param>
        /// <returns></returns>
        public int UpdateWorkStationStatus(SelfWorkStationModel workStation, SelfStatus status)
        {
            // This check sits outside the try, so a null workstation is thrown without being
            // logged; it also lets the catch below read WorkStationNo without a null reference.
            if (workStation == null)
            {
                throw new Exception("自助机信息为空");
            }
            try
            {
                switch (status)
                {
                    case SelfStatus.NoStartApp:
                        // Only NoStartApp writes a notice. The workstation number and name go
                        // through EscapeSql because they sit inside quoted SQL literals, while
                        // DeviceID is formatted in directly. The insert runs before the DAO
                        // update, and nothing in this method removes the notice if that update
                        // then throws.
                        Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('13_{0}',1,'编号：{1}，名称：{2}，自助机软件未开启',getdate(),0)", workStation.DeviceID, EscapeSql(workStation.WorkStationNo), EscapeSql(workStation.WorkStationName)));
                        break;
                    default:
                        break;
                }

                int result = this.SelfWorkStationDao.UpdateWorkStationStatus(workStation.DeviceID, status);

                return result;
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("更新自助机【{0}】状态时出现错误。", workStation.WorkStationNo), ex);
                throw new Exception(string.Format("更新自助机【{0}】状态时出现错误。", workStation.WorkStationNo), ex);
            }
        }

        /// <summary>
        /// Doubles every single quote (for example, A'B becomes A''B) so the text stays inside its
        /// SQL literal; null stays null, which string.Format writes as an empty string.
        /// </summary>
        private static string EscapeSql(object value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 修正各自助机的状态
        /// </summary>
        /// <returns></returns>
        public int FixWorkStationStatus(int validTime)
        {
            try
            {
                return this.SelfWorkStationDao.FixWorkStationStatus(validTime);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("修正自助机状态时出现错误。"), ex);
                throw new Exception(string.Format("修正自助机状态时出现错误。"), ex);
            }
        
        }
    }
}
