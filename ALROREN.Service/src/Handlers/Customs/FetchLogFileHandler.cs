/*
 * Returns a file from the "log" folder under the process working directory to the caller as Base64
 * text, either raw or gzip-compressed. The request's "file" value is resolved against that folder
 * and must stay inside it and exist. The response carries the resolved path, the chosen type and
 * the encoded content, with code 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALROREN.Service;
using ALROREN.Service.Configurations;
using ALROREN.Service.Handlers;
using log4net;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;
using System.IO;
using ALROREN.Center.Comm.Packets;
using System.IO.Compression;
using ALROREN.Center.Comm;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取日志
    /// </summary>
    public class FetchLogFileHandler : HandlerBase
    {
        public FetchLogFileHandler(ServiceItemElement config)
            : base(config)
        {
            
        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            // Both keys must be present, because a missing key gives a null token and ToString
            // then throws.
            var file = req.Data["file"].ToString();
            var type = req.Data["type"].ToString();

            string curDir = Directory.GetCurrentDirectory();
            string logDir = Path.GetFullPath(Path.Combine(curDir, "log"));
            // GetFullPath collapses ".." segments, so "..\app.config" resolves outside logDir and
            // fails the prefix check below.
            curDir = Path.GetFullPath(Path.Combine(logDir, file));
            // The trailing separator limits matches to paths inside the folder, so "log2\a.txt"
            // does not start with "log\" and the folder path itself is rejected.
            string logPrefix = logDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!curDir.StartsWith(logPrefix, StringComparison.OrdinalIgnoreCase))
                throw new Exception("文件不存在");
            ResJsonPacket res = new ResJsonPacket();
            res.Data = new JObject();
            res.Data["path"] = curDir;
            string content = string.Empty;
            if (!File.Exists(curDir))
                throw new Exception("文件不存在");
            // The comparison ignores case, so "ZIP" and "Zip" select compression; any other value,
            // including empty, falls through to plain text.
            if (string.Compare(type, "zip", true) == 0)
            {
                res.Data["type"] = "zip";
                using (Stream sm = new FileStream(curDir, FileMode.Open))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (GZipStream gs = new GZipStream(ms, CompressionMode.Compress))
                        {
                            sm.CopyTo(gs);
                            // Closing the gzip stream writes its final block into ms, so ToArray
                            // must come after it; ToArray still works once the MemoryStream is
                            // closed.
                            gs.Close();
                            content = Convert.ToBase64String(ms.ToArray());
                        }
                    }
                }
            }
            else
            {
                res.Data["type"] = "txt";
                var bytes = File.ReadAllBytes(curDir);
                content = Convert.ToBase64String(bytes);
            }
            res.Data["content"] = content;
            res.Code = 200;
            res.Status = true;

            return res;
        }
    }
}
