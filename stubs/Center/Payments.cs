// Stand-in for the center's SOAP web services: which orders a test has marked paid, and the shopping
// bills a test has registered for the mall system's IoWebService.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CenterStandIn
{
    public static class Payments
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, DateTime> Paid = new Dictionary<string, DateTime>();

        public static void MarkPaid(string orderNo)
        {
            lock (Sync)
            {
                Paid[orderNo] = DateTime.Now;
            }
        }

        public static bool IsPaid(string orderNo)
        {
            lock (Sync)
            {
                return Paid.ContainsKey(orderNo);
            }
        }

        public static DateTime PaidTime(string orderNo)
        {
            lock (Sync)
            {
                DateTime t;
                return Paid.TryGetValue(orderNo, out t) ? t : DateTime.Now;
            }
        }

        public static string TradeNo(string orderNo)
        {
            return "T" + orderNo;
        }

        public static void Clear()
        {
            lock (Sync)
            {
                Paid.Clear();
            }
            Bills.Clear();
        }
    }

    public static class Bills
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, JsonObject> ByBarcode = new Dictionary<string, JsonObject>();
        private static readonly Dictionary<string, JsonObject> ByCar = new Dictionary<string, JsonObject>();

        /// <summary>POST /test/bill?sktno=&amp;jlbh=&amp;amount=&amp;type=: a shopping bill the mall system knows.</summary>
        public static void Add(string sktno, string jlbh, string amount, string type)
        {
            lock (Sync)
            {
                ByBarcode[sktno + "-" + jlbh] = new JsonObject
                {
                    ["ConDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    ["ConAmount"] = amount ?? "0.00",
                    ["SktType"] = type ?? "0"
                };
            }
        }

        /// <summary>POST /test/carbill?carNo=&amp;amount1=..amount5=: the spending the mall system knows for a car.</summary>
        public static void AddForCar(string carNo, string[] amounts)
        {
            var bill = new JsonObject();
            for (int i = 0; i < 5; i++)
            {
                bill["Amount" + (i + 1)] = i < amounts.Length && !string.IsNullOrEmpty(amounts[i]) ? amounts[i] : "0.00";
            }
            lock (Sync)
            {
                ByCar[carNo] = bill;
            }
        }

        /// <summary>A bill nobody registered is a cash bill of 0.00 made now.</summary>
        public static JsonObject Find(string sktno, string jlbh)
        {
            lock (Sync)
            {
                JsonObject bill;
                if (ByBarcode.TryGetValue(sktno + "-" + jlbh, out bill))
                {
                    return (JsonObject)bill.DeepClone();
                }
            }
            return new JsonObject
            {
                ["ConDateTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                ["ConAmount"] = "0.00",
                ["SktType"] = "0"
            };
        }

        /// <summary>A car nobody registered has no spending (Amount1 "-1.00").</summary>
        public static JsonObject FindByCar(string carNo)
        {
            lock (Sync)
            {
                JsonObject bill;
                if (carNo != null && ByCar.TryGetValue(carNo, out bill))
                {
                    return (JsonObject)bill.DeepClone();
                }
            }
            return new JsonObject { ["Amount1"] = "-1.00" };
        }

        public static void Clear()
        {
            lock (Sync)
            {
                ByBarcode.Clear();
                ByCar.Clear();
            }
        }
    }
}
