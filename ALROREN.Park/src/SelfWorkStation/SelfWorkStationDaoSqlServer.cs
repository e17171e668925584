/*
 * Tracks whether self-service workstations are online by reading and updating
 * Park_SelfServiceWorkStation through the DbContext given to the constructor.
 * GetCheckTimeoutWorkStations selects rows whose CurrentState is non-zero but whose
 * LMCheckStatusDateTime is older than a cutoff, and maps each row through ProcessResultSet.
 * FixWorkStationStatus works the other way and sets state 1 on zero-state rows checked recently.
 * UpdateWorkStationStatus writes a state and LMDateTime for one device. Every statement is built
 * with string.Format, so dates are passed as text.
 */
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using System;
using System.Collections.Generic;
using System.Data;

namespace ALROREN.Park.SelfWorkStation
{
    public class SelfWorkStationDaoSqlServer : SelfWorkStationDao
    {
        #region 字段
        /// <summary>
        /// Shared SELECT that the query methods append a WHERE clause to. It lists many cash and
        /// coin columns, but ProcessResultSet reads only the identity, address, remark and audit
        /// columns.
        /// </summary>
        private const string SQL_GET = @"
             SELECT ATMID,WorkStationNo,DeviceID,SiteID,IP,Addr,Header,Footer
                    ,Cash_In_100,Cash_In_50,Cash_In_20,Cash_In_10,Cash_In_5,Cash_In_2,Cash_In_1,Cash_In_05
                    ,Coin_In_1,Coin_In_05
                    ,Cash_Out_100,Cash_Out_50,Cash_Out_20,Cash_Out_10,Cash_Out_5,Cash_Out_2,Cash_Out_1,Cash_Out_05
                    ,Coin_Out_1,Coin_Out_05
                    ,Cash_Out_U_50,Cash_Out_U_20,Cash_Out_U_10,Cash_Out_U_5,Cash_Out_U_1
                    ,Coin_Out_U_1,Coin_Out_U_05,Cash_Out_L_50,Cash_Out_L_20,Cash_Out_L_10,Cash_Out_L_5,Cash_Out_L_1
                    ,Coin_Out_L_1,Coin_Out_L_05
                    ,Cash_In_U
                    ,ReaderType,CardTimeOut,AudioIP,AudioPort,PlatePrefix,Remark
                    ,COperID,CDateTime,LMOperID,LMDateTime
                    ,TollOperID,ChargeWorkStationNo,Coin_Out_1_Box1,Coin_Out_1_Box2
                    ,CurrentState,VerNumber,WorkName,ReserveMoneyOne,IsToll,ReserveMoneyFiveAngle
                    ,MaxAlertValue_1,MaxAlertValue_05,MinAlertValue_1,MinAlertValue_05
                    ,LMCheckStatusDateTime
               FROM Park_SelfServiceWorkStation";
        #endregion

        #region 属性定义
        private DbContext _db;
        protected DbContext Db
        {
            get { return _db; }
        }
        #endregion

        #region 构造根据
        public SelfWorkStationDaoSqlServer(DbContext db)
        {
            this._db = db;
        }
        #endregion


        #region 父类接口实现

