/*
 * Tests of the park service's upload and notice routes: each test posts a request through
 * Service.Post, then checks the reply and what reached two outside HTTP services. One is the
 * center, read through Center.Received and Center.ReceivedAll; the other is the partner server,
 * read through /received on this class's own client. Before each test both services' recorded
 * calls are cleared and the customer and partner codes are removed, so a test sees only its own
 * calls. A test then uses Codes to switch where the service sends, and posts the same route again
 * to show the new destination. Seeded rows use fixed ids and are deleted first, so repeated runs
 * don't collide.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Area I (entries, exits, plate and gate notices, alarms to the CATone cloud / center and the customers' platforms) and
    /// area G's pushes of space status and the cloud box's async notices. The cloud and center are stubs/Center, the
    /// customers' platforms stubs/Partners; the customer and partner codes are the test's own Sys_InfoSet rows.
    /// </summary>
    public class CloudUploadTests : IDisposable
    {
        /// <summary>
        /// One client is shared by all tests. Its base address keeps only the scheme, host and port
        /// of the setting, so /test/reset and /received resolve against the server root even when
        /// the setting has a path.
        /// </summary>
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["aibee.server.url"]).GetLeftPart(UriPartial.Authority))
        };

        /// <summary>
        /// xUnit creates a new instance for each test method, so this runs before every test. It
        /// clears the center's and the partner server's recorded calls and removes the codes, so a
        /// center call left over from another test can't break the Single() inside Center.Received.
        /// </summary>
        public CloudUploadTests()
        {
            Center.Reset();
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
            Codes(null, null);
        }

        /// <summary>
        /// Runs after each test and removes the codes again, so a test that set a customer or
        /// partner code doesn't leave it for whatever runs next.
        /// </summary>
        public void Dispose()
        {
            Codes(null, null);
        }

        /// <summary>Sets (null: removes) System/CustomerCode and System/PartnerCode, and the partner's park code.</summary>
        static void Codes(string customerCode, string partnerCode)
        {
            // All three items are deleted before any insert. A null argument therefore leaves the
            // item absent rather than keeping an older value, and setting a code never produces a
            // duplicate row.
            Db.Execute("delete from Sys_InfoSet where SysType = 'System' and ItemName in ('CustomerCode', 'PartnerCode', 'PartnerParkCode')");
            if (customerCode != null)
                Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'CustomerCode', '" + customerCode + "')");
            // The partner park code PK01 is written only together with a partner code. The
            // space-status test later expects it as parkCode in the partner push.
            if (partnerCode != null)
                Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'PartnerCode', '" + partnerCode + "'), ('System', 'PartnerParkCode', 'PK01')");
        }

        /// <summary>
        /// Returns every call the partner server recorded for this path. The path is escaped
        /// because it contains slashes.
        /// </summary>
        static JArray Received(string path)
        {
            return JArray.Parse(Partners.GetStringAsync("/received?path=" + Uri.EscapeDataString(path)).Result);
        }

        /// <summary>
        /// Takes the latest call to the path. Its "body" is itself a JSON string and is parsed a
        /// second time. Last() throws if nothing was sent, so a missing push fails the test here.
        /// </summary>
        static JObject LastSent(string path)
        {
            return JObject.Parse((string)Received(path).Last()["body"]);
        }

        /// <summary>
        /// A failure reply is checked on all three fields: status false, the numeric code and the
        /// exact message text.
        /// </summary>
        static void AssertError(JObject reply, int code, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(code, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        /// <summary>
        /// Rebuilds one parked car. Old entry rows with this id and any no-password record of the
        /// plate are removed. Then an entry in area 1 at a fixed time is inserted, with the entry
        /// photo path "in/{id}.jpg". Because the plate's Park_NopswPayCar rows are cleared first, a
        /// count of 1 afterwards can only come from the upload.
        /// </summary>
        static void CarIn(long cardInId, string plate)
        {
            Db.Execute("delete from Park_InData where CardInID = " + cardInId, "delete from Park_InDataDetail where CardInID = " + cardInId,
                "delete from Park_NopswPayCar where PlateNo = '" + plate + "'",
                "insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (" + cardInId + ", '" + plate + "', '" + plate + "', '2024-05-01 08:00:00', 1)",
                "insert into Park_InDataDetail(CardInID, InDateTime, Photo_In) values (" + cardInId + ", '2024-05-01 08:00:00', 'in/" + cardInId + ".jpg')");
        }

        // ---------- area I ----------

        [Fact]
        public void CatUploadInDataUploadsToTheCloudKeepsItsNopswAnswerAndPushesToThePartner()
        {
            // Only a partner code is set here, so the push is expected on the partner's in/out
            // path and not on a customer platform.
            CarIn(9101, "粤B31001");
            Codes(null, "Aibee");
            // The center receives the upload as operation UploadInData4, with the id and gate name
            // passed through. The reply's payNoPsw of "0" is the center's answer.
            var res = Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 9101, licensePlate = "粤B31001", inDate = "2024-05-01 08:00:00", gatename = "东门" });
            Assert.True((bool)res["status"]);
            Assert.Equal("推送入场记录成功", (string)res["message"]);
            Assert.Equal("0", (string)res["data"]["payNoPsw"]);
            var sent = Center.Received("UploadInData4");
            Assert.Equal("9101", (string)sent["cardInId"]);
            Assert.Equal("东门", (string)sent["gatename"]);
            // the cloud's "no password-free payment" is kept for the plate
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_NopswPayCar where PlateNo = '粤B31001'"));
            // The partner push marks an entry with inOut 0. Its imgUrl holds the entry photo path
            // with the slash URL-encoded, which is why the check looks for "in%2F9101.jpg".
            var pushed = LastSent("/aibee/park/inout");
            Assert.Equal(0, (int)pushed["inOut"]);
            Assert.Contains("in%2F9101.jpg", (string)pushed["imgUrl"]);

            // a booked car's entry goes to jjrr's platform
            Codes("jjrr", null);
            // Only a customer code is set now. The same car's entry is pushed to that customer's
            // records path, and its time field equals inDate.
            res = Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 9101, licensePlate = "粤B31001", inDate = "2024-05-01 08:00:00", sourceType = 2, videoCtrlNo = "V1", username = "张三", idCard = "110101199001011234" });
            Assert.Equal("推送入场记录成功", (string)res["message"]);
            Assert.Equal("2024-05-01 08:00:00", (string)LastSent("/jjrr/records")["time"]);
        }

        [Fact]
        public void CatUploadInDataChecksItsInputAndPushesNothingForAnUnknownCar()
        {
            // Input is validated in three ways: a non-integer areaId, no card number, plate or
            // name, and a date not in yyyy-MM-dd HH:mm:ss ("2024-5-1 8:00" lacks padding and
            // seconds). Each error comes back with code 500.
            AssertError(Service.Post("cat/upload/indata", new { areaId = "A", cardInId = 1 }), 500, "车场分区编号为空或非整型数字");
            AssertError(Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 1, inDate = "2024-05-01 08:00:00" }), 500, "卡号和车牌、姓名必须输入一个");
            AssertError(Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 1, licensePlate = "粤B31002", inDate = "2024-5-1 8:00" }), 500, "非法的入场日期格式");
            // No call reached the center, so these checks run before the upload.
            Assert.Empty(Center.ReceivedAll("UploadInData4"));

            // the cloud took it, but the partner push needs the car's entry record
            Codes(null, "Aibee");
            // With no entry row for the plate, the center call still happens. The partner push
            // then fails, giving code 521 with the upload already done.
            Db.Execute("delete from Park_InData where LicensePlate = '粤B31002'");
            AssertError(Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 9102, licensePlate = "粤B31002", inDate = "2024-05-01 08:00:00" }), 521, "入场记录不存在");
            // Center.Received throws unless exactly one UploadInData4 call arrived, so this line
            // asserts the center got the upload despite the error reply.
            Center.Received("UploadInData4");
            Assert.Empty(Received("/aibee/park/inout"));

            // bjgdt's push needs the sourceType; without it the cloud's answer is kept and the push fails
            CarIn(9103, "粤B31003");
            // With this customer code, the push needs a sourceType. The request omits it, so the
            // reply is error 521, yet its data still carries the center's payNoPsw.
            Codes("bjgdt", null);
            var noSource = Service.Post("cat/upload/indata", new { areaId = 1, cardInId = 9103, licensePlate = "粤B31003", inDate = "2024-05-01 08:00:00" });
            AssertError(noSource, 521, "源类型无效");
            Assert.Equal("0", (string)noSource["data"]["payNoPsw"]);
        }

        [Fact]
        public void CatUploadOutDataUploadsTheExitDropsTheNopswCarAndPushesToThePartner()
        {
            // Seeds an exit record with its exit photo, plus a no-password record for the plate
            // that the exit upload is expected to remove.
            Db.Execute("delete from Park_InOutData where CardInOutID = 9111", "delete from Park_InOutDataDetail where CardInOutID = 9111",
                "delete from Park_NopswPayCar where PlateNo = '粤B31011'",
                "insert into Park_InOutData(CardInOutID, CardNo, LicensePlate, InDateTime, LeaveDateTime) values (9111, '粤B31011', '粤B31011', '2024-05-01 08:00:00', '2024-05-01 10:00:00')",
                "insert into Park_InOutDataDetail(CardInOutID, OutDateTime, Photo_Out) values (9111, '2024-05-01 10:00:00', 'out/9111.jpg')",
                "insert into Park_NopswPayCar(PlateNo, PayStatus, SignStatus, payMethod, PlateColor) values ('粤B31011', 1, 0, 1, '')");
            Codes(null, "Aibee");
            var res = Service.Post("cat/upload/outdata", new { areaId = 1, cardInId = 9111, outDate = "2024-05-01 10:00:00", gatename = "西门" });
            Assert.True((bool)res["status"]);
            Assert.Equal("推送出场记录成功", (string)res["message"]);
            // Center.Received demands exactly one UploadOutData2 call. Its arguments are only
            // checked to mention the record id somewhere.
            var sent = Center.Received("UploadOutData2");
            Assert.Contains("9111", sent.ToString());
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_NopswPayCar where PlateNo = '粤B31011'"));
            // The partner push marks an exit with inOut 1.
            Assert.Equal(1, (int)LastSent("/aibee/park/inout")["inOut"]);

            // a booked car's exit goes to norvolia's platform
            Codes("norvolia", null);
            // With only a customer code set, the exit goes to that customer's records path, timed
            // at outDate.
            res = Service.Post("cat/upload/outdata", new { areaId = 1, cardInId = 9111, outDate = "2024-05-01 10:00:00", sourceType = 2, videoCtrlNo = "V1", username = "张三", idCard = "110101199001011234" });
            Assert.Equal("推送出场记录成功", (string)res["message"]);
            Assert.Equal("2024-05-01 10:00:00", (string)LastSent("/norvolia/records")["time"]);

            // A date with slashes fails with the .NET DateTime parse message passed through as the
            // reply's text. A missing outDate gets its own message instead.
            AssertError(Service.Post("cat/upload/outdata", new { areaId = 1, cardInId = 9111, outDate = "2024/05/01 10:00" }), 500,
                "String '2024/05/01 10:00' was not recognized as a valid DateTime.");
            AssertError(Service.Post("cat/upload/outdata", new { areaId = 1, cardInId = 9111 }), 500, "出场日期为空");
        }

        [Fact]
        public void CatCarInOutNoticeSendsThePlateAndPictureToTheCustomersSystem()
        {
            string pic = Path.Combine(Path.GetTempPath(), "carinout.jpg");
            File.WriteAllBytes(pic, new byte[] { 1, 2, 3 });
            // The image field is a file path on this machine, which the service reads and encodes.
            var data = new { deviceID = "7", controllerNo = "C1", fullName = "东门入口", inOut = "1", plateNo = "粤B31021", plateColor = "蓝", time = "2024-05-01 08:00:00", image = pic };

            Codes("jalnerel", null);
            var res = Service.Post("cat/carinout/notice", data);
            Assert.True((bool)res["status"]);
            Assert.Equal("通知车牌识别结果成功", (string)res["message"]);
            // The customer's platform receives the picture as Base64 in Image, the plate, and a
            // non-empty ServiceKey.
            var sent = LastSent("/jalnerel/car/inout");
            Assert.Equal("AQID", (string)sent["Image"]);
            Assert.Equal("粤B31021", (string)sent["PlateNo"]);
            Assert.False(string.IsNullOrEmpty((string)sent["ServiceKey"]));

            // the market system (renrevel) gets the record first, its picture after it under the record's image name
            Codes("renrevel", null);
            res = Service.Post("cat/carinout/notice", data);
            Assert.True((bool)res["status"]);
            // The record push names its picture with a 32-character ImageName. The picture itself
            // is sent separately under that same name.
            var record = LastSent("/alrator/park/in");
            string imageName = (string)record["data"]["ImageName"];
            Assert.Equal(32, imageName.Length);
            JArray images = null;
            // The picture arrives after the reply, so the test polls up to 50 times at 100 ms,
            // about 5 seconds. It stops at the first non-empty result.
            for (int i = 0; i < 50 && (images == null || images.Count == 0); i++)
            {
                Thread.Sleep(100);
                images = Received("/alrator/park/image");
            }
            // Single() asserts exactly one picture was sent for the one notice.
            var image = JObject.Parse((string)images.Single()["body"]);
            Assert.Equal(imageName, (string)image["data"]["ImageName"]);
            Assert.Equal("AQID", (string)image["data"]["Image"]);

            // A path with ".none" appended names no file, and the unreadable picture is refused
            // with code 500.
            AssertError(Service.Post("cat/carinout/notice", new { deviceID = "7", controllerNo = "C1", fullName = "东门入口", inOut = "1", plateNo = "粤B31021", plateColor = "蓝", time = "2024-05-01 08:00:00", image = pic + ".none" }),
                500, "车辆图片无法读取");
        }

        [Fact]
        public void CatGateStateNoticeGoesToTheCenterOrToTheSandingSystem()
        {
            // With no codes set, the gate notice goes to the center as NotifyParkGateState.
            var data = new { deviceID = "7", controllerNo = "C1", fullName = "东门入口", inOut = "1", time = "2024-05-01 08:00:00", gateLimitState = "1", coilGateState = "0" };
            var res = Service.Post("cat/gatestate/notice", data);
            Assert.True((bool)res["status"]);
            var model = Center.Received("NotifyParkGateState");
            Assert.Contains("东门入口", model.ToString());

            // The center's record is cleared after the first post. The empty check at the end then
            // shows that, with this customer code, nothing went to the center.
            Codes("sanding", null);
            Center.Reset();
            res = Service.Post("cat/gatestate/notice", data);
            Assert.Equal("通知闸杆状态变化成功", (string)res["message"]);
            var sent = LastSent("/sanding/gate/state");
            Assert.Equal("1", (string)sent["GateLimitState"]);
            Assert.Equal("0", (string)sent["CoilGateState"]);
            Assert.Empty(Center.ReceivedAll("NotifyParkGateState"));
        }

        [Fact]
        public void CatUploadAlarmGoesOnlyToFenvelorWithTheTypeDescriptionOrCode()
        {
            // Without the customer code the alarm reply still succeeds, but nothing is pushed
            // anywhere the test can see.
            var res = Service.Post("cat/upload/alarm", new { time = "20240501080000", content = "道闸被撞", type = 3 });
            Assert.True((bool)res["status"]);
            Assert.Empty(Received("/fenvelor/alarm"));

            Codes("fenvelor", null);
            res = Service.Post("cat/upload/alarm", new { time = "20240501080000", content = "道闸被撞", type = 3 });
            Assert.Equal("实时报警信息推送成功", (string)res["message"]);
            var sent = LastSent("/fenvelor/alarm");
            // With only a type code, the pushed type is the code as a string. The time is
            // rewritten from yyyyMMddHHmmss to yyyy-MM-dd HH:mm:ss.
            Assert.Equal("3", (string)sent["type"]);
            Assert.Equal("2024-05-01 08:00:00", (string)sent["time"]);
            // When typeDesc is given, it replaces the code in the pushed type.
            Service.Post("cat/upload/alarm", new { time = "20240501080000", content = "道闸被撞", type = 3, typeDesc = "撞杆" });
            Assert.Equal("撞杆", (string)LastSent("/fenvelor/alarm")["type"]);

            // An alarm with neither a type nor a description is refused, and so is a type that
            // isn't a number.
            AssertError(Service.Post("cat/upload/alarm", new { time = "20240501080000", content = "道闸被撞" }), 500, "报警类型代码与描述都为空");
            AssertError(Service.Post("cat/upload/alarm", new { time = "20240501080000", content = "道闸被撞", type = "x" }), 500, "报警类型代码无效");
        }

        // ---------- area G ----------

        static void ParkLot()
        {
            // Builds one chain of rows linking space G901 to area GA, map GM9, list 97 and
            // category 95. The category's FullName B9 is the floorName the push test expects.
            // Every row is deleted by key first, so the inserts don't duplicate.
            Db.Execute("delete from PLS_Category where AUTOID = 95", "delete from PLS_List where AutoID = 97", "delete from PLS_MapInfo where MapNo = 'GM9'",
                "delete from PLS_AreaInfo where MapNo = 'GM9'", "delete from PLS_ParkLotInfo where ParkLotNo = 'G901'",
                "insert into PLS_Category(AUTOID, Code, FullName) values (95, 'Floor', 'B9')",
                "insert into PLS_List(AutoID, CID) values (97, 95)",
                "insert into PLS_MapInfo(MapNo, PID) values ('GM9', 97)",
                "insert into PLS_AreaInfo(AreaName, AreaNo, MapNo) values ('G区', 'GA', 'GM9')",
                "insert into PLS_ParkLotInfo(ParkLotNo, ParkLotName, MapNo, AreaNo) values ('G901', 'G-901', 'GM9', 'GA')");
        }

        [Fact]
        public void CatUploadParkLotStatusPushesTheSpaceToThePartnerAndTheMap()
        {
            ParkLot();
            Codes(null, "Aibee");
            // Status 2 from a sensor is posted. The partner push carries it unchanged, together
            // with the partner park code and the floor name.
            var res = Service.Post("cat/upload/parklotstatus", new { from = "sensor", parkLotNo = "G901", status = 2, licensePlate = "粤B31031", updateDate = "2024-05-01 08:00:00.000" });
            Assert.True((bool)res["status"]);
            Assert.Equal("推送停车位占用信息到百度地图成功", (string)res["message"]);
            var aibee = LastSent("/aibee/parkLot/status");
            Assert.Equal("PK01", (string)aibee["parkCode"]);
            Assert.Equal("B9", (string)aibee["floorName"]);
            Assert.Equal(2, (int)aibee["status"]);
            // The map push carries Status 1 for the input status 2, and it names the space by
            // ParkLotName rather than by its number.
            var map = LastSent("/baidumap/parkLot/status");
            Assert.Equal("1001", (string)map["parkingId"]);
            Assert.Equal(1, (int)map["space"]["Status"]);
            Assert.Equal("G-901", (string)map["space"]["ParkLotName"]);
        }

        [Fact]
        public void CatUploadParkLotStatusRefusesUnknownSpacesSourcesAndDates()
        {
            ParkLot();
            // An unknown space is refused before the map push, so nothing is recorded for the map
            // path.
            var res = Service.Post("cat/upload/parklotstatus", new { parkLotNo = "G999", status = 1, updateDate = "2024-05-01 08:00:00.000" });
            AssertError(res, 500, "车位不存在");
            Assert.Empty(Received("/baidumap/parkLot/status"));
            // Further refusals: a source other than the ones defined, a date without milliseconds,
            // and a status that isn't a number.
            AssertError(Service.Post("cat/upload/parklotstatus", new { from = "radar", parkLotNo = "G901", status = 1, updateDate = "2024-05-01 08:00:00.000" }), 500, "未定义的来源");
            AssertError(Service.Post("cat/upload/parklotstatus", new { parkLotNo = "G901", status = 1, updateDate = "2024-05-01 08:00:00" }), 500, "非法的日期格式");
            AssertError(Service.Post("cat/upload/parklotstatus", new { parkLotNo = "G901", status = "full", updateDate = "2024-05-01 08:00:00.000" }), 500, "状态值无效");
        }

        [Fact]
        public void PubQrcodeScanNoticeQueuesTheNoticeAndTellsWelvavelOfBookingCodes()
        {
            // Removes earlier notices for device 921, so the counts below start at zero.
            Db.Execute("delete from Pub_CloudAsyncNotice where NoticeKey = '921'");
            // A scan of QR code type 3 queues a notice of type 2 whose content is the code type.
            var res = Service.Post("pub/qrcode/scan/notice", new { qrcodeType = 3, noticeDeviceId = "921" });
            Assert.True((bool)res["status"]);
            Assert.Equal("3", Db.Single<string>("select NoticeContent from Pub_CloudAsyncNotice where NoticeKey = '921' and NoticeType = 2"));

            // With this partner code set, type 3 is not pushed and type 7 is. Every post still
            // queues a notice, so after three posts there are three rows for the key.
            Codes(null, "Welvavel");
            Service.Post("pub/qrcode/scan/notice", new { qrcodeType = 3, noticeDeviceId = "921" });
            Assert.Empty(Received("/welvavel/qrcode/scan/notice"));
            res = Service.Post("pub/qrcode/scan/notice", new { qrcodeType = 7, noticeDeviceId = "921" });
            Assert.Equal("二维码扫码通知成功", (string)res["message"]);
            Assert.Equal("921", (string)LastSent("/welvavel/qrcode/scan/notice")["deviceId"]);
            Assert.Equal(3L, Db.Single<long>("select count(*) from Pub_CloudAsyncNotice where NoticeKey = '921'"));

            // A non-numeric QR code type is refused.
            AssertError(Service.Post("pub/qrcode/scan/notice", new { qrcodeType = "x", noticeDeviceId = "921" }), 500, "二维码类型无效");
        }

        [Fact]
        public void ParkSelfFindCarNoticeReplacesTheDevicesNoticeWithTheScannersPlate()
        {
            // Device 931 is active and 932 is marked deleted. Device 931 already has a type 1
            // notice with another plate, which the call must replace.
            Db.Execute("delete from Pub_Device where DeviceID in (931, 932)", "delete from Pub_CloudAsyncNotice where NoticeKey = '931'",
                "insert into Pub_Device(DeviceID, DeviceName, DeviceType, IsDeleted) values (931, '寻车机1', 1, 0), (932, '寻车机2', 1, 1)",
                "insert into Pub_CloudAsyncNotice(NoticeKey, NoticeType, NoticeContent) values ('931', 1, '粤B00000')");
            CarIn(9141, "粤B31041");
            // The OpenID ties the parked car to the person who scanned, so an openId lookup can
            // find its plate.
            Db.Execute("update Park_InData set OpenID = 'oFIND1' where CardInID = 9141");

            // The plate is found through openId, and the device's notice now holds it. The count
            // of one shows it was replaced, not added.
            var res = Service.Post("park/selffindcar/notice", new { openId = "oFIND1", deviceId = 931 });
            Assert.True((bool)res["status"]);
            Assert.Equal("粤B31041", (string)res["data"]["licensePlate"]);
            Assert.Equal("粤B31041", Db.Single<string>("select NoticeContent from Pub_CloudAsyncNotice where NoticeKey = '931' and NoticeType = 1"));
            Assert.Equal(1L, Db.Single<long>("select count(*) from Pub_CloudAsyncNotice where NoticeKey = '931'"));

            // the cloud already knows the entry: the given plate is taken as it is
            res = Service.Post("park/selffindcar/notice", new { openId = "oNONE", deviceId = 931, licensePlate = "粤B39999", existRndOnCat = "true" });
            Assert.Equal("粤B39999", (string)res["data"]["licensePlate"]);

            // An unknown openId with no existRndOnCat flag finds no entry. A device marked deleted
            // counts as unregistered. An existRndOnCat value other than a boolean text is refused.
            AssertError(Service.Post("park/selffindcar/notice", new { openId = "oNONE", deviceId = 931 }), 500, "未找到扫码入场记录，请使用其它方式寻车");
            AssertError(Service.Post("park/selffindcar/notice", new { openId = "oFIND1", deviceId = 932 }), 500, "此设备未登记");
            AssertError(Service.Post("park/selffindcar/notice", new { openId = "oFIND1", deviceId = 931, existRndOnCat = "yes" }), 500, "非法的'在蓝桥通上存在入场记录'参数值");
        }
    }
}
