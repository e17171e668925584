/*
 * Tests the face blacklist, face enrolment delete and list, the photo check, the guest blacklist
 * check, visitor order cancel and logout, the download-result callback and the recognition record
 * list. Each test seeds rows directly with Db.Execute or Enroll and calls the endpoint through
 * Service.Post. It then checks the tables with Db.Single, and checks what Center recorded with
 * Received or Calls. AssertError checks failure replies for status false, the code and the exact
 * message. The constructor resets Center before each test, so Calls counts only that test's calls.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Face enrolments, visitors and face-recognition records: the local tables, and what the center
    /// stand-in (stubs/Center) received for the face devices.
    /// </summary>
    public class FaceHandlerTests
    {
        public FaceHandlerTests()
        {
            Center.Reset();
        }

        static void AssertError(JObject reply, int code, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(code, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        static void Enroll(string uuid, string userNo, string name, int isBlack)
        {
            // Deleting by UUID or UserNo before the insert leaves one row per id across reruns.
            // The mobile is a fixed prefix followed by the user number, so 7101 gives 13900007101.
            Db.Execute(
                string.Format("delete from Pub_FaceEnroll where UUID='{0}' or UserNo='{1}'", uuid, userNo),
                string.Format("insert into Pub_FaceEnroll(UUID,UserNo,UserName,MobileNo,IsBlack,RegisterTime) values('{0}','{1}','{2}','1390000{1}',{3},getdate())", uuid, userNo, name, isBlack));
        }

        static int Calls(string op)
        {
            // Counts every call of one operation since the reset; tests use it to show that a
            // refused request sent nothing more.
            return Center.ReceivedAll(op).Count;
        }

        [Fact]
        public void BlacklistGoesToTheCenterOnlyForAKnownFace()
        {
            Enroll("FB1", "7101", "黑名单甲", 0);
            // For a known UUID the reply succeeds, and the center receives a ToBlack call carrying
            // that uuId.
            Assert.True((bool)Service.Post("face/blacklist/add", new { uuId = "FB1" })["status"]);
            Assert.Equal("FB1", (string)Center.Received("ToBlack")["uuId"]);

            // An unknown UUID and an empty one are both refused with code 500, but with different
            // messages.
            AssertError(Service.Post("face/blacklist/add", new { uuId = "NOPE" }), 500, "添加人脸黑名单失败,该用户注册号不存在");
            AssertError(Service.Post("face/blacklist/add", new { uuId = "" }), 500, "用户注册号为空");
        }

        [Fact]
        public void BlacklistIsLiftedOnlyForAFaceOnIt()
        {
            Enroll("FB2", "7102", "黑名单乙", 1);
            Enroll("FB3", "7103", "白名单丙", 0);
            Assert.True((bool)Service.Post("face/blacklist/remove", new { uuId = "FB2" })["status"]);
            // The removal reaches the center as a ToWhile call for FB2.
            Assert.Equal("FB2", (string)Center.Received("ToWhile")["uuId"]);

            // FB3 has IsBlack 0, so the removal is refused as already lifted.
            AssertError(Service.Post("face/blacklist/remove", new { uuId = "FB3" }), 500, "该黑名单已解除");
            AssertError(Service.Post("face/blacklist/remove", new { uuId = "NOPE" }), 500, "解除人脸黑名单失败,该用户注册号不存在");
            // Only FB2's removal reached the center; the two refusals added no ToWhile call.
            Assert.Equal(1, Calls("ToWhile"));
        }

        [Fact]
        public void EnrollDeleteRemovesTheFaceAndTheDevicesOnlyWhenAsked()
        {
            Enroll("FD1", "7201", "注销甲", 0);
            Enroll("FD2", "7202", "注销乙", 0);
            // isDeliverToFace 1 requests the device delete, and the reply returns the user number
            // of the removed face.
            var ok = Service.Post("face/enroll/delete", new { uuid = "FD1", isDeliverToFace = "1" });
            Assert.Equal("7201", (string)ok["data"]["userNo"]);
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_FaceEnroll where UUID='FD1'"));
            Assert.Equal("FD1", (string)Center.Received("DeleteFaceData")["uuId"]);

            // Without isDeliverToFace the request still succeeds, but no DeleteFaceData call is
            // sent, so the count stays at 1.
            Assert.True((bool)Service.Post("face/enroll/delete", new { uuid = "FD2" })["status"]);
            Assert.Equal(1, Calls("DeleteFaceData"));

            // FD1 was deleted above, so a second delete finds nothing, and the message includes
            // the uuid.
            AssertError(Service.Post("face/enroll/delete", new { uuid = "FD1" }), 500, "注销人脸识别数据失败.不存在人脸识别数据uuid=FD1.");
        }

        [Fact]
        public void EnrollListFiltersAndPages()
        {
            Enroll("FG1", "7301", "列表王一", 0);
            Enroll("FG2", "7302", "列表王二", 1);
            Enroll("FG3", "7303", "列表李三", 0);

            // The name 列表王 matches FG1 and FG2 but not 列表李三, which gives a total of 2. With
            // pagesize 1, rowindex 1 returns FG2, the second of them.
            var page = Service.Post("face/enroll/get", new { userName = "列表王" }, new { rowindex = 1, pagesize = 1 });
            var rows = (JArray)page["data"];
            Assert.Single(rows);
            Assert.Equal("FG2", (string)rows[0]["UUID"]);
            Assert.Equal(1, (int)page["rowIndex"]);
            Assert.Equal(2, (int)page["total"]);

            // With no paging arguments, the userNo filter returns only FG3; Single fails if more
            // rows come back.
            Assert.Equal("FG3", (string)Service.Post("face/enroll/get", new { userNo = "7303" })["data"].Single()["UUID"]);
            // A rowindex that is not a number is refused, and the message shows the value given.
            AssertError(Service.Post("face/enroll/get", new { userNo = "7303" }, new { rowindex = "x", pagesize = 1 }), 500, "开始行索引无效:x");
        }

        [Fact]
        public void FacePhotoMustBeAnImage()
        {
            // A JPEG's first bytes (FF D8 FF E0 ...) pass; text, broken Base64 and an empty photo do not.
            Assert.True((bool)Service.Post("face/validate", new { facePhoto = "/9j/4AAQSkZJRgABAQ==" })["status"]);
            // A data URI prefix before the Base64 is accepted, here with a PNG header.
            Assert.True((bool)Service.Post("face/validate", new { facePhoto = "data:image/png;base64,iVBORw0KGgo=" })["status"]);
            // Valid Base64 whose bytes are not an image header is refused with the same message as
            // text that is not Base64 at all.
            AssertError(Service.Post("face/validate", new { facePhoto = "aGVsbG8gd29ybGQ=" }), 500, "无效的人脸图片");
            AssertError(Service.Post("face/validate", new { facePhoto = "not base64!" }), 500, "无效的人脸图片");
            AssertError(Service.Post("face/validate", new { facePhoto = "" }), 500, "人脸图片为空");
        }

        [Fact]
        public void GuestOnTheBlacklistIsRefusedByIdentityOrMobile()
        {
            // Two guests, both with identity type 1: GV-ID1 is blacklisted and GV-ID2 is not, and
            // each has its own mobile.
            Db.Execute(
                "delete from Pub_GuestInfo where IdentityNo in ('GV-ID1','GV-ID2')",
                "insert into Pub_GuestInfo(GuestName,IdentityType,IdentityNo,Mobile,IsBlack) values('黑访客',1,'GV-ID1','13911110001',1)",
                "insert into Pub_GuestInfo(GuestName,IdentityType,IdentityNo,Mobile,IsBlack) values('好访客',1,'GV-ID2','13911110002',0)");

            // A blacklisted guest gets code 532, whether found by identity type and number or by
            // mobile alone.
            Assert.Equal(532, (int)Service.Post("guest/validate", new { identityType = "1", identityNo = "GV-ID1" })["code"]);
            Assert.Equal(532, (int)Service.Post("guest/validate", new { mobile = "13911110001" })["code"]);
            // The same number under another identity type is someone else.
            Assert.Equal(200, (int)Service.Post("guest/validate", new { identityType = "2", identityNo = "GV-ID1" })["code"]);
            // A guest who is not blacklisted passes with 200 when both identity and mobile are
            // given.
            Assert.Equal(200, (int)Service.Post("guest/validate", new { identityType = "1", identityNo = "GV-ID2", mobile = "13911110002" })["code"]);

            // An empty mobile with no identity number is refused, and so is an identity number
            // without its type.
            AssertError(Service.Post("guest/validate", new { mobile = "" }), 500, "访客证件号、手机号必须录入一项");
            AssertError(Service.Post("guest/validate", new { identityNo = "GV-ID1" }), 500, "证件类型为空");
        }

        [Fact]
        public void VisitorCancelClearsTheFaceUnlessTheVisitorEntered()
        {
            Enroll("FV1", "7401", "访客甲", 0);
            Enroll("FV2", "7402", "访客乙", 0);
            // Pub_GuestOrder.UserID holds the user number as a number, which links VC1 to FV1
            // (7401) and VC2 to FV2 (7402).
            Db.Execute(
                "delete from Pub_GuestOrder where OrderNo in ('VC1','VC2')",
                "insert into Pub_GuestOrder(OrderNo,UserID,CallBackStatus) values('VC1',7401,0)",
                "insert into Pub_GuestOrder(OrderNo,UserID,CallBackStatus) values('VC2',7402,1)");

            // VC1 has CallBackStatus 0, so the cancel deletes both the order and the visitor's
            // face.
            Assert.True((bool)Service.Post("face/visitors/cancel", new { visitorOrderNo = "VC1" })["status"]);
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_GuestOrder where OrderNo='VC1'"));
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_FaceEnroll where UserNo='7401'"));

            // VC2 has CallBackStatus 1, which the refusal treats as entered, and its face stays.
            AssertError(Service.Post("face/visitors/cancel", new { visitorOrderNo = "VC2" }), 500, "已入场的访客订单不允许取消");
            Assert.Equal(1, Db.Single<int>("select count(1) from Pub_FaceEnroll where UserNo='7402'"));
            // VC1 was deleted above, so cancelling it again finds no order.
            AssertError(Service.Post("face/visitors/cancel", new { visitorOrderNo = "VC1" }), 500, "该访客订单编号不存在");
        }

        [Fact]
        public void GuestOrderLogoutMarksTheOrderAndLogsOutTheFace()
        {
            Enroll("FL1", "7501", "注销访客", 0);
            Db.Execute(
                "delete from Pub_GuestOrder where OrderNo='GL1'",
                "insert into Pub_GuestOrder(OrderNo,UserID,CallBackStatus) values('GL1',7501,1)");

            // Logout sets the order's Status to 2 and sends LogoutFaceData for FL1, the face
            // linked through UserID 7501.
            Assert.True((bool)Service.Post("guest/order/logout", new { orderNo = "GL1" })["status"]);
            Assert.Equal(2, Db.Single<int>("select Status from Pub_GuestOrder where OrderNo='GL1'"));
            Assert.Equal("FL1", (string)Center.Received("LogoutFaceData")["uuId"]);

            // The message includes the missing order number.
            AssertError(Service.Post("guest/order/logout", new { orderNo = "GL9" }), 500, "该访客订单编号（GL9）不存在");
        }

        [Fact]
        public void FaceDownloadResultIsPostedToTheCallbackAddress()
        {
            // Every field is sent as a string. The center receives PascalCase names with typed
            // values such as true and 5, while DoloadStr stays the string 1,2.
            Assert.True((bool)Service.Post("face/result/callback",
                new { controllerNo = "F01", isCompleted = "true", total = "5", doneCount = "5", message = "完成", doloadStr = "1,2" })["status"]);
            var sent = Center.Received("FaceResultCallback");
            Assert.Equal("F01", (string)sent["ControllerNo"]);
            Assert.True((bool)sent["IsCompleted"]);
            Assert.Equal(5, (int)sent["DoneCount"]);
            Assert.Equal("1,2", (string)sent["DoloadStr"]);
        }

        [Fact]
        public void RecognitionRecordsFilterByDateAndTypeAndPage()
        {
            Enroll("FR1", "7601", "识别甲", 0);
            // Four records for VR1 and FR1: three on 2030-05-01 with compare types 1, 2 and 1, and
            // one on 2030-05-02. Pub_HR_User supplies the mobile and Pub_VideoCtrl supplies the
            // IOFlag shown in each row.
            Db.Execute(
                "delete from Pub_VIORecord where controllerNo='VR1'",
                "delete from Pub_HR_User where UserNo='7601'",
                "insert into Pub_HR_User(UserNo,FstName,Mobile) values('7601','识别甲','13600007601')",
                "delete from Pub_VideoCtrl where ControllerNo='VR1'",
                "insert into Pub_VideoCtrl(ControllerNo,IOFlag) values('VR1',1)",
                "insert into Pub_VIORecord(comparedatetime,controllerNo,UUID,comparetype,username,capturedimg) values('2030-05-01 08:00:00','VR1','FR1','1','识别甲','img1')",
                "insert into Pub_VIORecord(comparedatetime,controllerNo,UUID,comparetype,username,capturedimg) values('2030-05-01 09:00:00','VR1','FR1','2','识别甲','img2')",
                "insert into Pub_VIORecord(comparedatetime,controllerNo,UUID,comparetype,username,capturedimg) values('2030-05-01 10:00:00','VR1','FR1','1','识别甲','img3')",
                "insert into Pub_VIORecord(comparedatetime,controllerNo,UUID,comparetype,username,capturedimg) values('2030-05-02 08:00:00','VR1','FR1','1','识别甲','img4')");

            // Three records fall on that day but only two are counted, img1 and img3 with
            // comparetype 1. With pagesize 1, row index 1 returns img3.
            var day = new { dateStart = "2030-05-01 00:00:00", dateEnd = "2030-05-01 23:59:59", dateType = "1" };
            var page = Service.Post("pub/viorecord/list", day, new { rowindex = 1, pagesize = 1 });
            Assert.Equal(2, (int)page["total"]);
            var row = (JObject)page["data"].Single();
            Assert.Equal("img3", (string)row["capturedimg"]);
            Assert.Equal("13600007601", (string)row["mobile"]);
            Assert.Equal("1", (string)row["ioFlag"]);

            // Only dateStart is given, so only the record from 2030-05-02 comes back, and
            // returnImg 0 leaves capturedimg out of the row.
            var noImg = (JObject)Service.Post("pub/viorecord/list", new { dateStart = "2030-05-02", returnImg = "0" })["data"].Single();
            Assert.Null(noImg["capturedimg"]);
        }
    }
}
