using System.Data.SqlClient;

using TordeNia.Common.Data;

namespace ALROREN.Park.BusinessSet
{
    /// <summary>
    /// SQL Server 数据库的 Dao 层
    /// </summary>
    public class BusinessSetDaoCsSqlServer : BusinessSetDaoSqlServer
    {  
        /// <summary>
        /// Adds nothing to the base class; every query and its behaviour come from
        /// BusinessSetDaoSqlServer, and the given context is passed through unchanged.
        /// </summary>
        public BusinessSetDaoCsSqlServer(DbContext db)
            : base(db)
        {

        }

    }
}
