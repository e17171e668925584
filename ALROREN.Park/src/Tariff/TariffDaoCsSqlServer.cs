using ALROREN.Center.Comm.Data;
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// 收费Dao
    /// </summary>
    public class TariffDaoCsSqlServer : TariffDaoSqlServer
    {
        /// <summary>
        /// 收费Dao
        /// </summary>
        /// <param name="db">数据库连接</param>
        public TariffDaoCsSqlServer(DbContext db)
            : base(db)
        { }
    }
}
