/*
 * Repository class that exposes the card lookups of the SQL Server implementation.
 */
using TordeNia.Common.Data;

namespace ALROREN.Pub.Card
{
    public class CardDaoCsSqlServer : CardDaoSqlServer
    {
        public CardDaoCsSqlServer(DbContext db) : base(db) { }
    }
}
