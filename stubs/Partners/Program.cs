// Stand-in for the third-party platforms that the partner adapters call over HTTP, used because those
// platforms can't be had here. Serves HTTP on 127.0.0.1 (port from appsettings.json, PARTNERS_PORT or --port):
//   POST /<platform path>      a platform call; the platform's file (TelneVia.cs, ZalreLin.cs, Eltaro.cs, Sms.cs ...)
//                              builds a well-formed reply from the request (of a GET, from its query string)
//   GET  /received[?path=/x]   every call received so far (JSON array of {path, body}), optionally of one path
//   POST /test/paid?orderNo=X  a test marks order X paid: payment queries answer "not paid" until then
//   POST /test/reset           forgets received calls and paid orders
//   GET  /                     "ok" (health)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PartnersStandIn
{
    public static class Program
    {
        public static int Port = 18092;
        private static readonly List<JsonObject> Received = new List<JsonObject>();
        /// <summary>Orders a test has marked paid.</summary>
        public static readonly ConcurrentDictionary<string, bool> Paid = new ConcurrentDictionary<string, bool>();
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>Platform handlers by path (case-insensitive); each gets the request body and answers JSON text.</summary>
        private static readonly Dictionary<string, Func<string, string>> Routes =
            new Dictionary<string, Func<string, string>>(StringComparer.OrdinalIgnoreCase);

        public static int Main(string[] args)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            if (File.Exists(file))
            {
                JsonNode settings = JsonNode.Parse(File.ReadAllText(file));
                if (settings["Port"] != null) Port = (int)settings["Port"];
            }
            string env = Environment.GetEnvironmentVariable("PARTNERS_PORT");
            if (!string.IsNullOrEmpty(env)) Port = int.Parse(env);
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") Port = int.Parse(args[i + 1]);
            }
            TelneVia.Register(Routes);
            ZalreLin.Register(Routes);
            Eltaro.Register(Routes);
            LvDeng.Register(Routes);
            Xinghe.Register(Routes);
            Ralleren.Register(Routes);
            Sms.Register(Routes);
            Velvinia.Register(Routes);
            Yg.Register(Routes);
            Midevel.Register(Routes);
            Welvavel.Register(Routes);
            Aibee.Register(Routes);
            BaiduMap.Register(Routes);
            Fenvelor.Register(Routes);
            SanDing.Register(Routes);
            JalneRel.Register(Routes);
            Alrator.Register(Routes);
            CustomerPlatforms.Register(Routes);
            Dralevio.Register(Routes);
            Alipay.Register(Routes);

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            listener.Start();
            Console.WriteLine("partners: listening on http://127.0.0.1:{0}/", Port);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
            return 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            int status = 200;
            string reply;
            try
            {
                if (path == "/")
                {
                    reply = "ok";
                }
                else if (path == "/received")
                {
                    string only = context.Request.QueryString["path"];
                    lock (Received)
                    {
                        var list = new JsonArray(Received.Where(r => only == null || string.Equals((string)r["path"], only, StringComparison.OrdinalIgnoreCase))
                            .Select(r => (JsonNode)r.DeepClone()).ToArray());
                        reply = list.ToJsonString(JsonOptions);
                    }
                }
                else if (path == "/test/paid")
                {
                    Paid[context.Request.QueryString["orderNo"] ?? ""] = true;
                    reply = "{\"ok\":true}";
                }
                else if (path == "/test/reset")
                {
                    lock (Received) Received.Clear();
                    Paid.Clear();
                    reply = "{\"ok\":true}";
                }
                else
                {
                    lock (Received)
                    {
                        Received.Add(new JsonObject { ["path"] = path, ["query"] = context.Request.Url.Query, ["body"] = body });
                    }
                    Func<string, string> route;
                    if (Routes.TryGetValue(path, out route))
                    {
                        reply = route(body.Length > 0 ? body : context.Request.Url.Query.TrimStart('?'));
                    }
                    else
                    {
                        status = 404;
                        reply = "{\"error\":\"no such platform path\"}";
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reply = JsonSerializer.Serialize(new { error = ex.Message }, JsonOptions);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>A request body as a JSON object (an empty object when it is not JSON).</summary>
        public static JsonObject Json(string body)
        {
            try
            {
                return JsonNode.Parse(body) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        public static string Text(JsonObject o, string name)
        {
            return o[name] == null ? "" : o[name].ToString();
        }
    }
}
