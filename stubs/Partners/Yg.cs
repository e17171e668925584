// Stand-in for the Yg AI unattended-parking platform's vehicle access check (setting Yg.GetVehicleValidity.address):
// a plate starting with "黑" is refused, any other plate is allowed; the reply carries the request's data back.
// Also its upload of entries and exits (YgService, setting yg.server.url): an entry gets a new record key.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class Yg
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/yg/getVehicleValidity"] = GetVehicleValidity;
            routes["/yg/park/inout"] = ParkInOut;
        }

        private static int _keyNo;

        private static string ParkInOut(string body)
        {
            var req = Program.Json(body);
            if (Program.Text(req, "LicensePlate") == "")
                return CodeReply.Reply(1, "车牌为空", null);
            string key = Program.Text(req, "ApiKeyId");
            if (key == "")
                key = "YG" + System.Threading.Interlocked.Increment(ref _keyNo);
            return CodeReply.Reply(0, "成功", new JsonObject { ["apiKeyId"] = key });
        }

        private static string GetVehicleValidity(string body)
        {
            var req = Program.Json(body);
            var data = req["data"] as JsonObject ?? new JsonObject();
            string plate = Program.Text(data, "licensePlate");
            bool valid = plate != "" && !plate.StartsWith("黑");
            return new JsonObject
            {
                ["code"] = 200,
                ["message"] = valid ? "授权有效" : "无授权",
                ["data"] = new JsonObject { ["licensePlate"] = plate, ["valid"] = valid }
            }.ToJsonString(Program.JsonOptions);
        }
    }
}
