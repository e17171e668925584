using System;
using tordenia.os.Util;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;

namespace ALROREN.Park.TollDevice
{
    /// <summary>
    /// The Data Access Object implementation for TollDeviceDaoSqlServer.
    /// </summary>
    public class TollDeviceDaoCsSqlServer : TollDeviceDaoSqlServer
    {
        /// <summary>
        /// Adds no behaviour; the base implementation does all the work. The DbContext passed in is
        /// forwarded unchanged.
        /// </summary>
        public TollDeviceDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
