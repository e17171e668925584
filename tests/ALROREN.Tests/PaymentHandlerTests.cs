/*
 * Each test sends a route name and a JSON packet through the service's dispatch, then checks three
 * things: the reply, the rows in the shared database, and what the center and the partner HTTP
 * service recorded. xUnit builds a new instance for every test, so the constructor runs before
 * each one. It resets the center, the partner service's call log and the charge tables, then
 * writes one car type, one tariff period and one car that entered 110 minutes ago. Most tests call
 * Calc first, because the payment routes look up its pending charge and order. CreatedTrade and
 * OrderStatusOf read back the gateway call and the order row for the asserts.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Parking-fee, payment, order and e-invoice handlers (area B). A car of tariff 1 (5 yuan for the first
    /// hour, then 2 yuan per started half hour) has been in for 110 minutes: 9 yuan. Its pending charge and order
    /// are made by the calculator, as the booth's fee query does; payments go through the center stand-in,
    /// which answers "not paid" until the test marks the order paid; the Alipay WAP gateway is stubs/Partners.
    /// </summary>
    public class PaymentHandlerTests
    {
        const string Plate = "粤B12345";
        /// <summary>
        /// This is the gateway path in the partner service's call log. CreatedTrade and the last
        /// wappay test read only the calls logged under it.
        /// </summary>
        const string GatewayPath = "/alipay/wappay/rest.htm";

        /// <summary>
        /// Only the scheme, host and port of the alipay.gateway setting are kept. The test routes
        /// /test/reset and /received are then called on the host whose log holds the gateway calls.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["alipay.gateway"]).GetLeftPart(UriPartial.Authority))
        };

        public PaymentHandlerTests()
        {
            // Relative paths in the service then resolve against the test output folder, which is
            // the folder the service runs from.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // This clears what the center recorded, so Center.Received reads only the calls made
            // by the current test.
            Center.Reset();
            // The partner log is emptied before each test. Without this, Single in CreatedTrade
            // and Assert.Single in the last test would also count calls from earlier tests.
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
            // The deletes run before the inserts, so each test starts from exactly these rows.
            // Tariff 1 trace: the car is in for just over 110 minutes, which is past the 15 free
            // minutes. The first 60 minutes cost 5. The remaining 50 start two 30-minute sections
            // at 2 each. So 5 + 2 × 2 = 9, and this holds until the stay passes 120 minutes.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost",
                "delete from Pay_Order", "delete from Park_TollData", "delete from Park_DiscountSet",
                "delete from Park_OtherSysDiscount", "delete from Park_TariffM", "delete from Park_ChargePeriod",
                "delete from Park_CarType", "delete from Park_LcdRedEnvelope", "delete from Sys_InfoSet where ItemName = 'FreeLeaveMinute'",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 0)",
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (1, 1, 2, 0)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (1, '全天', 15, 60, 5, 30, 2, 0, 0)",
                string.Format("insert into Park_InData(CardInID, CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime) values (501, '{0}', '{0}', '{0}', 4, 1, 1, '{1:yyyy-MM-dd HH:mm:ss}')",
                    Plate, DateTime.Now.AddMinutes(-110)));
        }

        /// <summary>The booth's fee query: a pending charge and its order.</summary>
        static CalcResult Calc()
        {
            // The plate is passed as the credential, matching the CardID, CardNo and LicensePlate
            // of entry 501. The CalcID and OrderNo in the result are what the later routes take.
            var result = new ParkFactory().CreateCalculator().Calc(new CalcParameter
            {
                Credential = Plate, CredentialType = 1, CalcEndTime = CalcBase.UnixOrigin, PayType = PayType.WxPay, WSNo = "WS1"
            });
            // The calculator's message is passed to the assert so that a failed lookup shows its
            // reason.
            Assert.True(result.Success, result.Message);
            Assert.Equal(9m, result.Amount);
            return result;
        }

        /// <summary>The req_data of the trade the Alipay gateway was asked to create.</summary>
        static XElement CreatedTrade()
        {
            var calls = JArray.Parse(Partners.GetStringAsync("/received?path=" + GatewayPath).Result);
            // The logged body is a form-encoded string whose req_data field holds the trade as
            // XML. Single fails if the gateway got no call or more than one since the reset.
            return XElement.Parse(HttpUtility.ParseQueryString((string)calls.Single()["body"])["req_data"]);
        }

        static int OrderStatusOf(string orderNo)
        {
            // In these tests, 0 is read before any payment and 1 after the center has the payment
            // or after the test sets it.
            return Db.Single<int>("select Status from Pay_Order where OrderNo = '" + orderNo + "'");
        }

        [Fact]
        public void ChargeCancelCancelsTheOrderAndKeepsTheCarsCoupons()
        {
            var calc = Calc();
            // This toll row for entry 501 carries a discount: it is the coupon record that must
            // survive the cancel.
            Db.Execute("insert into Park_TollData(CardID, CardNo, CardInID, BusinessID, DiscountID, TollDateTime) values ('" + Plate + "', '" + Plate + "', 501, 1, 1, now())");

            var res = Service.Post("park/charge/cancel", new { credential = Plate, credentialtype = 1, orderno = calc.OrderNo });
            Assert.True((bool)res["status"], (string)res["message"]);
            // After the cancel, the order is Cancelled and no row for it is left in Park_WaitPost.
            Assert.Equal((int)OrderStatus.Cancelled, OrderStatusOf(calc.OrderNo));
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_WaitPost where OrderNo = '" + calc.OrderNo + "'"));
            // KeepTollData (App.config) keeps the coupons given to the car for its next calculation.
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_TollData where CardID = '" + Plate + "'"));

            // Cancelling again: the entry is found through its pending charge, which is gone.
            var again = Service.Post("park/charge/cancel", new { credential = Plate, credentialtype = 1, orderno = calc.OrderNo });
            // 700 is also the code the qrcode route gives once the car's entry row is deleted.
            Assert.Equal(700, (int)again["code"]);
        }

        [Fact]
        public void ChargeExistChecksItsInputAndAsksTheCalculator()
        {
            // SystemType 1 (CsCalculator) keeps no last-payment lookup: nothing is ever found.
            var res = Service.Post("park/charge/exist", new { licensePlate = Plate, afterTime = DateTime.Now.AddHours(-3).ToString("yyyy-MM-dd HH:mm:ss") });
            Assert.True((bool)res["status"], (string)res["message"]);
            // The flag comes back as the string "False", not as a JSON boolean.
            Assert.Equal("False", (string)res["data"]["exist"]);

            // A date written with slashes and no time is refused with the format message. A
            // missing plate gets its own message.
            Assert.Equal("非法的指定时间格式", (string)Service.Post("park/charge/exist", new { licensePlate = Plate, afterTime = "2024/05/01" })["message"]);
            Assert.Equal("车牌号为空", (string)Service.Post("park/charge/exist", new { afterTime = "2024-05-01 08:00:00" })["message"]);
        }

        [Fact]
        public void MicroPayIsNotPaidUntilTheCenterHasThePayment()
        {
            var calc = Calc();
            // A code starting with 13 is sent to the center as WxMicroPay. The center has no
            // payment yet, so the reply fails and the order stays at 0.
            var notPaid = Service.Post("cat/micropay", new { paymentCode = "134567890123456789", orderNo = calc.OrderNo, wsNo = "WS1" });
            Assert.False((bool)notPaid["status"]);
            Assert.Equal("订单未支付，等待用户付款", (string)notPaid["message"]);
            Assert.Equal("134567890123456789", (string)Center.Received("WxMicroPay")["authCode"]);
            Assert.Equal(0, OrderStatusOf(calc.OrderNo));

            // The reset clears the first call's record, so Received below reads only the second
            // payment. MarkPaid lets the next payment query succeed.
            Center.Reset();
            Center.MarkPaid(calc.OrderNo);
            var paid = Service.Post("cat/micropay", new { paymentCode = "284567890123456789", orderNo = calc.OrderNo, wsNo = "WS1" });
            Assert.True((bool)paid["status"], (string)paid["message"]);
            // 25..30 is an Alipay payment code.
            Assert.Equal("284567890123456789", (string)Center.Received("AlipayMicroPay")["authCode"]);
            Assert.Equal(1, OrderStatusOf(calc.OrderNo));

            // The packet has neither calcId nor orderNo, so it is refused before any payment is
            // tried.
            Assert.Equal("计费编号和订单号必须输入一个", (string)Service.Post("cat/micropay", new { paymentCode = "134567890123456789" })["message"]);
        }

        [Fact]
        public void UnifiedPayNoPswAsksTheCenterByCalcId()
        {
            var calc = Calc();
            // Only the calcId is given. The center is sent the order of that charge, answers not
            // paid, and the order stays at 0.
            var res = Service.Post("cat/unifiedpay/nopsw", new { calcId = calc.CalcID, wsNo = "WS1", controllerNo = "C01" });
            Assert.False((bool)res["status"]);
            Assert.Equal(calc.OrderNo, (string)Center.Received("UnifiedPayNoPsw")["order"]["OrderNo"]);
            Assert.Equal(0, OrderStatusOf(calc.OrderNo));
        }

        [Fact]
        public void UnifiedReceivablesQrcodeComesFromTheCenterForTheOrderOfTheCharge()
        {
            var calc = Calc();
            // The charge is found by calcId. The reply and the center's record both carry that
            // charge's order number.
            var res = Service.Post("cat/unifiedreceivables/qrcode/get", new { calcId = calc.CalcID, wsNo = "WS1" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(calc.OrderNo, (string)res["data"]["orderNo"]);
            Assert.False(string.IsNullOrEmpty((string)res["data"]["qrcode"]));
            Assert.Equal(calc.OrderNo, (string)Center.Received("GetUnifiedReceivablesQrcode")["order"]["OrderNo"]);

            // The car has left: no entry, no code.
            Db.Execute("delete from Park_InData");
            // This time the lookup is by orderNo. With the entry row deleted, no code is made and
            // code 700 comes back.
            var gone = Service.Post("cat/unifiedreceivables/qrcode/get", new { orderNo = calc.OrderNo });
            Assert.Equal(700, (int)gone["code"]);
        }

        [Fact]
        public void DodgingTollOrderIsASystemFreeOrderOfThePlate()
        {
            // Neither Calc nor an entry row is used here. The order is made from the given plate,
            // amount and times, and stores PayType 10 and the amount 12.5 as a decimal.
            var res = Service.Post("park/dodgingtoll/order/create", new { plate = "粤B99999", amount = "12.5", inTime = "2024-05-01 08:00:00", outTime = "2024-05-01 10:00:00", wsNo = "WS1" });
            Assert.True((bool)res["status"], (string)res["message"]);
            string orderNo = (string)res["data"]["orderNo"];
            Assert.False(string.IsNullOrEmpty(orderNo));
            Assert.Equal(10, Db.Single<int>("select PayType from Pay_Order where OrderNo = '" + orderNo + "'"));
            Assert.Equal("粤B99999", Db.Single<string>("select LicensePlate from Pay_Order where OrderNo = '" + orderNo + "'"));
            Assert.Equal(12.5m, Db.Single<decimal>("select Amount from Pay_Order where OrderNo = '" + orderNo + "'"));
        }

        [Fact]
        public void RedEnvelopeUrlIsMadeOncePerOrder()
        {
            // calcId and licensePlate are optional; the repeat call below sends only orderNo and
            // amount. The URL carries the order number as rnd.
            var res = Service.Post("park/redenvelope/url", new { orderNo = "R1", amount = "3", licensePlate = Plate, calcId = "7" });
            Assert.True((bool)res["status"]);
            string url = (string)res["data"]["redEnvelopeUrl"];
            Assert.Contains("/BarCode/BarcodeScanResult.aspx?rnd=R1&a=1&k=", url);
            Assert.Equal(url, Db.Single<string>("select RedEnvelopeUrl from Park_LcdRedEnvelope where OrderNo = 'R1'"));

            // The same orderNo returns the stored URL and adds no second row.
            var again = Service.Post("park/redenvelope/url", new { orderNo = "R1", amount = "3" });
            Assert.Equal(url, (string)again["data"]["redEnvelopeUrl"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_LcdRedEnvelope"));

            // A controllerNo with no registration is refused with that message.
            Assert.Equal("此控制机未登记", (string)Service.Post("park/redenvelope/url", new { orderNo = "R2", amount = "3", controllerNo = "NOPE" })["message"]);
        }

        [Fact]
        public void AlipayWapPayCreatesTheTradeAtTheGatewayAndGivesItsPayPage()
        {
            var calc = Calc();
            // payRequestSource "0" with no URLs given, so the service fills in the notice URLs and
            // merchant_url itself.
            var res = Service.Post("alipay/wappay", new { orderNo = calc.OrderNo, payRequestSource = "0" });
            Assert.True((bool)res["status"], (string)res["message"]);

            // The trade: this order and its amount; the gateway's notices go to the branch's remoteIp:port.
            var branch = ((CenterSection)ConfigurationManager.GetSection("c")).Branch;
            XElement trade = CreatedTrade();
            Assert.Equal(calc.OrderNo, (string)trade.Element("out_trade_no"));
            // The 9-yuan charge is written with two decimals.
            Assert.Equal("9.00", (string)trade.Element("total_fee"));
            Assert.Equal(branch.RemoteIp + ":" + branch.Port + "/alipay.wappay.aspx/notify", (string)trade.Element("notify_url"));
            Assert.Equal(branch.RemoteIp + ":" + branch.Port + "/alipay.wappay.aspx/callback", (string)trade.Element("call_back_url"));
            Assert.Equal(ConfigurationManager.AppSettings["alipay.merchant_url"], (string)trade.Element("merchant_url"));

            // The pay page is a signed form the gateway takes for that trade (a GET form is sent as the action's path and
            // the fields), which stays unpaid until the buyer pays.
            string page = (string)res["data"]["payPage"];
            // The action is in a single-quoted attribute and is HTML-encoded in the page, so it is
            // decoded before use.
            string action = WebUtility.HtmlDecode(Regex.Match(page, "action='([^']*)'").Groups[1].Value);
            // Each field is HTML-decoded and then escaped for the query, so that characters such
            // as '&' or '=' in a value don't split it.
            string query = string.Join("&", Regex.Matches(page, "name='([^']*)' value='([^']*)'")
                .Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(WebUtility.HtmlDecode(m.Groups[2].Value))));
            // Any query already on the action is dropped and replaced by the form's fields. The
            // partner service answers with the trade's state as JSON.
            var status = JObject.Parse(Partners.GetStringAsync(action.Split('?')[0] + "?" + query).Result);
            Assert.Equal(calc.OrderNo, (string)status["out_trade_no"]);
            Assert.Equal("WAIT_BUYER_PAY", (string)status["trade_status"]);
            // Creating the trade and its page leaves the order unpaid.
            Assert.Equal(0, OrderStatusOf(calc.OrderNo));
        }

        [Fact]
        public void AlipayWapPayTakesGivenNoticeUrlsTheClientsBackUrlAndOnlyUnpaidOrders()
        {
            var calc = Calc();
            // Source 2 with both URLs given: the given URLs replace the branch-based ones, and the
            // source is stored on the order.
            var res = Service.Post("alipay/wappay", new { orderNo = calc.OrderNo, payRequestSource = "2", callbackUrl = "http://m.example/cb", notifyUrl = "http://m.example/nf" });
            Assert.True((bool)res["status"], (string)res["message"]);
            XElement trade = CreatedTrade();
            Assert.Equal("http://m.example/nf", (string)trade.Element("notify_url"));
            Assert.Equal("http://m.example/cb", (string)trade.Element("call_back_url"));
            // A client's request returns to the cloud's pay page; the order keeps where its request came from.
            Assert.Equal(ConfigurationManager.AppSettings["CatPayBackUrl"], (string)trade.Element("merchant_url"));
            Assert.Equal(2, Db.Single<int>("select PayRequestSource from Pay_Order where OrderNo = '" + calc.OrderNo + "'"));

            // A paid or unknown order gets no trade.
            Db.Execute("update Pay_Order set Status = 1 where OrderNo = '" + calc.OrderNo + "'");
            // Setting Status to 1 marks the order paid, and NOPE has no order row. Both are
            // refused with code 1 and the same message.
            foreach (string orderNo in new[] { calc.OrderNo, "NOPE" })
            {
                var refused = Service.Post("alipay/wappay", new { orderNo, payRequestSource = "0" });
                Assert.False((bool)refused["status"]);
                Assert.Equal(1, (int)refused["code"]);
                Assert.Equal("订单已在别处取消", (string)refused["message"]);
            }
            // The log still holds only the first trade, so neither refusal reached the gateway.
            Assert.Single(JArray.Parse(Partners.GetStringAsync("/received?path=" + GatewayPath).Result));
        }
    }
}
