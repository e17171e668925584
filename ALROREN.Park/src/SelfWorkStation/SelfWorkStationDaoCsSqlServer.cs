/*
 * Provides SQL Server data access for self-service workstations purely by inheriting
 * SelfWorkStationDaoSqlServer and passing the DbContext through.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.SelfWorkStation
{
    /// <summary>
    /// 自助工作站数据访问接口 之 Mssql实现
    /// </summary>
    public class SelfWorkStationDaoCsSqlServer : SelfWorkStationDaoSqlServer
    {       
        public SelfWorkStationDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
