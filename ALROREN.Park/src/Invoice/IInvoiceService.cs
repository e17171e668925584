using System.ServiceModel;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Invoice
{
    /// <summary>
    /// ServiceKnownType lets WCF serialize an EInvoiceModel carried inside ResResult.
    /// </summary>
    [ServiceKnownType(typeof(EInvoiceModel))]
    [ServiceContract]
    public interface IInvoiceService
    {
        /// <summary>
        /// Properties are not operations and are not exposed over WCF.
        /// </summary>
        int SystemType { get; set; }

        /// <summary>
        /// 读取 指定ID的电子发票信息
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <returns>电子发票信息</returns>
        [OperationContract]
        ResResult GetEInvoice(long einvoiceId);

        /// <summary>
        /// 读取 指定发票代码和发票号码 的电子发票信息
        /// </summary>
        /// <param name="einvoiceCode">电子发票代码</param>
        /// <param name="einvoiceNumber">电子发票号码</param>
        /// <returns>电子发票信息</returns>
        ResResult GetEInvoice(string einvoiceCode, string einvoiceNumber);

        /// <summary>
        /// 读取 查询电子发票列表
        /// </summary>
        /// <returns>查询电子发票列表</returns>
        [OperationContract]
        ResResult GetEInvoiceList(EInvoiceModel condition);

        /// <summary>
        /// 增加 电子发票信息
        /// </summary>
        /// <param name="einvoice">电子发票信息</param>
        /// <returns></returns>
        [OperationContract]
        ResResult AddEInvoice(EInvoiceModel einvoice);

        /// <summary>
        /// 更新 电子发票的发票代码、发票号码、开票状态
        /// </summary>
        /// <param name="einvoiceId">电子发票ID</param>
        /// <param name="einvoiceCode">电子发票代码</param>
        /// <param name="einvoiceNumber">电子发票号码</param>
        /// <param name="status">开票状态</param>
        /// <returns></returns>
        [OperationContract]
        ResResult UpdateEInvoiceNumber(long einvoiceId, string einvoiceCode, string einvoiceNumber, int status);
    }
}
