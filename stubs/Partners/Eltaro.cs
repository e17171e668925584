// Stand-in for the Eltaro parking platform (section c, branch eltaroUse / eltaroTest): car entries and
// automatic orders, sent as the 3DES (ECB) cipher of the JSON in base64 text.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class Eltaro
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/EltaRo/client/enterParking"] = body => Reply(body, "入场成功");
            routes["/EltaRo/client/geneParkAutoOrder"] = body => Reply(body, "订单已生成");
        }

        /// <summary>The body must be base64 text; the platform answers code 0 with a receipt number.</summary>
        private static string Reply(string body, string message)
        {
            try
            {
                Convert.FromBase64String(body.Trim());
            }
            catch (FormatException)
            {
                return new JsonObject { ["code"] = 1, ["msg"] = "报文格式错误" }.ToJsonString(Program.JsonOptions);
            }
            return new JsonObject { ["code"] = 0, ["msg"] = message, ["receiptNo"] = "EL" + DateTime.Now.ToString("yyyyMMddHHmmssfff") }
                .ToJsonString(Program.JsonOptions);
        }
    }
}
