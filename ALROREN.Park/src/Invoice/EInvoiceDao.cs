using System.Collections.Generic;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// 电子发票 数据访问接口
    /// </summary>
    public interface EInvoiceDao
    {
        /// <summary>
        /// 读取 指定ID的电子发票信息
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns>电子发票信息</returns>
        EInvoiceModel GetEInvoice(long einvoiceId);

        /// <summary>
        /// 读取 指定发票代码和发票号码 的电子发票信息
        /// </summary>
        /// <param name="einvoiceCode">电子发票代码</param>
        /// <param name="einvoiceNumber">电子发票号码</param>
        /// <returns>电子发票信息</returns>
        EInvoiceModel GetEInvoice(string einvoiceCode, string einvoiceNumber);

        /// <summary>
        ///  读取 电子发票清单
        /// </summary>
        /// <returns>电子发票清单</returns>
        List<EInvoiceModel> GetEInvoiceList(EInvoiceModel condition);

        /// <summary>
        /// 增加 电子发票信息
        /// </summary>
        /// <param name="einvoice">电子发票信息</param>
        /// <returns>成功返回true, 失败返回false</returns>
        bool AddEInvoice(EInvoiceModel einvoice);

        /// <summary>
        /// 更新 电子发票的发票代码、发票号码、开票状态
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <param name="einvoiceCode">电子发票代码</param>
        /// <param name="einvoiceNumber">电子发票号码</param>
        /// <param name="status">开票状态</param>
        /// <returns>成功返回true, 失败返回false</returns>
        bool UpdateEInvoiceNumber(long einvoiceId, string einvoiceCode, string einvoiceNumber, int status);
    }
}
