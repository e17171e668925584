/*
 * Tests the car type, monthly tariff, temporary tariff, area parameter and parking parameter
 * handlers by posting requests and comparing replies with rows read back through SQL. xUnit builds
 * a new instance for each test, so the constructor resets the tables before every test. It seeds
 * car type 1 as the default and car type 2 as a non-default type. Most tests follow one pattern: a
 * successful call, a check of the stored row, then refused calls identified by their messages.
 * Bindings are created by inserting rows that point at the item under test: a month tariff for a
 * car type, a card for a month tariff.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Car types, monthly and temporary tariffs and the park's parameters (area E), through ICarService and
    /// ITariffService of ALROREN.Park.
    /// </summary>
    public class TariffHandlerTests
    {
        /// <summary>
        /// Two periods, matching timeNumber "2" in the add calls. The day period runs 08:00 to
        /// 20:00 with free minutes and first-section and later-section charges. The night period
        /// ends on 2000-01-02, so it spans midnight, and has only a fixed charge of 10.
        /// </summary>
        const string Periods = "[{\"PeriodName\":\"白天\",\"StTime\":\"2000-01-01 08:00:00\",\"EndTime\":\"2000-01-01 20:00:00\",\"FreeMinutes\":15,\"FstSectTime\":60,\"FstSectCharge\":5,\"SectTime\":60,\"SectCharge\":3},"
            + "{\"PeriodName\":\"夜间\",\"StTime\":\"2000-01-01 20:00:00\",\"EndTime\":\"2000-01-02 08:00:00\",\"FixCharge\":10}]";

        public TariffHandlerTests()
        {
            // Parking items of Sys_InfoSet are cleared as well, so the parameter test starts from
            // none. Type 1 has DefaultCharge 1, type 2 has 0.
            Db.Execute("delete from Park_CarType", "delete from Park_MonthTariff", "delete from Park_TariffM", "delete from Park_ChargePeriod",
                "delete from Park_CardInfo", "delete from Park_AreaParams", "delete from Sys_InfoSet where SysType = 'Parking'",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin, DefaultCharge, ETCCarType) values (1, '小型车', 15, 1, 1)",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin, DefaultCharge, ETCCarType) values (2, '大型车', 30, 0, 2)");
        }

        [Fact]
        public void CartypeAddStoresTheTypeAndRefusesASecondDefaultOrADuplicateName()
        {
            // Numbers are sent as strings. The reply carries the new carTypeId, and the stored
            // CarTariffID must equal that id.
            var res = Service.Post("park/cartype/add", new { carTypeName = "新能源车", height = "1.8", freeMin = "20", plateColor = "绿", description = "电车" });
            Assert.True((bool)res["status"]);
            int id = (int)res["data"]["carTypeId"];
            Assert.Equal(20, Db.Single<int>("select FreeMin from Park_CarType where CarTypeID = " + id + " and CarTypeName = '新能源车' and PlateColor = '绿'"));
            Assert.Equal(id, Db.Single<int>("select CarTariffID from Park_CarType where CarTypeID = " + id));

            // A second default is refused because type 1 already holds the flag. "1" is not
            // accepted as a value for defaultCharge, while "true" is used elsewhere.
            Assert.Equal("默认车型系统内只允许存在一个", (string)Service.Post("park/cartype/add", new { carTypeName = "X", defaultCharge = "true" })["message"]);
            Assert.Equal("该车型名称已存在", (string)Service.Post("park/cartype/add", new { carTypeName = "大型车" })["message"]);
            Assert.Equal("是否默认车型输入参数无效", (string)Service.Post("park/cartype/add", new { carTypeName = "Y", defaultCharge = "1" })["message"]);
            // Two seeded rows plus one successful add give 3; none of the three refused calls
            // stored a row.
            Assert.Equal(3, Db.Single<int>("select count(*) from Park_CarType"));
        }

        [Fact]
        public void CartypeQueryListsAllTypesOrOne()
        {
            var all = Service.Post("park/cartype/query", new { });
            // The list keeps the seeded order. defaultCharge comes back as a boolean, joined here
            // as "False".
            Assert.Equal(new[] { "小型车", "大型车" }, all["data"].Select(t => (string)t["carTypeName"]));
            Assert.Equal(30, (int)all["data"][1]["freeMin"]);
            Assert.Equal("False|2", all["data"][1]["defaultCharge"] + "|" + all["data"][1]["eTCCarType"]);

            var one = Service.Post("park/cartype/query", new { carTypeID = 2 });
            Assert.Equal("大型车", (string)one["data"]["carTypeName"]);
            // Querying one type without isDetails leaves freeMin out; isDetails true includes it,
            // as the next check shows.
            Assert.Null(one["data"]["freeMin"]);
            Assert.Equal("False|2", one["data"]["defaultCharge"] + "|" + one["data"]["eTCCarType"]);
            Assert.Equal(30, (int)Service.Post("park/cartype/query", new { carTypeID = 2, isDetails = true })["data"]["freeMin"]);
            // An id with no row gives the message for an empty result.
            Assert.Equal("查询收费车型为空", (string)Service.Post("park/cartype/query", new { carTypeID = 9 })["message"]);
        }

        [Fact]
        public void CartypeUpdateAndDeleteRefuseATypeBoundToATariff()
        {
            var res = Service.Post("park/cartype/update", new { carTypeName = "大型车", carTypeId = "2", freeMin = "45", description = "货车" });
            Assert.True((bool)res["status"]);
            Assert.Equal(45, Db.Single<int>("select FreeMin from Park_CarType where CarTypeID = 2 and Description = '货车'"));
            // carTypeName must name an existing type. An unknown name with id 2 is refused with
            // the name-not-found message.
            Assert.Equal("该车型名称不存在", (string)Service.Post("park/cartype/update", new { carTypeName = "无此车型", carTypeId = "2" })["message"]);

            // the default type is edited with its flag kept; another type may not take the flag
            Assert.True((bool)Service.Post("park/cartype/update", new { carTypeName = "小型车", carTypeId = "1", defaultCharge = "true", freeMin = "10" })["status"]);
            // The row must have FreeMin 10 and still have DefaultCharge 1.
            Assert.Equal(10, Db.Single<int>("select FreeMin from Park_CarType where CarTypeID = 1 and DefaultCharge = 1"));
            Assert.Equal("默认车型系统内只允许存在一个", (string)Service.Post("park/cartype/update", new { carTypeName = "大型车", carTypeId = "2", defaultCharge = "true" })["message"]);

            // A month tariff pointing at type 2 binds it. Both update and delete of type 2 are
            // then refused with the same message.
            Db.Execute("insert into Park_MonthTariff(TariffID, TariffName, CarTypeID, Charge) values (1, '月租', 2, 300)");
            Assert.Equal("该收费车型已被绑定，不允许修改！", (string)Service.Post("park/cartype/update", new { carTypeName = "大型车", carTypeId = "2", freeMin = "5" })["message"]);
            Assert.Equal("该收费车型已被绑定，不允许修改！", (string)Service.Post("park/cartype/delete", new { carTypeId = "2" })["message"]);

            // Type 1 has no tariff, so it can be deleted. A second delete gets the name-not-found
            // message.
            Assert.True((bool)Service.Post("park/cartype/delete", new { carTypeId = "1" })["status"]);
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_CarType where CarTypeID = 1"));
            Assert.Equal("该车型名称不存在", (string)Service.Post("park/cartype/delete", new { carTypeId = "1" })["message"]);
        }

        [Fact]
        public void MonthTariffAddNeedsAnExistingCarType()
        {
            var res = Service.Post("park/monthtariff/add", new { tariffName = "月租A", carTypeId = "2", charge = "300", remark = "大车" });
            Assert.True((bool)res["status"]);
            Assert.Equal(300, Db.Single<int>("select Charge from Park_MonthTariff where CarTypeID = 2 and TariffID = " + (int)res["data"]["tariffId"]));
            // a second tariff of the same name answers its own id
            var again = Service.Post("park/monthtariff/add", new { tariffName = "月租A", carTypeId = "2", charge = "200" });
            // The second add of the same name stores charge 200 under the id it returns.
            Assert.Equal(200, Db.Single<int>("select Charge from Park_MonthTariff where TariffID = " + (int)again["data"]["tariffId"]));

            // Car type 9 has no row, so the add is refused.
            Assert.Equal("对应收费车型编号不存在", (string)Service.Post("park/monthtariff/add", new { tariffName = "月租B", carTypeId = "9" })["message"]);
        }

        [Fact]
        public void MonthTariffQueryGivesTheCarTypeAndSaysWhenTheTariffIsMissing()
        {
            Db.Execute("insert into Park_MonthTariff(TariffID, TariffName, CarTypeID, Charge) values (5, '月租', 2, 300)");

            var all = Service.Post("park/monthtariff/query", new { });
            // Listing with no filter returns the single tariff with its car type id.
            Assert.Equal(2, (int)all["data"].Single()["carTypeId"]);
            var one = Service.Post("park/monthtariff/query", new { tariffId = 5 });
            Assert.Equal(300, (int)one["data"]["charge"]);
            Assert.Equal(2, (int)one["data"]["carTypeId"]);

            var missing = Service.Post("park/monthtariff/query", new { tariffId = 6 });
            // Id 6 has no row, so status is false with the empty-result message.
            Assert.False((bool)missing["status"]);
            Assert.Equal("查询月卡收费规则为空", (string)missing["message"]);
        }

        [Fact]
        public void MonthTariffUpdateAndDeleteRefuseATariffBoundToAMonthlyCard()
        {
            // Card M1 points its MonthTariff at 6, binding tariff 6. Tariff 5 stays unbound.
            Db.Execute("insert into Park_MonthTariff(TariffID, TariffName, CarTypeID, Charge) values (5, '月租', 2, 300)",
                "insert into Park_MonthTariff(TariffID, TariffName, CarTypeID, Charge) values (6, '绑定', 2, 200)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, MonthTariff) values ('M1', 26, 6)");

            // An unbound tariff takes a new name, car type and charge in one update.
            Assert.True((bool)Service.Post("park/monthtariff/update", new { tariffId = "5", tariffName = "月租新", carTypeId = "1", charge = "350" })["status"]);
            Assert.Equal(350, Db.Single<int>("select Charge from Park_MonthTariff where TariffID = 5 and CarTypeID = 1 and TariffName = '月租新'"));
            Assert.Equal("月卡收费规则编号不存在", (string)Service.Post("park/monthtariff/update", new { tariffId = "7", tariffName = "x", carTypeId = "1" })["message"]);
            // An unknown id and a bound id each give their own message.
            Assert.Equal("该月卡收费规则已绑定月卡，不允许修改！", (string)Service.Post("park/monthtariff/update", new { tariffId = "6", tariffName = "x", carTypeId = "1" })["message"]);

            Assert.Equal("该月卡收费规则已绑定月卡，不允许删除！", (string)Service.Post("park/monthtariff/delete", new { tariffId = "6" })["message"]);
            Assert.True((bool)Service.Post("park/monthtariff/delete", new { tariffId = "5" })["status"]);
            // Only tariff 6 is left after deleting 5. A second delete of 5 reports that the id
            // does not exist.
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_MonthTariff"));
            Assert.Equal("该月卡收费规则编号不存在", (string)Service.Post("park/monthtariff/delete", new { tariffId = "5" })["message"]);
        }

        [Fact]
        public void TemporaryTariffAddStoresThePeriodsAndQueryReadsThemBack()
        {
            // The add call sends areaNo, car type, charge mode, a midnight time, timeNumber 2,
            // maxCharge 50 and the two-period list. One Park_ChargePeriod row is stored per period
            // under the returned id.
            var res = Service.Post("park/temptariff/add", new { areaNo = "A", carTypeId = "1", chargeMode = "2", midnight = "2024-01-01 00:00:00", timeNumber = "2", maxCharge = "50", chargePeriod = Periods });
            Assert.True((bool)res["status"]);
            int id = (int)res["data"]["tariffId"];
            Assert.Equal(2, Db.Single<int>("select count(*) from Park_ChargePeriod where TariffID = " + id));

            var one = Service.Post("park/temptariff/query", new { tariffId = id });
            Assert.Equal(50, (int)one["data"]["maxCharge"]);
            // The query returns periods with camel-case names. endTime is formatted back as
            // "yyyy-MM-dd HH:mm:ss".
            var day = one["data"]["chargePeriod"].Single(p => (string)p["periodName"] == "白天");
            Assert.Equal("2000-01-01 20:00:00", (string)day["endTime"]);
            Assert.Equal(5, (int)day["fstSectCharge"]);

            var list = Service.Post("park/temptariff/list", new { });
            Assert.Equal("A", (string)list["data"].Single()["areaNo"]);

            // timeNumber 1 against a list of two periods is refused.
            Assert.Equal("时段数与时段详情必须对应", (string)Service.Post("park/temptariff/add", new { areaNo = "A", carTypeId = "1", chargeMode = "2", midnight = "2024-01-01", timeNumber = "1", chargePeriod = Periods })["message"]);
            Assert.Equal("临时车收费规则为空", (string)Service.Post("park/temptariff/query", new { tariffId = id + 1 })["message"]);

            // the same tariff once more gets its own id, and its periods go to that id
            int again = (int)Service.Post("park/temptariff/add", new { areaNo = "A", carTypeId = "1", chargeMode = "2", midnight = "2024-01-01 00:00:00", timeNumber = "2", maxCharge = "50", chargePeriod = Periods })["data"]["tariffId"];
            // Adding the same tariff twice gives two ids. Each id holds its own two period rows,
            // so the second set of periods is not attached to the first id.
            Assert.NotEqual(id, again);
            Assert.Equal("2|2", Db.Single<int>("select count(*) from Park_ChargePeriod where TariffID = " + id) + "|" + Db.Single<int>("select count(*) from Park_ChargePeriod where TariffID = " + again));
        }

        [Fact]
        public void TemporaryTariffUpdateChangesTheTariffAndItsNamedPeriods()
        {
            int id = (int)Service.Post("park/temptariff/add", new { areaNo = "A", carTypeId = "1", chargeMode = "2", midnight = "2024-01-01 00:00:00", timeNumber = "2", maxCharge = "50", chargePeriod = Periods })["data"]["tariffId"];
            // The update list holds only the day period, with new times and charges.
            var periods = "[{\"PeriodName\":\"白天\",\"StTime\":\"2000-01-01 07:00:00\",\"EndTime\":\"2000-01-01 21:00:00\",\"FstSectTime\":30,\"FstSectCharge\":4,\"SectTime\":30,\"SectCharge\":2}]";

            var res = Service.Post("park/temptariff/update", new { tariffId = id, areaNo = "B", carTypeId = "2", chargeMode = "2", midnight = "2024-01-01 00:00:00", timeNumber = "1", maxCharge = "40", chargePeriod = periods });
            Assert.True((bool)res["status"]);
            // The tariff row takes area B, car type 2 and maxCharge 40.
            Assert.Equal(40, Db.Single<int>("select MaxCharge from Park_TariffM where AreaNo = 'B' and CarType = 2 and TariffID = " + id));
            Assert.Equal(4, Db.Single<int>("select FstSectCharge from Park_ChargePeriod where PeriodName = '白天' and TariffID = " + id));
            // The day period now has first-section charge 4. The night period, absent from the
            // update, keeps FixCharge 10, so periods are matched by name and unnamed ones stay.
            Assert.Equal(10, Db.Single<int>("select FixCharge from Park_ChargePeriod where PeriodName = '夜间' and TariffID = " + id));

            // An id with no tariff row is refused.
            Assert.Equal("该临时车收费规则编号在车场系统内不存在", (string)Service.Post("park/temptariff/update", new { tariffId = id + 1, areaNo = "B", carTypeId = "2", chargeMode = "2", midnight = "2024-01-01", timeNumber = "1", chargePeriod = periods })["message"]);
        }

        [Fact]
        public void TemporaryTariffDeleteLooksForTheTemporaryTariffNotAMonthlyOne()
        {
            // Temporary and monthly tariffs are numbered apart: a monthly tariff with the same id does not stop the delete,
            // and its absence does not let a missing temporary tariff through.
            Db.Execute("insert into Park_TariffM(TariffID, AreaNo, CarType, ChargeMode) values (3, 'A', 1, 2)",
                "insert into Park_ChargePeriod(TariffID, PeriodName) values (3, '全天')",
                "insert into Park_MonthTariff(TariffID, TariffName, CarTypeID, Charge) values (3, '月租', 1, 300)");

            // The delete removes the Park_TariffM row and its periods but leaves monthly tariff 3.
            var res = Service.Post("park/temptariff/delete", new { tariffId = "3" });
            Assert.True((bool)res["status"]);
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_TariffM"));
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_ChargePeriod"));
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_MonthTariff"));

            Db.Execute("delete from Park_MonthTariff");
            // With temporary tariff 3 already deleted and the monthly row gone, a repeat delete is
            // refused.
            Assert.Equal("该临时车收费规则不存在", (string)Service.Post("park/temptariff/delete", new { tariffId = "3" })["message"]);
        }

        [Fact]
        public void AreaParamsQueryListsTheAreas()
        {
            // An empty Park_AreaParams table gives a message instead of a list.
            Assert.Equal("车场分区列表查询为空", (string)Service.Post("park/area/params/query", new { })["message"]);

            Db.Execute("insert into Park_AreaParams(AreaID, AreaNo, ChargeSeparate) values (1, 'A', 1)",
                "insert into Park_AreaParams(AreaID, AreaNo, ChargeSeparate) values (2, 'B', 0)");
            var res = Service.Post("park/area/params/query", new { });
            Assert.Equal(new[] { "A", "B" }, res["data"].Select(a => (string)a["areaNo"]));
            // ChargeSeparate 1 comes back as true.
            Assert.True((bool)res["data"][0]["chargeSeparate"]);
        }

        [Fact]
        public void ParamsGetReadsTheParkingParameters()
        {
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'FreeLeaveMinute', '15')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxMonthsForMonthCardExtension', '6')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxNaturalDaysForMonthCardExtension', '90')");

            // The reply renames the stored items, so FreeLeaveMinute is read as FreeLeaveMinutes.
            // The month count is returned as a number; the minutes and days are returned as
            // strings.
            var data = (JObject)Service.Post("park/params/get", new { })["data"];
            Assert.Equal("15", (string)data["FreeLeaveMinutes"]);
            Assert.Equal(6, (int)data["MCardExtensionMaxMonths"]);
            Assert.Equal("90", (string)data["RestrictDaysToMCardExpiration"]);
            // No row for this amount was seeded, and the reply gives "0".
            Assert.Equal("0", (string)data["MaxEInvoinceOpenAmount"]);
        }
    }
}
