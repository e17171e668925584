// Shared by the stand-ins of the customer platforms that answer {"code":0,"message":"成功"} (code 1 and the reason
// when a required field of the request is missing or empty): Aibee, Fenvelor, SanDing, JalneRel, Alrator, Yg ...
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class CodeReply
    {
        /// <summary>A route that checks the required fields (names in any case; a path like "data.plate" looks into an
        /// object) and answers code 0.</summary>
        public static Func<string, string> Requiring(params string[] required)
        {
            return body =>
            {
                var req = Program.Json(body);
                foreach (string name in required)
                {
                    JsonNode node = req;
                    foreach (string part in name.Split('.'))
                        node = node is JsonObject o ? o.FirstOrDefault(p => string.Equals(p.Key, part, StringComparison.OrdinalIgnoreCase)).Value : null;
                    if (node == null || node.ToString() == "")
                        return Reply(1, name + "为空", null);
                }
                return Reply(0, "成功", null);
            };
        }

        public static string Reply(int code, string message, JsonNode data)
        {
            return new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data }.ToJsonString(Program.JsonOptions);
        }
    }
}