        /// <summary>
        /// Maps one row to a model. ATMID is converted with no DBNull check. Nullable numeric and
        /// date columns are skipped on DBNull and keep the model's defaults, and Convert.ToString
        /// turns a DBNull text column into an empty string.
        /// </summary>
        public SelfWorkStationModel ProcessResultSet(DataRow row)
        {
            SelfWorkStationModel selfModel = new SelfWorkStationModel();
            selfModel.AtmID = Convert.ToInt32(row["ATMID"]);
            selfModel.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            selfModel.WorkStationName = Convert.ToString(row["WorkName"]);

            if (row["DeviceID"] != System.DBNull.Value)
            {
                selfModel.DeviceID = Convert.ToInt32(row["DeviceID"]);
            }

            if (row["Addr"] != System.DBNull.Value)
            {
                selfModel.Address = Convert.ToInt32(row["Addr"]);
            }

            if (row["SiteID"] != System.DBNull.Value)
            {
                selfModel.SiteID = Convert.ToInt32(row["SiteID"]);
            }
            selfModel.Remark = Convert.ToString(row["Remark"]);

            if (row["COperID"] != System.DBNull.Value)
            {
                selfModel.COperID = Convert.ToInt32(row["COperID"]);
            }

            if (row["CDateTime"] != System.DBNull.Value)
            {
                selfModel.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }

            if (row["LMOperID"] != System.DBNull.Value)
            {
                selfModel.LMOperID = Convert.ToInt32(row["LMOperID"]);
            }

            if (row["LMDateTime"] != System.DBNull.Value)
            {
                selfModel.LMDateTime = Convert.ToDateTime(row["LMDateTime"]);
            }

            if (row["LMCheckStatusDateTime"] != System.DBNull.Value)
            {
                selfModel.LMCheckStatusDateTime = Convert.ToDateTime(row["LMCheckStatusDateTime"]);
            }

            return selfModel;
        }

        /// <summary>
        /// 获取掉线或软件异常退出的设备
        /// </summary>
        /// <param name="expireDate">软件在线状态过期时间</param>
        /// <returns></returns>
        public List<SelfWorkStationModel> GetCheckTimeoutWorkStations(DateTime expireDate)
        {
            // Style 120 renders the column as yyyy-mm-dd hh:mi:ss, the same fixed-width layout as
            // the cutoff string, so comparing the text orders rows by time. A null state counts as
            // 0 and is excluded. A null check time makes the comparison unknown, so that row is
            // excluded too.
            string sql = String.Format(@"{0} where isnull(CurrentState,0)<>0 and CONVERT(varchar,LMCheckStatusDateTime,120)<'{1}';",
                SQL_GET, expireDate.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable tb = this.Db.QueryTable(sql);
            
            List<SelfWorkStationModel> rows = new List<SelfWorkStationModel>();

            // Returns an empty list, never null, when the query yields no table or no rows.
            if (tb != null && tb.Rows.Count > 0)
            {
                foreach (DataRow row in tb.Rows)
                {
                    rows.Add(this.ProcessResultSet(row));
                }   
            }

            return rows;
        }

        /// <summary>
        /// 更新设备正常在线标志
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public int UpdateWorkStationStatus(int deviceID, SelfStatus status)
        {
            // Format D writes the enum's numeric value, so a SelfStatus member with value 1 is
            // stored as 1. Only LMDateTime is stamped here. LMCheckStatusDateTime, which the
            // timeout and fix queries read, is left as it was.
            String sql = String.Format(
                "UPDATE Park_SelfServiceWorkStation SET CurrentState={0},LMDateTime=CAST('{1}'AS datetime) WHERE deviceID={2}",
                status.ToString("D"),
                DateUtil.Format(System.DateTime.Now),
                deviceID);

            return Db.Excute(sql);
        }

        /// <summary>
        /// 修正设备正常在线标志
        /// </summary>
        /// <returns></returns>
        public int FixWorkStationStatus(int validTime)
        {
            string sql = @"UPDATE Park_SelfServiceWorkStation SET CurrentState={0} 
                                          where isnull(CurrentState,0)={1} and CONVERT(varchar,LMCheckStatusDateTime,120)>='{2}';";

            // Example: validTime 5 puts the cutoff five minutes before now. Rows whose state is 0
            // or null and whose last check is at or after that cutoff are set to 1. A negative
            // validTime moves the cutoff into the future.
            sql = string.Format(sql, 1, 0, DateTime.Now.AddMinutes(-validTime).ToString("yyyy-MM-dd HH:mm:ss"));
            return Db.Excute(sql);
        }
        #endregion
    }
}
