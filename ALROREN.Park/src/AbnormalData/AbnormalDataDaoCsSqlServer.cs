/*
 * Makes the SQL Server abnormal-data reader available under this class name and passes the
 * database context straight to its base class.
 */
namespace ALROREN.Park.AbnormalData
{
    public class AbnormalDataDaoCsSqlServer : AbnormalDataDaoSqlServer
    {
        #region constructor
        public AbnormalDataDaoCsSqlServer(TordeNia.Common.Data.DbContext db) : base(db)
        {
        }
        #endregion
    }
}
