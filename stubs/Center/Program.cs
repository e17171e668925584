// Stand-in for the center's SOAP web services (ParkService, Shake, file service, notify/report, IoWebService),
// used because the maker's center can't be had here.
// Serves HTTP on 127.0.0.1 (port from appsettings.json, CENTER_PORT or --port):
//   POST /<any service path>   SOAP 1.1 request; the operation is the first element of the body
//   GET  /received[?op=Name]   every operation received so far (JSON array), optionally of one operation
//   POST /test/paid?orderNo=X  a test marks order X paid: payment operations answer "not paid" until then
//   POST /test/bill?sktno=&jlbh=&amount=&type=, POST /test/carbill?carNo=&amount1=..: shopping bills the
//                              mall system's IoWebService knows
//   POST /test/reset           forgets received calls, paid orders and bills
//   POST /face/callback        the car-park server's receiver of face-download results (JSON body, kept as
//                              operation "FaceResultCallback")
//   GET  /                     "ok" (health)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace CenterStandIn
{
    public static class Program
    {
        public static int Port = 18091;
        public static string ReceivedFile = "";
        public static JsonArray DoorBluetooth = new JsonArray();
        /// <summary>JSON written as read: Chinese text is not \u-escaped.</summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static int Main(string[] args)
        {
            LoadSettings(args);
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", Port));
            listener.Start();
            Log("listening on http://127.0.0.1:" + Port + "/, received calls go to " + ReceivedFile);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
            return 0;
        }

        /// <summary>Address the stand-in is reached at; QR-code answers are URLs under it.</summary>
        public static string BaseUrl
        {
            get { return string.Format("http://127.0.0.1:{0}", Port); }
        }

        private static void LoadSettings(string[] args)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            if (File.Exists(file))
            {
                JsonNode settings = JsonNode.Parse(File.ReadAllText(file));
                if (settings["Port"] != null) Port = (int)settings["Port"];
                if (settings["ReceivedFile"] != null) ReceivedFile = (string)settings["ReceivedFile"];
                if (settings["DoorBluetooth"] is JsonArray doors) DoorBluetooth = doors;
            }
            string env = Environment.GetEnvironmentVariable("CENTER_PORT");
            if (!string.IsNullOrEmpty(env)) Port = int.Parse(env);
            env = Environment.GetEnvironmentVariable("CENTER_RECEIVED_FILE");
            if (!string.IsNullOrEmpty(env)) ReceivedFile = env;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") Port = int.Parse(args[i + 1]);
                if (args[i] == "--received") ReceivedFile = args[i + 1];
            }
            if (string.IsNullOrEmpty(ReceivedFile)) ReceivedFile = "center-received.jsonl";
            ReceivedFile = Path.GetFullPath(ReceivedFile);
            Directory.CreateDirectory(Path.GetDirectoryName(ReceivedFile));
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            try
            {
                if (request.HttpMethod == "GET" && path == "")
                {
                    Reply(context, 200, "text/plain; charset=utf-8", "ok");
                }
                else if (request.HttpMethod == "GET" && path == "/received")
                {
                    Reply(context, 200, "application/json; charset=utf-8",
                        Received.ToJson(request.QueryString["op"]));
                }
                else if (request.HttpMethod == "POST" && path == "/test/paid")
                {
                    string orderNo = request.QueryString["orderNo"];
                    if (string.IsNullOrEmpty(orderNo))
                    {
                        Reply(context, 400, "text/plain; charset=utf-8", "orderNo is required");
                        return;
                    }
                    Payments.MarkPaid(orderNo);
                    Log("order marked paid: " + orderNo);
                    Reply(context, 200, "application/json; charset=utf-8",
                        new JsonObject { ["orderNo"] = orderNo, ["paid"] = true }.ToJsonString(Program.JsonOptions));
                }
                else if (request.HttpMethod == "POST" && path == "/test/bill")
                {
                    var q = request.QueryString;
                    Bills.Add(q["sktno"], q["jlbh"], q["amount"], q["type"]);
                    Reply(context, 200, "application/json; charset=utf-8", "{\"added\":true}");
                }
                else if (request.HttpMethod == "POST" && path == "/test/carbill")
                {
                    var q = request.QueryString;
                    Bills.AddForCar(q["carNo"], new[] { q["amount1"], q["amount2"], q["amount3"], q["amount4"], q["amount5"] });
                    Reply(context, 200, "application/json; charset=utf-8", "{\"added\":true}");
                }
                else if (request.HttpMethod == "POST" && path == "/test/reset")
                {
                    Received.Clear();
                    Payments.Clear();
                    Reply(context, 200, "application/json; charset=utf-8", "{\"reset\":true}");
                }
                else if (request.HttpMethod == "POST" && path == "/face/callback")
                {
                    string json;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        json = reader.ReadToEnd();
                    }
                    Received.Add(path, "FaceResultCallback", JsonNode.Parse(json) as JsonObject ?? new JsonObject());
                    Reply(context, 200, "application/json; charset=utf-8", "{\"result\":true}");
                }
                else if (request.HttpMethod == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    SoapCall call = Soap.Parse(body);
                    Received.Add(path, call);
                    string reply;
                    int status = 200;
                    try
                    {
                        reply = Soap.Response(call.Operation, Operations.Answer(call));
                    }
                    catch (Exception ex)
                    {
                        Log(call.Operation + ": " + ex.Message);
                        reply = Soap.Fault(ex.Message);
                        status = 500;
                    }
                    Reply(context, status, "text/xml; charset=utf-8", reply);
                }
                else
                {
                    Reply(context, 404, "text/plain; charset=utf-8", "not found");
                }
            }
            catch (Exception ex)
            {
                Log(request.HttpMethod + " " + path + ": " + ex);
                try
                {
                    Reply(context, 500, "text/xml; charset=utf-8", Soap.Fault(ex.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public static void Log(string message)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} center: {1}", DateTime.Now, message);
        }
    }
}
