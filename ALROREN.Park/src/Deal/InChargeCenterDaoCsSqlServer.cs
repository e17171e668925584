/*
 * Adds nothing to InChargeCenterDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.Deal
{
    public class InChargeCenterDaoCsSqlServer : InChargeCenterDaoSqlServer
    {
        public InChargeCenterDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
