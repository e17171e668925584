using System.Data.SqlClient;
using CA.Center.Comm;
using CA.Center.Comm.Data;
using CA.Center.WSModel;
using CA.Pub;
using ALROREN.Park;
using TordeNia.Common;
using TordeNia.Common.Data;

namespace ALROREN.Park.Car
{
    public class CarDaoCsSqlServer : CarDaoSqlServer
    {
        public CarDaoCsSqlServer(DbContext db) : base(db)
        {
        }
    }
}
