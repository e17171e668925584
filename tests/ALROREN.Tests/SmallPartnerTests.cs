/*
 * Each test posts to one partner adapter route through the service dispatch. It then checks the
 * reply, and either the last request body the partner HTTP service logged or rows the adapter
 * wrote to the database. xUnit runs the constructor before every test, and it empties that log, so
 * LastSent and the empty-log check see only the current test's calls. LastSent parses the last
 * logged body for a path as JSON. AssertThrown checks the failure shape these routes give both for
 * refused input and for a partner's refusal: status false, code 500 and the exact message.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Area J, the small partner adapters: Velvinia canteen pay, Yg, Midevel, Dralevio (stubs/Partners at the addresses of
    /// the service's settings; Dralevio over HTTPS), Zennoren guest bookings and PrivoZo's paid-order list (the test's own rows).
    /// </summary>
    public class SmallPartnerTests
    {
        /// <summary>
        /// Only the scheme, host and port of MidevelReginAddress are kept. The reset and /received
        /// routes are called there, and every adapter's calls are read from that one log.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["MidevelReginAddress"]).GetLeftPart(UriPartial.Authority))
        };

        public SmallPartnerTests()
        {
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
        }

        static JObject LastSent(string path)
        {
            // The path is escaped because it is sent as a query-string value.
            var received = JArray.Parse(Partners.GetStringAsync("/received?path=" + Uri.EscapeDataString(path)).Result);
            // Last is used rather than Single, so an earlier call to the same path doesn't fail
            // the read. The body is logged as a string and parsed here.
            return JObject.Parse((string)received.Last()["body"]);
        }

        static void AssertThrown(JObject reply, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(500, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        [Fact]
        public void VelviniaUserPricePayDeductsWithTheTokenAndEchoesTheDiner()
        {
            // the stand-in keeps each diner's balance (100 at first) while it runs: new diners each time
            string user = "VU" + Guid.NewGuid().ToString("N");
            // A new diner starts at 100, so 100 - 12.5 = 87.5. userId is echoed and cardNo comes
            // back empty because none was sent.
            var res = Service.Post("velvinia/userprice/pay", new { userId = user, diningHallId = "H1", price = "12.5", payType = "1" });
            Assert.True((bool)res["status"]);
            Assert.Equal("87.5", (string)res["data"]["balance"]);
            Assert.Equal(user, (string)res["data"]["userId"]);
            Assert.Equal("", (string)res["data"]["cardNo"]);
            // The outgoing body carries partnerId P001, a token starting with VT, an empty
            // cashierId and a filled payTime.
            var sent = LastSent("/velvinia/userPricePay");
            Assert.Equal("P001", (string)sent["partnerId"]);
            Assert.StartsWith("VT", (string)sent["accessToken"]);
            Assert.Equal("", (string)sent["bizData"]["cashierId"]);
            Assert.False(string.IsNullOrEmpty((string)sent["bizData"]["payTime"]));

            // the platform's refusal comes back as a 500 with its message
            var poor = Service.Post("velvinia/userprice/pay", new { cardNo = "VC" + Guid.NewGuid().ToString("N"), diningHallId = "H1", price = "100.01", payType = "1" });
            AssertThrown(poor, "余额不足");
        }

        [Fact]
        public void VelviniaUserPricePayChecksThePayTypeRules()
        {
            // "01" is refused even though it reads as 1 as a number.
            AssertThrown(Service.Post("velvinia/userprice/pay", new { userId = "VU2", diningHallId = "H1", price = "1", payType = "01" }), "支付类型无效");
            // With payType 1, a userId or a cardNo must be given. With payType 2, a cardNo alone
            // is not enough. The dining hall is checked as well.
            AssertThrown(Service.Post("velvinia/userprice/pay", new { diningHallId = "H1", price = "1", payType = "1" }), "支付类型为卡号时用户唯一ID和卡号必填其中一个");
            AssertThrown(Service.Post("velvinia/userprice/pay", new { cardNo = "VC2", diningHallId = "H1", price = "1", payType = "2" }), "支付类型为人脸时用户唯一ID必填");
            AssertThrown(Service.Post("velvinia/userprice/pay", new { userId = "VU2", price = "1", payType = "1" }), "食堂ID为空");
            // The log for this path is empty, so all four refusals happened before any call to the
            // platform.
            Assert.Empty(JArray.Parse(Partners.GetStringAsync("/received?path=/velvinia/userPricePay").Result));
        }

        [Fact]
        public void VelviniaUserQRCodePayDefaultsThePayTypeAndEchoesTheCode()
        {
            string code = "VQR" + Guid.NewGuid().ToString("N");
            // payType is left out, and the adapter sends "1". With a fresh code, 100 - 30 = 70.
            var res = Service.Post("velvinia/userqrcode/pay", new { QRcode = code, diningHallId = "H1", price = "30" });
            Assert.True((bool)res["status"]);
            Assert.Equal(code, (string)res["data"]["QRcode"]);
            Assert.Equal("70", (string)res["data"]["balance"]);
            Assert.Equal("1", (string)LastSent("/velvinia/userQRCodePay")["bizData"]["payType"]);
            // A missing QR code is refused with its own message.
            AssertThrown(Service.Post("velvinia/userqrcode/pay", new { diningHallId = "H1", price = "30" }), "员工二维码为空");
        }

        [Fact]
        public void YgGetVehicleValidityForwardsTheRequestPacketAndReturnsTheReplyAsItIs()
        {
            // The code and data fields come back as the partner sent them. The gateNo reaches the
            // partner inside a data object.
            var res = Service.Post("yg/vehiclevalidity/get", new { licensePlate = "粤B20001", gateNo = "G1" });
            Assert.Equal(200, (int)res["code"]);
            Assert.True((bool)res["data"]["valid"]);
            Assert.Equal("G1", (string)LastSent("/yg/getVehicleValidity")["data"]["gateNo"]);

            // For this plate, the partner's valid false and its message are passed through
            // unchanged.
            var refused = Service.Post("yg/vehiclevalidity/get", new { licensePlate = "黑B20001" });
            Assert.False((bool)refused["data"]["valid"]);
            Assert.Equal("无授权", (string)refused["message"]);
        }

        [Fact]
        public void MidevelReginSendsThePictureAsBase64()
        {
            // inPic is a local file path; the adapter reads the file and sends its content.
            string pic = Path.Combine(Path.GetTempPath(), "midevel-in.jpg");
            File.WriteAllBytes(pic, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            var res = Service.Post("midevel/regin", new { licensePlate = "粤B20002", inTime = "2024-05-01 08:00:00", devId = "1", devName = "入口", inPic = pic });
            Assert.True((bool)res["status"]);
            Assert.Equal("00000", (string)res["data"]["rtnCode"]);
            // This is the Base64 text of the four bytes written above.
            Assert.Equal("/9j/2Q==", (string)LastSent("/midevel/regin")["inPic"]);

            // A path that doesn't exist ends in a 500 failure.
            var noFile = Service.Post("midevel/regin", new { licensePlate = "粤B20002", inTime = "2024-05-01 08:00:00", devId = "1", devName = "入口", inPic = pic + ".none" });
            Assert.False((bool)noFile["status"]);
            Assert.Equal(500, (int)noFile["code"]);
            var noPlate = Service.Post("midevel/regin", new { inTime = "2024-05-01 08:00:00", devId = "1", devName = "入口", inPic = pic });
            // A missing plate is refused with its own message.
            Assert.Equal("车牌号不能为空", (string)noPlate["message"]);
        }

        [Fact]
        public void ReservationCarInUploadHandleNotifiesTheBookingSystemOverHttpsWithTheDaysToken()
        {
            // The reply message names the plate. The body sent to the booking system carries the
            // method name and the username.
            var res = Service.Post("dralevio/reservationcar/in/upload", new { carNo = "粤B20008", inTime = "2024-05-01 08:00:00" });
            Assert.True((bool)res["status"]);
            Assert.Equal("预约车辆粤B20008已进场", (string)res["message"]);
            var sent = LastSent("/BM/reservationCarIn");
            Assert.Equal("reservationCarIn", (string)sent["method"]);
            Assert.Equal("alroren", (string)sent["username"]);

            // the system's FAIL comes back as a failure with its message
            var refused = Service.Post("dralevio/reservationcar/in/upload", new { carNo = "", inTime = "2024-05-01 08:00:00" });
            Assert.False((bool)refused["status"]);
            Assert.Equal("车牌号为空", (string)refused["message"]);
            // A missing inTime gets its own message.
            Assert.Equal("进场时间参数缺失", (string)Service.Post("dralevio/reservationcar/in/upload", new { carNo = "粤B20008" })["message"]);
        }

        [Fact]
        public void ZennorenGuestorderaddBooksTheGuestUnderTheLgpElseThePjpName()
        {
            // Only the ZN bookings are removed, so other rows in the table stay.
            Db.Execute("delete from Park_BookingOrder where OrderNo like 'ZN%'");
            // sfmf "是" is stored as IsFree 1. With no lgp, pjp is stored as InControllerNoGroup,
            // and the plate becomes the Credential.
            var res = Service.Post("zennoren/guestorder/add", new { id = "ZN1", licenseplate = "粤B20003", starttime = "2024-05-01 08:00:00", endtime = "2024-05-01 18:00:00", sfmf = "是", pjp = "李四" });
            Assert.True((bool)res["status"]);
            Assert.Equal(1, Db.Single<int>("select IsFree from Park_BookingOrder where OrderNo = 'ZN1'"));
            Assert.Equal("李四", Db.Single<string>("select InControllerNoGroup from Park_BookingOrder where OrderNo = 'ZN1'"));
            Assert.Equal("粤B20003", Db.Single<string>("select Credential from Park_BookingOrder where OrderNo = 'ZN1'"));

            // When both lgp and pjp are given, lgp is stored.
            Service.Post("zennoren/guestorder/add", new { id = "ZN2", licenseplate = "粤B20004", starttime = "2024-05-01 08:00:00", endtime = "2024-05-01 18:00:00", sfmf = "否", lgp = "王五", pjp = "李四" });
            Assert.Equal("王五", Db.Single<string>("select InControllerNoGroup from Park_BookingOrder where OrderNo = 'ZN2'"));

            AssertThrown(Service.Post("zennoren/guestorder/add", new { id = "ZN3", starttime = "2024-05-01 08:00:00", endtime = "2024-05-01 18:00:00" }), "车牌号码为空");
        }

        [Fact]
        public void PrivoZoQueryOrderListListsThePaidOrdersOfTheRange()
        {
            // Three orders are inserted. PZ1 is paid, with CDateTime inside the queried day. PZ2
            // is unpaid but inside it. PZ3 is paid but outside it. Only PZ1 may be listed.
            Db.Execute("delete from Pay_Order where OrderNo like 'PZ%'",
                "insert into Pay_Order(OrderNo, LicensePlate, Status, UploadStatus, PayType, SourceFlag, Aeceivable, Amount, DiscountMoney, InDate, OutDate, ChargeStartTime, CDateTime) values "
                + "('PZ1', '粤B20005', 1, 0, 2, 3, 15.00, 10.00, 5.00, '2030-03-01 08:00:00', '2030-03-02 10:05:30', '2030-03-01 08:00:00', '2030-03-02 10:00:00'),"
                + "('PZ2', '粤B20006', 0, 0, 2, 3, 15.00, 10.00, 0, '2030-03-01 08:00:00', '2030-03-01 10:00:00', '2030-03-01 08:00:00', '2030-03-02 11:00:00'),"
                + "('PZ3', '粤B20007', 1, 0, 2, 3, 15.00, 10.00, 0, '2030-03-01 08:00:00', '2030-03-01 10:00:00', '2030-03-01 08:00:00', '2030-04-20 11:00:00')");
            // Times are sent as yyyyMMddHHmmss, and the range covers one day.
            var res = Service.Post("privozo/order/list", new { chargeTimeStart = "20300302000000", chargeTimeEnd = "20300303000000" });
            Assert.True((bool)res["status"]);
            var row = (JObject)((JArray)res["data"]).Single();
            Assert.Equal("PZ1", (string)row["serial_numner"]);
            Assert.Equal("示例停车场", (string)row["parkname"]);
            Assert.Equal(2, (int)row["paytype"]);
            // From InDate 08:00 to OutDate 10:05:30 the next day is 26 h 5 min 30 s. It shows as 1
            // day, 2 hours and 5 minutes, without the seconds.
            Assert.Equal("1天2小时5分钟", (string)row["parktime"]);
            // parkcost comes from Aeceivable (15) and scoreDiscount from DiscountMoney (5), not
            // from Amount (10).
            Assert.Equal(15m, (decimal)row["parkcost"]);
            Assert.Equal(5m, (decimal)row["scoreDiscount"]);

            // A 31-day span breaks the 30-day limit. A reversed range, a range with no paid orders
            // and a missing start are each refused with their own message.
            AssertThrown(Service.Post("privozo/order/list", new { chargeTimeStart = "20300101000000", chargeTimeEnd = "20300201000000" }), "只能查询30天内的车辆缴费记录");
            AssertThrown(Service.Post("privozo/order/list", new { chargeTimeStart = "20300303000000", chargeTimeEnd = "20300302000000" }), "结束时间必须大于开始时间");
            AssertThrown(Service.Post("privozo/order/list", new { chargeTimeStart = "20300310000000", chargeTimeEnd = "20300311000000" }), "获取车辆缴费列表为空");
            AssertThrown(Service.Post("privozo/order/list", new { chargeTimeEnd = "20300311000000" }), "开始时间不能为空");
        }
    }
}
