/*
 * Adds nothing to BusinessAllFreeDaoSqlServer; it only passes the DbContext to its base.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.BusinessAllFree
{
    public class BusinessAllFreeDaoCsSqlServer : BusinessAllFreeDaoSqlServer
    {
        public BusinessAllFreeDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
