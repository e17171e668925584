using System.Collections.Generic;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// 电子发票商品 数据访问接口
    /// </summary>
    public interface EInvoiceGoodsDao
    {
        /// <summary>
        /// 读取 指定电子发票的商品清单
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns>电子发票商品清单</returns>
        List<EInvoiceGoodsModel> GetEInvoiceGoodsList(long einvoiceId);

        /// <summary>
        /// 增加 电子发票商品信息
        /// </summary>
        /// <param name="einvoiceGoods">电子发票商品信息</param>
        /// <returns>成功返回true, 失败返回false</returns>
        bool AddEInvoiceGoods(EInvoiceGoodsModel einvoiceGoods);

        /// <summary>
        ///  删除 指定电子发票的商品信息
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns>成功返回true, 失败返回false</returns>
        bool DeleteEInvoiceGoods(long einvoiceId);
    }
}
