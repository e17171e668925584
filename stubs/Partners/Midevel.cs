// Stand-in for the Midevel (Hisense) platform's entry request of a car without booking (setting MidevelReginAddress):
// rtnCode 00000 when every field and the picture are there, else 00001.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class Midevel
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/midevel/regin"] = Regin;
        }

        private static string Regin(string body)
        {
            var req = Program.Json(body);
            foreach (string name in new[] { "licensePlate", "inTime", "devId", "devName", "inPic" })
            {
                if (Program.Text(req, name) == "")
                    return new JsonObject { ["rtnCode"] = "00001", ["rtnName"] = "缺少" + name }.ToJsonString(Program.JsonOptions);
            }
            try
            {
                Convert.FromBase64String(Program.Text(req, "inPic"));
            }
            catch (FormatException)
            {
                return new JsonObject { ["rtnCode"] = "00001", ["rtnName"] = "入场图片无效" }.ToJsonString(Program.JsonOptions);
            }
            return new JsonObject { ["rtnCode"] = "00000", ["rtnName"] = "处理正常" }.ToJsonString(Program.JsonOptions);
        }
    }
}
