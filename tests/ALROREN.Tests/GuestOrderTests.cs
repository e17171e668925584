/*
 * Exercises the guest-order and SMS routes. Each test posts through Service.Post, then inspects
 * what the center stub recorded (Center.Received / ReceivedAll), the rows the handler changed, or
 * the bodies the partners stub recorded for the SMS gateway. The constructor resets both stubs, so
 * each test sees only its own calls. Guest builds the common request, while User and Setting seed
 * hosts and Guest settings. A test that sets a setting removes it in finally, so the other tests
 * run on the defaults.
 */
using System;
using System.Configuration;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Guest registration at the center (Shake RegisterGuest2/3, or the cloud's AddVisitorOrder when the host must
    /// approve; stubs/Center), and SMS through the gateway of the sms.address setting (stubs/Partners).
    /// </summary>
    public class GuestOrderTests
    {
        /// <summary>
        /// Uses only the scheme, host and port of the sms.address setting, so /test/reset and
        /// /received reach the stub that receives the gateway calls.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["sms.address"]).GetLeftPart(UriPartial.Authority))
        };

        public GuestOrderTests()
        {
            Center.Reset();
            // Blocks on the reset; EnsureSuccessStatusCode fails the constructor if the stub does
            // not answer with success.
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
        }

        static JObject Guest(int credentialType, string credential)
        {
            // A visitor valid for nine hours on one day, which matters once VisitorRetentionTime
            // is set.
            return new JObject
            {
                ["credentialType"] = credentialType,
                ["credential"] = credential,
                ["guestName"] = "访客甲",
                ["guestMobile"] = "13900007599",
                ["usefulDate"] = "2024-06-01 09:00:00",
                ["invaliDate"] = "2024-06-01 18:00:00"
            };
        }

        static void User(string userNo, string name, string mobile, string more = "")
        {
            // Deletes by UserNo or by Mobile first, so reruns and reused mobiles leave one
            // matching host. A non-empty more supplies raw SQL values for the extra RoomID and
            // CompanyName columns.
            Db.Execute(
                string.Format("delete from Pub_HR_User where UserNo='{0}' or Mobile='{1}'", userNo, mobile),
                string.Format("insert into Pub_HR_User(UserNo,FstName,Mobile{3}) values('{0}','{1}','{2}'{4})", userNo, name, mobile,
                    more == "" ? "" : ",RoomID,CompanyName", more == "" ? "" : "," + more));
        }

        static void Setting(string item, string value)
        {
            // A null value leaves the setting absent, which is how the tests restore the default.
            Db.Execute(string.Format("delete from Sys_InfoSet where SysType='Guest' and ItemName='{0}'", item));
            if (value != null)
                Db.Execute(string.Format("insert into Sys_InfoSet(SysType,ItemName,ItemValue) values('Guest','{0}','{1}')", item, value));
        }

        /// <summary>
        /// With credentialType 1 the credential goes to RegisterGuest3 as given, together with both
        /// photos. The answered QR code must contain the order number.
        /// </summary>
        [Fact]
        public void GuestOrderAddRegistersTheGuestAtTheCenter()
        {
            var req = Guest(1, "13900007501");
            req["facePhoto"] = "FACE";
            req["identityPhoto"] = "IDPHOTO";
            var res = Service.Post("guest/order/add", req);

            Assert.Equal(200, (int)res["code"]);
            var call = Center.Received("RegisterGuest3");
            Assert.Contains((string)res["data"]["orderNo"], (string)res["data"]["qrcode"]);
            Assert.Equal("13900007501", (string)call["credential"]);
            Assert.Equal("访客甲", (string)call["guestName"]);
            Assert.Equal("FACE", (string)call["photo"]);
            Assert.Equal("IDPHOTO", (string)call["identityPhoto"]);
        }

        /// <summary>
        /// With credentialType 2 the credential is the host's mobile, and the center receives the
        /// host's UserNo instead. The visitor card is found by its CardID V7501 and sent as GC-VIS.
        /// It gets the host card's status 3, the host's monthly tariff 5 under card type 2, and an
        /// expiry equal to invaliDate.
        /// </summary>
        [Fact]
        public void GuestOrderAddFindsTheHostByMobileAndClonesTheirCardForTheVisitor()
        {
            User("7501", "受访甲", "13900007511");
            Db.Execute(
                "delete from Pub_CardInfo where CardNo in ('GC-HOST','GC-VIS')",
                "delete from Park_CardInfo where CardNo in ('GC-HOST','GC-VIS')",
                "insert into Pub_CardInfo(CardNo,CardID,NumNo,CardMaterial,CardStatus,UserNo,IssueDateTime) values('GC-HOST','H7501','H7501',1,3,'7501',getdate())",
                "insert into Park_CardInfo(CardNo,ParkCardTypeID,MonthTariff,UserGroupID) values('GC-HOST',2,5,0)",
                "insert into Pub_CardInfo(CardNo,CardID,NumNo,CardMaterial,CardStatus) values('GC-VIS','V7501','V7501',1,6)");
            var req = Guest(2, "13900007511");
            req["guestCardNo"] = "V7501";
            Assert.Equal(200, (int)Service.Post("guest/order/add", req)["code"]);

            var call = Center.Received("RegisterGuest3");
            Assert.Equal("7501", (string)call["credential"]);
            Assert.Equal("GC-VIS", (string)call["guestedNo"]);
            Assert.Equal(3, Db.Single<int>("select CardStatus from Pub_CardInfo where CardNo='GC-VIS'"));
            Assert.Equal(new DateTime(2024, 6, 1, 18, 0, 0), Db.Single<DateTime>("select ExpiryDateTime from Pub_CardInfo where CardNo='GC-VIS'"));
            Assert.Equal(5, Db.Single<int>("select MonthTariff from Park_CardInfo where CardNo='GC-VIS' and ParkCardTypeID=2"));

            // the host by name: none, or more than one
            var none = Guest(2, "");
            none["guestedName"] = "受访无此人";
            // No user has that name, so the answer is 530; two users sharing a name give 531.
            Assert.Equal(530, (int)Service.Post("guest/order/add", none)["code"]);
            User("7502", "受访同名", "13900007512");
            User("7503", "受访同名", "13900007513");
            var two = Guest(2, "");
            two["guestedName"] = "受访同名";
            Assert.Equal(531, (int)Service.Post("guest/order/add", two)["code"]);
        }

        /// <summary>
        /// needApprove "1" skips RegisterGuest3 and sends an AddVisitorOrder carrying the guest's
        /// mobile. The answer has code 533 with status true. Without a mobile the request is
        /// refused with 534.
        /// </summary>
        [Fact]
        public void GuestOrderAddSendsForApprovalAndKeepsTheRetentionTime()
        {
            var approve = Guest(1, "13900007521");
            approve["needApprove"] = "1";
            var res = Service.Post("guest/order/add", approve);
            Assert.Equal(533, (int)res["code"]);
            Assert.True((bool)res["status"]);
            Assert.Empty(Center.ReceivedAll("RegisterGuest3"));
            Assert.Contains("13900007599", Center.Received("AddVisitorOrder").ToString());

            approve["guestMobile"] = "";
            var noMobile = Service.Post("guest/order/add", approve);
            Assert.Equal(534, (int)noMobile["code"]);
            Assert.Equal("访客手机为空", (string)noMobile["message"]);

            // With VisitorRetentionTime 8 the end must equal the start plus 8 hours. Guest's
            // nine-hour span is refused, and the same request ending one hour earlier is accepted.
            Setting("VisitorRetentionTime", "8");
            try
            {
                Assert.Equal("截止日期必须等于启用日期+访客滞留时间", (string)Service.Post("guest/order/add", Guest(1, "13900007521"))["message"]);
                var eight = Guest(1, "13900007521");
                eight["invaliDate"] = "2024-06-01 17:00:00";
                Assert.Equal(200, (int)Service.Post("guest/order/add", eight)["code"]);
            }
            finally
            {
                Setting("VisitorRetentionTime", null);
            }
        }

        [Fact]
        public void GuestOrderAddQuicklyRegistersForTheDefaultHostAndTheirCell()
        {
            // Room 97511 is a child of 97510, and the default host sits in room 97511 with
            // CompanyName 12. The quick order sends the host's UserNo as adminId, the parent 97510
            // as cellId and 12 as companyId.
            Db.Execute(
                "delete from Pub_UptownStruct where AutoID in (97510,97511)",
                "insert into Pub_UptownStruct(AutoID,ParentID,CID,FullName) values(97510,0,2,'一单元'),(97511,97510,3,'101室')");
            User("7510", "默认受访人", "13900007510", "97511,'12'");
            Setting("DefaultVisitedUserNo", "7510");
            try
            {
                var res = Service.Post("guest/order/add/quickly", new { });
                Assert.Equal(200, (int)res["code"]);
                Assert.NotEmpty((string)res["data"]["orderNo"]);
                var call = Center.Received("RegisterGuest2");
                Assert.Equal("7510", (string)call["adminId"]);
                Assert.Equal("97510", (string)call["cellId"]);
                Assert.Equal("12", (string)call["companyId"]);
            }
            finally
            {
                Setting("DefaultVisitedUserNo", null);
            }
            // Once the setting is removed, a quick order is refused for lack of a default host.
            Assert.Equal("未设置默认受访人", (string)Service.Post("guest/order/add/quickly", new { })["message"]);
        }

        [Fact]
        public void SmsGoesToTheGatewayWithTheSettingsTitleAndTemplate()
        {
            var res = Service.Post("gartelor/sms/send", new { phone = "13900007530", message = "您的车辆违停，请尽快驶离" });
            Assert.Equal(200, (int)res["code"]);
            // The body of the first request the stub recorded at /sms/send. It must carry phone as
            // mobile and message as content, plus the title and template id from the illegalevent
            // settings.
            var sent = JObject.Parse((string)JArray.Parse(Partners.GetStringAsync("/received?path=/sms/send").Result)[0]["body"]);
            Assert.Equal("13900007530", (string)sent["mobile"]);
            Assert.Equal("您的车辆违停，请尽快驶离", (string)sent["content"]);
            Assert.Equal(ConfigurationManager.AppSettings["illegalevent.sms.title"], (string)sent["title"]);
            Assert.Equal(ConfigurationManager.AppSettings["illegalevent.sms.templateId"], (string)sent["templateId"]);

            // the gateway refuses a bad number; the handler refuses an empty message before sending
            var bad = Service.Post("gartelor/sms/send", new { phone = "123", message = "x" });
            // The gateway's refusal becomes code 500, with the number in the message.
            Assert.Equal(500, (int)bad["code"]);
            Assert.Equal("手机号码无效: 123", (string)bad["message"]);
            Assert.Equal("短信内容为空", (string)Service.Post("gartelor/sms/send", new { phone = "13900007530", message = "" })["message"]);
        }
    }
}
