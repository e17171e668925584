/*
 * Inserts one row into Sys_OperLog per call, through the injected DbContext. The database's own
 * getdate() supplies the timestamp, so the time follows the server clock and not the caller's.
 */
using System.Data.SqlClient;
using TordeNia.Common.Data;

namespace ALROREN.Pub.SysOperLog
{
    /// <summary>
    /// 操作日志服务
    /// </summary>
    public class SysOperLogService : ISysOperLogService
    {
        private readonly DbContext _db;

        public SysOperLogService(DbContext db)
        {
            _db = db;
        }

        public void AddOperLog(SysOperLogModel model)
        {
            // Null text fields are written as empty strings. The numeric fields OperID, OperType,
            // Result, WorkStationID and SubSystemID are passed as they are.
            _db.Excute(@"insert into Sys_OperLog(OperDateTime,OperID,OperName,FuncNo,OperType,Result,Content,WorkStationID,SubSystemID,Remark)
                values(getdate(),@OperID,@OperName,@FuncNo,@OperType,@Result,@Content,@WorkStationID,@SubSystemID,@Remark)",
                new SqlParameter("@OperID", model.OperID), new SqlParameter("@OperName", model.OperName ?? string.Empty),
                new SqlParameter("@FuncNo", model.FuncNo ?? string.Empty), new SqlParameter("@OperType", model.OperType),
                new SqlParameter("@Result", model.Result), new SqlParameter("@Content", model.Content ?? string.Empty),
                new SqlParameter("@WorkStationID", model.WorkStationID), new SqlParameter("@SubSystemID", model.SubSystemID),
                new SqlParameter("@Remark", model.Remark ?? string.Empty));
        }
    }
}
