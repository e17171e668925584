/*
 * Adds nothing to WorkStationDaoSqlServer; the constructor only passes the DbContext to the base.
 */
using TordeNia.Common.Data;
namespace ALROREN.Park.WorkStation
{
    public class WorkStationDaoCsSqlServer : WorkStationDaoSqlServer
    {
        public WorkStationDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
