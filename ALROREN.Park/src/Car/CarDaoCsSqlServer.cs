/*
 * Subclasses CarDaoSqlServer without adding or overriding any member, so all the data access it
 * offers comes from that base class.
 */
using System.Data.SqlClient;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.WSModel;
using ALROREN.Pub;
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
