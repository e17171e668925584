// Stand-in for the Xinghe IoT (星河物联网) pass-check platform (setting hypt.centerUrl, path /hy/park/UploadData):
// the request is a signed request packet {From, BranchNo, Nonce, Sign, Data{deviceID, carNo, passTime, flag}} with
// Sign = MD5(From + BranchNo + Nonce + compact JSON of Data + key) in upper-case hex, the key being the service's
// hypt.privateKey. It answers {status, message, data{passflag, hintVoice, hintText, freeType, freeTime, offMoney}}:
// entries (flag 1) pass; exits (flag 2) pass once a test has marked the plate paid (POST /test/paid?orderNo=<plate>).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class Xinghe
    {
        public const string PrivateKey = "alroren-hypt-key";

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/hy/park/UploadData"] = UploadData;
            routes["/hy/park/Heart"] = body => new JsonObject { ["status"] = true, ["message"] = "" }.ToJsonString(Program.JsonOptions);
        }

        private static string UploadData(string body)
        {
            var req = Program.Json(body);
            var data = req["Data"] as JsonObject;
            if (data == null)
                return Fail("缺少数据");
            // the signer writes Data as Newtonsoft's compact JSON: no spaces, non-ASCII as is
            string text = Program.Text(req, "From") + Program.Text(req, "BranchNo") + Program.Text(req, "Nonce")
                + data.ToJsonString(Program.JsonOptions) + PrivateKey;
            string expected = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
            if (!string.Equals(expected, Program.Text(req, "Sign"), StringComparison.Ordinal))
                return Fail("签名错误");
            string carNo = Program.Text(data, "carNo");
            bool entry = Program.Text(data, "flag") == "1";
            bool pass = entry || Program.Paid.ContainsKey(carNo);
            var result = new JsonObject
            {
                ["passflag"] = pass ? "1" : "0",
                ["hintVoice"] = pass ? (entry ? "欢迎光临" : "一路顺风") : "请先缴费",
                ["hintText"] = carNo + (pass ? " 请通行" : " 未缴费"),
                ["freeType"] = "0",
                ["freeTime"] = "0",
                ["offMoney"] = "0"
            };
            return new JsonObject { ["status"] = true, ["message"] = "", ["data"] = result }.ToJsonString(Program.JsonOptions);
        }

        private static string Fail(string message)
        {
            return new JsonObject { ["status"] = false, ["message"] = message }.ToJsonString(Program.JsonOptions);
        }
    }
}
