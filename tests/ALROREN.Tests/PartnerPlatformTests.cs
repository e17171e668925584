/*
 * Posts to the service's partner routes and checks both the replies and the requests the service
 * passes on. Partners is a second HTTP client that points at the test server: /received lists the
 * requests recorded for a path, /test/paid marks a value as paid, and /test/reset clears that
 * server. Center records calls made to the center. The constructor resets both servers before
 * every test. Tests seed the database with SpaceMap, Tariff and Enter, so routes read only rows
 * the test itself wrote. Refused requests share one reply shape, which AssertError checks.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// More third-party platform adapters (area J): the Alvebex mall app's queries and fee payment, Norretec's
    /// monthly-card payment, Baidu's booking spaces, LvDeng's in/out checks, the Xinghe IoT pass check and the Ralleren
    /// cloud. The platforms are stubs/Partners (and the center stand-in) at the addresses of the service's settings.
    /// </summary>
    public class PartnerPlatformTests
    {
        /// <summary>
        /// GetLeftPart(UriPartial.Authority) keeps only the scheme, host and port of the setting,
        /// so the root-relative paths below always resolve at the server root. The client is static
        /// and shared by all tests.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["hld.park.address"]).GetLeftPart(UriPartial.Authority))
        };

        public PartnerPlatformTests()
        {
            // .Result blocks until the reset is done. EnsureSuccessStatusCode throws on a
            // non-success status, so no test starts while the server still holds records from an
            // earlier test.
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
            Center.Reset();
        }

        static JArray Received(string path)
        {
            // The path is escaped because it goes in a query value. The reply is a JSON array of
            // recorded requests, and each holds its "body" as a string that the tests parse as
            // JSON or as form data.
            return JArray.Parse(Partners.GetStringAsync("/received?path=" + Uri.EscapeDataString(path)).Result);
        }

        static void MarkPaid(string orderNo)
        {
            Partners.PostAsync("/test/paid?orderNo=" + Uri.EscapeDataString(orderNo), null).Result.EnsureSuccessStatusCode();
        }

        static void AssertError(JObject reply, string message)
        {
            // A refused request has status false, code 500 and a message. This differs from the
            // route-specific fields (resCode, errono, errorCode) that the routes use for business
            // results.
            Assert.False((bool)reply["status"]);
            Assert.Equal(500, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        /// <summary>Floor B1 with space L001 "A-001" in area A1 (PLS map), as the guidance system keeps it.</summary>
        static void SpaceMap()
        {
            // The keys chain a space to its floor: space L001 has map M1, M1's PID 7 is the list
            // row whose CID is 5, and category 5 is floor B1. A second floor with space L002
            // (B-001) lets the floor filters exclude something.
            Db.Execute("delete from PLS_Category", "delete from PLS_List", "delete from PLS_MapInfo", "delete from PLS_AreaInfo",
                "delete from PLS_ParkLotInfo", "delete from PLS_ParkLotStatus_Fix", "delete from PLS_LEDINFO", "delete from PLS_ParkLotLed",
                "insert into PLS_Category(AUTOID, Code, FullName) values (5, 'Floor', 'B1'), (6, 'Floor', 'B2')",
                "insert into PLS_List(AutoID, CID) values (7, 5), (8, 6)",
                "insert into PLS_MapInfo(MapNo, PID) values ('M1', 7), ('M2', 8)",
                "insert into PLS_AreaInfo(AreaName, AreaNo, MapNo) values ('A区', 'A1', 'M1'), ('B区', 'B1', 'M2')",
                "insert into PLS_ParkLotInfo(ParkLotNo, ParkLotName, MapNo, AreaNo) values ('L001', 'A-001', 'M1', 'A1'), ('L002', 'B-001', 'M2', 'B1')");
        }

        /// <summary>Small cars' tariff: 15 free minutes, 5 yuan for the first hour, 2 yuan per started half hour after.</summary>
        static void Tariff()
        {
            // Clears the entry, payment, toll and charge tables before seeding the tariff, so no
            // earlier test's rows for the same plates can change a fee.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost", "delete from Pay_Order",
                "delete from Park_TollData", "delete from Park_InChargeCenter", "delete from Park_InChargeTemp", "delete from Park_TariffM",
                "delete from Park_ChargePeriod", "delete from Park_CarType",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 0)",
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (1, 1, 2, 0)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (1, '全天', 15, 60, 5, 30, 2, 0, 0)");
        }

        static void Enter(string plate, DateTime inTime)
        {
            // The detail row copies the CardInID that the first insert generated by selecting on
            // the plate. Calling Enter twice for one plate would add a detail row for each of its
            // entry rows.
            Db.Execute(string.Format(
                "insert into Park_InData(CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime) values ('{0}', '{0}', '{0}', 4, 1, 1, '{1:yyyy-MM-dd HH:mm:ss}')",
                plate, inTime), "insert into Park_InDataDetail(CardInID, InControllerNo, InDateTime) select CardInID, 'C01', InDateTime from Park_InData where LicensePlate = '" + plate + "'");
        }

        // ---------- Alvebex (the mall app): replies {data, resCode, resMsg}; the park is section c's branch ----------

        [Fact]
        public void AlvebexFreeSpaceNumGivesTheAreasFreeSpaces()
        {
            // With no entries, no counter records and no MonthReserve setting, the free count
            // below is the full Total of 100.
            Db.Execute("delete from Park_InData", "delete from Park_AreaParams", "delete from Park_CounterRecord",
                "delete from Sys_InfoSet where ItemName = 'MonthReserve'",
                "insert into Park_AreaParams(AreaID, AreaNo, Total) values (1, 'A1', 100)");

            // parkId "1" matches AreaID 1, and the reply reports the area's AreaNo as parkName.
            var res = Service.Post("alvebex/freespacenum/get", new { parkId = "1" });
            Assert.Equal(0, (int)res["resCode"]);
            var area = res["data"].Single();
            Assert.Equal(1, (int)area["parkId"]);
            Assert.Equal("A1", (string)area["parkName"]);
            Assert.Equal(100, (int)area["freeSpaceNum"]);

            // an area that does not exist is an error in the reply, a park id that is no number a refused request
            Assert.Equal(1, (int)Service.Post("alvebex/freespacenum/get", new { parkId = "9" })["resCode"]);
            // parkId "9" is a number with no area behind it and gets resCode 1. "P1" is not a
            // number and gets the refusal reply.
            AssertError(Service.Post("alvebex/freespacenum/get", new { parkId = "P1" }), "无效的车场ID");
        }

        [Fact]
        public void AlvebexCarLocInfoListFindsTheCarsSpaceAndEntryTime()
        {
            SpaceMap();
            Tariff();
            // The space row says L001 holds the plate since 08:30, while the entry record says
            // 08:25. The entryTime checked below is 08:25, so it comes from the entry record.
            Db.Execute("insert into PLS_ParkLotStatus_Fix(ParkLotNo, Status, LicensePlateNo, InDate, ImgDataPath) values ('L001', 1, '苏A10001', '2024-05-01 08:30:00', '')");
            Enter("苏A10001", new DateTime(2024, 5, 1, 8, 25, 0));

            var res = Service.Post("alvebex/carlocinfo/list", new { plateNo = "苏A10001" });
            Assert.Equal(0, (int)res["resCode"]);
            Assert.Equal(1, (int)res["data"]["count"]);
            var car = res["data"]["list"].Single();
            Assert.Equal(1001, (int)car["parkId"]);
            Assert.Equal("示例停车场", (string)car["parkName"]);
            Assert.Equal("A-001", (string)car["spaceNo"]);
            Assert.Equal("B1", (string)car["floorName"]);
            Assert.Equal("2024-05-01 08:25:00", (string)car["entryTime"]);

            // a car on no space gets no data; a request without plate is refused
            Assert.Null(Service.Post("alvebex/carlocinfo/list", new { plateNo = "苏A19999" })["data"]);
            // Sending only parkId leaves the plate empty, which is refused before any lookup.
            AssertError(Service.Post("alvebex/carlocinfo/list", new { parkId = "1001" }), "车牌号为空");
        }

        [Fact]
        public void AlvebexSpaceInfoListsTheSpacesOfAFloor()
        {
            SpaceMap();
            // L001 is occupied and L002 is empty with a null InDate. They are on floors B1 and B2,
            // so the floor filter has one space to drop.
            Db.Execute("insert into PLS_ParkLotStatus_Fix(ParkLotNo, Status, LicensePlateNo, InDate, ImgDataPath) values ('L001', 1, '苏A10002', '2024-05-01 08:30:00', ''), ('L002', 0, '', null, '')");

            // With no floorName, both spaces come back. Filtering by B1 keeps only L001, through
            // the floor chain SpaceMap seeded.
            var all = Service.Post("alvebex/spaceinfo/get", new { });
            Assert.Equal(2, all["data"].Count());

            var b1 = Service.Post("alvebex/spaceinfo/get", new { floorName = "B1" });
            var space = b1["data"].Single();
            Assert.Equal("A-001", (string)space["spaceNo"]);
            Assert.Equal("A区", (string)space["area"]);
            Assert.Equal(1, (int)space["status"]);
            Assert.Equal(1001, (int)space["parkId"]);
        }

        [Fact]
        public void AlvebexTrafficCountsEntriesAndExitsOfThePeriod()
        {
            // Both the current-entry tables and the in-out tables are cleared, so the counts come
            // only from rows this test adds.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_InOutData", "delete from Park_InOutDataDetail");
            Enter("苏A10003", new DateTime(2024, 5, 1, 9, 0, 0));
            Enter("苏A10004", new DateTime(2024, 5, 2, 9, 0, 0));

            // The window is given as yyyyMMddHHmmss and covers one day. The second car entered the
            // next day, so inNum is 1.
            var res = Service.Post("alvebex/traffic/get", new { startTime = "20240501000000", endTime = "20240501235959" });
            Assert.Equal(0, (int)res["resCode"]);
            Assert.Equal(1, (int)res["inNum"]);
            Assert.Equal(0, (int)res["outNum"]);

            // a car that came in the day before and left in the period is an exit only
            Db.Execute("insert into Park_InOutData(CardInOutID, LicensePlate, AreaID, InDateTime, LeaveDateTime) values (701, '苏A10005', 1, '2024-04-30 20:00:00', '2024-05-01 08:00:00')");
            res = Service.Post("alvebex/traffic/get", new { startTime = "20240501000000", endTime = "20240501235959" });
            Assert.Equal(1, (int)res["inNum"]);
            Assert.Equal(1, (int)res["outNum"]);
        }

        [Fact]
        public void AlvebexParkingFeeIsQueriedInFenAndPaidByItsFeeId()
        {
            Tariff();
            // The entry is set relative to now because the fee is worked out up to the current
            // time. 85 minutes is 60 plus 25, which is one started half hour: 5 + 2 = 7 yuan,
            // reported as 700 fen.
            Enter("苏A10005", DateTime.Now.AddMinutes(-85));

            var fee = Service.Post("alvebex/parkingpaymentinfo/get", new { plateNo = "苏A10005" });
            Assert.Equal(0, (int)fee["resCode"]);
            // 85 minutes: 5 yuan for the first hour and 2 for the started half hour
            Assert.Equal(700, (int)fee["unPayAmount"]);
            Assert.Equal(700, (int)fee["totalAmount"]);
            // feeId is the Pay_Order number, which is why the status check below looks the order
            // up by it.
            string feeId = (string)fee["feeId"];
            Assert.False(string.IsNullOrEmpty(feeId));

            var paid = Service.Post("alvebex/parkingfee/pay", new
            {
                feeId, orderNo = "ALV0001", plateNo = "苏A10005", unPayAmount = 700, amount = 700, payType = 1,
                payTime = DateTime.Now.ToString("yyyyMMddHHmmss")
            });
            Assert.Equal(0, (int)paid["resCode"]);
            Assert.Equal(1, Db.Single<int>("select Status from Pay_Order where OrderNo = '" + feeId + "'"));

            // the order cannot be paid twice; a car not in the park has no fee; plate or barcode is required
            Assert.Equal("订单已支付", (string)Service.Post("alvebex/parkingfee/pay", new { feeId, plateNo = "苏A10005", amount = 700 })["resMsg"]);
            Assert.Equal(1, (int)Service.Post("alvebex/parkingpaymentinfo/get", new { plateNo = "苏A19998" })["resCode"]);
            AssertError(Service.Post("alvebex/parkingpaymentinfo/get", new { parkId = "1001" }), "车牌号或条形码必须输入一个");

            // a ticket card is queried and paid by its barcode, the card's NumNo
            Db.Execute("delete from Pub_CardInfo where CardNo = 'T0006'", "insert into Pub_CardInfo(CardNo, CardID, NumNo) values ('T0006', 'T0006', 'N0006')",
                "insert into Park_InData(CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime) values ('T0006', 'T0006', '', 1, 1, 1, '"
                    + DateTime.Now.AddMinutes(-85).ToString("yyyy-MM-dd HH:mm:ss") + "')",
                "insert into Park_InDataDetail(CardInID, InControllerNo, InDateTime) select CardInID, 'C01', InDateTime from Park_InData where CardNo = 'T0006'");
            // The ticket card has an empty plate, so only the barcode can find it. The barcode is
            // the card's NumNo, and the same 85 minutes again come to 700.
            var ticket = Service.Post("alvebex/parkingpaymentinfo/get", new { barcode = "N0006" });
            Assert.Equal(700, (int)ticket["unPayAmount"]);
            string ticketFeeId = (string)ticket["feeId"];
            Assert.Equal(0, (int)Service.Post("alvebex/parkingfee/pay", new { feeId = ticketFeeId, barcode = "N0006", unPayAmount = 700, amount = 700, payType = 1,
                payTime = DateTime.Now.ToString("yyyyMMddHHmmss") })["resCode"]);
            Assert.Equal(1, Db.Single<int>("select Status from Pay_Order where OrderNo = '" + ticketFeeId + "'"));
        }

        // ---------- Norretec: monthly-card payment by plate ----------

        [Fact]
        public void NorretecMonthlyCardPaymentExtendsTheCard()
        {
            // The card expires at 23:59:59 on its day, and its month tariff costs 300.
            Db.Execute("delete from Pub_CardInfo", "delete from Park_CardInfo", "delete from Park_CarInfo", "delete from Park_MonthTariff",
                "delete from Park_MonthlyCharge", "delete from Pay_Order",
                "insert into Park_MonthTariff(TariffID, TariffName, Charge) values (1, '月租', 300)",
                "insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('M001', '苏M00001', '苏M00001', 4, 3)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, MonthTariff, ExpiryDate, UserGroupID, CardGroupType) values ('M001', 26, 1, '2030-01-15 23:59:59', 0, 4)");

            // payMos is the number of months to add, and the reply's expireDate is two calendar
            // months later, given as a date only.
            var res = Service.Post("norretec/monthlycard/pay", new { plateNo = "苏M00001", payMos = 2, paytype = 2 });
            Assert.Equal("0", (string)res["errorCode"]);
            Assert.Equal("2030-03-15", (string)res["data"]["expireDate"]);
            // The stored expiry keeps its 23:59:59 time of day after the two-month move.
            Assert.Equal(new DateTime(2030, 3, 15, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = 'M001'"));

            // A plate with no card gets errorCode "1" instead of the refusal reply.
            var unknown = Service.Post("norretec/monthlycard/pay", new { plateNo = "苏M09999", payMos = 1 });
            Assert.Equal("1", (string)unknown["errorCode"]);
        }

        // ---------- Baidu: a booked car's recommended space goes to the booking screen (center's SetBookingLed) ----------

        [Fact]
        public void BaiduRecommendedSpaceIsShownOnTheSpacesBookingScreen()
        {
            SpaceMap();
            // Booking BK1 holds the plate. LED1 is linked to space L001 through PLS_ParkLotLed,
            // and L002 (B-001) is given no LED.
            Db.Execute("delete from Park_BookingOrder",
                "insert into Park_BookingOrder(OrderNo, Credential, StartTime, EndTime, OrderClose) values ('BK1', '苏A10006', '2024-05-01 10:00:00', '2024-05-01 12:00:00', 0)",
                "insert into PLS_LEDINFO(LEDNO, LEDNAME, LedType) values ('LED1', '预约屏1', 10)",
                "insert into PLS_ParkLotLed(ParkLotNo, LedNo) values ('L001', 'LED1')");

            // carplot_id is the space name "A-001", not the space number. The center receives
            // SetBookingLed with the linked LED and the booking's plate.
            var res = Service.Post("baidu/recommendcarport/sync", new { park_id = "1001", park_orderid = "BK1", carplot_id = "A-001", time = "1714528800" });
            Assert.Equal(0, (int)res["errono"]);
            var args = Center.Received("SetBookingLed");
            Assert.Equal("LED1", (string)args["ledNo"]);
            Assert.Equal("苏A10006", (string)args["licensePlate"]);

            // each missing piece has its own code
            Assert.Equal(2, (int)Service.Post("baidu/recommendcarport/sync", new { park_orderid = "BK9", carplot_id = "A-001", time = "1714528800" })["errono"]);
            Assert.Equal(3, (int)Service.Post("baidu/recommendcarport/sync", new { park_orderid = "BK1", carplot_id = "Z-999", time = "1714528800" })["errono"]);
            Assert.Equal(4, (int)Service.Post("baidu/recommendcarport/sync", new { park_orderid = "BK1", carplot_id = "B-001", time = "1714528800" })["errono"]);
            // The calls above omit park_id and still get coded replies, while a wrong park_id of 9
            // is refused outright.
            AssertError(Service.Post("baidu/recommendcarport/sync", new { park_id = "9", park_orderid = "BK1", carplot_id = "A-001", time = "1" }), "无效的车场ID");
        }

        // ---------- LvDeng (绿灯): signed check-order calls for entry (type 0) and release at exit (type 1) ----------

        [Fact]
        public void LvDengParkInAsksThePlatformWithTheChannelsAppId()
        {
            // Channel "2" selects the app id sent to the platform, which ends in _2. The reply's
            // data is the platform's answer.
            var res = Service.Post("cat/park/in/request", new { plate_number = "苏A10007", channel = "2" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("1000", (string)res["data"]);
            // Single holds because the constructor's reset leaves only this test's one check-order
            // call on record.
            var sent = JObject.Parse((string)Received("/hld/checkOrder").Single()["body"]);
            Assert.Equal("alroren-hld_2", (string)sent["app_id"]);
            Assert.Equal(0, (int)sent["type"]);

            AssertError(Service.Post("cat/park/in/request", new { channel = "2" }), "车牌号参数缺失");
        }

        [Fact]
        public void LvDengParkOutReleasesOnlyAPaidCar()
        {
            // The plate has not been marked paid, so the platform's answer is passed on as a
            // failure with its message.
            var unpaid = Service.Post("cat/park/out/request", new { plate_number = "苏A10008" });
            Assert.False((bool)unpaid["status"]);
            Assert.Equal("未支付", (string)unpaid["message"]);

            // After MarkPaid the same call succeeds, and the last recorded check-order call
            // carries type 1.
            MarkPaid("苏A10008");
            var paid = Service.Post("cat/park/out/request", new { plate_number = "苏A10008" });
            Assert.True((bool)paid["status"], (string)paid["message"]);
            Assert.Equal(1, (int)JObject.Parse((string)Received("/hld/checkOrder").Last()["body"])["type"]);
        }

        // ---------- Xinghe IoT (星河物联网): the pass check of customer renvolix, a signed request packet ----------

        [Fact]
        public void PassValidateForwardsASignedPacketAndGivesThePassFlag()
        {
            // Without a CustomerCode row the route turns the request down but still replies with
            // passFlag "0".
            Db.Execute("delete from Sys_InfoSet where SysType = 'System' and ItemName = 'CustomerCode'");
            var other = Service.Post("cat/pass/validate", new { deviceID = "1", carNo = "苏A10009", passTime = "2024-05-01 08:00:00", inOutFlag = "2" });
            Assert.Equal("接口业务不支持此客户编码", (string)other["message"]);
            Assert.Equal("0", (string)other["data"]["passFlag"]);

            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'CustomerCode', 'Renvolix')");
            // The finally block removes the inserted CustomerCode row even when an assertion
            // fails, so it cannot reach other tests.
            try
            {
                var unpaid = Service.Post("cat/pass/validate", new { deviceID = "1", carNo = "苏A10009", passTime = "2024-05-01 08:00:00", inOutFlag = "2" });
                Assert.True((bool)unpaid["status"], (string)unpaid["message"]);
                Assert.Equal("0", (string)unpaid["data"]["passFlag"]);
                Assert.Equal("请先缴费", (string)unpaid["data"]["hintVoice"]);
                // Single holds because this is the first call that reaches the upload path since
                // the reset. The packet's fields sit under Data.
                var sent = JObject.Parse((string)Received("/hy/park/UploadData").Single()["body"]);
                Assert.Equal("UT", (string)sent["From"]);
                // passTime goes as seconds since 1970-01-01 08:00 (UTC+8)
                Assert.Equal("1714521600", (string)sent["Data"]["passTime"]);
                Assert.Equal("2", (string)sent["Data"]["flag"]);

                MarkPaid("苏A10009");
                // After the plate is marked paid, the same request returns passFlag "1".
                var paid = Service.Post("cat/pass/validate", new { deviceID = "1", carNo = "苏A10009", passTime = "2024-05-01 08:00:00", inOutFlag = "2" });
                Assert.Equal("1", (string)paid["data"]["passFlag"]);

                // An inOutFlag of 3 is refused with code 500.
                Assert.Equal(500, (int)Service.Post("cat/pass/validate", new { deviceID = "1", carNo = "苏A10009", passTime = "2024-05-01 08:00:00", inOutFlag = "3" })["code"]);
            }
            finally
            {
                Db.Execute("delete from Sys_InfoSet where SysType = 'System' and ItemName = 'CustomerCode'");
            }
        }

        // ---------- Ralleren (招商 CMPark) cloud: a token per call, then form or JSON calls ----------

        [Fact]
        public void RallerenDiscountPaySendsTheDeductionWithAToken()
        {
            var res = Service.Post("ralleren/discount/pay", new { plate = "苏A10010", timestamp = "2024-05-01 08:00:00", duration = "90", fee = "700" });
            Assert.True((bool)res["status"], (string)res["message"]);
            // The deduction is sent as form data, so the recorded body is parsed as a query
            // string. The token fetched before the call travels as one of its fields.
            var sent = HttpUtility.ParseQueryString((string)Received("/ralleren/discount/pay").Single()["body"]);
            Assert.Equal("RT-alroren-token", sent["token"]);
            Assert.Equal("苏A10010", sent["plate"]);
            Assert.Equal("700", sent["fee"]);

            // Leaving out fee is refused before anything is sent.
            AssertError(Service.Post("ralleren/discount/pay", new { plate = "苏A10010", timestamp = "2024-05-01 08:00:00", duration = "90" }), "缴费金额不能为空或者无效");
        }

        [Fact]
        public void RallerenPlateRecognitionNoticesThePreCarOut()
        {
            var res = Service.Post("ralleren/plate/recognition", new { plate = "苏A10011", color = "blue", timestamp = "1714521600", exit = "C02" });
            Assert.Equal(0, (int)res["code"]);
            // Plate recognition is passed on as JSON to the precarout path with the plate and the
            // exit controller.
            var sent = JObject.Parse((string)Received("/ralleren/precarout").Single()["body"]);
            Assert.Equal("苏A10011", (string)sent["plate"]);
            Assert.Equal("C02", (string)sent["exit"]);

            // Leaving out exit returns a message in the reply instead of a forwarded call.
            Assert.Equal("出口控制器编号不能为空", (string)Service.Post("ralleren/plate/recognition", new { plate = "苏A10011", color = "blue", timestamp = "1714521600" })["message"]);
        }

        [Fact]
        public void RallerenCarPayGivesTheCloudsOrderStatus()
        {
            var unpaid = Service.Post("ralleren/car/pay", new { plate = "苏A10012", timestamp = "1714521600", duration = 90, fee = 700 });
            Assert.Equal(0, (int)unpaid["code"]);
            // The reply's data is the cloud's answer kept as a JSON string, so it is parsed again
            // to read order_status. Marking the plate paid changes it from 0 to 1.
            Assert.Equal(0, (int)JObject.Parse((string)unpaid["data"])["data"]["order_status"]);

            MarkPaid("苏A10012");
            var paid = Service.Post("ralleren/car/pay", new { plate = "苏A10012", timestamp = "1714521600", duration = 90, fee = 700 });
            Assert.Equal(1, (int)JObject.Parse((string)paid["data"])["data"]["order_status"]);

            // A fee of "7.5" is not an integer and is refused, while the integer 700 above is
            // accepted.
            Assert.Equal("缴费金额为空或非整型数字", (string)Service.Post("ralleren/car/pay", new { plate = "苏A10012", timestamp = "1", duration = 90, fee = "7.5" })["message"]);
        }

        [Fact]
        public void DynamicQrcodeComesFromTheCenterForEntryAndExit()
        {
            // Type "2" asks the center's GetDynamicOutQrcode for an exit code with the given
            // deviceId. Leaving out type gives the entry code, and type "5" is refused.
            var exit = Service.Post("cat/dynamic/qrcode/get", new { deviceId = "3", type = "2" });
            Assert.True((bool)exit["status"], (string)exit["message"]);
            Assert.Contains("/qr/out", (string)exit["data"]["qrcode"]);
            Assert.Equal("3", (string)Center.Received("GetDynamicOutQrcode")["deviceId"]);

            Assert.Contains("/qr/in", (string)Service.Post("cat/dynamic/qrcode/get", new { deviceId = "3" })["data"]["qrcode"]);
            AssertError(Service.Post("cat/dynamic/qrcode/get", new { deviceId = "3", type = "5" }), "不支持的二维码类型");
        }
    }
}
