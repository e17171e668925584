/*
 * Loads payment-terminal device records from Park_TollDevice on SQL Server. Both lookups append a
 * WHERE clause to the shared SQL_GET column list, run it through the DbContext, and map the first
 * returned row to a TollDeviceModel through ProcessResultSet.
 */
using System;
using System.Data;
using ALROREN.Park.Entity;
using TordeNia.Common.Data;

namespace ALROREN.Park.TollDevice
{
    /// <summary>
    /// 消费机设备Dao
    /// </summary>
    public class TollDeviceDaoSqlServer : TollDeviceDao
    {
        #region Sql语句
        /// <summary>
        /// Column list without a WHERE clause, shared by both lookups, which append their own
        /// condition; it must keep every column ProcessResultSet reads, or the row indexer throws.
        /// </summary>
        private const string SQL_GET = @"
            SELECT TollDevID,DeviceID,DeviceName,WorkStationNo,CommType,Channel,Address,BusinessID,SiteID
                   ,Remark,COperID,CDateTime,LMOperID,LMDateTime
              FROM Park_TollDevice";
        #endregion

        #region 属性
        private DbContext _db;

        /// <summary>
        /// Db连接
        /// </summary>
        protected DbContext Db
        {
            get
            {
                return _db;
            }
        }
        #endregion

        #region 构造函数
        public TollDeviceDaoSqlServer(DbContext db)
        {
            _db = db;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 将Sql数据记录转换 TollDeviceModel实例
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public TollDeviceModel ProcessResultSet(DataRow row)
        {
            // Only TollDevID is converted unconditionally, so a row with a null TollDevID throws;
            // nullable numeric and date columns are assigned only when not DBNull, leaving the
            // model's defaults otherwise.
            TollDeviceModel model = new TollDeviceModel();

            model.TollDevID = Convert.ToInt32(row["TollDevID"]);
            if (DBNull.Value != row["DeviceID"])
                model.DeviceID = Convert.ToInt32(row["DeviceID"]);
            // Text columns go through Convert.ToString, which turns DBNull into an empty string,
            // so DeviceName, WorkStationNo, Channel and Remark come back empty rather than null
            // for a null column.
            model.DeviceName = Convert.ToString(row["DeviceName"]);
            model.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            if (DBNull.Value != row["CommType"])
                model.CommType = Convert.ToInt32(row["CommType"]);
            model.Channel = Convert.ToString(row["Channel"]);
            if (DBNull.Value != row["Address"])
                model.Address = Convert.ToInt32(row["Address"]);
            if (DBNull.Value != row["BusinessID"])
                model.BusinessID = Convert.ToInt32(row["BusinessID"]);
            if (DBNull.Value != row["SiteID"])
                model.SiteID = Convert.ToInt32(row["SiteID"]);
            model.Remark = Convert.ToString(row["Remark"]);
            if (DBNull.Value != row["COperID"])
                model.COperID = Convert.ToInt32(row["COperID"]);
            if (DBNull.Value != row["CDateTime"])
                model.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            if (DBNull.Value != row["LMOperID"])
                model.LMOperID = Convert.ToInt32(row["LMOperID"]);
            if (DBNull.Value != row["LMDateTime"])
                model.LMDateTime = Convert.ToDateTime(row["LMDateTime"]);

            return model;
        } 
        #endregion

        #region 公开方法
        /// <summary>
        /// 根据地址获取消费机设备
        /// </summary>
        /// <param name="address">地址</param>
        /// <returns>消费机设备实例</returns>
        public TollDeviceModel GetTollDeviceByAddress(int address)
        {
            // The integer is formatted straight into the SQL, so address 7 gives ... WHERE
            // Address=7; when several devices share an address only the first row returned is
            // used, and no match yields null.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE Address={1}", SQL_GET, address));
            if (dt != null && dt.Rows.Count > 0)
                return ProcessResultSet(dt.Rows[0]);
            return null;
        }

        /// <summary>
        /// 根据消费设备编号获取消费机设备
        /// </summary>
        /// <param name="tollDevID">消费设备编号</param>
        /// <returns></returns>
        public TollDeviceModel GetTollDeviceByDevID(int tollDevID)
        {
            // Same pattern keyed on TollDevID; returns null when the table is null or has no rows.
            DataTable dt = Db.QueryTable(string.Format("{0} WHERE TollDevID={1}", SQL_GET, tollDevID));
            if (dt != null && dt.Rows.Count > 0)
                return ProcessResultSet(dt.Rows[0]);
            return null;
        }
        #endregion
    }
}
