/*
 * Holds the merchant settings for the Alipay gateway as one shared instance, created on first use.
 * Instance builds it on the first call from appSettings, putting defaults in place of missing or
 * empty entries. Every later call returns the same object, so setting changes after first use are
 * not seen.
 */
using System;
using System.Configuration;

namespace tordenia.AlipayServices.WapPay
{
    /// <summary>
    /// 支付宝手机网站支付的商户配置，读自 appSettings：alipay.partner（合作者身份）、alipay.key（MD5 密钥）、
    /// alipay.seller_email（卖家支付宝帐户）、alipay.merchant_url（商户网站地址）、alipay.input_charset（默认 utf-8）、
    /// alipay.sign_type（默认 MD5）
    /// </summary>
    public class AlipayConfig
    {
        /// <summary>
        /// Guards creation of instance; the lock is taken on every Instance call, not only the
        /// first.
        /// </summary>
        private static readonly object locker = new object();
        private static AlipayConfig instance;

        /// <summary>
        /// 合作者身份 ID
        /// </summary>
        public string Partner { get; private set; }

        /// <summary>
        /// 签名用的 MD5 密钥
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// 卖家支付宝帐户
        /// </summary>
        public string Seller_EMail { get; private set; }

        /// <summary>
        /// 商户网站的 wap 地址
        /// </summary>
        public string Merchant_Url { get; private set; }

        /// <summary>
        /// 字符编码
        /// </summary>
        public string Input_charset { get; private set; }

        /// <summary>
        /// 签名方式
        /// </summary>
        public string Sign_type { get; private set; }

        /// <summary>
        /// 配置（首次使用时读取）
        /// </summary>
        public static AlipayConfig Instance()
        {
            lock (locker)
            {
                if (instance == null)
                {
                    // A missing partner, key, seller account or merchant URL becomes an empty
                    // string rather than null.
                    instance = new AlipayConfig
                    {
                        Partner = Setting("alipay.partner", ""),
                        Key = Setting("alipay.key", ""),
                        Seller_EMail = Setting("alipay.seller_email", ""),
                        Merchant_Url = Setting("alipay.merchant_url", ""),
                        Input_charset = Setting("alipay.input_charset", "utf-8"),
                        Sign_type = Setting("alipay.sign_type", "MD5")
                    };
                }
                return instance;
            }
        }

        private static string Setting(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // Empty counts as missing: alipay.input_charset="" gives "utf-8".
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
