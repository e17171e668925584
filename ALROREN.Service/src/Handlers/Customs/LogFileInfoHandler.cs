/*
 * Lists the files in the log folder under the process's current working directory. It returns the
 * folder path plus each file's size in bytes, name and local creation time.
 */
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm.Packets;
using System.IO;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs {
    public class LogFileInfoHandler : HandlerBase {
        public LogFileInfoHandler(Configurations.ServiceItemElement config) : base(config) { }
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req) {
            string dir = Directory.GetCurrentDirectory();
            dir = Path.Combine(dir, "log");
           
            ResJsonPacket response = new ResJsonPacket();
            response.Data = new JObject();
            response.Data["path"] = dir;
            JArray fileInfos = new JArray();
            // Only top-level files are listed. If the folder is absent, GetFiles throws and the
            // exception reaches the caller.
            string[] files = Directory.GetFiles(dir);
            foreach (string f in files) {
                JObject o = new JObject();
                FileInfo info = new FileInfo(f);
                o["size"] = info.Length;
                o["filename"] = info.Name;
                o["createtime"] = info.CreationTime.ToString("yyyy-MM-dd HH:mm:ss");
                fileInfos.Add(o);
            }
            response.Data["files"] = fileInfos;
            response.Code = 200;
            response.Status = true;
            return response;
        }
    }
}
