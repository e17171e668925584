using System;
using System.Configuration;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// E-invoice handlers (area B): issuing through the center (its OpenEInvoice), the issuing page's QR code, the
    /// cloud's notices of invoices issued or reversed (red) elsewhere, and an order's invoice state. Paid orders E1
    /// (9 yuan) and E2 (6 yuan) of today, paid order E3 of 40 days ago, unpaid order U1; at most 2 orders an invoice.
    /// </summary>
    public class EInvoiceHandlerTests
    {
        public EInvoiceHandlerTests()
        {
            // Makes the test output folder the working directory, so relative paths resolve there.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Center.Reset();
            // Only the four invoice settings are deleted, so other Parking settings stay. The
            // order limit is then inserted again as 2, and E3's times are set 40 days back.
            Db.Execute("delete from Pay_Order", "delete from Pay_OrderHistory", "delete from Park_InOutDataDetail", "delete from Pay_EInvoice", "delete from Pay_EInvoiceGoods",
                "delete from Pay_RedEInvoice", "delete from Sys_InfoSet where SysType = 'Parking' and ItemName in"
                    + " ('MaxOrderQtyInEveryEInvoince', 'MaxEInvoinceOpenAmount', 'EinvoiceExpirationData', 'InvoiceOnlyForCurrentMonth')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxOrderQtyInEveryEInvoince', '2')",
                "insert into Pay_Order(OrderNo, BarCode, LicensePlate, Amount, Aeceivable, Status, Trade_Time, InDate, OutDate, AreaID) values"
                    + " ('E1', '粤B11111', '粤B11111', 9, 9, 1, now(), now() - interval 2 hour, now(), 1),"
                    + " ('E2', '粤B22222', '粤B22222', 6, 6, 1, now(), now() - interval 1 hour, now(), 1),"
                    + " ('E3', '粤B33333', '粤B33333', 5, 5, 1, now() - interval 40 day, now() - interval 40 day, now() - interval 40 day, 1),"
                    + " ('U1', '粤B44444', '粤B44444', 7, 7, 0, null, now() - interval 1 hour, null, 1)");
        }

        static void Setting(string name, string value)
        {
            // Each call adds a row without removing earlier ones; the constructor's delete clears
            // them before the next test.
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', '" + name + "', '" + value + "')");
        }

        static JObject Open(object data)
        {
            return Service.Post("cat/einvoice/open", data);
        }

        static string OpenResult(string orderNo)
        {
            // Returns only the data.status text of the open-result reply.
            return (string)Service.Post("park/einvoice/open/result", new { orderNo })["data"]["status"];
        }

        static JObject Notice(string orderNo, string number)
        {
            // The createTime includes milliseconds; without them the notice is refused, as the
            // refusal test shows.
            return Service.Post("park/einvoice/open/notice", new
            {
                orderNo, gfmc = "示例公司", einvoiceCode = "044001900222", einvoiceNumber = number, createTime = "2024-05-01 08:00:00.000"
            });
        }

        static void AssertRefused(JObject reply, int code, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(code, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        [Fact]
        public void OpenIssuesTheInvoiceAtTheCenterAndKeepsIt()
        {
            // Amount 8 applies to E1 and E2 adds its whole 6, so the invoice total is 8 + 6 = 14.
            var res = Open(new { orderNo = "E1,E2", gfmc = "示例公司", email = "a@example.com", amount = "8" });
            Assert.True((bool)res["status"], (string)res["message"]);

            // The center got both orders, the first for the amount asked, the second for its whole amount.
            JObject sent = (JObject)Center.Received("OpenEInvoice")["invoice"];
            Assert.Equal("E1,E2", (string)sent["OrderNos"]);
            Assert.Equal(14m, (decimal)sent["Amount"]);
            Assert.Equal("示例公司", (string)sent["Gfmc"]);

            long id = (long)res["data"]["einvoiceID"];
            // The reply's invoice ID and number match the stored Pay_EInvoice row.
            Assert.Equal((string)res["data"]["einvoiceNumber"], Db.Single<string>("select EInvoiceNumber from Pay_EInvoice where EInvoiceID = " + id));
            Assert.Equal(14m, Db.Single<decimal>("select Amount from Pay_EInvoice where EInvoiceID = " + id));
            // The goods rows carry the plates as Model and are sorted in the SQL, so the joined
            // text is stable.
            Assert.Equal("粤B11111,粤B22222", Db.Single<string>("select group_concat(Model order by Model) from Pay_EInvoiceGoods where EInvoiceID = " + id));
            Assert.Equal(2, Db.Single<int>("select count(*) from Pay_Order where EInvoiceID = " + id));
            Assert.Equal("1", OpenResult("E1"));

            // Issued once only.
            AssertRefused(Open(new { orderNo = "E1", gfmc = "示例公司" }), 500, "【E1】订单状态为已开票，无法再开票");

            // so is an order that has gone into the exit records
            Db.Execute("insert into Park_InOutDataDetail(CardInOutID, OrderNo, BillSN, InDateTime, OutDateTime, ChargeDateTime, Amount, OutLicensePlate)"
                + " values (801, 'D1', 'B801', now() - interval 1 hour, now(), now(), 4, '粤B55555')");
            // D1 exists only in Park_InOutDataDetail, not in Pay_Order, yet it can be invoiced
            // once and is then refused like E1.
            Assert.True((bool)Open(new { orderNo = "D1", gfmc = "示例公司" })["status"]);
            AssertRefused(Open(new { orderNo = "D1", gfmc = "示例公司" }), 500, "【D1】订单状态为已开票，无法再开票");
        }

        [Fact]
        public void OpenKeepsToTheParksInvoiceRulesBeforeAskingTheCenter()
        {
            AssertRefused(Open(new { gfmc = "示例公司" }), 500, "订单号为空");
            AssertRefused(Open(new { orderNo = "E1" }), 500, "发票抬头为空");
            // Three order numbers exceed the limit of 2 set in the constructor.
            AssertRefused(Open(new { orderNo = "E1,E2,E3", gfmc = "示例公司" }), 500, "订单数量超出限制");
            AssertRefused(Open(new { orderNo = "U1", gfmc = "示例公司" }), 500, "【U1】订单状态为等待缴费，无法再开票");
            AssertRefused(Open(new { orderNo = "NOPE", gfmc = "示例公司" }), 500, "【NOPE】订单不存在");
            // 9.01 is one cent over E1's 9.
            AssertRefused(Open(new { orderNo = "E1", gfmc = "示例公司", amount = "9.01" }), 500, "【E1】开票金额超出订单金额");

            Setting("MaxEInvoinceOpenAmount", "14");
            // With the cap at 14, E1 and E2 together come to 9 + 6 = 15.
            AssertRefused(Open(new { orderNo = "E1,E2", gfmc = "示例公司" }), 500, "开票金额超出限制");
            Setting("EinvoiceExpirationData", "30");
            // E3 was paid 40 days ago, outside a 30-day window.
            AssertRefused(Open(new { orderNo = "E3", gfmc = "示例公司" }), 500, "电子发票超过开票的有效期，不能开票");
            Setting("InvoiceOnlyForCurrentMonth", "1");
            // The expiry setting is still in place, and with both rows present the reply is the
            // current-month refusal.
            AssertRefused(Open(new { orderNo = "E3", gfmc = "示例公司" }), 500, "只能开具当月的电子发票");

            // None of the refused requests reached the center or wrote an invoice row.
            Assert.Empty(Center.ReceivedAll("OpenEInvoice"));
            Assert.Equal(0, Db.Single<int>("select count(*) from Pay_EInvoice"));
        }

        [Fact]
        public void OpenQrcodeLeadsToTheIssuingPageWithTheOrder()
        {
            var res = Service.Post("cat/einvoice/open/qrcode/get", new { orderNo = "E1", licensePlate = "粤B11111", amount = "9" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("E1", (string)res["data"]["orderNo"]);
            // The QR code is the configured EInvoiceOpenAddress with the order, plate and amount
            // as no, carno and amount.
            Assert.Equal(ConfigurationManager.AppSettings["EInvoiceOpenAddress"] + "?no=E1&carno=粤B11111&amount=9", (string)res["data"]["qrcode"]);

            AssertRefused(Service.Post("cat/einvoice/open/qrcode/get", new { licensePlate = "粤B11111" }), 500, "订单号为空");
        }

        [Fact]
        public void OpenNoticeKeepsAnInvoiceIssuedElsewhere()
        {
            var res = Notice("E1", "00000002");
            Assert.True((bool)res["status"], (string)res["message"]);
            long id = (long)res["data"]["einvoiceID"];
            // A notice stores the invoice without calling the center: Status 1 and the notice's
            // own creation time.
            Assert.Equal(1, Db.Single<int>("select Status from Pay_EInvoice where EInvoiceID = " + id));
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), Db.Single<DateTime>("select CreateTime from Pay_EInvoice where EInvoiceID = " + id));
            // E1's whole 9 becomes the goods amount, and the order is linked to the invoice.
            Assert.Equal(9m, Db.Single<decimal>("select Amount from Pay_EInvoiceGoods where EInvoiceID = " + id));
            Assert.Equal(id, Db.Single<long>("select EInvoiceID from Pay_Order where OrderNo = 'E1'"));
            Assert.Empty(Center.ReceivedAll("OpenEInvoice"));
        }

        [Fact]
        public void OpenNoticeRefusesWhatItCannotKeep()
        {
            // A time without milliseconds is refused as an illegal issue time.
            AssertRefused(Service.Post("park/einvoice/open/notice", new { orderNo = "E1", gfmc = "示例公司", einvoiceCode = "1", einvoiceNumber = "2", createTime = "2024-05-01 08:00:00" }),
                500, "非法的开票时间");
            AssertRefused(Service.Post("park/einvoice/open/notice", new { orderNo = "E1", gfmc = "示例公司", einvoiceNumber = "2" }), 500, "发票代码为空");
            AssertRefused(Service.Post("park/einvoice/open/notice", new { orderNo = "E1", gfmc = "示例公司", einvoiceCode = "1" }), 500, "发票号码为空");
            // Refusals here carry their own codes: 530 for an unknown order, 520 for an order
            // already invoiced and 510 for an invoice that already exists.
            AssertRefused(Notice("NOPE", "00000002"), 530, "【NOPE】订单不存在");

            Assert.True((bool)Notice("E1", "00000002")["status"]);
            AssertRefused(Notice("E1", "00000003"), 520, "【E1】订单已开票，不需要再更新");
            // E2 cannot take number 00000002, which now belongs to E1's invoice, so only one
            // invoice row remains.
            AssertRefused(Notice("E2", "00000002"), 510, "电子发票已经存在");
            Assert.Equal(1, Db.Single<int>("select count(*) from Pay_EInvoice"));
        }

        [Fact]
        public void OpenResultTellsWhetherTheOrderCanBeOrIsInvoiced()
        {
            // As seen here, 0 means a paid order that can be invoiced, 5 an unpaid order, 4 an
            // unknown order and 1 an invoiced one.
            Assert.Equal("0", OpenResult("E1"));
            Assert.Equal("5", OpenResult("U1"));
            Assert.Equal("4", OpenResult("NOPE"));
            Notice("E1", "00000002");
            Assert.Equal("1", OpenResult("E1"));
            AssertRefused(Service.Post("park/einvoice/open/result", new { }), 500, "订单号为空");
        }

        [Fact]
        public void RedNoticeUndoesTheOrdersInvoice()
        {
            long id = (long)Notice("E1", "00000002")["data"]["einvoiceID"];
            // A Pay_RedEInvoice row is inserted by hand so the red notice has one to remove.
            Db.Execute("insert into Pay_RedEInvoice(eInvoiceID) values (" + id + ")");

            var res = Service.Post("park/einvoice/red/notice", new { orderNo = "E1", eInvoiceID = id.ToString() });
            Assert.True((bool)res["status"], (string)res["message"]);
            // The red notice removes the red row and the goods rows, unlinks the order, and E1
            // becomes invoiceable again.
            Assert.Equal(0, Db.Single<int>("select count(*) from Pay_RedEInvoice"));
            Assert.Equal(0, Db.Single<int>("select count(*) from Pay_EInvoiceGoods where EInvoiceID = " + id));
            Assert.Equal(0, Db.Single<int>("select count(*) from Pay_Order where EInvoiceID is not null"));
            Assert.Equal("0", OpenResult("E1"));
        }

        [Fact]
        public void RedNoticeChecksItsInputAndChangesOnlyWhatItNames()
        {
            long id = (long)Notice("E1", "00000002")["data"]["einvoiceID"];
            AssertRefused(Service.Post("park/einvoice/red/notice", new { eInvoiceID = id.ToString() }), 500, "订单号为空");
            AssertRefused(Service.Post("park/einvoice/red/notice", new { orderNo = "E1" }), 500, "发票记录ID为空");
            // An ID followed by extra text is not a plain number and is refused as invalid.
            AssertRefused(Service.Post("park/einvoice/red/notice", new { orderNo = "E1", eInvoiceID = id + " or 1=1" }), 500, "发票记录ID无效");

            // The order number is a quoted literal: a quote in it matches nothing, and nothing matched is a failure.
            var res = Service.Post("park/einvoice/red/notice", new { orderNo = "x' or '1'='1", eInvoiceID = "999" });
            // The refusal message quotes both the invoice ID and the order number as received.
            AssertRefused(res, 500, "通知车场电子发票红冲结果RInvoiceID ->999 , OrderNo -> x' or '1'='1 失败");
            // E1 still points at its invoice, so the failed notice changed nothing.
            Assert.Equal(id, Db.Single<long>("select EInvoiceID from Pay_Order where OrderNo = 'E1'"));
        }
    }
}
