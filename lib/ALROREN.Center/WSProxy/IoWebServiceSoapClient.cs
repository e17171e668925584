/*
 * Declares a SOAP contract and a client that forwards each call through a WCF channel. Each
 * operation sends a JSON request string and returns reply text through a ref parameter, with the
 * boolean as the outcome. The contract lives in the Comm namespace but uses the WSProxy
 * ServiceBinding namespace for its XML.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using ALROREN.Center.WSProxy;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// 商场 (Zalvetro) 系统的 IoWebService: 请求和结果都是 JSON 文本; 返回 false 表示调用失败
    /// </summary>
    [ServiceContract(Name = "IoWebServiceSoap", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface IoWebServiceSoap
    {
        /// <summary>
        /// 查询购物小票
        /// </summary>
        [OperationContract]
        bool queryBillInfo(string strRequestParam, ref string strResult);

        /// <summary>
        /// 按车牌查询消费信息
        /// </summary>
        [OperationContract]
        bool queryCarNoInfo(string strRequestParam, ref string strResult);

        /// <summary>
        /// 确认消费信息已使用
        /// </summary>
        [OperationContract]
        bool SetUseInfo(string strRequestParam, ref string strResult);
    }

    /// <summary>
    /// 商场系统 IoWebService 的客户端
    /// </summary>
    public class IoWebServiceSoapClient : ClientBase<IoWebServiceSoap>, IoWebServiceSoap
    {
        public IoWebServiceSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public bool queryBillInfo(string strRequestParam, ref string strResult)
        {
            // strResult is passed by ref, so WCF sends the caller's value with the request and
            // replaces it with the reply text when the call returns.
            return Channel.queryBillInfo(strRequestParam, ref strResult);
        }

        public bool queryCarNoInfo(string strRequestParam, ref string strResult)
        {
            return Channel.queryCarNoInfo(strRequestParam, ref strResult);
        }

        public bool SetUseInfo(string strRequestParam, ref string strResult)
        {
            return Channel.SetUseInfo(strRequestParam, ref strResult);
        }
    }
}
