// Stand-in for the Dralevio booking system's reserved-car entry notice (ALROREN.Service Handlers/Customs/Dralevio, settings
// dralevio.ip / .username / .password / .methodname): the handler calls https://{dralevio.ip}/BM/{method}, so this file
// also serves HTTPS on 127.0.0.1 (port TlsPort of appsettings.json or PARTNERS_TLS_PORT; certificate and key from the
// PEM files PARTNERS_TLS_CERT / PARTNERS_TLS_KEY that scripts/stubs.sh makes) and hands each request on to the
// plain listener, so it is answered and kept like any other call. The account it knows is alroren / alroren-pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PartnersStandIn
{
    public static class Dralevio
    {
        private const string UserName = "alroren";
        private const string Password = "alroren-pass";
        private static readonly HttpClient Plain = new HttpClient();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/BM/reservationCarIn"] = body => CarIn(body, "reservationCarIn");
            StartTls();
        }

        /// <summary>The token is MD5(username + password + method + yyyyMMdd), lower-case hex.</summary>
        private static string CarIn(string body, string method)
        {
            var req = Program.Json(body);
            string expected = Md5(UserName + Password + method + DateTime.Now.ToString("yyyyMMdd"));
            if (Program.Text(req, "username") != UserName || !string.Equals(Program.Text(req, "token"), expected, StringComparison.OrdinalIgnoreCase))
                return Reply("FAIL", "用户名或token无效");
            if (Program.Text(req, "carNo") == "")
                return Reply("FAIL", "车牌号为空");
            DateTime inTime;
            if (!DateTime.TryParse(Program.Text(req, "inTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out inTime))
                return Reply("FAIL", "进场时间无效");
            return Reply("SUCCESS", "预约车辆" + Program.Text(req, "carNo") + "已进场");
        }

        private static string Reply(string code, string msg)
        {
            return new JsonObject { ["rescode"] = code, ["resmsg"] = msg }.ToJsonString(Program.JsonOptions);
        }

        private static string Md5(string text)
        {
            var sb = new StringBuilder();
            foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(text)))
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        private static void StartTls()
        {
            string certFile = Environment.GetEnvironmentVariable("PARTNERS_TLS_CERT");
            string keyFile = Environment.GetEnvironmentVariable("PARTNERS_TLS_KEY");
            if (string.IsNullOrEmpty(certFile) || !File.Exists(certFile) || string.IsNullOrEmpty(keyFile) || !File.Exists(keyFile))
            {
                Console.WriteLine("partners: no PARTNERS_TLS_CERT/PARTNERS_TLS_KEY, HTTPS not served");
                return;
            }
            int port = 18492;
            string settings = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            if (File.Exists(settings) && JsonNode.Parse(File.ReadAllText(settings))["TlsPort"] != null)
                port = (int)JsonNode.Parse(File.ReadAllText(settings))["TlsPort"];
            string env = Environment.GetEnvironmentVariable("PARTNERS_TLS_PORT");
            if (!string.IsNullOrEmpty(env)) port = int.Parse(env);

            var cert = X509Certificate2.CreateFromPemFile(certFile, keyFile);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("partners: HTTPS on https://127.0.0.1:{0}/", port);
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, cert));
                }
            });
        }

        /// <summary>One request per connection: read it from TLS, pass it to the plain listener, write its answer back.</summary>
        private static async Task Serve(TcpClient client, X509Certificate2 cert)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    await ssl.AuthenticateAsServerAsync(cert);
                    string head = ReadHead(ssl);
                    string[] lines = head.Split("\r\n");
                    string[] requestLine = lines[0].Split(' ');
                    int length = 0;
                    bool expectContinue = false;
                    foreach (string line in lines)
                    {
                        int colon = line.IndexOf(':');
                        if (colon <= 0) continue;
                        string name = line.Substring(0, colon).Trim();
                        string value = line.Substring(colon + 1).Trim();
                        if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) length = int.Parse(value);
                        if (name.Equals("Expect", StringComparison.OrdinalIgnoreCase) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase)) expectContinue = true;
                    }
                    if (expectContinue)
                        await ssl.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    byte[] body = new byte[length];
                    int read = 0;
                    while (read < length)
                    {
                        int n = await ssl.ReadAsync(body, read, length - read);
                        if (n == 0) break;
                        read += n;
                    }
                    var forward = new HttpRequestMessage(new HttpMethod(requestLine[0]), string.Format("http://127.0.0.1:{0}{1}", Program.Port, requestLine[1]))
                    {
                        Content = new ByteArrayContent(body, 0, read)
                    };
                    HttpResponseMessage answer = await Plain.SendAsync(forward);
                    byte[] reply = await answer.Content.ReadAsByteArrayAsync();
                    string status = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                        (int)answer.StatusCode, answer.ReasonPhrase, reply.Length);
                    await ssl.WriteAsync(Encoding.ASCII.GetBytes(status));
                    await ssl.WriteAsync(reply);
                    await ssl.FlushAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("partners: HTTPS request failed: {0}", ex.Message);
                }
            }
        }

        private static string ReadHead(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0) break;
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
                    break;
            }
            return Encoding.ASCII.GetString(head.ToArray());
        }
    }
}
