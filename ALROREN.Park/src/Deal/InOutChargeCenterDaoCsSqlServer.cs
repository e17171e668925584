/*
 * Adds nothing to InOutChargeCenterDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.Deal
{
    public class InOutChargeCenterDaoCsSqlServer : InOutChargeCenterDaoSqlServer
    {
        public InOutChargeCenterDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
