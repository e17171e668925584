/*
 * Drives the face enrolment endpoints through Service.Post, then checks their effects in the
 * database with Db.Single and in the FaceDistributed calls recorded by Center. Each test first
 * clears rows for its mobile and user numbers with Clear, so earlier runs cannot affect it. Where
 * a test needs existing data, it seeds people and faces with User and Face. Requests are JObjects
 * built by Person, with Grant objects attached under module keys such as access, gate or elev.
 * Pushed polls for the result because the push to the devices happens in the background, after the
 * reply.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Face enrolment from apps: the person (Pub_HR_User), the face (Pub_FaceEnroll) and its grants (Pub_FaceGrant)
    /// in one transaction, then the push to the face devices through the center's FaceDistributed (stubs/Center).
    /// </summary>
    public class FaceEnrollTests
    {
        /// <summary>The first bytes of a JPEG file, in base64.</summary>
        const string Jpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2w==";

        /// <summary>
        /// xUnit creates a new instance for every test, so this reset runs before each one. As a
        /// result, Center.ReceivedAll returns only the calls made by the current test.
        /// </summary>
        public FaceEnrollTests()
        {
            Center.Reset();
        }

        static void Clear(string mobile, string userNo)
        {
            // Grants are deleted first and are selected through the faces that still exist,
            // because their UUIDs can no longer be found once the Pub_FaceEnroll rows are gone. An
            // empty userNo matches only rows whose UserNo is empty, so in effect the mobile alone
            // selects the rows.
            Db.Execute(
                string.Format("delete from Pub_FaceGrant where UUID in (select UUID from Pub_FaceEnroll where MobileNo='{0}' or UserNo='{1}')", mobile, userNo),
                string.Format("delete from Pub_FaceEnroll where MobileNo='{0}' or UserNo='{1}'", mobile, userNo),
                string.Format("delete from Pub_HR_User where Mobile='{0}' or UserNo='{1}'", mobile, userNo));
        }

        static void User(string userNo, string name, string mobile)
        {
            // Seeds a person with gender fixed at 1 and IdentityNo left unset; the update test
            // adds an identity number separately when it needs one.
            Db.Execute(string.Format("insert into Pub_HR_User(UserNo,FstName,Mobile,Gender) values('{0}','{1}','{2}',1)", userNo, name, mobile));
        }

        static void Face(string uuid, string userNo, string name, string mobile, int status)
        {
            // The caller chooses Status; these tests use 1 for a face in force and 6 for a revoked
            // one. IsBlack is always 0, and RegisterTime comes from the database clock.
            Db.Execute(string.Format("insert into Pub_FaceEnroll(UUID,UserNo,UserName,MobileNo,Status,IsBlack,RegisterTime) values('{0}','{1}','{2}','{3}',{4},0,getdate())",
                uuid, userNo, name, mobile, status));
        }

        static JObject Person(string name, string mobile, string photo = Jpeg)
        {
            // Every field is a string, as the endpoint receives it. The photo defaults to the JPEG
            // header constant, and a test passes other bytes when it wants the image refused.
            return new JObject
            {
                ["userName"] = name,
                ["mobileNo"] = mobile,
                ["gender"] = "1",
                ["registerTime"] = "2024-05-01 08:00:00",
                ["certificationType"] = "1",
                ["faceImgData"] = photo,
                ["status"] = "1"
            };
        }

        static JObject Grant(string moduleType, string grantStr = null)
        {
            // The expiry is the Unix origin, and the add test expects no stored ExpiryTime, so
            // that value ends up as null. isDeliverToFace 1 requests the push, and grantStr is a
            // comma-separated list of grant ids, or null when omitted.
            return new JObject
            {
                ["allGrant"] = "false",
                ["startTime"] = "2024-05-01 00:00:00",
                ["expiryTime"] = "1970-01-01 00:00:00",
                ["moduleType"] = moduleType,
                ["isDeliverToFace"] = "1",
                ["grantStr"] = grantStr
            };
        }

        /// <summary>The module types of the FaceDistributed calls for a face, waiting for the background push.</summary>
        static string Pushed(string uuid)
        {
            // Polls every 100 ms for up to 5 seconds, so a missing push fails the assertion with
            // null rather than hanging the test.
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 5000)
            {
                // Only the first FaceDistributed call for this uuId is read, so a single call is
                // expected to carry every module type, as in the list 150,171.
                var call = Center.ReceivedAll("FaceDistributed").FirstOrDefault(c => (string)c["uuId"] == uuid);
                if (call != null)
                    return (string)call["moduleType"];
                Thread.Sleep(100);
            }
            return null;
        }

        [Fact]
        public void EnrollAddCreatesThePersonTheFaceAndItsGrantsThenPushesThem()
        {
            // Clears by mobile only, because the service assigns the user number and returns it in
            // the reply.
            Clear("13800007401", "");
            var req = Person("人脸新甲", "13800007401");
            // Two modules: access with grant ids 12 and 15, and gate with no grant list.
            req["access"] = Grant("171", "12,15");
            req["gate"] = Grant("150");
            var res = Service.Post("face/enroll/add", req);

            Assert.Equal(200, (int)res["code"]);
            string uuid = (string)res["data"]["uuid"], userNo = (string)res["data"]["userNo"];
            Assert.Equal("人脸新甲", Db.Single<string>("select FstName from Pub_HR_User where UserNo='" + userNo + "' and Mobile='13800007401'"));
            Assert.Equal(userNo, Db.Single<string>("select UserNo from Pub_FaceEnroll where UUID='" + uuid + "'"));
            // The row for module 171 is expected to hold 12, the first id of the list 12,15.
            Assert.Equal(12, Db.Single<int>("select GrantID from Pub_FaceGrant where UUID='" + uuid + "' and ModuleType='171'"));
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_FaceGrant where UUID='" + uuid + "' and ExpiryTime is not null"));
            // The push names the modules as 150,171, not in the request's order of 171 then 150.
            Assert.Equal("150,171", Pushed(uuid));
        }

        [Fact]
        public void EnrollAddReusesThePersonAndRefusesAFaceInUse()
        {
            // a revoked face (status 6) of the person found by mobile is enrolled again under a new number
            Clear("13800007402", "7402");
            User("7402", "人脸旧乙", "13800007402");
            Face("FE-OLD", "7402", "人脸旧乙", "13800007402", 6);
            // The person is found by mobile, so no second Pub_HR_User row appears and the reply
            // returns the existing number 7402.
            var again = Service.Post("face/enroll/add", Person("人脸旧乙", "13800007402"));
            Assert.Equal(200, (int)again["code"]);
            Assert.Equal("7402", (string)again["data"]["userNo"]);
            // The revoked FE-OLD row is replaced rather than kept: exactly one face remains for
            // 7402, under a new UUID.
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_FaceEnroll where UUID='FE-OLD'"));
            Assert.Equal(1, Db.Single<int>("select count(1) from Pub_FaceEnroll where UserNo='7402'"));
            Assert.Equal(1, Db.Single<int>("select count(1) from Pub_HR_User where Mobile='13800007402'"));

            // a face in force: refused, with its numbers
            var exists = Service.Post("face/enroll/add", Person("人脸旧乙", "13800007402"));
            Assert.Equal("已存在人脸数据", (string)exists["message"]);
            Assert.Equal("7402", (string)exists["data"]["userNo"]);

            // the same mobile under another name
            var used = Service.Post("face/enroll/add", Person("人脸别名", "13800007402"));
            Assert.Equal(500, (int)used["code"]);
            Assert.Equal("身份证号或者手机号已被使用", (string)used["message"]);
            Assert.Equal(1, Db.Single<int>("select count(1) from Pub_FaceEnroll where UserNo='7402'"));
        }

        [Fact]
        public void EnrollAddRollsBackThePersonWhenTheFaceIsRefused()
        {
            Clear("13800007403", "");
            // Five arbitrary bytes are not an image, so the face is refused. The person row from
            // the same transaction must be gone as well, which is checked by mobile.
            var res = Service.Post("face/enroll/add", Person("人脸坏图", "13800007403", Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5 })));
            Assert.False((bool)res["status"]);
            Assert.Equal(500, (int)res["code"]);
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_HR_User where Mobile='13800007403'"));
            Assert.Equal(0, Db.Single<int>("select count(1) from Pub_FaceEnroll where MobileNo='13800007403'"));

            var gender = Person("人脸性别", "13800007403");
            // Gender 3 is outside the accepted values and has its own message; only the message is
            // checked.
            gender["gender"] = "3";
            Assert.Equal("用户性别参数无效值", (string)Service.Post("face/enroll/add", gender)["message"]);
        }

        [Fact]
        public void EnrollUpdateChangesThePersonAndTheFaceThenPushesOneModule()
        {
            Clear("13800007404", "7404");
            User("7404", "人脸丙", "13800007404");
            // Stores an identity number that the request does not carry, to show that an update
            // keeps fields it is not sent.
            Db.Execute("update Pub_HR_User set IdentityNo = '110101199001017404' where UserNo = '7404'");
            Face("FE-UPD", "7404", "人脸丙", "13800007404", 1);
            var req = Person("人脸丙改", "13800007404");
            // uuid and userNo select the face and the person to change; the mobile matches the
            // seeded person.
            req["uuid"] = "FE-UPD";
            req["userNo"] = "7404";
            req["access"] = Grant("171", "20");
            req["elev"] = Grant("177", "3");
            var res = Service.Post("face/enroll/update", req);

            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("人脸丙改", Db.Single<string>("select UserName from Pub_FaceEnroll where UUID='FE-UPD'"));
            Assert.Equal("人脸丙改", Db.Single<string>("select FstName from Pub_HR_User where UserNo='7404'"));
            // the request has no idCard: the stored one is kept
            Assert.Equal("110101199001017404", Db.Single<string>("select IdentityNo from Pub_HR_User where UserNo='7404'"));
            Assert.Equal(20, Db.Single<int>("select GrantID from Pub_FaceGrant where UUID='FE-UPD' and ModuleType='171'"));
            // Only module 177 is pushed, even though the grant for 171 from the same request is
            // stored, as checked above.
            Assert.Equal("177", Pushed("FE-UPD"));
        }

        [Fact]
        public void EnrollUpdateNeedsThePersonAndTheirOwnFace()
        {
            // Two people, each with a face in force, so that one can try to update the other's
            // face.
            Clear("13800007405", "7405");
            Clear("13800007406", "7406");
            User("7405", "人脸丁", "13800007405");
            User("7406", "人脸戊", "13800007406");
            Face("FE-DING", "7405", "人脸丁", "13800007405", 1);
            Face("FE-WU", "7406", "人脸戊", "13800007406", 1);

            var nobody = Person("人脸无", "13800007499");
            nobody["uuid"] = "X";
            nobody["userNo"] = "7499";
            // No person has this mobile and no idCard is sent, so the message shows the mobile
            // followed by an empty identity number.
            Assert.Equal("手机号为13800007499或身份证号为的用户不存在.", (string)Service.Post("face/enroll/update", nobody)["message"]);

            // Person 7407 exists but has no face, so the update is refused at the face lookup.
            Clear("", "7407");
            User("7407", "人脸己", "13800007407");
            var noFace = Person("人脸己", "13800007407");
            noFace["uuid"] = "X";
            noFace["userNo"] = "7407";
            Assert.Equal("身份证号或者手机号绑定的人脸数据不存在", (string)Service.Post("face/enroll/update", noFace)["message"]);

            // the uuid of another person's face: nothing changes, the person's update is rolled back too
            var other = Person("人脸丁改", "13800007405");
            // FE-WU belongs to 7406, not to the 7405 named in userNo.
            other["uuid"] = "FE-WU";
            other["userNo"] = "7405";
            var res = Service.Post("face/enroll/update", other);
            Assert.False((bool)res["status"]);
            Assert.Equal("人脸戊", Db.Single<string>("select UserName from Pub_FaceEnroll where UUID='FE-WU'"));
            Assert.Equal("人脸丁", Db.Single<string>("select FstName from Pub_HR_User where UserNo='7405'"));
            // The refused update pushes nothing; after the constructor's reset, any call here
            // would have come from this test.
            Assert.Empty(Center.ReceivedAll("FaceDistributed"));
        }
    }
}
