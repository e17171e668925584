// Stand-in for the Velvinia canteen payment platform (ALROREN.Service Handlers/Customs/Velvinia, settings velvinia.*.url):
// access token, and deductions from a diner's balance by amount (card/face) or by the diner's QR code.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class Velvinia
    {
        /// <summary>Every diner starts with this balance.</summary>
        private const decimal StartBalance = 100m;
        private static readonly ConcurrentDictionary<string, decimal> Balances = new ConcurrentDictionary<string, decimal>();
        private static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();
        private static int _tokenNo;

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/velvinia/accessToken/get"] = AccessToken;
            routes["/velvinia/userPricePay"] = body => Pay(body, false);
            routes["/velvinia/userQRCodePay"] = body => Pay(body, true);
        }

        private static string Reply(string code, string msg, JsonObject data)
        {
            return new JsonObject { ["success"] = code == "10000", ["code"] = code, ["msg"] = msg, ["data"] = data }.ToJsonString(Program.JsonOptions);
        }

        private static string AccessToken(string body)
        {
            var req = Program.Json(body);
            if (Program.Text(req, "partnerId") == "" || Program.Text(req, "partnerSecret") == "")
                return Reply("40001", "合作方编号或密钥为空", null);
            string token = "VT" + System.Threading.Interlocked.Increment(ref _tokenNo);
            Tokens[token] = true;
            return Reply("10000", "成功", new JsonObject { ["accessToken"] = token });
        }

        /// <summary>A deduction from the diner (userId, else cardNo, else the QR code) of bizData.price.</summary>
        private static string Pay(string body, bool byQrcode)
        {
            var req = Program.Json(body);
            if (!Tokens.ContainsKey(Program.Text(req, "accessToken")))
                return Reply("90002", "AccessToken无效", null);
            var biz = req["bizData"] as JsonObject ?? new JsonObject();
            string user = byQrcode ? Program.Text(biz, "QRcode") : Program.Text(biz, "userId");
            if (user == "") user = Program.Text(biz, "cardNo");
            decimal price;
            if (!decimal.TryParse(Program.Text(biz, "price"), NumberStyles.Float, CultureInfo.InvariantCulture, out price) || price <= 0)
                return Reply("20002", "金额无效", null);
            decimal left = 0;
            bool enough = true;
            Balances.AddOrUpdate(user, u => Deduct(StartBalance, price, out left, out enough), (u, b) => Deduct(b, price, out left, out enough));
            if (!enough)
                return Reply("20001", "余额不足", null);
            return Reply("10000", "成功", new JsonObject
            {
                ["orderNo"] = "VO" + Program.Text(req, "seqId"),
                ["price"] = price,
                ["balance"] = left
            });
        }

        private static decimal Deduct(decimal balance, decimal price, out decimal left, out bool enough)
        {
            enough = balance >= price;
            left = enough ? balance - price : balance;
            return left;
        }
    }
}
