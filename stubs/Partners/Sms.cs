// Stand-in for the SMS gateway (appSettings sms.address, ALROREN.Center.Comm.Sms.SmsSender): takes
// {mobile, title, content, noticeUnit, templateId} and answers {code, msg}, code 0 when the message is accepted.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PartnersStandIn
{
    public static class Sms
    {
        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/sms/send"] = Send;
        }

        /// <summary>Every number must be an 11-digit mobile number and the content must not be empty.</summary>
        private static string Send(string body)
        {
            JsonObject req = Program.Json(body);
            string mobile = Program.Text(req, "mobile");
            foreach (string number in mobile.Split(','))
            {
                if (!Regex.IsMatch(number.Trim(), @"^1\d{10}$"))
                {
                    return Reply(1, "手机号码无效: " + number);
                }
            }
            if (Program.Text(req, "content") == "")
            {
                return Reply(2, "短信内容为空");
            }
            return Reply(0, "发送成功");
        }

        private static string Reply(int code, string msg)
        {
            return new JsonObject { ["code"] = code, ["msg"] = msg }.ToJsonString(Program.JsonOptions);
        }
    }
}
