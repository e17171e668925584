/*
 * Drives the door and elevator endpoints through Service.Post against a seeded database and checks
 * two things: the JSON reply, and the lines the device process appended to a shared command log.
 * The constructor runs before every test and rebuilds the same fixture: controllers D10 (behind
 * M10) and W10, three doors (door 2 in IBMS mode), and the two Acss command settings. Post takes
 * only the log text written during one call, by noting the file length first. Failures are checked
 * through AssertError, which matches status, code and the exact message.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Access-control (doors) and elevator-control handlers: door controllers are the device stand-in
    /// (stubs/Devices, through CardServer.* and WG.Port), the card QR codes come from the center stand-in.
    /// Controller D10 sits on bus address 2 behind main controller M10 (address 1): packets go to 1 + 2 * 4096.
    /// </summary>
    public class AccessHandlerTests
    {
        /// <summary>
        /// An environment variable overrides the default path, which is .run/devices-commands.log
        /// under the solution root that Root finds; it is read once when the class is first used.
        /// </summary>
        static readonly string CommandLog = Environment.GetEnvironmentVariable("DEVICES_COMMAND_LOG") ?? Path.Combine(Root(), ".run", "devices-commands.log");

        /// <summary>
        /// xUnit creates a new instance for each test, so this reseeding runs before every test and
        /// each one starts from the same controllers, doors and settings. Rows are deleted before
        /// being inserted so repeated runs do not pile up duplicates.
        /// </summary>
        public AccessHandlerTests()
        {
            // Reset runs first so that what Center recorded for an earlier test does not carry
            // over.
            Center.Reset();
            Db.Execute(
                "delete from Acss_Controller where ControllerNo in ('D10','W10')",
                "delete from Acss_MainCtrl where MainCtrlNo='M10'",
                "delete from Acss_DoorSet where ControllerNo in ('D10','W10')",
                "delete from Sys_InfoSet where SysType='Acss'",
                "insert into Pub_UptownStruct(FullName) values('测试大门')",
                "insert into Acss_MainCtrl(Address,MainCtrlNo) values(1,'M10')",
                "insert into Acss_Controller(Address,Channel,CompanyName,ControllerNo,MainCtrlNo,OpenDelay,Remark) values(2,'127.0.0.1','TD','D10','M10',3,'')",
                "insert into Acss_Controller(Address,Channel,CompanyName,ControllerNo,MainCtrlNo,OpenDelay,Remark) values(0,'127.0.0.1','WG','W10',null,3,'223000009')",
                "insert into Acss_DoorSet(ControllerNo,DoorName,DoorNo,EnableIBMS,RoomID) values('D10','门1',1,0,1)",
                "insert into Acss_DoorSet(ControllerNo,DoorName,DoorNo,EnableIBMS,RoomID) values('D10','门2',2,1,1)",
                "insert into Acss_DoorSet(ControllerNo,DoorName,DoorNo,EnableIBMS,RoomID) values('W10','门3',3,0,1)",
                "insert into Sys_InfoSet(SysType,ItemName,ItemValue) values('Acss','AcssDoorCtrlCmd','0x2200')",
                "insert into Sys_InfoSet(SysType,ItemName,ItemValue) values('Acss','AcssDoorOpenCmd','0x2100')");
        }

        /// <summary>
        /// The message is compared exactly, so the Chinese texts here must match the service's
        /// wording character for character.
        /// </summary>
        static void AssertError(JObject reply, int code, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(code, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        [Fact]
        public void NormalOpenSendsTheDoorStateOfTheConfiguredProtocol()
        {
            // With the 0x2200 setting present, controltype 0 maps to state 0x02. Door "1" is
            // logged as doorNo=0, so the control packet numbers doors from zero.
            var ok = Post("acss/door/normalopen", new { controltype = "0", controllerno = "D10", doorno = "1" }, out string log);
            Assert.Equal(1, (int)ok["data"]["flag"]);
            Assert.Contains("door-control protocol=2200 addr=8193 doorNo=0 doorState=0x02 meaning=normally-open", log);

            // Without the 0x2200 setting the X55AA packet is sent, whose normally-closed state is 0x0F.
            Db.Execute("delete from Sys_InfoSet where SysType='Acss' and ItemName='AcssDoorCtrlCmd'");
            // Same door, now controltype 1 and no 0x2200 row, so the fallback protocol is chosen.
            Post("acss/door/normalopen", new { controltype = "1", controllerno = "D10", doorno = "1" }, out log);
            Assert.Contains("door-control protocol=55AA addr=8193 doorNo=0 doorState=0x0F meaning=normally-closed", log);

            // Door 2 is refused because of its IBMS flag, door 9 has no DoorSet row, and
            // controltype 5 is outside the accepted values. All three are code 500 with different
            // messages.
            AssertError(Service.Post("acss/door/normalopen", new { controltype = "0", controllerno = "D10", doorno = "2" }), 500, "门点已启用IBMS模式，不能设置门禁常开");
            AssertError(Service.Post("acss/door/normalopen", new { controltype = "0", controllerno = "D10", doorno = "9" }), 500, "门控制器或读头号不存在");
            AssertError(Service.Post("acss/door/normalopen", new { controltype = "5", controllerno = "D10", doorno = "1" }), 500, "门禁控制类型参数无效");
        }

        [Fact]
        public void IbmsControlOnlyDrivesDoorsInIbmsMode()
        {
            // Door 2 is the only seeded IBMS door; controltype 1 gives state 0x03 with doorNo=1.
            // ctrlResult comes back as a string, while normalopen's flag is an int.
            var ok = Post("acss/door/ibms/control", new { controltype = "1", controllerno = "D10", doorno = "2" }, out string log);
            Assert.Equal("1", (string)ok["data"]["ctrlResult"]);
            Assert.Contains("door-control protocol=2200 addr=8193 doorNo=1 doorState=0x03 meaning=close", log);

            // Door 1 was seeded with EnableIBMS=0, so IBMS control refuses it.
            AssertError(Service.Post("acss/door/ibms/control", new { controltype = "0", controllerno = "D10", doorno = "1" }), 500, "门点未启用IBMS模式，不能开门");

            // Enabling IBMS on door 1 lets it be driven; a door that does not exist is a 500.
            Assert.Equal("IBMS启用成功", (string)Service.Post("acss/door/ibms/enable", new { controllerno = "D10", doorno = "1", enable = "1" })["message"]);
            // Checks that the enable call wrote the flag to the database before door 1 is driven
            // again.
            Assert.True(Db.Single<bool>("select EnableIBMS from Acss_DoorSet where ControllerNo='D10' and DoorNo=1"));
            // Under IBMS, controltype 0 opens (0x01), whereas in normalopen controltype 0 means
            // normally-open.
            Post("acss/door/ibms/control", new { controltype = "0", controllerno = "D10", doorno = "1" }, out log);
            Assert.Contains("doorNo=0 doorState=0x01 meaning=open", log);
            AssertError(Service.Post("acss/door/ibms/enable", new { controllerno = "D10", doorno = "9", enable = "0" }), 500, "IBMS禁用失败：门点不存在");
            // enable accepts only "0" or "1"; "2" is rejected before any door lookup.
            AssertError(Service.Post("acss/door/ibms/enable", new { controllerno = "D10", doorno = "1", enable = "2" }), 500, "是否启用无效");
        }

        [Fact]
        public void DoorOpensOnlyForAGrantedCardInItsValidity()
        {
            // AC1 is valid until 2099 with AllGrant=0 and explicit rights to D10 door 1 and W10
            // door 3. AC2 has AllGrant=1 but expired in 2021. Requests name the user, which is
            // resolved to a card through Pub_CardInfo.UserNo.
            Db.Execute(
                "delete from Pub_CardInfo where CardNo in ('AC1','AC2')",
                "delete from Acss_CardInfo where CardNo in ('AC1','AC2')",
                "delete from Acss_CardDoor where CardNo in ('AC1','AC2')",
                "insert into Pub_CardInfo(CardNo,CardID,NumNo,UserNo,IssueDateTime) values('AC1','AID1','AN1','A01',getdate())",
                "insert into Pub_CardInfo(CardNo,CardID,NumNo,UserNo,IssueDateTime) values('AC2','AID2','AN2','A02',getdate())",
                "insert into Acss_CardInfo(CardNo,StartDate,ExpiryDate,AllGrant) values('AC1','2020-01-01','2099-01-01',0)",
                "insert into Acss_CardInfo(CardNo,StartDate,ExpiryDate,AllGrant) values('AC2','2020-01-01','2021-01-01',1)",
                "insert into Acss_CardDoor(CardNo,ControllerNo,DoorNo) values('AC1','D10',1)",
                "insert into Acss_CardDoor(CardNo,ControllerNo,DoorNo) values('AC1','W10',3)");

            var ok = Post("acss/door/open", new { userNo = "A01", controllerNo = "D10", doorNo = "1" }, out string log);
            Assert.Equal(1, (int)ok["data"]["flag"]);
            // The open command comes from the AcssDoorOpenCmd setting (0x2100), and unlike the
            // door-control packet it logs door 1 as doorNo=1.
            Assert.Contains("door-open command=0x2100 addr=8193 doorNo=1 data=00", log);

            // A WG controller (serial 2xxxxxxxx) opens its doors 3 and 4 with remote-open door 2.
            Post("acss/door/open", new { userNo = "A01", controllerNo = "W10", doorNo = "3" }, out log);
            // The serial number in the log is the W10 Remark value.
            Assert.Contains("wg-open sn=223000009 door=2", log);

            // AC1 has no Acss_CardDoor row for D10 door 2, so the permission check fails.
            AssertError(Service.Post("acss/door/open", new { userNo = "A01", controllerNo = "D10", doorNo = "2" }), 500, "没有权限开门");
            // AllGrant does not bypass the validity dates: AC2 is refused as expired.
            AssertError(Service.Post("acss/door/open", new { userNo = "A02", controllerNo = "D10", doorNo = "1" }), 500, "卡片超出有效期范围");
            Db.Execute("update Acss_CardInfo set AllGrant=1 where CardNo='AC1'");
            // Once AC1 has AllGrant, door 2 passes the permission check and is then refused for
            // IBMS. So a missing grant is reported before the IBMS state.
            AssertError(Service.Post("acss/door/open", new { userNo = "A01", controllerNo = "D10", doorNo = "2" }), 500, "门点已启用IBMS模式，不能开门");
            // A missing field is named in the message.
            AssertError(Service.Post("acss/door/open", new { userNo = "A01", controllerNo = "D10" }), 500, "缺少参数:doorNo");
        }

        [Fact]
        public void DoorOpensDirectlyOnlyForACarInThePark()
        {
            // A plate that is not in the park is refused with code 700, not 500.
            AssertError(Service.Post("acss/door/open/directly", new { controllerNo = "D10", doorNo = "1", plateNo = "粤B0A001" }), 700, "车牌不在场内，不允许开门");

            // With no plateNo the park check is skipped and the door opens.
            var ok = Post("acss/door/open/directly", new { controllerNo = "D10", doorNo = "1" }, out string log);
            Assert.True((bool)ok["status"]);
            Assert.Contains("door-open command=0x2100 addr=8193 doorNo=1 data=00", log);

            // An unknown door here gives a different message than normalopen's unknown-door error.
            AssertError(Service.Post("acss/door/open/directly", new { controllerNo = "D10", doorNo = "8" }), 500, "门不存在");
        }

        [Fact]
        public void CardsComeWithTheirDynamicQrcodeWhenAsked()
        {
            // StartDate includes a time of day so the reply's formatting of it can be checked.
            Db.Execute(
                "delete from Pub_CardInfo where CardNo='AC3'",
                "delete from Acss_CardInfo where CardNo='AC3'",
                "insert into Pub_CardInfo(CardNo,CardID,NumNo,UserNo,IssueDateTime) values('AC3','AID3','AN3','A03',getdate())",
                "insert into Acss_CardInfo(CardNo,StartDate,ExpiryDate,AllGrant) values('AC3','2020-01-01 08:00:00','2099-01-01',1)");

            // includeQrcode is passed as the string "true".
            var card = (JObject)Service.Post("acss/cards/get", new { userNo = "A03", includeQrcode = "true" })["data"][0];
            Assert.Equal("AN3", (string)card["NumNo"]);
            Assert.Equal("2020-01-01 08:00:00", (string)card["StartDate"]);
            Assert.Contains("cardNo=AN3", (string)card["Qrcode"]);
            // The center is asked with the card's NumNo (AN3), not CardNo (AC3), and its answer
            // ends up in Qrcode.
            Assert.Equal("AN3", (string)Center.Received("GetDynamicQRCode")["cardNo"]);

            card = (JObject)Service.Post("acss/cards/get", new { userNo = "A03" })["data"][0];
            // Without includeQrcode, the Qrcode property is absent from the card object.
            Assert.Null(card["Qrcode"]);
        }

        [Fact]
        public void ElevatorGrantsAndTimeGroupsCarryTheirDetails()
        {
            // Detail rows are deleted before their masters; time-section details are found through
            // their group name because GroupID changes on every run.
            Db.Execute(
                "delete from Elev_GrantD where ControllerNo='E10'",
                "delete from Elev_GrantM where GrantName='测试梯控权限'",
                "delete from Elev_TimeSectD where GroupID in (select GroupID from Elev_TimeSectM where GroupName='测试时段')",
                "delete from Elev_TimeSectM where GroupName='测试时段'",
                "insert into Elev_GrantM(GrantName,Remark) values('测试梯控权限','')",
                "insert into Elev_TimeSectM(GroupName,Remark) values('测试时段','')");
            // GrantID and GroupID are generated by the database, so they are read back after
            // insert.
            int grantId = Db.Single<int>("select GrantID from Elev_GrantM where GrantName='测试梯控权限'");
            int groupId = Db.Single<int>("select GroupID from Elev_TimeSectM where GroupName='测试时段'");
            // Floors (5 then 3) and sections (2 then 1) are inserted out of order so the
            // assertions below check that the reply sorts them.
            Db.Execute(
                string.Format("insert into Elev_GrantD(ControllerNo,FloorNo,GrantID,TimeGroupID) values('E10',5,{0},{1}),('E10',3,{0},null)", grantId, groupId),
                string.Format("insert into Elev_TimeSectD(GroupID,SectNo,StartTime,EndTime,WeekDays) values({0},2,'13:00','18:00','1111100'),({0},1,'08:00','12:00','1111100')", groupId));

            // "测试梯控" is only the start of the stored name, so the lookup matches on part of the
            // name.
            var grant = (JObject)Service.Post("elev/grants/get", new { grantName = "测试梯控" })["data"][0];
            Assert.Equal(grantId, (int)grant["GrantID"]);
            Assert.Equal(new[] { 3, 5 }, new[] { (int)grant["Grants"][0]["FloorNo"], (int)grant["Grants"][1]["FloorNo"] });
            // After sorting, Grants[1] is floor 5, the only row with a time group; floor 3 has
            // null.
            Assert.Equal(groupId, (int)grant["Grants"][1]["TimeGroupID"]);

            var group = (JObject)Service.Post("elev/timesects/get", new { groupName = "测试时段" })["data"][0];
            // Section 1 (08:00–12:00) comes first and section 2 (13:00–18:00) second.
            Assert.Equal("08:00", (string)group["TimeSects"][0]["StartTime"]);
            Assert.Equal("18:00", (string)group["TimeSects"][1]["EndTime"]);
        }

        /// <summary>
        /// Posts through the dispatch; log is what the device stand-in logged meanwhile.
        /// </summary>
        static JObject Post(string name, object data, out string log)
        {
            // The file must already exist, since FileInfo.Length on a missing file throws.
            // Whatever the device process appends during the call lies past this offset.
            long start = new FileInfo(CommandLog).Length;
            var res = Service.Post(name, data);
            // ReadWrite sharing lets this open succeed while the device process holds the log open
            // for writing.
            using (var file = new FileStream(CommandLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Seek(start, SeekOrigin.Begin);
                log = new StreamReader(file, Encoding.UTF8).ReadToEnd();
            }
            // Status is asserted only after the log is read, with the service message as the
            // failure text.
            Assert.True((bool)res["status"], (string)res["message"]);
            return res;
        }

        static string Root()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // The loop climbs from the test output directory until it finds ALROREN.sln and has no
            // stop at the filesystem root, so the solution file must sit above the output
            // directory.
            while (!File.Exists(Path.Combine(dir.FullName, "ALROREN.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
