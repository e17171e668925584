// Stand-in for the TelneVia member-points platform (ALROREN.Pub.TelneVia.TelneViaService, setting TelneVia.server.url):
// points against the parking fee, its cancel, the after-pay car rule and after-pay orders.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class TelneVia
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/telnevia/CheckCarRule"] = CheckCarRule;
            routes["/telnevia/AddAfterPayOrder"] = AddAfterPayOrder;
            routes["/telnevia/ProcParkingFee"] = ProcParkingFee;
            routes["/telnevia/CancelParkingFee"] = body => Reply(Program.Json(body), "CancelParkingFee").ToJsonString(Program.JsonOptions);
        }

        /// <summary>A car may leave first and pay after when its plate is known to the platform: here every plate but
        /// one starting with "X" (an unknown car gets code 0).</summary>
        private static string CheckCarRule(string body)
        {
            var req = Program.Json(body);
            string carNo = Program.Text(req, "carNo");
            if (carNo == "" || carNo.StartsWith("X"))
                return new JsonObject { ["code"] = 0, ["msg"] = "车辆未登记:" + carNo }.ToJsonString(Program.JsonOptions);
            return new JsonObject { ["code"] = 1, ["msg"] = "成功", ["afterPay"] = "1" }.ToJsonString(Program.JsonOptions);
        }

        private static string AddAfterPayOrder(string body)
        {
            var req = Program.Json(body);
            string carNo = Program.Text(req, "carNo");
            if (carNo == "" || carNo.StartsWith("X"))
                return new JsonObject { ["code"] = 0, ["msg"] = "车辆未登记:" + carNo }.ToJsonString(Program.JsonOptions);
            return new JsonObject { ["code"] = 1, ["msg"] = "成功", ["orderNo"] = "AP" + DateTime.Now.ToString("yyyyMMddHHmmssfff") }
                .ToJsonString(Program.JsonOptions);
        }

        /// <summary>Points pay the day and night fees asked, under a new glide number of the plaza.</summary>
        private static string ProcParkingFee(string body)
        {
            var req = Program.Json(body);
            var reply = Reply(req, "ProcParkingFee");
            string now = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            reply["glideNo"] = "TV" + now;
            reply["payNo"] = "PN" + now;
            reply["companyNo"] = Program.Text(req, "plazaId");
            reply["inputStr"] = Program.Text(req, "cardId");
            reply["orderTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (string name in new[] { "dayPaySum", "nightPaySum", "dayPayTime", "nightPayTime" })
                reply[name] = Program.Text(req, name);
            return reply.ToJsonString(Program.JsonOptions);
        }

        private static JsonObject Reply(JsonObject req, string method)
        {
            return new JsonObject { ["shakeFlag"] = "1", ["resultMessage"] = method + " 成功", ["carNo"] = Program.Text(req, "carNo") };
        }
    }
}
