/*
 * Adds nothing to ParkingLightDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.ParkingLight
{
    public class ParkingLightDaoCsSqlServer : ParkingLightDaoSqlServer
    {
        public ParkingLightDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
