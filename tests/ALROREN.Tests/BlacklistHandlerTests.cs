/*
 * Exercises the blacklist add, edit, lift and delete routes and the two lock-status routes through
 * Service.Post, checking each response's status, message and data and then the rows left in the
 * tables. xUnit builds a new instance for every test, so the constructor's deletes come before
 * each test and clear the blacklist, remark, hint and lock tables plus the entry rows numbered 601
 * to 603. Add is the shared setup step: it registers one period for a plate and hands back its
 * autoId, so later edits, lifts and deletes can name that exact row. Tests seed rows with plain
 * SQL and confirm the service's writes with select statements.
 */
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// The car park's blacklist (Park_InOutBlackList) and the car lock (Park_LockCar) (area F).
    /// </summary>
    public class BlacklistHandlerTests
    {
        public BlacklistHandlerTests()
        {
            // Only the entry rows with CardInID 601, 602 and 603 are removed from Park_InData and
            // Park_InDataDetail, the ids the lock-status test inserts; other entry rows are left
            // in place.
            Db.Execute("delete from Park_InOutBlackList", "delete from Park_BlackRemark", "delete from Park_BlackHint",
                "delete from Park_LockCar", "delete from Park_InData where CardInID in (601, 602, 603)",
                "delete from Park_InDataDetail where CardInID in (601, 602, 603)");
        }

        /// <summary>
        /// Registers a period with no type, hint or remark and returns the new row's autoId. The
        /// service's message is passed to Assert.True, so a refused setup add fails here with its
        /// reason rather than later as a wrong count.
        /// </summary>
        static int Add(string plate, string start, string end)
        {
            var res = Service.Post("park/blacklist/add", new { plateNo = plate, startDateTime = start, endDateTime = end });
            Assert.True((bool)res["status"], (string)res["message"]);
            return (int)res["data"]["autoId"];
        }

        [Fact]
        public void BlacklistAddStoresThePeriodAndReturnsItsId()
        {
            Db.Execute("insert into Park_BlackRemark(BlackRemID) values (3)");
            var res = Service.Post("park/blacklist/add", new { plateNo = "粤A12345", startDateTime = "2024-01-01 00:00:00", endDateTime = "2024-02-01 00:00:00", blackType = 3, remark = "逃费" });
            Assert.True((bool)res["status"]);
            // The select matches plate, type 3 and the returned AutoID together, so it passes only
            // if the id in the response names the row that holds this remark.
            Assert.Equal("逃费", Db.Single<string>("select Remark from Park_InOutBlackList where PlateNo = '粤A12345' and BlackType = 3 and AutoID = " + (int)res["data"]["autoId"]));

            // The constructor emptied Park_BlackHint, so blackHintId 4 has no row and the add is
            // refused with the hint message; the next call puts the end before the start and is
            // refused on the order of the two times. Both take dates without a time part.
            Assert.Equal("不存在该黑名单提示信息ID，请重新输入", (string)Service.Post("park/blacklist/add", new { plateNo = "粤B1", startDateTime = "2024-01-01", endDateTime = "2024-02-01", blackHintId = 4 })["message"]);
            Assert.Equal("黑名单失效时间必须大于黑名单生效时间！", (string)Service.Post("park/blacklist/add", new { plateNo = "粤B1", startDateTime = "2024-02-01", endDateTime = "2024-01-01" })["message"]);
        }

        [Fact]
        public void BlacklistAddChecksEveryRequestAgainstThePlatesStoredPeriod()
        {
            // Each request starts afresh: what an earlier request looked at does not hide the stored period from the next.
            Add("粤A12345", "2024-01-01 00:00:00", "2024-02-01 00:00:00");
            // The same overlapping request goes in twice and must be refused both times with the
            // same message.
            for (int i = 0; i < 2; i++)
            {
                // 15 January to 1 March overlaps the stored 1 January to 1 February.
                var res = Service.Post("park/blacklist/add", new { plateNo = "粤A12345", startDateTime = "2024-01-15 00:00:00", endDateTime = "2024-03-01 00:00:00" });
                Assert.Equal("黑名单时段重复", (string)res["message"]);
            }
            // A period starting exactly at the stored end, 1 February, is accepted, so touching
            // ends do not count as overlap and the plate ends with two rows.
            Add("粤A12345", "2024-02-01 00:00:00", "2024-03-01 00:00:00");
            Assert.Equal(2, Db.Single<int>("select count(*) from Park_InOutBlackList where PlateNo = '粤A12345'"));
        }

        [Fact]
        public void BlacklistEditChecksTheNewPeriodAgainstThePlatesOtherEntry()
        {
            int first = Add("粤A12345", "2024-01-01 00:00:00", "2024-02-01 00:00:00");
            int second = Add("粤A12345", "2024-03-01 00:00:00", "2024-04-01 00:00:00");

            // moving within its own old period is no overlap
            var res = Service.Post("park/blacklist/edit", new { autoId = second, plateNo = "粤A12345", startDateTime = "2024-03-10 00:00:00", endDateTime = "2024-04-10 00:00:00", remark = "改" });
            // Moving the second entry from 1 March–1 April to 10 March–10 April overlaps only its
            // own old period, which the edit leaves out of the check.
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("改", Db.Single<string>("select Remark from Park_InOutBlackList where StartDateTime = '2024-03-10' and AutoID = " + second));

            // overlapping the first entry is
            res = Service.Post("park/blacklist/edit", new { autoId = second, plateNo = "粤A12345", startDateTime = "2024-01-10 00:00:00", endDateTime = "2024-01-20 00:00:00" });
            // 10–20 January lies inside the first entry's 1 January–1 February period.
            Assert.Equal("黑名单时段重复", (string)res["message"]);
            // second + first is larger than both ids the adds returned, so it names no row and the
            // edit is refused as a missing entry.
            Assert.Equal("该自动编号对应的黑名单不存在，请重新输入", (string)Service.Post("park/blacklist/edit", new { autoId = second + first, startDateTime = "2024-01-10", endDateTime = "2024-01-20" })["message"]);
        }

        [Fact]
        public void BlacklistLiftKeepsTheRowMarkedDeletedAndItsPeriodFree()
        {
            int id = Add("粤A12345", "2024-01-01 00:00:00", "2024-02-01 00:00:00");

            Assert.True((bool)Service.Post("park/blacklist/lift", new { autoId = id })["status"]);
            // Lifting keeps the row but sets IsDelete to 1 and fills DelDateTime.
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_InOutBlackList where IsDelete = 1 and DelDateTime is not null and AutoID = " + id));
            // A new period inside the lifted one is accepted, so a lifted row no longer takes part
            // in the overlap check.
            Add("粤A12345", "2024-01-10 00:00:00", "2024-01-20 00:00:00");
            // A non-numeric autoId is refused before any lookup.
            Assert.Equal("自动编号输入参数无效", (string)Service.Post("park/blacklist/lift", new { autoId = "x" })["message"]);
        }

        [Fact]
        public void BlacklistDeleteRemovesTheRow()
        {
            int id = Add("粤A12345", "2024-01-01 00:00:00", "2024-02-01 00:00:00");

            Assert.True((bool)Service.Post("park/blacklist/delete", new { autoId = id })["status"]);
            // The count runs over the whole table, so the delete removed the row outright rather
            // than marking it.
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_InOutBlackList"));
            // Deleting the same id a second time is refused as missing.
            Assert.Equal("该自动编号对应的黑名单不存在，请重新输入", (string)Service.Post("park/blacklist/delete", new { autoId = id })["message"]);
        }

        [Fact]
        public void LockCarStatusTellsNotInParkUnlockedLockedAndUnlockedAgain()
        {
            // Three cars enter at 08:00 with entries 601–603. C1 has no lock row, C2 one with
            // Status 1 and a ConfirmDate, C3 one with Status 2 and an UnlockDate.
            Db.Execute("insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (601, '粤C1', '粤C1', '2024-05-01 08:00:00', 1)",
                "insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (602, '粤C2', '粤C2', '2024-05-01 08:00:00', 1)",
                "insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (603, '粤C3', '粤C3', '2024-05-01 08:00:00', 1)",
                "insert into Park_InDataDetail(CardInID, InDateTime) values (601, '2024-05-01 08:00:00')",
                "insert into Park_InDataDetail(CardInID, InDateTime) values (602, '2024-05-01 08:00:00')",
                "insert into Park_InDataDetail(CardInID, InDateTime) values (603, '2024-05-01 08:00:00')",
                "insert into Park_LockCar(LicensePlate, LockDate, ConfirmDate, Status) values ('粤C2', '2024-05-01 09:00:00', '2024-05-01 09:01:00', 1)",
                "insert into Park_LockCar(LicensePlate, LockDate, UnlockDate, Status) values ('粤C3', '2024-05-01 09:00:00', '2024-05-01 10:00:00', 2)");

            // A plate with no entry row gives "3"; a car in the park without a lock row gives "0".
            Assert.Equal("3", (string)Service.Post("park/lockcar/status/get", new { licensePlate = "粤C9" })["data"]["lockStatus"]);
            Assert.Equal("0", (string)Service.Post("park/lockcar/status/get", new { licensePlate = "粤C1" })["data"]["lockStatus"]);
            var locked = Service.Post("park/lockcar/status/get", new { licensePlate = "粤C2" })["data"];
            Assert.Equal("1", (string)locked["lockStatus"]);
            // lockDate comes back as the ConfirmDate 09:01:00, not the LockDate 09:00:00.
            Assert.Equal("2024-05-01 09:01:00", (string)locked["lockDate"]);
            var unlocked = Service.Post("park/lockcar/status/get", new { licensePlate = "粤C3" })["data"];
            Assert.Equal("2", (string)unlocked["lockStatus"]);
            // For the unlocked car the UnlockDate is returned as unlockDate.
            Assert.Equal("2024-05-01 10:00:00", (string)unlocked["unlockDate"]);
        }

        [Fact]
        public void LockcarInfoTellsWhetherTheCarIsLockedNow()
        {
            // No entry rows are inserted here. Status 1 reads back as "1" with the LockDate as
            // lockDateTime, and Status 2 reads back as "0".
            Db.Execute("insert into Park_LockCar(LicensePlate, LockDate, Status) values ('粤C2', '2024-05-01 09:00:00', 1)",
                "insert into Park_LockCar(LicensePlate, LockDate, Status) values ('粤C3', '2024-05-01 09:00:00', 2)");

            var locked = Service.Post("park/lockcar/info", new { credential = "粤C2" })["data"];
            Assert.Equal("1", (string)locked["lockStatus"]);
            Assert.Equal("2024-05-01 09:00:00", (string)locked["lockDateTime"]);
            Assert.Equal("0", (string)Service.Post("park/lockcar/info", new { credential = "粤C3" })["data"]["lockStatus"]);
        }
    }
}
