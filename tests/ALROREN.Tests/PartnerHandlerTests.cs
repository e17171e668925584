using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using ALROREN.Center.Configurations;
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
        static readonly HttpClient Partners = new HttpClient
        {
            BaseAddress = new Uri(new Uri(ConfigurationManager.AppSettings["TelneVia.server.url"]).GetLeftPart(UriPartial.Authority))
        };

        public PartnerHandlerTests()
        {
            Partners.PostAsync("/test/reset", null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>The bodies the platform stand-in received at a path.</summary>
        static JArray Received(string path)
        {
            return JArray.Parse(Partners.GetStringAsync("/received?path=" + Uri.EscapeDataString(path)).Result);
        }

        // ---------- LormeTo (TelneVia platform and the local charge tables) ----------

        [Fact]
        public void LormeToCheckCarRuleAsksThePlatformAndMapsItsCode()
        {
            var res = Service.Post("lormeto/carrule/check", new { carNo = "粤B10001", passTime = "1700000000", flag = "1" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("1", (string)res["data"]["afterPay"]);
            var sent = JObject.Parse((string)Received("/telnevia/CheckCarRule").Single()["body"]);
            Assert.Equal("粤B10001", (string)sent["carNo"]);
            Assert.Equal("1", (string)sent["flag"]);

            var unknown = Service.Post("lormeto/carrule/check", new { carNo = "X10001", passTime = "1700000000", flag = "1" });
            Assert.Equal(500, (int)unknown["code"]);
            Assert.Equal("车辆未登记:X10001", (string)unknown["message"]);

            var missing = Service.Post("lormeto/carrule/check", new { carNo = "粤B10001", flag = "1" });
            Assert.Equal("时间戳为空", (string)missing["message"]);
        }

        [Fact]
        public void LormeToAddAfterPayOrderReturnsThePlatformsOrderNo()
        {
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
            Db.Execute("delete from Park_InChargeCenter where BillSN like 'LRV%'", "delete from Park_InOutChargeCenter where BillSN like 'LRV%'",
                "delete from Park_AbnormalData where AbnormalType = 99",
                "insert into Park_InOutChargeCenter(BillSN, CardID, Aeceivable) values ('LRV1', '粤B10003', 12.50)");

            var res = Service.Post("lormeto/reversepay", new { commType = "6", glideNo = "LRV1" });
            Assert.Equal(1, (int)res["shakeFlag"]);
            Assert.Equal("reversePay", (string)res["method"]);
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_InOutChargeCenter where BillSN = 'LRV1'"));
            Assert.Contains("订单:LRV1,车牌:粤B10003", Db.Single<string>("select Remark from Park_AbnormalData where AbnormalType = 99"));

            Assert.Equal(0, (int)Service.Post("lormeto/reversepay", new { commType = "6", glideNo = "LRV1" })["shakeFlag"]);
            // another commType is not a reversal: nothing is looked up
            Assert.Equal(1, (int)Service.Post("lormeto/reversepay", new { commType = "5", glideNo = "LRV1" })["shakeFlag"]);
        }

        // ---------- ZalreLin (mall parking-fee remission) ----------

        [Fact]
        public void ParkChargeQueryThenPerformRemitsTheQueriedOrder()
        {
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

            var perform = Service.Post("park/charge/perform", new { strOrderNo = "ZL1" });
            Assert.True((bool)perform["status"]);
            Assert.Equal("RMZL1", (string)perform["data"]["strIndentNo"]);

            // an order the platform never quoted (here: the same one again) is not remitted
            var again = Service.Post("park/charge/perform", new { strOrderNo = "ZL1" });
            Assert.False((bool)again["status"]);
            Assert.Equal(500, (int)again["code"]);
            Assert.Contains("订单未查询:ZL1", (string)again["message"]);

            Assert.Equal("车牌号不能为空", (string)Service.Post("park/charge/query", new { strOrderNo = "ZL2" })["message"]);
        }

        // ---------- Eltaro ----------

        [Fact]
        public void EltaroEnterParkingSendsTheEntryEncryptedWithTheBranchKey()
        {
            var res = Service.Post("eltaro/parking/enter", new { carPlate = "粤B10005", inTime = "2024-01-01 08:00:00", orderId = "E1", laneId = "2", ID = "7" });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal(0, (int)res["data"]["code"]);

            var section = (CenterSection)ConfigurationManager.GetSection("c");
            var cipher = Convert.FromBase64String((string)Received("/EltaRo/client/enterParking").Single()["body"]);
            using (var des = TripleDES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(section.Branch.EltaroKey);
                des.Mode = CipherMode.ECB;
                var sent = JObject.Parse(Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length)));
                Assert.Equal("粤B10005", (string)sent["carPlate"]);
                Assert.Equal(2, (int)sent["laneId"]);
                Assert.Equal(section.Branch.No, (string)sent["parkId"]);
            }
        }

        [Fact]
        public void EltaroParkInfoCountsTheAreasLots()
        {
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

        // ---------- Zaltavo ----------

        [Fact]
        public void ZaltavoLockCarAnswersByLockStatus()
        {
            var locked = Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 1 });
            Assert.Equal(1, (int)locked["status"]);
            Assert.Equal("锁车成功", (string)locked["msg"]);
            Assert.Equal("解锁成功", (string)Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 2 })["msg"]);
            var other = Service.Post("zaltavo/car/lock", new { smallarea_number = "A", plate_number = "粤B10006", lock_status = 3 });
            Assert.Equal(0, (int)other["status"]);
        }

        // ---------- Welvavel (guidance screens and parking lights) ----------

        [Fact]
        public void WelvavelSetDeviceInfoRenamesTheLight()
        {
            Db.Execute("delete from PLS_ParkingLightInfo", "insert into PLS_ParkingLightInfo(ParkingLightNo, ParkingLightName) values ('PL1', '旧名')");

            var res = Service.Post("welvavel/device/set", new { deviceId = "PL1", deviceName = "一号灯", deviceType = "1" });
            Assert.Equal(0, (int)res["code"]);
            Assert.Equal("一号灯", Db.Single<string>("select ParkingLightName from PLS_ParkingLightInfo where ParkingLightNo = 'PL1'"));

            var missing = Service.Post("welvavel/device/set", new { deviceId = "PL9", deviceName = "x", deviceType = "1" });
            Assert.Equal(1, (int)missing["code"]);
            Assert.Equal("设备不存在", (string)missing["message"]);
            Assert.Equal("设备类型不支持", (string)Service.Post("welvavel/device/set", new { deviceId = "PL1", deviceName = "x", deviceType = "9" })["message"]);
        }

        [Fact]
        public void WelvavelRedGreenLightListPagesTheLights()
        {
            Db.Execute("delete from PLS_ParkingLightInfo",
                "insert into PLS_ParkingLightInfo(ParkingLightNo, ParkingLightName) values ('PL1', '一号'), ('PL2', '二号'), ('PL3', '三号')");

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
            Db.Execute("delete from PLS_LEDINFO", "insert into PLS_LEDINFO(LEDNO, LEDNAME, LedType, RemainCarNum) values ('LED1', '入口屏', 10, 12), ('LED2', '别的屏', 1, 5)");

            var res = Service.Post("welvavel/guideled/list", new { });
            var devices = (JArray)res["data"]["devices"];
            Assert.Equal("LED1", (string)devices.Single()["deviceId"]);
            Assert.Equal("12", (string)devices.Single()["number"]);
        }

        [Fact]
        public void WelvavelSetRedGreenLightRejectsAColorTheSystemDoesNotUse()
        {
            var res = Service.Post("welvavel/redgreenlight/set", new { devices = new[] { new { deviceId = "PL1", color = "3" } } });
            Assert.Equal(500, (int)res["code"]);
            Assert.Equal("车位指示灯的颜色与系统设置不匹配：PL1=>3", (string)res["message"]);
            Assert.Equal("设备列表为空", (string)Service.Post("welvavel/redgreenlight/set", new { devices = new object[0] })["message"]);
        }

        // ---------- Torrozo ----------

        [Fact]
        public void TorrozoParkLotInfoReportsTheParkFromTheSettings()
        {
            var res = Service.Post("torrozo/parklot/info", new { });
            Assert.Equal(200, (int)res["code"]);
            Assert.Equal("示例停车场", (string)res["data"]["parkname"]);
            Assert.Equal("113.9", (string)res["data"]["coordx"]);
        }

        // ---------- Norretec ----------

        [Fact]
        public void NorretecGetCarInfoReportsAnUnknownPlate()
        {
            var res = Service.Post("norretec/carinfo/get", new { plateNo = "粤B19999" });
            Assert.Equal("1", (string)res["errorCode"]);
            Assert.Equal("找不到车牌", (string)res["errorMsg"]);
        }
    }
}
