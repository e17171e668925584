using System.Configuration;
using ALROREN.Center.Comm;
using ALROREN.Center.WSProxy.FileWebServices;
using ALROREN.Center.WSProxy.ShakeWebService;

namespace ALROREN.Center.WSProxy
{
    /// <summary>
    /// 中心 Web 服务客户端的工厂; 地址取自 appSettings:
    /// CatWebServiceUrl (+ CatAppKey、CatAppScrect)、ShakeWebServiceUrl、FileServerAddress
    /// </summary>
    public static class WSProxyFactory
    {
        /// <summary>
        /// 文件服务在文件服务器上的路径 (只给出文件服务器的主机名时使用)
        /// </summary>
        public const string FileWebServicePath = "FileWebServices.svc";

        /// <summary>
        /// 车安通云平台的停车场服务 (按 appSettings 的 CatWebServiceUrl、CatAppKey、CatAppScrect)
        /// </summary>
        public static CAToneParkWebService GetCAToneParkWebService()
        {
            var settings = ConfigurationManager.AppSettings;
            return GetCAToneParkWebService(settings["CatWebServiceUrl"], settings["CatAppKey"], settings["CatAppScrect"]);
        }

        /// <summary>
        /// 车安通云平台的停车场服务
        /// </summary>
        public static CAToneParkWebService GetCAToneParkWebService(string url, string appKey, string appSecret)
        {
            return new CAToneParkWebService(ServiceBinding.Create(url),
                ServiceBinding.CreateAddress(url, "CatWebServiceUrl"), appKey, appSecret);
        }

        /// <summary>
        /// 一卡通中心的摇一摇服务 (按 appSettings 的 ShakeWebServiceUrl)
        /// </summary>
        public static ShakeSoapClient GetShakeWebService()
        {
            string url = ConfigurationManager.AppSettings["ShakeWebServiceUrl"];
            return new ShakeSoapClient(ServiceBinding.Create(url), ServiceBinding.CreateAddress(url, "ShakeWebServiceUrl"));
        }

        /// <summary>
        /// 文件服务 (按 appSettings 的 FileServerAddress)
        /// </summary>
        public static IFileWebServices GetFileWebService()
        {
            return GetFileWebService(ConfigurationManager.AppSettings["FileServerAddress"], true);
        }

        /// <summary>
        /// 指定文件服务器上的文件服务
        /// </summary>
        /// <param name="fileServer">isAddress 为 true 时是服务地址，否则是文件服务器的主机名 (可带端口);
        /// 为空时用默认的文件服务</param>
        /// <param name="isAddress">fileServer 是否为完整的服务地址</param>
        public static IFileWebServices GetFileWebService(string fileServer, bool isAddress)
        {
            string url = fileServer;
            if (!isAddress)
            {
                if (string.IsNullOrWhiteSpace(fileServer))
                {
                    return GetFileWebService();
                }
                url = string.Format("http://{0}/{1}", fileServer.Trim().TrimEnd('/'), FileWebServicePath);
            }
            return new FileWebServicesClient(ServiceBinding.Create(url), ServiceBinding.CreateAddress(url, "FileServerAddress"));
        }

        /// <summary>
        /// 商场 (Zalvetro) 系统的 IoWebService
        /// </summary>
        /// <param name="url">服务地址 (ReadDbSet.ParkWebService)</param>
        public static IoWebServiceSoapClient GetZalvetroIoWebService(string url)
        {
            return new IoWebServiceSoapClient(ServiceBinding.Create(url), ServiceBinding.CreateAddress(url, "ParkWebService"));
        }
    }
}
