/*
 * Builds a client for a central service type from its configured address. The appSettings key is
 * the type's simple name plus "Url". The type needs a constructor that takes the binding and the
 * address made by ServiceBinding.
 */
using System;
using System.Configuration;
using ALROREN.Center.WSProxy;

namespace ALROREN.Center
{
    /// <summary>
    /// 服务中心各服务客户端的工厂: 服务 T 的地址是 appSettings 中的 "{T的类名}Url"
    /// (如 NotifyDataServiceUrl、ReportDataServiceUrl)
    /// </summary>
    public static class CenterFactory
    {
        public static T GetService<T>() where T : class
        {
            // Example: a T named ReportDataService reads the key ReportDataServiceUrl.
            string key = typeof(T).Name + "Url";
            string address = ConfigurationManager.AppSettings[key];
            return (T)Activator.CreateInstance(typeof(T),
                ServiceBinding.Create(address),
                ServiceBinding.CreateAddress(address, key));
        }
    }
}
