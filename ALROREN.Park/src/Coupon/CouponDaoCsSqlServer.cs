/*
 * Adds no members beyond a constructor that hands its DbContext to CouponDaoSqlServer.
 */
using TordeNia.Common.Data;

namespace ALROREN.Park.Coupon
{
    //客户端版本优惠券：基于客户端-SQLServer优惠券数据存取类，扩展了基类
    public class CouponDaoCsSqlServer: CouponDaoSqlServer
    {
        #region 构造方法
        public CouponDaoCsSqlServer(DbContext db) : base(db) { }
        #endregion
    }
}
