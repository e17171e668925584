/*
 * Tests the adapters for outside platforms through Service.Post. Requests the service sends out go
 * to the partners stub, which records each body; the constructor clears that record before every
 * test. Received reads the record back, and EltaroSent decrypts the single eltaro call at a path.
 * Handlers working on local data run against rows seeded by Entered (one car with a known tariff),
 * MonthCard (one month card), Lane (controller C01 on the device stub) and CustomerCode (which
 * calculator is used). Tests that set a customer code clear it in finally; each helper deletes its
 * tables before inserting.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Third-party platform adapters: the platforms are stubs/Partners at the addresses of the service's settings
    /// (TelneVia.server.url, zalrelin.server.url, section c's eltaroUse); local ones run on the test's own rows.
    /// </summary>
    public class PartnerHandlerTests
    {
        /// <summary>
        /// Keeps only the scheme, host and port of TelneVia.server.url, so one client reaches
        /// /test/reset, /received and the recorded /telnevia, /zalrelin and /EltaRo paths.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["TelneVia.server.url"]).GetLeftPart(UriPartial.Authority))
        };

        public PartnerHandlerTests()
        {
            // Blocks on the reset, so no request recorded by an earlier test is seen;
            // EnsureSuccessStatusCode fails the constructor if the stub does not answer with
            // success.
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>The bodies the platform stand-in received at a path.</summary>
        static JArray Received(string path)
        {
            // The path is URL-escaped because it contains slashes. The answer is an array of
            // recorded requests, each holding a body string.
            return JArray.Parse(Partners.GetStringAsync("/received?path=" + Uri.EscapeDataString(path)).Result);
        }

        /// <summary>The JSON of the one call Eltaro received at a path, decrypted with the branch key.</summary>
        static JObject EltaroSent(string path)
        {
            var section = (CenterSection)ConfigurationManager.GetSection("c");
            // Single fails the test unless exactly one request was recorded at the path; the body
            // is base64 ciphertext.
            var cipher = Convert.FromBase64String((string)Received(path).Single()["body"]);
            using (var des = TripleDES.Create())
            {
                // TripleDES in ECB mode, keyed with the UTF-8 bytes of the branch's EltaroKey.
                // That byte length must be a valid TripleDES key size, or setting Key throws.
                des.Key = Encoding.UTF8.GetBytes(section.Branch.EltaroKey);
                des.Mode = CipherMode.ECB;
                return JObject.Parse(Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length)));
            }
        }

        /// <summary>
        /// Small cars (type 1) on a tariff of 15 free minutes, 5 yuan for the first hour and 2 for each started half hour
        /// after it (155 minutes: 13 yuan), and the car's entry (CardInID cardInId) minutesAgo minutes ago in area 1.
        /// </summary>
        static void Entered(string plate, int cardInId, int minutesAgo, string carPlace = null)
        {
            // Entry time as a local-time string; minutesAgo sets the stay length that the quotes
            // are computed on.
            string inTime = DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy-MM-dd HH:mm:ss");
            // Empties the entry, pending, charge, order, discount and tariff tables, so this car
            // is the only one inside and no earlier quote or payment applies. For 155 minutes: 5
            // for the first 60, then 95 minutes make four started 30-minute sections at 2 each, so
            // 5 + 8 = 13.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost", "delete from Park_InChargeTemp",
                "delete from Park_InChargeCenter", "delete from Pay_Order", "delete from Park_TollData", "delete from Park_OtherSysDiscount",
                "delete from Park_TariffM", "delete from Park_ChargePeriod", "delete from Park_CarType",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 0)",
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (1, 1, 2, 0)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (1, '全天', 15, 60, 5, 30, 2, 0, 0)",
                string.Format("insert into Park_InData(CardInID, CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime, CarPlace) values ({0}, '{1}', '{1}', '{1}', 4, 1, 1, '{2}', {3})",
                    cardInId, plate, inTime, carPlace == null ? "null" : "'" + carPlace + "'"),
                string.Format("insert into Park_InDataDetail(CardInID, InDateTime, InLicensePlate) values ({0}, '{1}', '{2}')", cardInId, inTime, plate));
        }

        /// <summary>System/CustomerCode (null: none); "telnevia" makes the calculator the BS one, on Park_InChargeTemp.</summary>
        static void CustomerCode(string code)
        {
            // Deleting before inserting keeps at most one CustomerCode row; null restores the
            // default calculator.
            Db.Execute("delete from Sys_InfoSet where SysType = 'System' and ItemName = 'CustomerCode'");
            if (code != null)
                Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'CustomerCode', '" + code + "')");
        }

        /// <summary>Lane controller 7 / C01 (remark J7) at 127.0.0.1, where stubs/Devices answers on System/AppPort.</summary>
        static void Lane()
        {
            // Same variable and default as GateHandlerTests' LanePort, so lane commands land in
            // the same CommandLog.
            string port = Environment.GetEnvironmentVariable("DEVICES_LANE_PORT") ?? "13700";
            // Besides registering C01, this empties Park_LastWaitPay so no earlier car waits at
            // the lane. Remark J7 is the device number the jalvora routes use to find C01.
            Db.Execute("delete from Pub_PCSet", "delete from Park_WorkStation", "delete from Park_Controller", "delete from Park_LastWaitPay",
                "delete from Sys_InfoSet where SysType = 'System' and ItemName = 'AppPort'",
                "insert into Pub_PCSet(PCNo, IPAddress) values ('PC1', '127.0.0.1')",
                "insert into Park_WorkStation(WorkStationNo, PCNo) values ('WS1', 'PC1')",
                "insert into Park_Controller(ControllerNO, DeviceID, WorkStationNo, FullName, Remark) values ('C01', 7, 'WS1', '1号出口', 'J7')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'AppPort', '" + port + "')");
        }

        /// <summary>Month card cardNo of plate, holder U1 张三, tariff 1 (300 a month), CardStatus status.</summary>
        static void MonthCard(string cardNo, string plate, int status)
        {
            // Deletes every card, user, month tariff and month payment. Each call therefore
            // replaces the previous card instead of adding one, and the card's expiry starts out
            // fixed.
            Db.Execute("delete from Pub_CardInfo", "delete from Park_CardInfo", "delete from Pub_HR_User", "delete from Park_MonthTariff", "delete from Park_MonthlyCharge",
                "insert into Park_MonthTariff(TariffID, TariffName, Charge) values (1, '月租', 300)",
                "insert into Pub_HR_User(UserNo, FstName, Mobile) values ('U1', '张三', '13800000000')",
                "insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus, UserNo) values ('" + cardNo + "', '" + plate + "', '" + plate + "', 4, " + status + ", 'U1')",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, MonthTariff, ExpiryDate, CardGroupType) values ('" + cardNo + "', 26, 1, '2030-01-31 23:59:59', 4)");
        }

        // ---------- LormeTo (TelneVia platform and the local charge tables) ----------

        [Fact]
        public void LormeToCheckCarRuleAsksThePlatformAndMapsItsCode()
        {
            // The platform's answer comes back as afterPay "1" with code 200. The body sent to
            // CheckCarRule carries carNo and flag as given.
            var res = Service.Post("lormeto/carrule/check", new { carNo = "粤B10001", passTime = "1700000000", flag = "1" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("1", (string)res["data"]["afterPay"]);
            var sent = JObject.Parse((string)Received("/telnevia/CheckCarRule").Single()["body"]);
            Assert.Equal("粤B10001", (string)sent["carNo"]);
            Assert.Equal("1", (string)sent["flag"]);

            // A plate the platform does not know gives 500, with the plate in the message.
            var unknown = Service.Post("lormeto/carrule/check", new { carNo = "X10001", passTime = "1700000000", flag = "1" });
            Assert.Equal(500, (int)unknown["code"]);
            Assert.Equal("车辆未登记:X10001", (string)unknown["message"]);

            // Without passTime the request is refused with the empty-timestamp message.
            var missing = Service.Post("lormeto/carrule/check", new { carNo = "粤B10001", flag = "1" });
            Assert.Equal("时间戳为空", (string)missing["message"]);
        }

        [Fact]
        public void LormeToAddAfterPayOrderReturnsThePlatformsOrderNo()
        {
            // All time and sum fields are forwarded as strings. The order number is whatever the
            // platform returns, here starting with AP.
            var res = Service.Post("lormeto/afterpayorder/add", new
            {
                carNo = "粤B10002", dayTime = "60", nightTime = "0", daySum = "5", nightSum = "0",
                enterTime = "2024-01-01 08:00:00", outTime = "2024-01-01 09:00:00"
            });
            Assert.Equal(200, (int)res["code"]);
            Assert.StartsWith("AP", (string)res["data"]["orderNo"]);
            var sent = JObject.Parse((string)Received("/telnevia/AddAfterPayOrder").Single()["body"]);
            Assert.Equal("5", (string)sent["daySum"]);
            Assert.Equal("2024-01-01 09:00:00", (string)sent["outTime"]);
        }

        [Fact]
        public void LormeToReversePayDeletesTheChargeAndLogsIt()
        {
            // Clears earlier LRV bills and type-99 abnormal rows, then seeds one center charge of
            // 12.50 under bill LRV1.
            Db.Execute("delete from Park_InChargeCenter where BillSN like 'LRV%'", "delete from Park_InOutChargeCenter where BillSN like 'LRV%'",
                "delete from Park_AbnormalData where AbnormalType = 99",
                "insert into Park_InOutChargeCenter(BillSN, CardID, Aeceivable) values ('LRV1', '粤B10003', 12.50)");

            // commType 6 deletes the bill named by glideNo and logs a type-99 abnormal record
            // naming the order and plate; method echoes reversePay.
            var res = Service.Post("lormeto/reversepay", new { commType = "6", glideNo = "LRV1" });
            Assert.Equal(1, (int)res["shakeFlag"]);
            Assert.Equal("reversePay", (string)res["method"]);
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_InOutChargeCenter where BillSN = 'LRV1'"));
            Assert.Contains("订单:LRV1,车牌:粤B10003", Db.Single<string>("select Remark from Park_AbnormalData where AbnormalType = 99"));

            // The bill is gone now, so the same reversal answers shakeFlag 0.
            Assert.Equal(0, (int)Service.Post("lormeto/reversepay", new { commType = "6", glideNo = "LRV1" })["shakeFlag"]);
            // another commType is not a reversal: nothing is looked up
            Assert.Equal(1, (int)Service.Post("lormeto/reversepay", new { commType = "5", glideNo = "LRV1" })["shakeFlag"]);
        }

        [Fact]
        public void LormeToPayFeeInfoPostsTheQuotedChargeUnderTheGlideNo()
        {
            // A 155-minute stay, for which the seeded quote of 13 matches Entered's tariff.
            Entered("粤B10014", 903, 155);
            // the quote as the calculator leaves it: with its own order number
            Db.Execute("insert into Park_InChargeTemp(CardID, CardNo, CardInID, CalcType, Aeceivable, Amount, PayType, BillSN, ChargeDateTime, CreateDateTime)"
                + " values ('粤B10014', '粤B10014', 903, -100, 13, 13, 0, 'ALROREN903', now(), now())");
            var pay = new { commType = "3", carNo = "粤B10014", payNo = "PN1", companyNo = "1001", glideNo = "GL1", dayPayTime = "155", nightPayTime = "0", dayPaySum = "13", nightPaySum = "0" };
            // another commType is refused
            Assert.Equal(0, (int)Service.Post("lormeto/payfeeinfo", new { commType = "1", carNo = "粤B10014" })["shakeFlag"]);

            // commType 3 settles the pending quote. It is written to Park_InChargeCenter under the
            // glideNo GL1, not the quote's own bill number, with PayNo and CompanyNo in the
            // remark, and Park_InChargeTemp is emptied.
            var res = Service.Post("lormeto/payfeeinfo", pay);
            Assert.Equal(1, (int)res["shakeFlag"]);
            Assert.Equal("payFeeInfo", (string)res["method"]);
            Assert.Equal(13m, Db.Single<decimal>("select Amount from Park_InChargeCenter where CardInID = 903 and BillSN = 'GL1'"));
            Assert.Equal("LormeTo PayNo=PN1 CompanyNo=1001", Db.Single<string>("select Remark from Park_InChargeCenter where BillSN = 'GL1'"));
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_InChargeTemp"));
            // nothing quoted any more: not posted
            Assert.Equal(0, (int)Service.Post("lormeto/payfeeinfo", pay)["shakeFlag"]);

            // a quote older than 15 minutes is not posted (shakeFlag 2) and stays pending
            Db.Execute("insert into Park_InChargeTemp(CardID, CardNo, CardInID, CalcType, Aeceivable, Amount, ChargeDateTime, CreateDateTime)"
                + " values ('粤B10014', '粤B10014', 903, -100, 2, 2, now() - interval 16 minute, now() - interval 16 minute)");
            // This quote was made 16 minutes ago, past the 15-minute limit, so the answer is 2 and
            // its row is kept.
            Assert.Equal(2, (int)Service.Post("lormeto/payfeeinfo", pay)["shakeFlag"]);
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_InChargeTemp"));
        }

        // ---------- TelneViaet (position and fee queries of the TelneVia platform) ----------

        [Fact]
        public void TelneViaetParkingSpaceInfoGivesTheCarsAreaAndQuotesTheFee()
        {
            // A 155-minute stay in area 1 at place B1. The telnevia customer code makes the quote
            // go to Park_InChargeTemp.
            Entered("粤B10015", 904, 155, "B1");
            Db.Execute("delete from Park_AreaParams", "insert into Park_AreaParams(AreaID, AreaNo, Total, Remark) values (1, 'B1', 100, 'B1层东区')");
            CustomerCode("telnevia");
            try
            {
                // posNo is the area's Remark and daySum is the 13 quoted for 155 minutes, with no
                // night part. beginTime is the stored entry time in yyyy-MM-dd HH:mm:ss.
                var res = Service.Post("telneviaet/parkingspace/info", new { commType = "2", carNo = "粤B10015" });
                Assert.Equal(1, (int)res["shakeFlag"]);
                Assert.Equal("B1层东区", (string)res["posNo"]);
                Assert.Equal(13m, (decimal)res["daySum"]);
                Assert.Equal(0m, (decimal)res["nightSum"]);
                Assert.Equal(Db.Single<DateTime>("select InDateTime from Park_InData where CardInID = 904").ToString("yyyy-MM-dd HH:mm:ss"), (string)res["beginTime"]);
                // the quote is pending as an instant calculation, which lormeto/payfeeinfo then settles
                Assert.Equal(13m, Db.Single<decimal>("select Amount from Park_InChargeTemp where CardInID = 904 and CalcType = " + (int)CalcType.InstantCalc));

                // An unknown plate still gets shakeFlag-style answer fields, with posNo carrying
                // the not-found text.
                var unknown = Service.Post("telneviaet/parkingspace/info", new { commType = "1", carNo = "粤B19997" });
                Assert.Equal("未查到车位信息", (string)unknown["posNo"]);
            }
            finally
            {
                CustomerCode(null);
            }
        }

        [Fact]
        public void TelneViaetParkingSpacesByGroupNoCountsTheFreeLotsOfEachArea()
        {
            // One car inside, in area 1; counter records and cards are cleared before the two
            // areas are seeded.
            Entered("粤B10016", 905, 30);
            Db.Execute("delete from Park_CounterRecord", "delete from Park_AreaParams", "delete from Park_CardInfo",
                "insert into Park_AreaParams(AreaID, AreaNo, Total) values (1, 'B1', 100), (2, 'B2', 50)");

            var res = Service.Post("telneviaet/parkingspaces/bygroupno", new { groupNo = "1" });
            Assert.Equal(1, (int)res["shakeFlag"]);
            Assert.Equal(1, (int)res["resultCode"]);
            // Free lots are the total less the cars inside each area: area 1 has 100 - 1 = 99 and
            // area 2 keeps its 50, listed in area order.
            Assert.Equal(new[] { "B1:99", "B2:50" }, res["data"].Select(f => (string)f["Floor"] + ":" + (int)f["Nums"]));
        }

        // ---------- ZalreLin (mall parking-fee remission) ----------

        [Fact]
        public void ParkChargeQueryThenPerformRemitsTheQueriedOrder()
        {
            // The platform quotes 10 remitted off the 25 charge, leaving 15 unpaid. The request
            // sent on carries the store id S001 from the settings and the elapsed time as a
            // number.
            var query = Service.Post("park/charge/query", new
            {
                strOrderNo = "ZL1", strCarNo = "粤B10004", strEnterTime = "2024-01-01 08:00:00", decPay = "25", intElapsedTime = "60"
            });
            Assert.True((bool)query["status"]);
            Assert.Equal(10m, (decimal)query["data"]["decDisMoney"]);
            Assert.Equal(15m, (decimal)query["data"]["decUnPayMoney"]);
            var sent = JObject.Parse((string)Received("/zalrelin/parkFeeQuery").Single()["body"]);
            Assert.Equal("S001", (string)sent["strStoreId"]);
            Assert.Equal(60, (int)sent["intElapsedTime"]);

            // Performing the queried order answers the platform's indent number, RM followed by
            // the order number.
            var perform = Service.Post("park/charge/perform", new { strOrderNo = "ZL1" });
            Assert.True((bool)perform["status"]);
            Assert.Equal("RMZL1", (string)perform["data"]["strIndentNo"]);

            // an order the platform never quoted (here: the same one again) is not remitted
            var again = Service.Post("park/charge/perform", new { strOrderNo = "ZL1" });
            Assert.False((bool)again["status"]);
            Assert.Equal(500, (int)again["code"]);
            Assert.Contains("订单未查询:ZL1", (string)again["message"]);

            // Without a plate the query is refused with the empty-plate message.
            Assert.Equal("车牌号不能为空", (string)Service.Post("park/charge/query", new { strOrderNo = "ZL2" })["message"]);
        }

        // ---------- Eltaro ----------

        [Fact]
        public void EltaroEnterParkingSendsTheEntryEncryptedWithTheBranchKey()
        {
            // The service answers 200 and passes the platform's inner code 0 through in data.
            var res = Service.Post("eltaro/parking/enter", new { carPlate = "粤B10005", inTime = "2024-01-01 08:00:00", orderId = "E1", laneId = "2", ID = "7" });
            Assert.Equal(200, (int)res["code"]);
            Assert.True((bool)res["status"]);
            Assert.Equal(0, (int)res["data"]["code"]);

            // In the decrypted body laneId is a number, and parkId is the branch No from section c
            // rather than anything in the request.
            var sent = EltaroSent("/EltaRo/client/enterParking");
            Assert.Equal("粤B10005", (string)sent["carPlate"]);
            Assert.Equal(2, (int)sent["laneId"]);
            Assert.Equal(((CenterSection)ConfigurationManager.GetSection("c")).Branch.No, (string)sent["parkId"]);
        }

        [Fact]
        public void EltaroGeneParkAutoOrderSendsTheExitAndItsPayment()
        {
            // The exit and payment go out with ID as a number and payAmt unchanged as text.
            var res = Service.Post("eltaro/parkautoorder/gene", new
            {
                carPlate = "粤B10007", inTime = "2024-01-01 08:00:00", outTime = "2024-01-01 10:00:00", payAmt = "10", orderId = "E2", laneId = "3", ID = "8"
            });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("订单已生成", (string)res["data"]["msg"]);
            var sent = EltaroSent("/EltaRo/client/geneParkAutoOrder");
            Assert.Equal("2024-01-01 10:00:00", (string)sent["outTime"]);
            Assert.Equal("10", (string)sent["payAmt"]);
            Assert.Equal(8, (int)sent["ID"]);
        }

        [Fact]
        public void EltaroMCardInfoReportsTheCardAndItsLastPayment()
        {
            // A card with status 3 and one payment row. beginDate is the date of that payment's
            // PreExpiry and endPayDate the date of its PayDateTime. endDate matches the card's
            // expiry, and ruleName and monthFee come from tariff 1.
            MonthCard("EM1", "粤B10008", 3);
            Db.Execute("insert into Park_MonthlyCharge(CardNo, PayDateTime, PreExpiry, CurExpiry, Paicl) values ('EM1', '2029-12-20 10:00:00', '2029-12-31 23:59:59', '2030-01-31 23:59:59', 300)");

            var res = Service.Post("eltaro/mcard/info", new { carPlate = "粤B10008", parkId = "P001" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("张三", (string)res["data"]["userName"]);
            Assert.Equal("2029-12-31", (string)res["data"]["beginDate"]);
            Assert.Equal("2030-01-31", (string)res["data"]["endDate"]);
            Assert.Equal("2029-12-20", (string)res["data"]["endPayDate"]);
            Assert.Equal("月租", (string)res["data"]["ruleName"]);
            Assert.Equal(300m, (decimal)res["data"]["monthFee"]);
            // An unknown plate fails with the plate-not-found reason.
            Assert.Equal("查询失败，失败原因：找不到车牌", (string)Service.Post("eltaro/mcard/info", new { carPlate = "粤B19998", parkId = "P001" })["message"]);
        }

        [Fact]
        public void EltaroMCardPayAccountListsThePaymentsOfThePeriod()
        {
            // Two payments: the first falls inside the queried period, for two months at 600 with
            // pay type 2; the second falls after it and has no pay type.
            MonthCard("EM1", "粤B10009", 3);
            Db.Execute("insert into Park_MonthlyCharge(CardNo, PayDateTime, PreExpiry, CurExpiry, Paicl, PayMonth, BillSN, PayTypeId)"
                + " values ('EM1', '2024-03-05 10:00:00', '2024-03-31 23:59:59', '2024-05-31 23:59:59', 600, 2, 'EB1', 2),"
                + " ('EM1', '2024-06-05 10:00:00', '2024-05-31 23:59:59', '2024-06-30 23:59:59', 300, 1, 'EB2', null)");

            var res = Service.Post("eltaro/mcard/payaccount", new { parkId = "P001", beginDate = "2024-01-01", endDate = "2024-04-30", pageNo = "1" });
            Assert.Equal(200, (int)res["code"]);
            // Only the first payment falls in the period, giving one page with one bill. mobile
            // comes from the card holder and payCount from PayMonth.
            Assert.Equal(1, (int)res["data"]["pageCnt"]);
            var bill = res["data"]["billLst"].Single();
            Assert.Equal("EB1", (string)bill["billSN"]);
            Assert.Equal("13800000000", (string)bill["mobile"]);
            Assert.Equal(2, (int)bill["payType"]);
            Assert.Equal(2, (int)bill["payCount"]);
            Assert.Equal(600d, (double)bill["actualPay"]);
            // a payment without a pay type is reported as UnionPay (-1)
            var other = Service.Post("eltaro/mcard/payaccount", new { parkId = "P001", beginDate = "2024-06-01", endDate = "2024-06-30", pageNo = "1" });
            Assert.Equal(-1, (int)other["data"]["billLst"].Single()["payType"]);
        }

        [Fact]
        public void EltaroMCardSetRecordsThePaymentAndExtendsTheCard()
        {
            // Extending to endDate sets the card's expiry to that day at 23:59:59. It also records
            // a payment with the billSN, the amount 600 and PayMonth taken from payCount 2.
            MonthCard("EM1", "粤B10010", 3);

            var res = Service.Post("eltaro/mcard/set", new
            {
                carPlate = "粤B10010", payStandard = "1", payCount = "2", payTime = "2030-01-20 10:00:00", beginDate = "2030-02-01",
                endDate = "2030-03-31", needPay = "600", actualPay = "600", billSN = "EB3", remark = "续费"
            });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("延期成功,有效期至 2030-03-31", (string)res["message"]);
            Assert.Equal(new DateTime(2030, 3, 31, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = 'EM1'"));
            Assert.Equal(2, Db.Single<int>("select PayMonth from Park_MonthlyCharge where BillSN = 'EB3' and CardNo = 'EM1' and Paicl = 600"));

            // a stopped card is not extended
            MonthCard("EM2", "粤B10011", 1);
            var stopped = Service.Post("eltaro/mcard/set", new
            {
                carPlate = "粤B10011", payStandard = "1", payCount = "1", payTime = "2030-01-20 10:00:00", beginDate = "2030-02-01",
                endDate = "2030-02-28", needPay = "300", actualPay = "300", billSN = "EB4", remark = ""
            });
            Assert.Equal("延期失败，失败原因：月卡已停用，停用状态不能延期", (string)stopped["message"]);
            // MonthCard emptied Park_MonthlyCharge, so a count of zero shows that the refusal
            // wrote no payment.
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_MonthlyCharge"));

            // nor is a card in any state but normal (3), which would be extended without a payment record
            MonthCard("EM3", "粤B10013", 2);
            var other = Service.Post("eltaro/mcard/set", new
            {
                carPlate = "粤B10013", payStandard = "1", payCount = "1", payTime = "2030-01-20 10:00:00", beginDate = "2030-02-01",
                endDate = "2030-02-28", needPay = "300", actualPay = "300", billSN = "EB5", remark = ""
            });
            // Status 2 fails as well and leaves the expiry MonthCard set.
            Assert.False((bool)other["status"]);
            Assert.Equal(new DateTime(2030, 1, 31, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = 'EM3'"));
        }

        [Fact]
        public void EltaroTChargeInfoQuotesTheFeeAndLeavesItPending()
        {
            Entered("粤B10012", 901, 155);

            // The quote for 155 minutes is 13, and parkDuration may read 156 if a minute passes
            // during the test. The quote stays unsettled in Park_WaitPost.
            var res = Service.Post("eltaro/tcharge/info", new { carPlate = "粤B10012", parkId = "P001" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal(13m, (decimal)res["data"]["fee"]);
            Assert.InRange((int)res["data"]["parkDuration"], 155, 156);
            Assert.Equal(13m, Db.Single<decimal>("select Amount from Park_WaitPost where CardInID = 901"));
        }

        [Fact]
        public void EltaroTChargeSetByAppPostsThePendingCharge()
        {
            Entered("粤B10013", 902, 155);
            // FreeLeaveMinute 15 is the free-exit time the success message quotes.
            Db.Execute("delete from Sys_InfoSet where SysType = 'Parking' and ItemName = 'FreeLeaveMinute'",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'FreeLeaveMinute', '15')");
            CustomerCode("telnevia");
            try
            {
                // Under the telnevia customer code this leaves the quote in Park_InChargeTemp,
                // which the app payment then settles.
                Service.Post("eltaro/tcharge/info", new { carPlate = "粤B10013", parkId = "P001" });
                var res = Service.Post("eltaro/tcharge/set/app", new
                {
                    carPlate = "粤B10013", needPay = "13", actualPay = "13", payTime = "2024-01-01 10:00:00", billSN = "EB5", remark = "app"
                });
                Assert.Equal(200, (int)res["code"]);
                Assert.Equal("缴费成功,15 分钟内免费离场", (string)res["message"]);
                // Posted under the app's billSN with the AlipayMobile pay type, after which the
                // temporary quote is gone.
                Assert.Equal(13m, Db.Single<decimal>("select Amount from Park_InChargeCenter where CardInID = 902 and BillSN = 'EB5' and PayType = " + (int)PayType.AlipayMobile));
                Assert.Equal(0L, Db.Single<long>("select count(*) from Park_InChargeTemp"));

                // nothing pending any more
                var again = Service.Post("eltaro/tcharge/set/app", new
                {
                    carPlate = "粤B10013", needPay = "13", actualPay = "13", payTime = "2024-01-01 10:00:00", billSN = "EB6", remark = "app"
                });
                // The second payment finds no quote and fails with the recompute message.
                Assert.Equal("缴费失败，失败原因：提交费用失败,未找到计费记录,请重新计算费用", (string)again["message"]);
            }
            finally
            {
                CustomerCode(null);
            }
        }

        [Fact]
        public void EltaroTChargeSetByQrNoticesTheLaneOfThePayment()
        {
            Lane();
            string log = GateHandlerTests.CommandLog;
            // The log length before the call marks where this request's lane lines start.
            long start = new FileInfo(log).Length;

            var res = Service.Post("eltaro/tcharge/set/qr", new { deviceId = "7", actualPay = "5", payTime = "2024-01-01 10:00:00", billSN = "EB7", remark = "扫码", parkId = "P001" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal(5m, (decimal)res["data"]["actualPay"]);
            Assert.Equal("扫码", (string)res["data"]["info"]);
            using (var file = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Seek(start, SeekOrigin.Begin);
                // actualPay 5 is logged as payAmount 500, so 5 becomes 500. payTime is logged as
                // Unix seconds of the given local time.
                Assert.Contains("lane pay-notice deviceID=7 payAmount=500 payTime=" + new DateTimeOffset(new DateTime(2024, 1, 1, 10, 0, 0)).ToUnixTimeSeconds() + " billSN=EB7",
                    new StreamReader(file, Encoding.UTF8).ReadToEnd());
            }
            // Device 9 has no controller row, and the refusal reason is passed back in the
            // message.
            Assert.Equal("执行失败，失败原因：此控制机未登记", (string)Service.Post("eltaro/tcharge/set/qr", new { deviceId = "9", actualPay = "5", payTime = "2024-01-01 10:00:00" })["message"]);
        }

        [Fact]
        public void EltaroParkInfoCountsTheAreasLots()
        {
            // No cars, one area of 100 lots and no MonthReserve setting, so all 100 lots are left
            // and no temporary cars are inside.
            Db.Execute("delete from Park_InData", "delete from Park_AreaParams",
                "delete from Sys_InfoSet where ItemName = 'MonthReserve'",
                "insert into Park_AreaParams(AreaID, AreaNo, Total) values (1, 'A1', 100)");

            var res = Service.Post("eltaro/park/info", new { parkId = "P001" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("示例停车场", (string)res["data"]["parkname"]);
            Assert.Equal(100, (int)res["data"]["total_lot"]);
            Assert.Equal(100, (int)res["data"]["Left_lot"]);
            Assert.Equal(0, (int)res["data"]["in_tempcars"]);
        }

        // ---------- Jalvora (payment app at the lane) ----------

        [Fact]
        public void JalvoraGetParkingInfoQuotesTheCarWaitingAtTheLane()
        {
            Lane();
            Entered("粤B10017", 906, 155);
            // Puts car 906 waiting at C01/device 7 with CalcTime now.
            Db.Execute("insert into Park_LastWaitPay(CalcId, CalcTime, CardInID, ControllerNo, DeviceID, LicensePlate) values (0, now(), 906, 'C01', 7, '粤B10017')");

            // deviceNum J7 finds C01 by its Remark. The quote is 13.00 for 155 minutes, orderNo is
            // the CardInID, and calcId is the AutoID of the Park_WaitPost row the quote created.
            var res = Service.Post("jalvora/parkinginfo/get", new { deviceNum = "J7", transfer = "2" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("粤B10017", (string)res["data"]["carNum"]);
            Assert.Equal("13.00", (string)res["data"]["shouldMoney"]);
            Assert.Equal("906", (string)res["data"]["orderNo"]);
            Assert.Equal(Db.Single<long>("select AutoID from Park_WaitPost where CardInID = 906").ToString(), (string)res["data"]["calcId"]);

            // transfer 3 is refused, while 1 and 2 pass this check.
            Assert.Equal("是否换乘值无效", (string)Service.Post("jalvora/parkinginfo/get", new { deviceNum = "J7", transfer = "3" })["message"]);
            // a car that came to the lane longer ago than ValidTime4WaitChargeInfo (5 minutes) is no longer waiting
            Db.Execute("update Park_LastWaitPay set CalcTime = now() - interval 6 minute");
            Assert.Equal("当前车道不存在待缴费信息", (string)Service.Post("jalvora/parkinginfo/get", new { deviceNum = "J7", transfer = "1" })["message"]);
        }

        [Fact]
        public void JalvoraPayFeeInfoSettlesTheQuoteOnlyWhenPaid()
        {
            Entered("粤B10018", 907, 155);
            // Builds the quote directly with the calculator to get the CalcID that the payment
            // refers to.
            var quote = new ParkFactory().CreateCalculator().Calc(new CalcParameter
            {
                Credential = "粤B10018", CredentialType = 1, CalcEndTime = CalcBase.UnixOrigin, PayType = PayType.APP, WSNo = "jalvora"
            });

            // payState 0 answers the payment-failed message and leaves the quote in Park_WaitPost.
            var failed = Service.Post("jalvora/payfeeinfo", new { payState = 0, carNum = "粤B10018", calcId = quote.CalcID });
            Assert.Equal("支付失败，不提交费用", (string)failed["message"]);
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_WaitPost where CardInID = 907"));

            // payState 1 settles the quote: 13 becomes the Aeceivable of the entry detail, and
            // Park_WaitPost is emptied.
            var res = Service.Post("jalvora/payfeeinfo", new { payState = 1, carNum = "粤B10018", calcId = quote.CalcID });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("13.00", (string)res["data"]["shouldMoney"]);
            Assert.Equal("907", (string)res["data"]["orderNo"]);
            Assert.Equal(13m, Db.Single<decimal>("select Aeceivable from Park_InDataDetail where CardInID = 907"));
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_WaitPost"));

            // Paying the same calcId again finds no order.
            Assert.Equal("缴费订单不存在", (string)Service.Post("jalvora/payfeeinfo", new { payState = 1, carNum = "粤B10018", calcId = quote.CalcID })["message"]);
        }

        // ---------- Zaltavo ----------

        [Fact]
        public void ZaltavoLockCarLocksAndUnlocksThePlate()
        {
            Db.Execute("delete from Park_LockCar");
            // lock_status 1 writes Status 1 for the plate. Status 2 then unlocks that same row,
            // setting Status 2 and UnlockDate. Status 3 is refused with status 0 and adds no row.
            var locked = Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 1 });
            Assert.Equal(1, (int)locked["status"]);
            Assert.Equal("锁车成功", (string)locked["msg"]);
            Assert.Equal(1, Db.Single<int>("select Status from Park_LockCar where LicensePlate = '粤B10006'"));
            Assert.Equal("解锁成功", (string)Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 2 })["msg"]);
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_LockCar where LicensePlate = '粤B10006' and Status = 2 and UnlockDate is not null"));
            var other = Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 3 });
            Assert.Equal(0, (int)other["status"]);
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_LockCar"));
        }

        [Fact]
        public void ZaltavoCarInfoAndRateInfoAnswerTheMonthCardOfThePlate()
        {
            MonthCard("M1", "粤B10019", 3);
            // Card M1 with one payment whose PreExpiry becomes begin_time; the car is then locked,
            // so carinfo reports lock_status 1.
            Db.Execute("delete from Park_LockCar", "insert into Park_MonthlyCharge(CardNo, PreExpiry, PayDateTime) values ('M1', '2029-12-31 23:59:59', '2029-12-20 10:00:00')");
            Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10019", lock_status = 1 });

            var info = Service.Post("zaltavo/carinfo/get", new { smallarea_number = "A", plate_number = "粤B10019", parking_place = "P1", identify_type = "1" });
            Assert.Equal(1, (int)info["status"]);
            Assert.Equal(1, (int)info["data"]["lock_status"]);
            // Both values are Unix seconds of local times: begin_time from the payment's
            // PreExpiry, end_time from the card's expiry.
            Assert.Equal(new DateTimeOffset(new DateTime(2029, 12, 31, 23, 59, 59, DateTimeKind.Local)).ToUnixTimeSeconds(), (long)info["data"]["begin_time"]);
            Assert.Equal(new DateTimeOffset(new DateTime(2030, 1, 31, 23, 59, 59, DateTimeKind.Local)).ToUnixTimeSeconds(), (long)info["data"]["end_time"]);

            // The rate is tariff 1's 300 per month (duration unit M); identify_type is accepted
            // here as a number and above as a string.
            var rate = Service.Post("zaltavo/carrateinfo/get", new { smallarea_number = "A", plate_number = "粤B10019", parking_place = "P1", identify_type = 1 });
            Assert.Equal("成功", (string)rate["msg"]);
            Assert.Equal(300m, (decimal)rate["data"]["currency_amount"]);
            Assert.Equal("M", (string)rate["data"]["duration_unit"]);

            // An unknown plate answers status 0 with the not-found message.
            var none = Service.Post("zaltavo/carinfo/get", new { smallarea_number = "A", plate_number = "粤B19999", parking_place = "P1", identify_type = "1" });
            Assert.Equal(0, (int)none["status"]);
            Assert.Equal("找不到车牌", (string)none["msg"]);
        }

        // ---------- Welvavel (guidance screens and parking lights) ----------

        [Fact]
        public void WelvavelSetDeviceInfoRenamesTheLight()
        {
            Db.Execute("delete from PLS_ParkingLightInfo", "insert into PLS_ParkingLightInfo(ParkingLightNo, ParkingLightName) values ('PL1', '旧名')");

            // deviceType 1 renames a light in PLS_ParkingLightInfo; these routes answer 0 for
            // success and 1 for failure.
            var res = Service.Post("welvavel/device/set", new { deviceId = "PL1", deviceName = "一号灯", deviceType = "1" });
            Assert.Equal(0, (int)res["code"]);
            Assert.Equal("一号灯", Db.Single<string>("select ParkingLightName from PLS_ParkingLightInfo where ParkingLightNo = 'PL1'"));

            var missing = Service.Post("welvavel/device/set", new { deviceId = "PL9", deviceName = "x", deviceType = "1" });
            Assert.Equal(1, (int)missing["code"]);
            Assert.Equal("设备不存在", (string)missing["message"]);
            // deviceType 9 is refused even for an existing light.
            Assert.Equal("设备类型不支持", (string)Service.Post("welvavel/device/set", new { deviceId = "PL1", deviceName = "x", deviceType = "9" })["message"]);
        }

        [Fact]
        public void WelvavelRedGreenLightListPagesTheLights()
        {
            Db.Execute("delete from PLS_ParkingLightInfo",
                "insert into PLS_ParkingLightInfo(ParkingLightNo, ParkingLightName) values ('PL1', '一号'), ('PL2', '二号'), ('PL3', '三号')");

            // Three lights in pages of 2 give 2 pages, and page 2 holds only PL3; each light lists
            // the colours [1,2,3,7].
            var res = Service.Post("welvavel/redgreenlight/list", new { pageNo = 2, pageSize = 2 });
            Assert.Equal(0, (int)res["code"]);
            Assert.Equal(2, (int)res["data"]["totalPage"]);
            var devices = (JArray)res["data"]["devices"];
            Assert.Equal("PL3", (string)devices.Single()["deviceId"]);
            Assert.Equal(new[] { 1, 2, 3, 7 }, devices.Single()["color"].Select(c => (int)c));
        }

        [Fact]
        public void WelvavelGuideLedListListsTheGuideScreens()
        {
            // Only LED1, with LedType 10, is listed as a guide screen, while LED2 with type 1 is
            // left out. number is RemainCarNum as text.
            Db.Execute("delete from PLS_LEDINFO", "insert into PLS_LEDINFO(LEDNO, LEDNAME, LedType, RemainCarNum) values ('LED1', '入口屏', 10, 12), ('LED2', '别的屏', 1, 5)");

            var res = Service.Post("welvavel/guideled/list", new { });
            var devices = (JArray)res["data"]["devices"];
            Assert.Equal("LED1", (string)devices.Single()["deviceId"]);
            Assert.Equal("12", (string)devices.Single()["number"]);
        }

        [Fact]
        public void WelvavelSetRedGreenLightRejectsAColorTheSystemDoesNotUse()
        {
            // Colour 3 does not match the configured light colours, so the answer is 500 naming
            // the device and colour. An empty device list is refused.
            var res = Service.Post("welvavel/redgreenlight/set", new { devices = new[] { new { deviceId = "PL1", color = "3" } } });
            Assert.Equal(500, (int)res["code"]);
            Assert.Equal("车位指示灯的颜色与系统设置不匹配：PL1=>3", (string)res["message"]);
            Assert.Equal("设备列表为空", (string)Service.Post("welvavel/redgreenlight/set", new { devices = new object[0] })["message"]);
        }

        [Fact]
        public void WelvavelSetGuideLedSendsTheCountArrowAndColourToTheCenter()
        {
            // Clears the center's record, so the single SetLedRemain seen below comes from this
            // request.
            Center.Reset();
            Db.Execute("delete from PLS_LEDINFO", "insert into PLS_LEDINFO(LEDNO, LEDNAME, LedType, RemainCarNum, ArrowAction) values ('LED1', '入口屏', 10, 12, 1)");

            // Colour 04 with direction left must reach the center as ArrowColor 1 and ArrowAspect
            // 5, with number as RemainCarNum.
            var res = Service.Post("welvavel/guideled/set", new
            {
                devices = new[] { new { deviceId = "LED1", showInfo = new { number = "30", color = "04", directionDisplay = "1", direction = "left", directionPosition = "left" } } }
            });
            Assert.Equal(0, (int)res["code"]);
            // sent on a background thread
            var sent = Center.ReceivedAll("SetLedRemain");
            // Polls up to 50 times at 100 ms, about five seconds, before Single checks for exactly
            // one call.
            for (int i = 0; i < 50 && sent.Count == 0; i++)
            {
                Thread.Sleep(100);
                sent = Center.ReceivedAll("SetLedRemain");
            }
            var info = sent.Single()["info"];
            Assert.Equal("LED1", (string)info["LedNo"]);
            Assert.Equal(30, (int)info["RemainCarNum"]);
            Assert.Equal(5, (int)info["ArrowAspect"]);
            Assert.Equal(1, (int)info["ArrowColor"]);

            var unknown = Service.Post("welvavel/guideled/set", new
            {
                devices = new[] { new { deviceId = "LED9", showInfo = new { number = "30", color = "04", directionDisplay = "0" } } }
            });
            // An unknown screen answers code 1 with its id in the message.
            Assert.Equal(1, (int)unknown["code"]);
            Assert.Equal("引导屏不存在：LED9。", (string)unknown["message"]);
        }

        // ---------- Torrozo ----------

        [Fact]
        public void TorrozoParkLotInfoReportsTheParkFromTheSettings()
        {
            // parkname and coordx come back as text.
            var res = Service.Post("torrozo/parklot/info", new { });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("示例停车场", (string)res["data"]["parkname"]);
            Assert.Equal("113.9", (string)res["data"]["coordx"]);
        }

        [Fact]
        public void TorrozoParkInOutRecordListsTheExitsOfThePeriodWithPhotos()
        {
            // C02 and C01 supply the entry and exit lane names. Of the three stays, only 801 has
            // an entry photo and leaves within the queried day.
            Db.Execute("delete from Park_InOutData", "delete from Park_InOutDataDetail", "delete from Park_Controller",
                "insert into Park_Controller(ControllerNO, DeviceID, FullName) values ('C01', 7, '1号出口'), ('C02', 8, '1号入口')",
                "insert into Park_InOutData(CardInOutID, CardNo, LicensePlate, InDateTime, LeaveDateTime, Uploaded) values"
                    + " (801, '粤B10020', '粤B10020', '2024-05-01 08:00:00', '2024-05-01 10:30:15', null),"
                    + " (802, '粤B10021', '粤B10021', '2024-05-01 08:00:00', '2024-05-01 09:00:00', null),"
                    + " (803, '粤B10022', '粤B10022', '2024-05-02 08:00:00', '2024-05-02 09:00:00', null)",
                "insert into Park_InOutDataDetail(CardInOutID, OutDateTime, Photo_In, Photo_Out, InControllerNo, OutControllerNo) values"
                    + @" (801, '2024-05-01 10:30:15', 'D:\CarPictures\2024\05\in801.jpg', 'D:\CarPictures\2024\05\out801.jpg', 'C02', 'C01'),"
                    + " (802, '2024-05-01 09:00:00', '', '', 'C02', 'C01'),"
                    + @" (803, '2024-05-02 09:00:00', 'D:\CarPictures\803.jpg', '', 'C02', 'C01')");

            // 802 has no entry photo and is left out, 803 left after the period
            var res = Service.Post("torrozo/parkinout/record", new { timein = "20240501000000", timeout = "20240501235959" });
            // timein and timeout are yyyyMMddHHmmss strings bounding the exit time.
            Assert.Equal(200, (int)res["code"]);
            var record = res["data"].Single();
            Assert.Equal(801, (int)record["id"]);
            Assert.Equal("1号入口", (string)record["lanein"]);
            Assert.Equal("1号出口", (string)record["laneout"]);
            // The link is the torrozo.picture.url setting plus the stored path after its picture
            // folder, with backslashes turned into slashes.
            Assert.Equal(ConfigurationManager.AppSettings["torrozo.picture.url"] + "/2024/05/out801.jpg", (string)record["picoutlink"]);
            // From 08:00:00 to 10:30:15 is 2 hours 30 minutes 15 seconds, written in the handler's
            // hour-minute-second format.
            Assert.Equal("2时30分15秒", (string)record["parktime"]);
        }

        // ---------- Norretec ----------

        [Fact]
        public void NorretecGetCarInfoReportsAnUnknownPlate()
        {
            // An unknown plate answers errorCode "1" and errorMsg rather than the code/message
            // fields of the other routes.
            var res = Service.Post("norretec/carinfo/get", new { plateNo = "粤B19999" });
            Assert.Equal("1", (string)res["errorCode"]);
            Assert.Equal("找不到车牌", (string)res["errorMsg"]);
        }
    }
}
