/*
 * Records alarm notices for self-service station devices and updates station status, handing reads
 * and status writes to an LCDStationDao. The DAO is created from ParkFactory on first use with the
 * context passed to the constructor, then reused by all methods. UpdateWorkStationStatus first
 * inserts a row into Pub_MonNotice for a recognised device fault, then calls the DAO status update
 * whether or not a notice was written. Errors raised inside each method's try block are logged and
 * rethrown, wrapped in a new Exception that carries the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using ALROREN.Center.Comm;

namespace ALROREN.Park.LCD
{
    /// <summary>
    /// 无人值守机器人服务
    /// </summary>
    public class LCDStationService : ILCDStationService
    {
        private DbContext _db;
        private LCDStationDao _lcdStationDao;
        protected DbContext Db
        {
            get { return _db; }
        }

        private LCDStationDao LcdStationDao
        {
            get
            {
                // The DAO is created on first access and cached, so all calls on one service
                // instance share the same DAO and database context.
                if (_lcdStationDao == null)
                {
                    _lcdStationDao = ParkFactory.GetDao<LCDStationDao>(Db);
                }
                return _lcdStationDao;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db">数据库上下文</param>
        public LCDStationService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// 获取检查超时的无人值守机器人列表
        /// </summary>
        /// <param name="expireDate">超时日期</param>
        /// <returns>无人值守机器人列表</returns>
        public List<LCDStationModel> GetCheckTimeoutWorkStations(DateTime expireDate)
        {
            try
            {
                // Any DAO exception is logged and rethrown wrapped, so callers see a plain
                // Exception whose InnerException holds the cause.
                return LcdStationDao.GetCheckTimeoutWorkStations(expireDate);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("获取检查超时的无人值守机器人列表时出现错误。"), ex);
                throw new Exception(string.Format("获取检查超时的无人值守机器人列表时出现错误。"), ex);
            }
        }

        /// <summary>
        /// 更新无人值守机器人状态
        /// </summary>
        /// <param name="workStation">无人值守机器人信息</param>
        /// <returns>成功更新记录数</returns>
        public int UpdateWorkStationStatus(LCDStationModel workStation)
        {
            // This check sits outside the try block, so a null argument throws without being
            // logged.
            if (workStation == null)
            {
                throw new Exception("无人值守机器人信息为空");
            }

            try
            {
                // Doubles single quotes so the controller number can sit inside the quoted SQL
                // literals below; "A'1" becomes "A''1". A null ControllerNo becomes an empty
                // string.
                string controllerNo = (Convert.ToString(workStation.ControllerNo) ?? "").Replace("'", "''");
                //①纸币接收器
                if (workStation.DevType == 1)
                {
                    // For the note acceptor, a notice is written only for Event 1 with EventResult
                    // 1, or Event 3 with EventResult 3, 4 or 5. Any other combination writes
                    // nothing and goes straight on to the status update.
                    switch (workStation.Event)
                    {
                        //⑴纸币接收器初始化失败
                        case 1:
                            if (workStation.EventResult == 1)
                            {
                                // Each notice stores the controller number both as DevNo and
                                // inside the description, with Type 1, Flag 0 and the database
                                // server's getdate() as creation time.
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人纸币接收器初始化失败',getdate(),0)", controllerNo, controllerNo));
                            }
                            break;
                        //⑶纸币接收器设备异常
                        case 3:
                            //a）	设备卡币
                            if (workStation.EventResult == 3)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人纸币接收器设备卡币',getdate(),0)", controllerNo, controllerNo));
                            }
                            //b）	纸币接收器钱箱将满
                            if (workStation.EventResult == 4)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人纸币接收器钱箱将满',getdate(),0)", controllerNo, controllerNo));
                            }
                            //c）	纸币接收器钱箱已满
                            if (workStation.EventResult == 5)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人纸币接收器钱箱已满',getdate(),0)", controllerNo, controllerNo));
                            }
                            break;
                    }
                }

                //②票据打印机
                if (workStation.DevType == 2)
                {
                    // For the ticket printer the fault event is 2 rather than 3: Event 1 with
                    // result 1, or Event 2 with result 3, 4 or 5, writes a notice. A DevType other
                    // than 1 or 2 writes no notice at all.
                    switch (workStation.Event)
                    {
                        //⑴票据打印机初始化失败
                        case 1:
                            if (workStation.EventResult == 1)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人票据打印机初始化失败',getdate(),0)", controllerNo, controllerNo));
                            }
                            break;
                        //⑵票据打印机设备状态异常
                        case 2:
                            //a）	设备卡纸
                            if (workStation.EventResult == 3)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人票据打印机设备卡纸',getdate(),0)", controllerNo, controllerNo));
                            }
                            //b）	纸将用尽
                            if (workStation.EventResult == 4)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人票据打印机纸将用尽',getdate(),0)", controllerNo, controllerNo));
                            }
                            //c）	缺纸
                            if (workStation.EventResult == 5)
                            {
                                Db.Excute(string.Format(@"INSERT INTO Pub_MonNotice(DevNo,Type,Description,CDateTime,Flag) 
                                VALUES('{0}',1,'车道编号：{1}，无人值守机器人票据打印机缺纸',getdate(),0)", controllerNo, controllerNo));
                            }
                            break;
                    }
                }
                //更新无人值守机器人状态
                int result = LcdStationDao.UpdateWorkStationStatus(workStation.OperTime, workStation.CreateDateTime);
                return result;
            }
            catch (Exception ex)
            {
                // The message includes ControllerNo so the log entry identifies which station
                // failed.
                Logger.GetRoot().Error(string.Format("更新无人值守机器人【{0}】状态时出现错误。", workStation.ControllerNo), ex);
                throw new Exception(string.Format("更新无人值守机器人【{0}】状态时出现错误。", workStation.ControllerNo), ex);
            }
        }

        /// <summary>
        /// 修正无人值守机器状态
        /// </summary>
        /// <param name="validTime">最后更新状态有效时间间隔（分钟)</param>
        /// <returns>小于0失败</returns>
        public int FixWorkStationStatus(int validTime)
        {
            try
            {
                // validTime is an interval in minutes passed straight to the DAO; per the return
                // description, a value below zero means failure.
                return LcdStationDao.FixWorkStationStatus(validTime);
            }
            catch (Exception ex)
            {
                Logger.GetRoot().Error(string.Format("修正无人值守机器状态时出现错误。"), ex);
                throw new Exception(string.Format("修正无人值守机器状态时出现错误。"), ex);
            }
        }
    }
}
