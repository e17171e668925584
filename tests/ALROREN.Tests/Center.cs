using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace ALROREN.Tests
{
    /// <summary>
    /// The center stand-in (stubs/Center) at the address of the service's CatWebServiceUrl.
    /// </summary>
    public static class Center
    {
        static readonly HttpClient Http = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["CatWebServiceUrl"]).GetLeftPart(UriPartial.Authority))
        };

        /// <summary>The stand-in's base address (http://127.0.0.1:port).</summary>
        public static string Address
        {
            get { return Http.BaseAddress.GetLeftPart(UriPartial.Authority); }
        }

        /// <summary>A shopping bill the mall system's IoWebService knows.</summary>
        public static void AddBill(string sktno, string jlbh, string amount, string type)
        {
            Http.PostAsync(string.Format("/test/bill?sktno={0}&jlbh={1}&amount={2}&type={3}", sktno, jlbh, amount, type), null).Result.EnsureSuccessStatusCode();
        }

        public static void Reset()
        {
            Http.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
        }

        public static void MarkPaid(string orderNo)
        {
            Http.PostAsync("/test/paid?orderNo=" + Uri.EscapeDataString(orderNo), null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>The arguments of the one call of operation op that the stand-in received.</summary>
        public static JObject Received(string op)
        {
            var calls = JArray.Parse(Http.GetStringAsync("/received?op=" + op).Result);
            return (JObject)calls.Single()["args"];
        }

        /// <summary>The arguments of every call of operation op that the stand-in received.</summary>
        public static System.Collections.Generic.List<JObject> ReceivedAll(string op)
        {
            var calls = JArray.Parse(Http.GetStringAsync("/received?op=" + op).Result);
            return calls.Select(c => (JObject)c["args"]).ToList();
        }
    }
}
