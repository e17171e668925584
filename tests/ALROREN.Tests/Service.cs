using System;
using System.IO;
using ALROREN.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Tests
{
    /// <summary>
    /// Sends a request packet through the service's own dispatch, as the HTTP start does.
    /// </summary>
    public static class Service
    {
        static Service()
        {
            // The service runs with its output folder as current directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        public static JObject Post(string name, object data, object queryFormat = null)
        {
            var body = JsonConvert.SerializeObject(new { data, queryFormat });
            return Program.Dispatch(name, body);
        }
    }
}
