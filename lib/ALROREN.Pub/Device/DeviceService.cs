/*
 * Reads one device row from Pub_Device by ID and maps it onto DeviceModel, optionally hiding rows
 * flagged as deleted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.Device
{
    /// <summary>
    /// 终端设备服务 (Pub_Device)
    /// </summary>
    public class DeviceService : IDeviceService
    {
        private readonly DbContext _db;

        public DeviceService(DbContext db)
        {
            _db = db;
        }

        public DeviceModel GetDeviceByID(int deviceId, bool includeDeleted)
        {
            // When includeDeleted is false the filter IsDeleted=0 is appended, so a soft-deleted
            // device yields null just like a missing one.
            DataTable dt = _db.QueryTable("select DeviceID,DeviceName,DeviceType,IpAddress,Remark,IsDeleted from Pub_Device where DeviceID=@DeviceID"
                + (includeDeleted ? "" : " and IsDeleted=0"), new SqlParameter("@DeviceID", deviceId));
            if (dt.Rows.Count == 0)
                return null;
            // Only the first row is used; NULL text columns become null and a NULL DeviceType
            // becomes 0, while DeviceID and IsDeleted are converted without a NULL check.
            DataRow row = dt.Rows[0];
            var model = new DeviceModel();
            model.DeviceID = Convert.ToInt32(row["DeviceID"]);
            model.DeviceName = DBNull.Value == row["DeviceName"] ? null : Convert.ToString(row["DeviceName"]);
            model.DeviceType = DBNull.Value == row["DeviceType"] ? 0 : Convert.ToInt32(row["DeviceType"]);
            model.IpAddress = DBNull.Value == row["IpAddress"] ? null : Convert.ToString(row["IpAddress"]);
            model.Remark = DBNull.Value == row["Remark"] ? null : Convert.ToString(row["Remark"]);
            model.IsDeleted = Convert.ToBoolean(row["IsDeleted"]);
            return model;
        }
    }
}
