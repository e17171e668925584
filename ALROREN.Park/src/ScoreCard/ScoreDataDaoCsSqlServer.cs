using ALROREN.Center.Comm.Data;
using tordenia.os.Util;
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;

namespace ALROREN.Park.ScoreCard
{
    /// <summary>
    /// 积分卡Dao类（SqlServer）
    /// </summary>
    public class ScoreDataDaoCsSqlServer : ScoreDataDaoSqlServer
    {
        /// <summary>
        /// 构造函数，积分卡DataDaoSqlServer
        /// </summary>
        /// <param name="db">数据库控制类</param>
        public ScoreDataDaoCsSqlServer(DbContext db)
            : base(db)
        { }
    }
}
