/*
 * Subclass of the SQL Server monthly payment DAO that only forwards its DbContext to the base
 * constructor.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.MCardCharge
{
    public class MonthlyPaymentDaoCsSqlServer : MonthlyPaymentDaoSqlServer
    {
        public MonthlyPaymentDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
