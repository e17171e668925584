using TordeNia.Common.Data;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// 类名：数据库操作访问接口类
    /// </summary>
    public class EInvoiceDaoCsSqlServer : EInvoiceDaoSqlServer
    {
        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="db"></param>
        public EInvoiceDaoCsSqlServer( DbContext db )
            : base( db )
        {
        }
        #endregion
    }
}
