// Stand-in for the Ralleren (招商 CMPark) parking cloud (settings ralleren.token.get, RalleRen.Discount.Pay,
// RalleRen.PreCarOut.Address, RalleRen.CarPay.Address, RalleRen.QueryDynamicQrcode.Address): a token for the right
// serial and secret (form serial=&secret=), then form or JSON calls that must carry that token. Replies have the
// cloud's shape {traceId, fail, code, success, action, message, timestamp, data}, code 1 on success. The car-pay query
// answers order_status 0 (not paid) until a test marks the plate paid (POST /test/paid?orderNo=<plate>).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Web;

namespace PartnersStandIn
{
    public static class Ralleren
    {
        public const string Serial = "alroren-serial";
        public const string Secret = "alroren-ralleren-secret";
        public const string Token = "RT-alroren-token";

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/ralleren/token/get"] = GetToken;
            routes["/ralleren/discount/pay"] = DiscountPay;
            routes["/ralleren/carpay"] = CarPay;
            routes["/ralleren/precarout"] = PreCarOut;
            routes["/ralleren/qrcode/dynamic"] = DynamicQrcode;
        }

        private static string GetToken(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if (form["serial"] != Serial || form["secret"] != Secret)
                return Reply(false, 2, "序列号或密钥错误", null);
            return Reply(true, 1, "成功", new JsonObject { ["Token"] = Token, ["Expire"] = 7200 });
        }

        private static string DiscountPay(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if (form["token"] != Token)
                return Reply(false, 3, "token无效", null);
            if (string.IsNullOrEmpty(form["plate"]))
                return Reply(false, 4, "车牌为空", null);
            return Reply(true, 1, "优惠抵扣成功", new JsonObject { ["fee"] = int.Parse(form["fee"] ?? "0"), ["order_status"] = 1 });
        }

        private static string CarPay(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if (form["token"] != Token)
                return Reply(false, 3, "token无效", null);
            string plate = form["plate"] ?? "";
            bool paid = Program.Paid.ContainsKey(plate);
            return Reply(true, 1, paid ? "已缴费" : "未缴费",
                new JsonObject { ["order_status"] = paid ? 1 : 0, ["fee"] = int.Parse(form["fee"] ?? "0"), ["discount"] = 0 });
        }

        /// <summary>The pre car-out notice is JSON {plate, color, timestamp, exit}; answers {Code, Msg} with 200 on success.</summary>
        private static string PreCarOut(string body)
        {
            var req = Program.Json(body);
            if (Program.Text(req, "plate") == "" || Program.Text(req, "exit") == "")
                return new JsonObject { ["Code"] = 400, ["Msg"] = "参数不全" }.ToJsonString(Program.JsonOptions);
            return new JsonObject { ["Code"] = 200, ["Msg"] = "预离场成功" }.ToJsonString(Program.JsonOptions);
        }

        private static string DynamicQrcode(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if (form["token"] != Token)
                return Reply(false, 3, "token无效", null);
            return Reply(true, 1, "成功", new JsonObject { ["url"] = string.Format("http://127.0.0.1/ralleren/qr?laneId={0}&type={1}", form["laneId"], form["type"]) });
        }

        private static string Reply(bool success, int code, string message, JsonObject data)
        {
            return new JsonObject
            {
                ["traceId"] = Guid.NewGuid().ToString("N"),
                ["fail"] = !success,
                ["code"] = code,
                ["success"] = success,
                ["action"] = "",
                ["runTime"] = 1,
                ["message"] = message,
                ["timestamp"] = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                ["data"] = data
            }.ToJsonString(Program.JsonOptions);
        }
    }
}
