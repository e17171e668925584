/*
 * Adds nothing to the SQL Server booking order DAO; every query is inherited.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.BookingOrder
{
    public class BookingOrderDaoCsSqlServer : BookingOrderDaoSqlServer
    {
        public BookingOrderDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
