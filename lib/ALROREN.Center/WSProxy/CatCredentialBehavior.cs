/*
 * Signs every outgoing SOAP request. As an endpoint behavior it registers itself as a client
 * message inspector, and before each send the inspector adds three headers. These are the app key,
 * a timestamp to the second, and an uppercase hex MD5 of key, timestamp and secret joined in that
 * order. The secret itself is never placed in a header.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;

namespace ALROREN.Center.WSProxy
{
    /// <summary>
    /// 车安通接口的身份: 每个请求的 SOAP 头带 AppKey、Timestamp 和 Sign = MD5(AppKey + Timestamp + AppSecret) (32位大写)
    /// </summary>
    public class CatCredentialBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly string _appKey;
        private readonly string _appSecret;

        public CatCredentialBehavior(string appKey, string appSecret)
        {
            // Null settings are stored as empty strings, so the headers are still added and
            // signed.
            _appKey = appKey ?? string.Empty;
            _appSecret = appSecret ?? string.Empty;
        }

        /// <summary>
        /// 签名
        /// </summary>
        public static string Sign(string appKey, string timestamp, string appSecret)
        {
            // Hashes the UTF-8 bytes of the three strings joined with no separator. It then writes
            // each of the 16 hash bytes as two uppercase hex digits, giving 32 characters; byte
            // 0x0A, for example, becomes "0A".
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(appKey + timestamp + appSecret));
                var sb = new StringBuilder();
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // The timestamp is 14 digits from the local clock. The same string is both sent and
            // signed, so the service must read it as given.
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            request.Headers.Add(MessageHeader.CreateHeader("AppKey", ServiceBinding.Namespace, _appKey));
            request.Headers.Add(MessageHeader.CreateHeader("Timestamp", ServiceBinding.Namespace, timestamp));
            request.Headers.Add(MessageHeader.CreateHeader("Sign", ServiceBinding.Namespace, Sign(_appKey, timestamp, _appSecret)));
            // Nothing needs to pass to AfterReceiveReply, which ignores replies, so the
            // correlation state is null.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // One instance handles all requests on the endpoint. It holds only readonly fields,
            // and each call's timestamp is a local variable.
            clientRuntime.ClientMessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
