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
