/*
 * Generic result returned by the center's services, with a code, a message, and an optional
 * payload. Data is typed as object, so the XmlInclude attributes let XmlSerializer write and read
 * OrderModel or EInvoiceModel there. Any other payload type not declared this way fails to
 * serialize.
 */
using System;
using System.Xml.Serialization;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 云平台接口与服务的返回结果: ErrCode 0 为成功
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(OrderModel))]
    [XmlInclude(typeof(EInvoiceModel))]
    public class ResResult
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to build instances when it
        /// reads a response.
        /// </summary>
        public ResResult()
        {
        }

        public ResResult(int errCode, string errMsg)
        {
            ErrCode = errCode;
            ErrMsg = errMsg;
        }

        public int ErrCode { get; set; }
        public string ErrMsg { get; set; }
        /// <summary>
        /// 结果数据 (订单、电子发票等)
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// 结果列表
        /// </summary>
        public object[] List { get; set; }
    }
}
