/*
 * Adds nothing to LCDStationDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.LCD
{
    public class LCDStationDaoCsSqlServer : LCDStationDaoSqlServer
    {
        public LCDStationDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
