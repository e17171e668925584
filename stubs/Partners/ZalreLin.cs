// Stand-in for the ZalreLin mall platform (tordenia.os.Custom.ZalreLin.ZalreLinService, setting zalrelin.server.url):
// parking-fee remission query and its execution for the mall's members.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace PartnersStandIn
{
    public static class ZalreLin
    {
        /// <summary>Queried orders: order number -> (fee, remission).</summary>
        private static readonly ConcurrentDictionary<string, decimal[]> Queried = new ConcurrentDictionary<string, decimal[]>();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/zalrelin/parkFeeQuery"] = Query;
            routes["/zalrelin/parkFeeRemiss"] = Remiss;
        }

        /// <summary>A member's remission: up to 10 of the fee (the member's coupon), the rest stays to pay.</summary>
        private static string Query(string body)
        {
            var req = Program.Json(body);
            string orderNo = Program.Text(req, "strOrderNo");
            decimal pay;
            decimal.TryParse(Program.Text(req, "decPay"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pay);
            decimal dis = Math.Min(pay, 10m);
            Queried[orderNo] = new[] { pay, dis };
            var data = Member(Program.Text(req, "strCarNo"));
            data["decPayMoney"] = pay;
            data["decDisMoney"] = dis;
            data["decCouponMoney"] = dis;
            data["decUnPayMoney"] = pay - dis;
            data["dtNow"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return new JsonObject { ["success"] = true, ["message"] = "成功", ["data"] = data }.ToJsonString(Program.JsonOptions);
        }

        /// <summary>Only an order queried before can be remitted.</summary>
        private static string Remiss(string body)
        {
            var req = Program.Json(body);
            string orderNo = Program.Text(req, "strOrderNo");
            decimal[] q;
            if (!Queried.TryRemove(orderNo, out q))
                return new JsonObject { ["success"] = false, ["message"] = "订单未查询:" + orderNo }.ToJsonString(Program.JsonOptions);
            var data = Member("");
            data["decPayMoney"] = q[0];
            data["decDisMoney"] = q[1];
            data["decCouponMoney"] = q[1];
            data["strIndentNo"] = "RM" + orderNo;
            return new JsonObject { ["success"] = true, ["message"] = "成功", ["data"] = data }.ToJsonString(Program.JsonOptions);
        }

        private static JsonObject Member(string carNo)
        {
            return new JsonObject
            {
                ["strCustomerNo"] = "M0001",
                ["strTele"] = "13800000000",
                ["strCardNo"] = "C0001",
                ["strCustomerName"] = "会员" + carNo,
                ["strCoupon"] = "Q0001",
                ["decAccountMoney"] = 0,
                ["decScore"] = 0,
                ["decScoreMoney"] = 0,
                ["decRemainScore"] = 100
            };
        }
    }
}
