/*
 * Obtains an access token for a remote HTTP API and keeps it current. VelviniaUtil reads endpoint
 * URLs, timeouts and partner credentials from Config, with built-in defaults where a value is
 * missing. It signs a JSON body with MD5 and posts it with the signature in a header.
 * VelviniaAccessTokenManager is a process-wide singleton: GetManager creates it and Start fetches
 * a first token. A background thread then polls every half second and refreshes the token shortly
 * before its computed expiry. Callers read the token through GetAccessToken, which fetches a new
 * one on demand when the cached one is missing or unsuccessful.
 */
using System;
using System.Threading;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using System.Net;

namespace ALROREN.Service.Handlers.Customs.Velvinia
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class VelviniaUtil
    {
        /// <summary>
        /// Each URL property reads its config key and falls back to a built-in endpoint when the
        /// key is missing or empty.
        /// </summary>
        public static string AccessTokenUrl
        {
            get {
                string url = Config.Get("velvinia.accessToken.url");
                if(String.IsNullOrEmpty(url))
                    url = "https://sc-api.zhihuishitang.net/gateway/openApi/accessToken/get";
                return url;
            }
        }

        /// <summary>
        /// Timeouts are configured in seconds and returned in milliseconds. A missing or
        /// non-numeric value keeps the default of 10, which gives 10000.
        /// </summary>
        public static int AccessTokenTimeOut
        {
            get
            {
                int timeout = 10;
                try
                {
                    if (!String.IsNullOrEmpty(Config.Get("velvinia.accessToken.timeout")))
                    {
                        timeout = int.Parse(Config.Get("velvinia.accessToken.timeout"));
                    }
                }
                catch (Exception)
                {
                }
                return timeout * 1000;
            }
        }

        public static string UserPricePayUrl
        {
            get
            {
                string url = Config.Get("velvinia.userPricePay.url");
                if(String.IsNullOrEmpty(url))
                    url = "https://sc-api.zhihuishitang.net/gateway/openApi/order/V2/pay/userPricePay";
                return url;
            }
        }

        public static int UserPricePayTimeOut
        {
            get
            {
                int timeout = 10;
                try
                {
                    if (!String.IsNullOrEmpty(Config.Get("velvinia.userPricePay.timeout")))
                    {
                        timeout = int.Parse(Config.Get("velvinia.userPricePay.timeout"));
                    }
                }
                catch (Exception)
                {
                }
                return timeout * 1000;
            }
        }

        public static string UserQRCodePayUrl
        {
            get
            {
                string url = Config.Get("velvinia.userQRCodePay.url");
                if (String.IsNullOrEmpty(url))
                    url = "https://sc-api.zhihuishitang.net/gateway/openApi/order/V2/pay/userQRCodePay";
                return url;
            }
        }

        public static int UserQRCodePayTimeOut
        {
            get
            {
                int timeout = 10;
                try
                {
                    if (!String.IsNullOrEmpty(Config.Get("velvinia.userQRCodePay.timeout")))
                    {
                        timeout = int.Parse(Config.Get("velvinia.userQRCodePay.timeout"));
                    }
                }
                catch (Exception)
                {
                }
                return timeout * 1000;
            }
        }

        /// <summary>
        /// The partner credentials are returned as configured, with no default. Both feed the token
        /// request body, and the secret is also the signing key.
        /// </summary>
        public static string PartnerId
        {
            get
            {
                return Config.Get("velvinia.partnerId");
            }
        }

        public static string PartnerSecret
        {
            get
            {
                return Config.Get("velvinia.partnerSecret");
            }
        }

        /// <summary>
        /// Posts postData as application/json with the signature in a sign header. The timeout is
        /// given in milliseconds.
        /// </summary>
        public static HttpWebResponse CreatePostHttpResponse(string posturl, string postData, string sign, int timeout = 10000)
        {
            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("sign", sign);
            return HttpHelper.CreatePostHttpResponse(posturl, postData, timeout, "application/json", null, null, headerCollection, null);
        }

        /// <summary>
        /// The signature is the MD5 hash of the request serialized without indentation, followed
        /// directly by the key. The body actually sent must therefore use the same compact
        /// serialization and property order.
        /// </summary>
        public static string GenerateSign(string msgKey, JObject request)
        {
            string msg = string.Format("{0}{1}", request.ToString(Newtonsoft.Json.Formatting.None), msgKey);
            string sign = SecurityUtil.Md5Hash(msg);
            return sign;
        }
    }

    /// <summary>
    /// access_token管理员
    /// </summary>
    public class VelviniaAccessTokenManager : IDisposable
    {
        // 静态单例
        private static VelviniaAccessTokenManager _accessTokenManager = null;

        // 中控access_token
        private VelviniaAccessToken AccessToken { get; set; }

        // 过期时间
        private DateTime _expireTime = DateTime.Now;

        // 提前刷新access_token的时间,单位秒,默认为60秒
        private int? _aheadOfTimeOnRefreshAccessToken = null;

        /// <summary>
        /// Read once and then cached. A missing or non-numeric config value makes int.Parse throw,
        /// which sets 60 seconds.
        /// </summary>
        public int AheadOfTimeOnRefreshAccessToken
        {
            get
            {
                if (!this._aheadOfTimeOnRefreshAccessToken.HasValue)
                {
                    try
                    {
                        this._aheadOfTimeOnRefreshAccessToken = int.Parse(Config.Get("velvinia.accessToken.aheadOfTimeOnRefresh"));
                    }
                    catch (Exception ex)
                    {
                        this._aheadOfTimeOnRefreshAccessToken = 60;
                    }
                }
                return this._aheadOfTimeOnRefreshAccessToken.Value;
            }
        }

        // token有效期,单位秒,默认为2592000秒
        private int? _validTime = null;

        /// <summary>
        /// Defaults to 2592000 seconds, which is 30 days. The default is kept when the config value
        /// is missing or not numeric, and the value is cached after the first read.
        /// </summary>
        public int ValidTime
        {
            get
            {
                if (!this._validTime.HasValue)
                {
                    this._validTime = 2592000;
                    try
                    {
                        if (!String.IsNullOrEmpty(Config.Get("velvinia.accessToken.validTime")))
                        {
                            this._validTime = int.Parse(Config.Get("velvinia.accessToken.validTime"));
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return this._validTime.Value;
            }
        }

        // 状态
        private bool _isRunning = false;

        // 线程锁对象
        private object _lockObject = new object();

		public static VelviniaAccessTokenManager GetManager()
		{
			// A new manager replaces the instance whenever none exists or the current one is not
			// running, for example after Stop or after a Start that returned early.
			if (_accessTokenManager == null || !_accessTokenManager._isRunning)
			{
				_accessTokenManager = new VelviniaAccessTokenManager();
				lock (_accessTokenManager)
				{
					_accessTokenManager.Start();
				}
			}
			return _accessTokenManager;
		}

		private VelviniaAccessTokenManager()
		{

		}

        /// <summary>
        /// 启动
        /// </summary>
        private void Start()
        {
			if (this.AccessToken == null)
			{
				try
				{
					// The expiry is counted from the time taken before the request. If the fetch
					// yields null, the expiry keeps its construction-time value and the worker
					// refreshes on its first pass.
					DateTime now = DateTime.Now;

					// 开始获取
					this.GetAllAccessToken();

					if (AccessToken != null)
					{
						this._expireTime = now.AddSeconds(this.ValidTime);
					}
				}
				catch (Exception ex)
				{
                    Logger.GetRoot().Error("获取access token时出现错误，示例客户的access_token管理员无法启动。", ex);
					return;
				}
			}

            this._isRunning = true;
            // The worker is a background thread, so it does not keep the process alive. It runs
            // Manage until _isRunning is cleared.
            var worker = new Thread(Manage) { IsBackground = true };
            worker.Start();
            Logger.GetRoot().Info("示例客户的access_token管理员已启动。");
        }

        /// <summary>
        /// 刷新token
        /// </summary>
        public void Refresh()
        {
            try
            {
                // The lock lets only one refresh run through this method at a time. Each refresh
                // replaces AccessToken and, when a token came back, moves the expiry to ValidTime
                // seconds from now.
                lock (this._lockObject)
            {
                    DateTime now = DateTime.Now;

                // 开始获取
                this.GetAllAccessToken();

                if (this.AccessToken != null)
                {
                        this._expireTime = now.AddSeconds(this.ValidTime);
                }
            }
            }
            catch(Exception ex)
            {
                Logger.GetRoot().Error("刷新示例客户的access token时出现错误。", ex);
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public static void Stop()
        {
            if (_accessTokenManager == null)
            {
				return;
			}

			Logger.GetRoot().Info("示例客户的access_token管理员正在停止中......");
			// Only the flag is cleared. The worker exits after its current sleep, and the next
			// GetManager call builds a fresh instance.
			_accessTokenManager._isRunning = false;
		}

        /// <summary>
        /// 获取有效的access token,无效时重新获取
        /// </summary>
        public VelviniaAccessToken GetAccessToken()
        {
            // A cached token is reused only when it reports Success with ErrCode "10000".
            // Otherwise a fetch runs on the calling thread.
            if (this.AccessToken != null && this.AccessToken.Success && this.AccessToken.ErrCode == "10000")
            {
                return this.AccessToken;
            }
            return this.UpdateAccessToken();
        }

        /// <summary>
        /// 重新获取access token
        /// </summary>
        public VelviniaAccessToken UpdateAccessToken()
        {
            // This fetch runs outside _lockObject and leaves _expireTime unchanged, so the worker
            // keeps its previous refresh schedule.
            this.AccessToken = GetAccessToken(VelviniaUtil.PartnerId, VelviniaUtil.PartnerSecret);
            return this.AccessToken;
        }

		private void Manage()
		{
			while (this._isRunning)
			{
				Thread.Sleep(TimeSpan.FromMilliseconds(500));

				// With the defaults, a token obtained at time T expires at T plus 2592000 seconds
				// and is refreshed from 60 seconds before that. A null token is retried on every
				// pass, that is every 500 ms.
				if (this.AccessToken == null || DateTime.Now >= this._expireTime.AddSeconds(-this.AheadOfTimeOnRefreshAccessToken))
				{
					this.Refresh();
				}
            }
            Logger.GetRoot().Info("示例客户的access_token管理员已停止。");
        }

        /// <summary>
        /// 获取access token
        /// </summary>
        private void GetAllAccessToken()
        {
            this.AccessToken = GetAccessToken(VelviniaUtil.PartnerId, VelviniaUtil.PartnerSecret);
        }

        /// <summary>
        /// 获取access token
        /// </summary>
        private VelviniaAccessToken GetAccessToken(string appid, string appkey)
        {
			string url = VelviniaUtil.AccessTokenUrl;
			JObject req = new JObject();
			// The body carries partnerId and partnerSecret, and the secret is also passed as the
			// signing key.
			req["partnerId"] = appid;
			req["partnerSecret"] = appkey;
			string sign = VelviniaUtil.GenerateSign(appkey, req);
			VelviniaAccessToken result = null;
			// Network, HTTP and deserialization errors are logged and yield null, so callers see a
			// null token rather than an exception. The request uses a fixed 30000 ms timeout.
			try
			{
				string jsonData = req.ToString(Newtonsoft.Json.Formatting.None);
				Logger.GetRoot().Info(string.Format("准备在示例客户中获取access token：{0}", appid));
                HttpWebResponse res = VelviniaUtil.CreatePostHttpResponse(url, jsonData, sign, 30000);
				string respString = HttpHelper.GetResponseString(res);
				Logger.GetRoot().Info("已获取示例客户的access token。");
				result = respString.JsonDeserialize<VelviniaAccessToken>();
			}
			catch (Exception ex)
			{
				Logger.GetRoot().Error("获取示例客户的access token时出现错误。", ex);
			}

			return result;
        }

		public void Dispose()
		{
			// Stop acts on the static singleton.
			Stop();
		}
    }

}
