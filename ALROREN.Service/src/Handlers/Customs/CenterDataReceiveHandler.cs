/*
 * Receives rows pushed by a branch, stamps each row with the request's branch number, builds SQL
 * text for one table and runs the whole batch as a single query. The meta block names the table,
 * the key columns, a type and the method. With method "I", each row gets an insert-if-absent
 * statement. With "IU" or "UI", each row gets an update followed by an insert-if-absent. Any other
 * method adds only a separator. A malformed request throws rather than returning an error packet.
 */
using tordenia.os.Util;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using ALROREN.Center.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 中心远程sql
    /// </summary>
    public class CenterDataReceiveHandler : SqlHandlerBase
    {
        #region ======= 变量 =======
        /// <summary>
        /// This field is read once, in the constructor, from configuration section "c". Handle
        /// depends on its Center.BranchField for both the key list and the value stamped on each
        /// row.
        /// </summary>
        private CenterSection _section;
        #endregion

        #region ====== 构造函数 ======
        public CenterDataReceiveHandler(ServiceItemElement config)
            : base(config)
        {
            _section = ConfigurationManager.GetSection("c") as CenterSection;
        }
        #endregion


        #region ====== 方法 ======

        public override JsonPacket Handle(JsonPacket req)
        {
            JObject json = req.Data as JObject;
            if (json == null) throw new Exception("req.data is not a json object");
            // All four meta entries must be non-empty strings, otherwise an exception is thrown.
            // The "type" entry is read below but not used when building SQL.
            if (!json["meta"].HasValues ||
                string.IsNullOrEmpty((string)json["meta"]["type"]) ||
                string.IsNullOrEmpty((string)json["meta"]["tb"]) ||
                string.IsNullOrEmpty((string)json["meta"]["keys"]) ||
                string.IsNullOrEmpty((string)json["meta"]["method"])) throw new Exception("req.data.meta is illegal");
            if (!json["data"].HasValues) throw new Exception("req.data.data is null");

            // The cast assumes the incoming packet is a ReqJsonPacket, because that type carries
            // the branch number.
            string branchNo = (req as ReqJsonPacket).BranchNo;
            string tbName = json["meta"]["tb"].ToString();
            string keys = json["meta"]["keys"].ToString();
            string typeName = json["meta"]["type"].ToString();
            string method = json["meta"]["method"].ToString();
            string[] keyArray = keys.Split(',');
            if (keyArray == null || keyArray.Length < 1) throw new Exception("req.meta.keys cannot be null");

            // The "as" cast yields null when data is not an array, even though the HasValues check
            // above passed.
            JArray jArray = json["data"] as JArray;

            var sb = new TSqlBuilder();

            var ret = new StringBuilder();

            // The branch column joins the key list. For example, keys "id,code" with BranchField
            // "branch" become "id,code,branch", so rows with equal keys from different branches
            // match separately.
            keys = string.Join(",", keys, _section.Center.BranchField);

            using (var dbContext = new DbContext(Conn))
            {
                foreach (JObject jObject in jArray)
                {
                    // The branch value is set on the JSON before conversion, so it is both written
                    // as a column and used in the key match.
                    jObject[_section.Center.BranchField] = branchNo;
                    var obj = JsonUtility.ConvertTo(jObject);
                    if (method == "I")
                    {
                        ret.Append(sb.BuildInsertWhenNotExist(obj, keys, tbName));
                    }
                    else if (method == "IU" || method == "UI")
                    {
                        // With "IU" or "UI", the update comes first. The insert that follows then
                        // adds the row only when no row with those keys exists.
                        ret.Append(dbContext.BuildUpdateSql(obj, keys.Split(','), tbName)).Append(";");
                        ret.Append(sb.BuildInsertWhenNotExist(obj, keys, tbName));
                    }
                    // A separator is added after every row, whatever the method.
                    ret.Append(";");
                }

                // All statements built for the request run in one Query call, inside the DbContext
                // opened on this handler's connection.
                dbContext.Query(ret.ToString());
            }

            return new ResJsonPacket() { Code = 200, Status = true };
        }

        protected override JsonPacket HandleCore(IEnumerable<object> list, Newtonsoft.Json.Linq.JToken queryFormat = null)
        {
            // Only Handle is supported; this list-based entry point always throws.
            throw new NotSupportedException();
        }

        #endregion
    }


}
