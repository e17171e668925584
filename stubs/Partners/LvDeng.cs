// Stand-in for the LvDeng (绿灯停车) parking platform's check-order call (setting hld.park.address): may a plate enter
// (type 0) or leave (type 1)? The request is JSON {plate_number, type, app_id, key} with key = MD5(secret + plate_number
// + type + app_id) in upper-case hex; the secret is the one the service's App.config has (hld.app_secret).
// A car may always enter; it may leave once a test has marked its plate paid (POST /test/paid?orderNo=<plate>).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class LvDeng
    {
        public const string AppSecret = "alroren-hld-secret";

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/hld/checkOrder"] = CheckOrder;
        }

        private static string CheckOrder(string body)
        {
            var req = Program.Json(body);
            string plate = Program.Text(req, "plate_number");
            string type = Program.Text(req, "type");
            string appId = Program.Text(req, "app_id");
            string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(AppSecret + plate + type + appId)));
            if (!string.Equals(expected, Program.Text(req, "key"), StringComparison.Ordinal))
                return Reply(0, "4001", "签名错误");
            if (type == "0")
                return Reply(1, "1000", "允许入场");
            if (type == "1")
                return Program.Paid.ContainsKey(plate) ? Reply(1, "1000", "已支付，放行") : Reply(0, "2001", "未支付");
            return Reply(0, "4002", "类型错误");
        }

        private static string Reply(int success, string msgCode, string msg)
        {
            return new JsonObject { ["success"] = success, ["msg_code"] = msgCode, ["msg"] = msg }.ToJsonString(Program.JsonOptions);
        }
    }
}
