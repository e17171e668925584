/*
 * Runs an HTTP listener on the configured prefix and hands each request to the thread pool. POST
 * requests are answered by dispatching the decoded path name and body to the handler configured
 * for that name. Replies are JSON packets, and Dispatch turns handler errors into an error packet
 * with a code.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Service.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service
{
    /// <summary>
    /// 服务主程序: serves "POST /{name}" with a JSON request packet over HTTP
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = ConfigurationManager.AppSettings["HttpPrefix"];
            // 绿灯停车的远程开闸连接 (hld.remoteOpenGate=1 时连接，否则 Start 不做任何事)
            var lvDeng = new Handlers.Customs.LvDengConnecter();
            lvDeng.Start();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                Logger.GetRoot().Info(string.Format("服务已启动:{0}", prefix));
                Console.WriteLine("ALROREN.Service listening on {0}", prefix);
                while (listener.IsListening)
                {
                    // GetContext blocks until a request arrives; serving it with Task.Run lets the
                    // loop accept the next request at once.
                    var context = listener.GetContext();
                    Task.Run(() => Serve(context));
                }
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            JObject reply;
            // Non-POST requests get a 405 packet without their body being read; the HTTP status
            // itself stays at its default.
            if (context.Request.HttpMethod != "POST")
            {
                reply = new ResJsonPacket(false, 405, "只支持POST请求").ToJObject();
            }
            else
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                // The name is the path with its slashes trimmed and then URL-decoded, so
                // "/abc%20x/" becomes "abc x".
                var name = WebUtility.UrlDecode(context.Request.Url.AbsolutePath.Trim('/'));
                reply = Dispatch(name, body);
            }
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// 按接口名处理一个请求报文，返回响应报文; an exception becomes an error packet
        /// </summary>
        public static JObject Dispatch(string name, string body)
        {
            try
            {
                var element = ServiceUtil.GetElementByUrl(name);
                // Welvavel elements get a WelvavelReqJsonPacket and all others a ReqJsonPacket. An
                // empty body deserializes to null, which is replaced by an empty ReqJsonPacket
                // before the defaults are applied.
                JsonPacket req = element.Type == "Welvavel" || (element.Class ?? "").Contains(".Welvavel.")
                    ? JsonConvert.DeserializeObject<WelvavelReqJsonPacket>(body ?? "")
                    : JsonConvert.DeserializeObject<ReqJsonPacket>(body ?? "");
                req = req ?? new ReqJsonPacket();
                ServiceUtil.SetDefaultReqeustParams(req, element);
                var handler = HandlerUtil.CreateHandler(element);
                if (handler == null)
                    throw new Exception(string.Format("接口类型不受支持:{0}", element.Type));
                Logger.GetRoot().Info(string.Format("{0}:{1}", name, body));
                return handler.Handle(req).ToJObject();
            }
            catch (Exception ex)
            {
                // A TargetInvocationException is replaced by its inner exception, so the reported
                // message and code come from the real failure.
                var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Logger.GetRoot().Error(string.Format("{0}处理失败", name), error);
                // A CenterException supplies its own code; any other exception gets 500.
                var code = error is CenterException ? ((CenterException)error).Code : 500;
                return new ResJsonPacket(false, code, error.Message).ToJObject();
            }
        }
    }
}
