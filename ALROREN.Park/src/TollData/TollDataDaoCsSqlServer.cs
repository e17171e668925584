/*
 * SQL Server toll-data DAO that adds nothing and only hands its DbContext to the base class.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.TollData
{
    public class TollDataDaoCsSqlServer : TollDataDaoSqlServer
    {
        public TollDataDaoCsSqlServer(DbContext db)
            : base(db)
        { }
    }
}
