/*
 * Builds the binding and endpoint address used by all the service clients.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ALROREN.Center.WSProxy
{
    /// <summary>
    /// 中心 Web 服务的绑定: BasicHttpBinding (SOAP 1.1), https 地址用传输层安全
    /// </summary>
    public static class ServiceBinding
    {
        /// <summary>
        /// 中心 Web 服务的 XML 命名空间
        /// </summary>
        public const string Namespace = "http://tempuri.org/";

        /// <summary>
        /// 按地址创建绑定
        /// </summary>
        public static Binding Create(string address)
        {
            // The scheme check ignores case, so "HTTPS:" also gets transport security. A null
            // address gets no security here and is rejected later by CreateAddress.
            var binding = new BasicHttpBinding(
                address != null && address.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
                    ? BasicHttpSecurityMode.Transport
                    : BasicHttpSecurityMode.None);
            // Each limit is 64 × 1024 × 1024 = 67,108,864 bytes. In buffered mode MaxBufferSize
            // must equal MaxReceivedMessageSize, so both are set.
            binding.MaxReceivedMessageSize = 64L * 1024 * 1024;
            binding.MaxBufferSize = 64 * 1024 * 1024;
            binding.ReaderQuotas.MaxStringContentLength = 64 * 1024 * 1024;
            binding.ReaderQuotas.MaxArrayLength = 64 * 1024 * 1024;
            binding.OpenTimeout = TimeSpan.FromSeconds(10);
            binding.SendTimeout = TimeSpan.FromSeconds(30);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(30);
            return binding;
        }

        /// <summary>
        /// 检查并创建终结点地址; 地址为空时抛出异常，说明缺少的配置项
        /// </summary>
        public static EndpointAddress CreateAddress(string address, string settingName)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new InvalidOperationException(string.Format("未配置Web服务地址:{0}", settingName));
            }
            // Surrounding spaces are trimmed; an empty or whitespace-only address has already
            // thrown.
            return new EndpointAddress(address.Trim());
        }
    }
}
