using CA.Center.Comm.Data;
using ALROREN.Park;
using CarSafe.Common.Data;

namespace ALROREN.Park.ElcCharging
{
    public class ElcChargingDaoCsSqlServer : ElcChargingDaoSqlServer
    {
        public ElcChargingDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
