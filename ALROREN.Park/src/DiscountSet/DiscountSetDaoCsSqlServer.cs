using TordeNia.Common.Data;

namespace ALROREN.Park.DiscountSet
{
    /// <summary>
    /// 优惠方案数据访问层（SqlServer数据库CS结构实现）
    /// </summary>
    public class DiscountSetDaoCsSqlServer : DiscountSetDaoSqlServer
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db">数据库上下文</param>
        public DiscountSetDaoCsSqlServer(DbContext db)
            : base(db)
        {
        }
    }
}
