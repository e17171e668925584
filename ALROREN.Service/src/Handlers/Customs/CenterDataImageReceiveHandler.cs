/*
 * Receives images sent by a branch, writes each base64 image into the configured receive directory
 * under a GUID file name, and then updates one database row with the saved file paths. The table
 * name and key column names come from req.data.meta, the key values from req.data.data, and the
 * branch number from the request packet. Each image's mapfield and each key become members of one
 * dynamic object, which BuildUpdateSql turns into an update statement. Files are written before
 * the update runs, so a failed update leaves them on disk.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using System.IO;
using TordeNia.Common.Data;
using ALROREN.Center.Configurations;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Configuration;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ALROREN.Service.Handlers.Customs
{
    public class CenterDataImageReceiveHandler : SqlHandlerBase
    {
        /// <summary>
        /// Anchored at both ends and allows only word characters and dots, so "dbo.Orders" passes
        /// but names with spaces, quotes or commas fail.
        /// </summary>
        private static readonly Regex IdentifierPattern = new Regex(@"^[\w\.]+$");

        /// <summary>
        /// Read once in the constructor; Handle takes ImgPath and BranchField from it.
        /// </summary>
        private CenterSection _section;

        public CenterDataImageReceiveHandler(ServiceItemElement config)
            : base(config)
        {
            // 中心要在某指定目录下生成附图的文件
            // 如何知道这个是那个中心的数据（肯定通过分点号，不考虑其它情况）

            _section = ConfigurationManager.GetSection("c") as CenterSection;
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            // Fails before any parsing when no receive directory is configured.
            if (string.IsNullOrWhiteSpace(_section.Center.ImgPath))
                throw new Exception("未指定图片接收路径");
            var branch = (req as ReqJsonPacket).BranchNo;
            var reqdata = req.Data as JObject;
            if (reqdata == null)
                throw new Exception("req.data is not a json object");
            // All four meta entries must be non-empty, or the request is rejected before any file
            // is written.
            if (!reqdata["meta"].HasValues || string.IsNullOrEmpty((string)reqdata["meta"]["type"])
                || string.IsNullOrEmpty((string)reqdata["meta"]["tb"]) || string.IsNullOrEmpty((string)reqdata["meta"]["keys"]) || string.IsNullOrEmpty((string)reqdata["meta"]["method"]))
                throw new Exception("req.data.meta is illegal");
            var tbName = reqdata["meta"]["tb"].ToString();
            var keyFields = reqdata["meta"]["keys"].ToString();
            var sysType = reqdata["meta"]["type"].ToString();
            var method = reqdata["meta"]["method"].ToString();
            if (!reqdata["data"].HasValues)
                throw new Exception(string.Format("分点{0}:req.data.data is null", branch));
            if (!reqdata["imgs"].HasValues)
                throw new Exception(string.Format("分点{0}:req.data.imgs is null", branch));
            // A value such as "id,,no" yields an empty segment, which the identifier loop below
            // lets through unchecked.
            var keys = keyFields.Split(',');
            if (keys == null || keys.Length < 1)
                throw new Exception(string.Format("分点{0}:req.meta.keys cannot be null", branch));
            if (!IsSafeIdentifier(tbName))
                throw new Exception(string.Format("分点{0}:req.meta.tb is illegal", branch));
            foreach (var key in keys)
            {
                if (key.Length > 0 && !IsSafeIdentifier(key))
                    throw new Exception(string.Format("分点{0}:req.meta.keys is illegal", branch));
            }
            var imgs = reqdata["imgs"] as JArray;
            var nbrmsg = reqdata["data"] as JObject;
            var sb = new StringBuilder();
            var recdir = _section.Center.ImgPath;
            // Holds BranchNo plus one member per image field and per key; the dictionary view lets
            // names taken from the request become members.
            dynamic pm = new ExpandoObject();
            pm.BranchNo = branch;
            var dict = pm as IDictionary<string, object>;
            foreach (JObject item in imgs)
            {
                var ext = item["ext"].ToString();
                var newfld = item["mapfield"].ToString();
                if (!IsSafeIdentifier(newfld))
                    throw new Exception(string.Format("分点{0}:req.data.imgs.mapfield is illegal", branch));
                if (string.IsNullOrEmpty(item["imgdata"].ToString()))
                {
                    // An empty imgdata writes no file and stores this literal marker in place of a
                    // path.
                    dict[newfld] = "No Picture";
                    continue;
                }
                var id = Guid.NewGuid().ToString();
                var filename = id + ext;
                // The GUID part holds only hex digits and dashes, so this check in effect tests
                // ext.
                if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    throw new Exception(string.Format("分点{0}:req.data.imgs.ext is illegal", branch));
                var imgpath = Path.Combine(recdir, filename);
                // With recdir "imgs", fullDir ends in a separator, so a path resolving into a
                // sibling folder such as "imgs2" fails the prefix test below.
                var fullDir = Path.GetFullPath(recdir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(imgpath).StartsWith(fullDir, StringComparison.OrdinalIgnoreCase))
                    throw new Exception(string.Format("分点{0}:req.data.imgs.ext is illegal", branch));
                var imgdata = Convert.FromBase64String(item["imgdata"].ToString());
                File.WriteAllBytes(imgpath, imgdata);
                dict[newfld] = imgpath;
            }
            foreach (var nbrfld in keys)
            {
                // Key values are copied as strings and overwrite any image entry that has the same
                // name.
                dict[nbrfld] = nbrmsg[nbrfld].ToString();
            }
            using (var ctx = new DbContext(Conn))
            {
                // Union drops the configured branch field if it is already among the keys.
                var sql = ctx.BuildUpdateSql(pm, keys.Union(Enumerable.Repeat(_section.Center.BranchField, 1)), table: tbName);
                ctx.Excute(sql);
            }
            return new ResJsonPacket()
            {
                Code = 200,
                Status = true
            };
        }

        /// <summary>
        /// The list-based path is not supported; all work happens in Handle.
        /// </summary>
        protected override JsonPacket HandleCore(IEnumerable<dynamic> list, JToken queryFormat = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Null or empty names return false before the regex runs.
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && IdentifierPattern.IsMatch(name);
        }
    }
}
