/*
 * Each test posts to a space, screen, find-car or record route through the service dispatch. It
 * then checks the reply, the status rows written, or what the center recorded for picture,
 * snapshot and screen calls. The constructor runs before every test. It resets the center, clears
 * the space tables and the PLS settings, and writes a two-floor map with area A1 and space L001 on
 * map M1. Park puts a car on L001 through its fixed status row, and several tests start from it.
 * Tests that need entry, exit, area or booking rows clear and fill those tables themselves.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Spaces, guidance screens, find-my-car, in/out records and images (area G): each test writes its own
    /// map (floor B1 with space L001 "A-001" in area A1) and records.
    /// </summary>
    public class SpaceHandlerTests
    {
        public SpaceHandlerTests()
        {
            // This clears the center's record, so Received reads only this test's calls.
            Center.Reset();
            // The ids link up: category 5 (B1) has list row 7, which map M1 points to, and
            // category 6 (B2) does the same through row 8 and map M2. That is why L001 reports
            // floor B1 and barcode K02 reports B2. Deleting the PLS settings removes the
            // ParkLocationType row added by the group test, so each test starts in per-space mode.
            Db.Execute("delete from PLS_Category", "delete from PLS_List", "delete from PLS_MapInfo", "delete from PLS_AreaInfo",
                "delete from PLS_ParkLotInfo", "delete from PLS_ParkLotStatus", "delete from PLS_ParkLotStatus_Fix",
                "delete from PLS_ParkLotGroupInfo", "delete from PLS_ParkLotGroupStatus", "delete from PLS_ParkLotGroupHisStatus",
                "delete from PLS_NetMapObject", "delete from PLS_BarcodeToParkLot", "delete from PLS_BarcodeToElevator",
                "delete from PLS_ElevatorToParkLot", "delete from PLS_Elevator", "delete from PLS_LEDINFO", "delete from PLS_ParkLotLed",
                "delete from Sys_InfoSet where SysType = 'PLS'",
                "insert into PLS_Category(AUTOID, Code, FullName) values (5, 'Floor', 'B1'), (6, 'Floor', 'B2')",
                "insert into PLS_List(AutoID, CID) values (7, 5), (8, 6)",
                "insert into PLS_MapInfo(MapNo, PID) values ('M1', 7), ('M2', 8)",
                "insert into PLS_AreaInfo(AreaName, AreaNo, MapNo) values ('A区', 'A1', 'M1')",
                "insert into PLS_ParkLotInfo(ParkLotNo, ParkLotName, MapNo, AreaNo, ParkLotX, ParkLotY) values ('L001', 'A-001', 'M1', 'A1', 10, 20)");
        }

        static void AssertError(JObject reply, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(500, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        static void Park(string plate, string imgPath)
        {
            // The fixed status row has Status 1, the plate, the entry time and the picture path.
            // An empty imgPath leaves the car with no stored picture.
            Db.Execute("insert into PLS_ParkLotStatus_Fix(ParkLotNo, Status, LicensePlateNo, InDate, ImgDataPath) values ('L001', 1, '"
                + plate + "', '2024-05-01 08:30:00', '" + imgPath + "')");
        }

        [Fact]
        public void LotStatusUpdateWritesTheSpaceOrTheGroup()
        {
            // The name A-001 resolves to L001. Both the fixed row with the plate and the space's
            // status row are written.
            var ok = Service.Post("park/lotstatus/update", new { parkLotName = "A-001", status = "1", licensePlate = "粤B12345", updateDate = "2024-05-01 08:30:00" });
            Assert.True((bool)ok["status"]);
            Assert.Equal("粤B12345", Db.Single<string>("select LicensePlateNo from PLS_ParkLotStatus_Fix where ParkLotNo = 'L001' and Status = 1"));
            Assert.Equal(1, Db.Single<int>("select Status from PLS_ParkLotStatus where ParkLotNo = 'L001'"));

            // an unknown space, a bad date and a missing status are refused
            AssertError(Service.Post("park/lotstatus/update", new { parkLotNo = "L999", status = "0", updateDate = "2024-05-01 08:30:00" }), "车位不存在");
            AssertError(Service.Post("park/lotstatus/update", new { parkLotNo = "L001", status = "0", updateDate = "2024-05-01" }), "非法的日期格式");
            AssertError(Service.Post("park/lotstatus/update", new { parkLotNo = "L001", updateDate = "2024-05-01 08:30:00" }), "状态值无效");
            // With neither a space number nor a space name given, the update is refused.
            AssertError(Service.Post("park/lotstatus/update", new { status = "0", updateDate = "2024-05-01 08:30:00" }), "车位编号与车位名称必须填写一个");

            // counted by groups: the name is a group's, and the car is kept in the group's status and history
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('PLS', 'ParkLocationType', '1')",
                "insert into PLS_ParkLotGroupInfo(GroupNo, GroupName, MapNo, AreaNo) values ('G01', 'A组', 'M1', 'A1')");
            Assert.True((bool)Service.Post("park/lotstatus/update", new { parkLotName = "A组", status = "1", licensePlate = "粤B22222", updateDate = "2024-05-01 09:00:00" })["status"]);
            Assert.Equal("G01", Db.Single<string>("select GroupNo from PLS_ParkLotGroupStatus where LicensePlateNo = '粤B22222'"));
            Assert.Equal(1, Db.Single<int>("select count(*) from PLS_ParkLotGroupHisStatus where LicensePlateNo = '粤B22222' and Status = 1"));
            // In group mode, a space's name is not a group name, so it is refused.
            AssertError(Service.Post("park/lotstatus/update", new { parkLotName = "A-001", status = "1", updateDate = "2024-05-01 09:00:00" }), "车位分组不存在");
            // a space number still updates that single space
            Assert.True((bool)Service.Post("park/lotstatus/update", new { parkLotNo = "L001", status = "0", updateDate = "2024-05-01 09:30:00" })["status"]);
            Assert.Equal(0, Db.Single<int>("select Status from PLS_ParkLotStatus where ParkLotNo = 'L001'"));
        }

        [Fact]
        public void LotNoGetFindsTheCarsSpace()
        {
            Park("粤B12345", "2024/05/01/L001.jpg");

            var res = Service.Post("park/lotno/get", new { licensePlate = "粤B12345" });
            Assert.True((bool)res["status"]);
            Assert.Equal("A-001", (string)res["data"]["ParkLotName"]);
            Assert.Equal("B1", (string)res["data"]["FloorName"]);
            Assert.Equal("2024-05-01 08:30:00", (string)res["data"]["InDate"]);
            Assert.Equal("2024/05/01/L001.jpg", (string)res["data"]["ImgPath"]);
            // The stored path appears URL-escaped in ImgUrl, with each slash as %2F.
            Assert.EndsWith("/img?path=2024%2F05%2F01%2FL001.jpg", (string)res["data"]["ImgUrl"]);
            // OutDate is null because the car is still parked.
            Assert.Null(res["data"]["OutDate"]);

            // An unknown plate is not an error: status is true and the message says no record was
            // found.
            var none = Service.Post("park/lotno/get", new { licensePlate = "粤B00000" });
            Assert.True((bool)none["status"]);
            Assert.Equal("未找到记录", (string)none["message"]);
            AssertError(Service.Post("park/lotno/get", new { }), "缺少参数:licensePlate");
        }

        [Fact]
        public void ParkingImgGetReturnsThePictureFromTheFileService()
        {
            Park("粤B12345", "2024/05/01/L001.jpg");

            var res = Service.Post("park/parking/img/get", new { licensePlate = "粤B12345" });
            Assert.True((bool)res["status"]);
            Assert.Equal("A-001", (string)res["data"]["parkLotName"]);
            // The picture comes back as Base64 text, and the center was asked for the stored path.
            Assert.StartsWith("iVBORw0K", (string)res["data"]["img"]);
            Assert.Contains("2024/05/01/L001.jpg", Center.Received("GetImg").ToString());
        }

        [Fact]
        public void ManualImgGetAsksTheFileServiceForASnapOfTheSpace()
        {
            // With no stored picture, the route asks the center for a snapshot of the space.
            // ImgPath then points at the snap URL for L001.
            Park("粤B12345", "");

            var res = Service.Post("park/manual/img/get", new { licensePlate = "粤B12345" });
            Assert.True((bool)res["status"]);
            Assert.Equal("L001", (string)Center.Received("GetSnap")["parkLotNo"]);
            Assert.EndsWith("/snap?parkLotNo=L001", (string)res["data"]["ImgPath"]);
            Assert.Equal("B1", (string)res["data"]["FloorName"]);
        }

        [Fact]
        public void LotStatusTotalCountsAllAreasOrEachArea()
        {
            // The areas hold 10 and 5 spaces. Two cars are in area 1 and one is in area 2.
            Db.Execute("delete from Park_AreaParams", "delete from Park_InData", "delete from Park_CounterRecord",
                "insert into Park_AreaParams(AreaID, AreaNo, Total) values (1, 'A1', 10), (2, 'A2', 5)",
                "insert into Park_InData(CardID, CardNo, LicensePlate, InDateTime, AreaID) values ('粤B1', '粤B1', '粤B1', now(), 1), ('粤B2', '粤B2', '粤B2', now(), 1), ('粤B3', '粤B3', '粤B3', now(), 2)");

            var all = Service.Post("park/lotstatus/total", new { });
            // The plain form gives strings: 10 + 5 = 15 in total, and 15 - 3 = 12 remain.
            Assert.Equal("15", (string)all["data"]["total"]);
            Assert.Equal("12", (string)all["data"]["remain"]);

            var details = Service.Post("park/lotstatus/total", new { includeDetails = "1" });
            // The detailed form gives numbers, and tempNumber counts the three entries.
            Assert.Equal(15, (int)details["data"]["total"]);
            Assert.Equal(3, (int)details["data"]["tempNumber"]);

            // Per area: A1 has 10 - 2 = 8 left and A2 has 5 - 1 = 4. areaName shows the AreaNo
            // values.
            var areas = (JArray)Service.Post("park/lotstatus/total", new { totalArea = "1" })["data"];
            Assert.Equal(new[] { "A1:10:8", "A2:5:4" }, areas.Select(a => a["areaName"] + ":" + a["total"] + ":" + a["remain"]));

            // no areas: plain totals are 0, the detailed form fails on the missing figures
            Db.Execute("delete from Park_AreaParams");
            Assert.Equal("0", (string)Service.Post("park/lotstatus/total", new { })["data"]["total"]);
            // With no area rows, the plain totals are 0 but the detailed form fails with code 500.
            Assert.Equal(500, (int)Service.Post("park/lotstatus/total", new { includeDetails = "1" })["code"]);
        }

        [Fact]
        public void BerthOfDaysCountsTheOpenBookingsOfEachDay()
        {
            // B1 is open and runs from the second day into the third. B2 lies within the first day
            // but is closed (OrderClose 1).
            Db.Execute("delete from Park_AreaParams", "delete from Park_BookingOrder",
                "insert into Park_AreaParams(AreaID, AreaNo, Total) values (1, 'A1', 10)",
                "insert into Park_BookingOrder(OrderNo, StartTime, EndTime, OrderClose) values ('B1', '2024-05-02 10:00:00', '2024-05-03 09:00:00', 0), ('B2', '2024-05-01 10:00:00', '2024-05-01 12:00:00', 1)");

            // Each day shows 10 spaces. Booked is 0 on day one because B2 is closed, and 1 on days
            // two and three, which B1 touches.
            var res = Service.Post("park/berth/days", new { days = "3", startTime = "2024-05-01 08:00:00" });
            Assert.Equal(new[] { "2024-05-01:10:0", "2024-05-02:10:1", "2024-05-03:10:1" },
                ((JArray)res["data"]).Select(d => d["day"] + ":" + d["total"] + ":" + d["booked"]));

            AssertError(Service.Post("park/berth/days", new { days = "x", startTime = "2024-05-01" }), "查询的天数days参数为空或者无效值");
            // A non-numeric days value and a start that is not a date are each refused with their
            // own message.
            AssertError(Service.Post("park/berth/days", new { days = "3", startTime = "五月" }), "查询的起始日期参数为空或者无效值,时间格式yyyy-MM-dd HH:mm:ss或yyyy-MM-dd");
        }

        [Fact]
        public void BookingCreateAddsAnOrderForANewPlateOnly()
        {
            // K2 gets an entry row. BK3 gets a card of type 26 that expires far in the future, and
            // the card is linked to plate K3.
            Db.Execute("delete from Park_BookingOrder where Credential like '粤K%'", "delete from Park_InData where LicensePlate = '粤K2'",
                "delete from Park_CardInfo where CardNo = 'BK3'", "delete from Park_CarInfo where CardNo = 'BK3'",
                "insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (701, '粤K2', '粤K2', '2024-05-01 08:00:00', 1)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, ExpiryDate) values ('BK3', 26, '2099-01-01')",
                "insert into Park_CarInfo(CardNo, LicensePlateNo) values ('BK3', '粤K3')");

            var res = Service.Post("park/booking/create", new { licenseplate = "粤K1", starttime = "2030-05-01 08:00:00", endtime = "2030-05-01 18:00:00" });
            // data is the new order number. Status 1 and the given times are stored, and they read
            // back with milliseconds through concat.
            Assert.Equal("1|2030-05-01 08:00:00.000|2030-05-01 18:00:00.000", Db.Single<string>("select concat(Status, '|', StartTime, '|', EndTime) from Park_BookingOrder where OrderNo = '" + res["data"] + "'"));

            var again = new { licenseplate = "粤K1", starttime = "2030-05-01 09:00:00", endtime = "2030-05-01 18:00:00" };
            // A different start time still counts as the plate's existing unused booking.
            AssertError(Service.Post("park/booking/create", again), "该车辆已存在未使用的预约");
            AssertError(Service.Post("park/booking/create", new { licenseplate = "粤K2", starttime = "2030-05-01 08:00:00", endtime = "2030-05-01 18:00:00" }), "该车辆已在场内");
            // K3 is refused with the monthly-car message because of its card.
            AssertError(Service.Post("park/booking/create", new { licenseplate = "粤K3", starttime = "2030-05-01 08:00:00", endtime = "2030-05-01 18:00:00" }), "该车辆为月租车，无需预约");
            AssertError(Service.Post("park/booking/create", new { licenseplate = "", starttime = "2030-05-01 08:00:00", endtime = "2030-05-01 18:00:00" }), "车牌号码为空");
        }

        [Fact]
        public void InInfoListsTheCarsInThePark()
        {
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail",
                "insert into Park_InData(CardID, CardNo, LicensePlate, InDateTime) values ('粤B11111', '粤B11111', '粤B11111', '2024-05-01 08:00:00'), ('粤B22222', '粤B22222', '粤B22222', '2024-05-01 09:00:00')",
                "insert into Park_InDataDetail(CardInID, InDateTime, Photo_In) select CardInID, InDateTime, 'in.jpg' from Park_InData");

            var one = Service.Post("park/in/info", new { credential = "粤B11111" });
            Assert.Equal(1, (int)one["total"]);
            Assert.Equal("粤B11111", (string)one["data"][0]["carno"]);
            Assert.Equal("2024-05-01 08:00:00", (string)one["data"][0]["entertime"]);

            // a fuzzy search, paged; an index past the end starts again at the first row
            var page = Service.Post("park/in/info", new { credential = "B", searchLike = "1" }, new { rowindex = 5, pagesize = 1 });
            Assert.Equal(2, (int)page["total"]);
            // rowindex 5 is past the 2 rows, so the reply restarts at row 0 and gives one row, per
            // the page size of 1.
            Assert.Equal(0, (int)page["rowIndex"]);
            Assert.Single((JArray)page["data"]);

            var since = Service.Post("park/in/info", new { starttime = "2024-05-01 08:30:00" });
            // Only the 09:00 entry comes after an 08:30 start.
            Assert.Equal("粤B22222", (string)since["data"].Single()["carno"]);
            // A start with no time part is refused.
            AssertError(Service.Post("park/in/info", new { starttime = "2024-05-01" }), "非法的开始时间格式");
        }

        [Fact]
        public void OutInfoListsTheExitsWithTheirPhotoUrl()
        {
            Db.Execute("delete from Park_InOutData", "delete from Park_InOutDataDetail",
                "insert into Park_InOutData(CardInOutID, CardNo, LicensePlate, InDateTime, LeaveDateTime) values (1, '粤B11111', '粤B11111', '2024-05-01 08:00:00', '2024-05-01 10:00:00'), (2, '粤B22222', '粤B22222', '2024-05-02 08:00:00', '2024-05-02 10:00:00')",
                "insert into Park_InOutDataDetail(CardInOutID, OutDateTime, Photo_Out) values (1, '2024-05-01 10:00:00', 'out1.jpg')");

            var res = (JArray)Service.Post("park/out/info", new { })["data"];
            // The later exit comes first.
            Assert.Equal(new[] { "粤B22222", "粤B11111" }, res.Select(r => (string)r["carno"]));
            // Exit 2 has no detail row, so photoout is an empty string. Exit 1's photo name
            // becomes an image URL.
            Assert.Equal("", (string)res[0]["photoout"]);
            Assert.EndsWith("/img?path=out1.jpg", (string)res[1]["photoout"]);
            Assert.Equal("2024-05-01 10:00:00", (string)res[1]["exittime"]);

            // The start time keeps only the exit on the second day.
            var day = (JArray)Service.Post("park/out/info", new { starttime = "2024-05-02 00:00:00" })["data"];
            Assert.Equal("粤B22222", (string)day.Single()["carno"]);
        }

        [Fact]
        public void GuideFindCarDrawsTheRouteOnOneFloorOrThroughTheShortestOpenElevator()
        {
            // K01 is on map M1 with L001. K02 is on map M2, so it needs an elevator.
            Park("粤B12345", "car.jpg");
            Db.Execute("insert into PLS_NetMapObject(MapNo, NetMapObjectNo) values ('M1', 'K01'), ('M2', 'K02')",
                "insert into PLS_BarcodeToParkLot(barcodeno, LinePath, lotnoid) values ('K01', '0,0 3,4 3,10', 'L001')");

            // Barcode and space share a map, so the route is type 1 and the path comes straight
            // from PLS_BarcodeToParkLot.
            var one = Service.Post("pls/findcar/guide", new { barcodeNo = "K01", licensePlate = "粤B12345" });
            Assert.Equal(1, (int)one["data"]["type"]);
            Assert.Equal("0,0 3,4 3,10", (string)one["data"]["path"]);
            Assert.Equal("请前往：B1 车位号：A-001 车牌号：粤B12345", (string)one["data"]["pathdesc"]);
            Assert.Equal("car.jpg", (string)one["data"]["carimage"]);

            // from floor B2: elevator E1 is open all day but farther, E2 is nearer but closed now, E3 is
            // nearest and open
            string start = DateTime.Now.AddHours(1).ToString("HH:mm"), end = DateTime.Now.AddHours(2).ToString("HH:mm");
            Db.Execute("insert into PLS_Elevator(Elevatorno, FullName, StartOpenTime, EndOpenTime) values ('E1', '1号梯', '08:00', '08:00'), ('E2', '2号梯', '" + start + "', '" + end + "'), ('E3', '3号梯', '00:00', '23:59:59')",
                "insert into PLS_BarcodeToElevator(BarcodeNo, Elevatorno, LinePath) values ('K02', 'E1', '0,0 0,50'), ('K02', 'E2', '0,0 0,5'), ('K02', 'E3', '0,0 0,20')",
                "insert into PLS_ElevatorToParkLot(Elevatorno, LotNoID, mapno, LinePath) values ('E1', 'L001', 'M1', '1,1 2,2'), ('E2', 'L001', 'M1', '5,5 6,6'), ('E3', 'L001', 'M1', '9,9 8,8')");
            // Path lengths from K02: E1 is 50, E2 is 5 and E3 is 20. E2 is closed, so E3 (20) is
            // picked over E1 (50). Its second leg is E3's path to L001 on M1.
            var two = Service.Post("pls/findcar/guide", new { barcodeNo = "K02", licensePlate = "粤B12345" });
            var paths = two["data"]["path"]["Paths"];
            // A type 2 route holds two legs: barcode to elevator, then elevator to the space.
            Assert.Equal(2, (int)two["data"]["path"]["Type"]);
            Assert.Equal("0,0 0,20", (string)paths[0]["Path"]);
            Assert.StartsWith("当前在：B2 请前往：3号梯", (string)paths[0]["PathDesc"]);
            Assert.Equal("9,9 8,8", (string)paths[1]["Path"]);
            Assert.Equal("M1", (string)paths[1]["MapNo"]);

            // no open elevator: no route, but the car's picture still
            Db.Execute("update PLS_Elevator set StartOpenTime = '" + start + "', EndOpenTime = '" + end + "'");
            var none = Service.Post("pls/findcar/guide", new { barcodeNo = "K02", licensePlate = "粤B12345" });
            // The path is an empty string, and carimage is still filled.
            Assert.Equal("", (string)none["data"]["path"]);
            Assert.Equal("car.jpg", (string)none["data"]["carimage"]);

            // K09 has no map object, so the end position can't be found.
            AssertError(Service.Post("pls/findcar/guide", new { barcodeNo = "K09", licensePlate = "粤B12345" }), "获取终点位置信息异常！");
        }

        [Fact]
        public void BookingLedShowsThePlateOnTheSpacesScreen()
        {
            // Screen LED9 is tied to L001 and has LedType 10.
            Db.Execute("insert into PLS_LEDINFO(LEDNO, LEDNAME, LedType) values ('LED9', '预约屏9', 10)",
                "insert into PLS_ParkLotLed(LedNo, ParkLotNo) values ('LED9', 'L001')");

            // The screen is found from the space name, and the center receives the screen, plate
            // and extra text.
            Assert.True((bool)Service.Post("pls/booking/led/display", new { parkLotName = "A-001", licensePlate = "粤B12345", additional = "已预约" })["status"]);
            var args = Center.Received("SetBookingLed");
            Assert.Equal("LED9", (string)args["ledNo"]);
            Assert.Equal("粤B12345", (string)args["licensePlate"]);
            Assert.Equal("已预约", (string)args["additional"]);

            // the first key given decides: a space without a screen is not looked up by the next key
            AssertError(Service.Post("pls/booking/led/display", new { parkLotNo = "L002", ledNo = "LED9", licensePlate = "粤B12345" }), "预约信息屏不存在: L002");
            AssertError(Service.Post("pls/booking/led/display", new { ledNo = "LED9" }), "车牌号为空");
            // With none of the three keys given, the request is refused.
            AssertError(Service.Post("pls/booking/led/display", new { licensePlate = "粤B12345" }), "车位编号、车位号、屏编号必须填写一个");
        }
    }
}
