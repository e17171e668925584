/*
 * Adds nothing to LedDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.Led
{
    public class LedDaoCsSqlServer : LedDaoSqlServer
    {
        public LedDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
