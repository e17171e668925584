/*
 * Inherits the charging-log insert from the SQL Server DAO without adding or overriding any
 * member.
 */
using ALROREN.Center.Comm.Data;
using ALROREN.Park;
using TordeNia.Common.Data;

namespace ALROREN.Park.ElcCharging
{
    public class ElcChargingDaoCsSqlServer : ElcChargingDaoSqlServer
    {
        public ElcChargingDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
