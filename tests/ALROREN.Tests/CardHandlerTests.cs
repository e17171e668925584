/*
 * Drives the card routes through Service.Post and then reads the affected tables with select
 * statements to confirm the writes. It covers monthly and stored-value card info, charge and order
 * creation, card listing, card add and update, holder add and update, cell and group upkeep, plate
 * change and fix, and password-free payment cars. Each test gets a fresh instance, so the
 * constructor empties every table the tests write to, removes the three Parking settings some
 * tests insert, and reseeds monthly tariff 1 at a charge of 300. MonthCard and StoredCard write
 * the card rows with the plate as both CardID and NumNo, so requests that pass the plate as
 * credential find the card.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Monthly and stored-value cards, card holders, card groups and plates (area C): each handler
    /// through the dispatch on its own rows, and the rules the card jobs rest on.
    /// </summary>
    public class CardHandlerTests
    {
        public CardHandlerTests()
        {
            // Only the three named Parking items are removed from Sys_InfoSet, so tests can set
            // the extension limits and the default tariff themselves while other settings stay.
            // Tariff 1 at 300 is the basis for every rent figure below, such as 600 for two
            // months.
            Db.Execute("delete from Pub_CardInfo", "delete from Park_CardInfo", "delete from Park_CarInfo", "delete from Acss_CardInfo",
                "delete from Elev_CardInfo", "delete from Pub_HR_User", "delete from Park_UserGroupM", "delete from Park_MonthTariff",
                "delete from Park_MonthlyCharge", "delete from Park_Recharge", "delete from Park_RechargeBalance", "delete from Park_InData",
                "delete from Pay_Order", "delete from Park_NopswPayCar", "delete from Pub_UptownStruct", "delete from Sys_OperLog",
                "delete from Sys_InfoSet where SysType = 'Parking' and ItemName in ('MaxMonthsForMonthCardExtension', 'DefaultMonthTariffID', 'MaxNaturalDaysForMonthCardExtension')",
                "insert into Park_MonthTariff(TariffID, TariffName, Charge) values (1, '月租', 300)");
        }

        /// <summary>
        /// Writes a monthly card of type 26 on tariff 1 with status 3, material 4 and holder U1. A
        /// groupId above zero puts the card in that group with CardGroupType 1; the default 0
        /// leaves it ungrouped with CardGroupType 4. The values are pasted into the SQL text, so
        /// they must not contain quotes.
        /// </summary>
        static void MonthCard(string cardNo, string plate, string expiry, int groupId = 0)
        {
            Db.Execute("insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus, UserNo) values ('" + cardNo + "', '" + plate + "', '" + plate + "', 4, 3, 'U1')",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, MonthTariff, ExpiryDate, UserGroupID, CardGroupType) values ('" + cardNo + "', 26, 1, '" + expiry + "', " + groupId + ", " + (groupId > 0 ? 1 : 4) + ")");
        }

        /// <summary>
        /// Writes a stored-value card of type 20 with no holder, tariff or expiry.
        /// Park_RechargeBalance has no row for it until a charge is made.
        /// </summary>
        static void StoredCard(string cardNo, string plate)
        {
            Db.Execute("insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('" + cardNo + "', '" + plate + "', '" + plate + "', 4, 3)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID) values ('" + cardNo + "', 20)");
        }

        [Fact]
        public void MonthCardInfoGivesRentAndTheNewExpiryForTheMonthsAsked()
        {
            Db.Execute("insert into Pub_HR_User(UserNo, FstName) values ('U1', '张三')");
            MonthCard("M001", "苏M00001", "2030-01-31 23:59:59");

            // number 2 asks for two months, so monthlyrent is 2 × 300 = 600 from tariff 1. With no
            // Park_InData row for the card, isInPark comes back as "2".
            var res = Service.Post("park/mcard/info", new { credential = "苏M00001", credentialtype = 1, number = 2, isGetInParkInfo = "1" });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("张三", (string)res["data"]["name"]);
            Assert.Equal(600m, (decimal)res["data"]["monthlyrent"]);
            Assert.Equal("2030-01-31 23:59:59", (string)res["data"]["expirydate"]);
            // End of January plus two natural months is the end of March, not the 31st of a shorter month.
            Assert.Equal("2030-03-31 23:59:59", (string)res["data"]["newexpirydate"]);
            Assert.Equal("2", (string)res["data"]["isInPark"]);
        }

        [Fact]
        public void MonthCardChargeExtendsTheCardAndSettlesItsOrder()
        {
            MonthCard("M001", "苏M00001", "2030-02-28 23:59:59");
            // Order MO1 is unpaid (Status 0) and carries 600 for the two months asked below.
            Db.Execute("insert into Pay_Order(OrderNo, Status, Amount, CardNo) values ('MO1', 0, 600, 'M001')");

            // Charging two months from 28 February 23:59:59 gives 30 April 23:59:59: the end of
            // February moves to the end of April, not to 28 April.
            var res = Service.Post("park/mcard/charge", new { credential = "苏M00001", credentialtype = 1, number = 2, paytype = 2, orderNo = "MO1" });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("600.00", (string)res["data"]["receivable"]);
            Assert.Equal(new DateTime(2030, 4, 30, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = 'M001'"));
            // The charge that used the order sets its Status from 0 to 1.
            Assert.Equal(1, Db.Single<int>("select Status from Pay_Order where OrderNo = 'MO1'"));
        }

        [Fact]
        public void MonthCardChargeRefusesPaidOrCancelledOrdersAndTooManyMonths()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            // MO1 is already paid (Status 1) and MO2 has Status 2. The setting caps a single
            // extension at 6 months.
            Db.Execute("insert into Pay_Order(OrderNo, Status, Amount, CardNo) values ('MO1', 1, 300, 'M001')",
                "insert into Pay_Order(OrderNo, Status, Amount, CardNo) values ('MO2', 2, 300, 'M001')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxMonthsForMonthCardExtension', '6')");

            var paid = Service.Post("park/mcard/charge", new { credential = "苏M00001", credentialtype = 1, number = 1, orderNo = "MO1" });
            var cancelled = Service.Post("park/mcard/charge", new { credential = "苏M00001", credentialtype = 1, number = 1, orderNo = "MO2" });
            var tooMany = Service.Post("park/mcard/charge", new { credential = "苏M00001", credentialtype = 1, number = 7 });

            // Order problems come back in data.memo, while the month cap comes back as the
            // response message, since 7 months is above the cap of 6.
            Assert.Equal("订单已支付", (string)paid["data"]["memo"]);
            Assert.Equal("订单已超时或取消", (string)cancelled["data"]["memo"]);
            Assert.Equal("缴费月数最大为6", (string)tooMany["message"]);
            // None of the three refused calls moved the expiry from 15 January.
            Assert.Equal(new DateTime(2030, 1, 15, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = 'M001'"));
        }

        [Fact]
        public void MonthCardOrderCreateWritesAnOrderForTheCard()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");

            // The field names aeceivable and payMonth are sent as written here. The order takes
            // the card number found from the plate and the amount of 300.
            var res = Service.Post("park/mcard/order/create", new
            {
                credentialType = 1, credential = "苏M00001", aeceivable = 300, amount = 300, payMonth = 1,
                preExpireDate = "2030-01-15 23:59:59", currExpireDate = "2030-02-15 23:59:59", payType = 2
            });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("M001", (string)res["data"]["cardNo"]);
            string orderNo = (string)res["data"]["orderNo"];
            Assert.Equal(300m, Db.Single<decimal>("select Amount from Pay_Order where OrderNo = '" + orderNo + "'"));
            Assert.Equal("M001", Db.Single<string>("select CardNo from Pay_Order where OrderNo = '" + orderNo + "'"));
        }

        [Fact]
        public void MonthCardOrderCreateKeepsToTheExtensionLimits()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            // The two limits are an expiry no more than 60 natural days from now and at most 1
            // month per payment.
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxNaturalDaysForMonthCardExtension', '60')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'MaxMonthsForMonthCardExtension', '1')");
            // now is read once, so every date in the requests below is measured from the same
            // instant.
            var now = DateTime.Now;
            Func<DateTime, int, JObject> create = (currExpire, months) => Service.Post("park/mcard/order/create", new
            {
                credentialType = 1, credential = "苏M00001", aeceivable = 300, amount = 300, payMonth = months,
                preExpireDate = now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"), currExpireDate = currExpire.ToString("yyyy-MM-dd HH:mm:ss")
            });

            // now + 61 days is past the 60-day limit. The next call at 30 days is within it, but 2
            // months is over the cap of 1.
            Assert.Equal("月卡有效期不得大于当前60个自然日!", (string)create(now.AddDays(61), 1)["message"]);
            Assert.Equal("缴费月数最大为1", (string)create(now.AddDays(30), 2)["message"]);
            // Only this request meets both limits, so Pay_Order ends with exactly one row; refused
            // requests write no order.
            Assert.True((bool)create(now.AddDays(30), 1)["status"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Pay_Order"));
        }

        [Fact]
        public void StoredValueCardChargeTopsUpAndInfoReadsTheBalance()
        {
            StoredCard("V001", "苏V00001");

            // Topping up 50 on a card with no balance row leaves afterMoney at 50.
            var charge = Service.Post("park/scard/charge", new { credential = "苏V00001", credentialtype = 1, payamount = 50, paytype = 1 });
            var info = Service.Post("park/scard/info", new { credential = "苏V00001", credentialtype = 1 });

            Assert.True((bool)charge["status"], (string)charge["message"]);
            Assert.Equal(50m, (decimal)charge["data"]["afterMoney"]);
            // The info route reads back the same 50 and returns the plate as carno, and the
            // balance row holds 50.
            Assert.Equal(50m, (decimal)info["data"]["balance"]);
            Assert.Equal("苏V00001", (string)info["data"]["carno"]);
            Assert.Equal(50m, Db.Single<decimal>("select Balance from Park_RechargeBalance where CardNo = 'V001'"));
        }

        [Fact]
        public void StoredValueCardChargeSettlesItsOrderOnceAndRefusesAMonthCard()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            StoredCard("V001", "苏V00001");
            // Order SO1 is unpaid with 50 receivable and 50 amount for the stored-value card.
            Db.Execute("insert into Pay_Order(OrderNo, Status, Aeceivable, Amount, CardNo) values ('SO1', 0, 50, 50, 'V001')");

            // A stored-value charge against the monthly card's plate is refused.
            var month = Service.Post("park/scard/charge", new { credential = "苏M00001", credentialtype = 1, payamount = 50 });
            var first = Service.Post("park/scard/charge", new { credential = "苏V00001", credentialtype = 1, payamount = 50, orderNo = "SO1" });
            // A second charge with the same order is refused as already paid. That is why only one
            // Park_Recharge row exists and the balance stays at 50 rather than 100.
            var again = Service.Post("park/scard/charge", new { credential = "苏V00001", credentialtype = 1, payamount = 50, orderNo = "SO1" });

            Assert.False((bool)month["status"]);
            Assert.True((bool)first["status"], (string)first["message"]);
            Assert.Equal(1, Db.Single<int>("select Status from Pay_Order where OrderNo = 'SO1'"));
            Assert.Equal("订单已支付", (string)again["message"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_Recharge"));
            Assert.Equal(50m, Db.Single<decimal>("select Balance from Park_RechargeBalance where CardNo = 'V001'"));
        }

        [Fact]
        public void StoredValueCardOrderCreateWritesAnOrderForTheCard()
        {
            StoredCard("V001", "苏V00001");

            // The order is tied to the card number found through the plate and keeps the amount of
            // 50.
            var res = Service.Post("park/scard/order/create", new { credentialType = 1, credential = "苏V00001", aeceivable = 50, amount = 50 });

            Assert.True((bool)res["status"], (string)res["message"]);
            string orderNo = (string)res["data"]["orderNo"];
            Assert.Equal("V001", Db.Single<string>("select CardNo from Pay_Order where OrderNo = '" + orderNo + "'"));
            Assert.Equal(50m, Db.Single<decimal>("select Amount from Pay_Order where OrderNo = '" + orderNo + "'"));
        }

        [Fact]
        public void CardsGetListsTheGroupCardsWithTheSpacesTheyUse()
        {
            // Group 5 has 2 berths. Both monthly cards join it, and M002 has an entry row, so one
            // of the group's berths is in use.
            Db.Execute("insert into Park_UserGroupM(GroupID, GroupName, GroupBerth) values (5, '一号楼', 2)");
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59", 5);
            MonthCard("M002", "苏M00002", "2030-01-15 23:59:59", 5);
            Db.Execute("insert into Park_InData(CardNo, LicensePlate, InDateTime) values ('M002', '苏M00002', '2029-12-01 08:00:00')");

            // Asking by the first card's plate returns just that card, with the group name and
            // UsedBerthNum "1", counted from the other group card's car in the park.
            var res = Service.Post("park/cards/get", new { licensePlate = "苏M00001", includeBerthState = "true" });

            var card = (JObject)((JArray)res["data"]).Single();
            Assert.Equal("M001", (string)card["CardNo"]);
            Assert.Equal("一号楼", (string)card["GroupName"]);
            Assert.Equal("1", (string)card["UsedBerthNum"]);

            // The card added here has no GroupID, so it is not in any group.
            var added = Service.Post("pub/card/add", new { NumNo = "苏A12345", Park = new { FuncType = "26", TariffID = "1", StartDate = "2030-01-01", ExpiryDate = "2030-06-30" } });
            Assert.True((bool)added["status"], (string)added["message"]);
            var ungrouped = (JObject)((JArray)Service.Post("park/cards/get", new { licensePlate = "苏A12345", includeBerthState = "true" })["data"]).Single();
            // A card outside any group has no UsedBerthNum at all, even when berth state is asked
            // for.
            Assert.Null(ungrouped["UsedBerthNum"]);
        }

        [Fact]
        public void CardAddIssuesAPlateCardWithItsHolderAndCar()
        {
            // A plate card is issued with a new holder from the name and mobile fields and a car
            // from the Park section's plate.
            var res = Service.Post("pub/card/add", new
            {
                NumNo = "苏A12345", FstName = "李四", Mobile = "13900000000",
                Park = new { FuncType = "26", TariffID = "1", LicensePlate = "苏A12345", StartDate = "2030-01-01", ExpiryDate = "2030-06-30 10:00:00" }
            });

            Assert.True((bool)res["status"], (string)res["message"]);
            string cardNo = (string)res["data"]["CardNo"];
            string userNo = (string)res["data"]["UserNo"];
            // The response carries the generated CardNo and UserNo, and the card row links them
            // with the plate as its CardID.
            Assert.Equal(userNo, Db.Single<string>("select UserNo from Pub_CardInfo where CardNo = '" + cardNo + "' and CardID = '苏A12345'"));
            Assert.Equal("李四", Db.Single<string>("select FstName from Pub_HR_User where UserNo = '" + userNo + "'"));
            // An ExpiryDate of 30 June 10:00:00 is stored as 30 June 23:59:59, the end of that
            // day.
            Assert.Equal(new DateTime(2030, 6, 30, 23, 59, 59), Db.Single<DateTime>("select ExpiryDate from Park_CardInfo where CardNo = '" + cardNo + "'"));
            Assert.Equal(cardNo, Db.Single<string>("select CardNo from Park_CarInfo where LicensePlateNo = '苏A12345'"));
            // One operation log line whose content ends with the plate records the issue.
            Assert.Equal(1, Db.Single<int>("select count(*) from Sys_OperLog where Content like '%苏A12345'"));
        }

        [Fact]
        public void CardAddRefusesWhatTheCardCannotBe()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            // The existing monthly card already uses plate M00001. The park section below is valid
            // in itself, so only the plate clash can refuse the first add.
            var park = new { FuncType = "26", TariffID = "1", StartDate = "2030-01-01", ExpiryDate = "2030-06-30" };

            var taken = Service.Post("pub/card/add", new { NumNo = "苏M00001", Park = park });
            // With no TariffID and no DefaultMonthTariffID setting, which the constructor removed,
            // the add is refused.
            var noTariff = Service.Post("pub/card/add", new { NumNo = "苏A00002", Park = new { FuncType = "26", StartDate = "2030-01-01", ExpiryDate = "2030-06-30" } });
            // A card with no section at all is answered with code 621, and a card with only an
            // Elev section is answered with code 800.
            var noSection = Service.Post("pub/card/add", new { NumNo = "A0003", CardMaterial = "1" });
            var elevInCs = Service.Post("pub/card/add", new
            {
                NumNo = "A0004", CardMaterial = "1", Elev = new { StartDate = "2030-01-01 00:00:00", ExpiryDate = "2030-06-30 00:00:00", GrantID = "1" }
            });
            // A start of 1 July after an expiry of 30 June is refused.
            var backwards = Service.Post("pub/card/add", new { NumNo = "苏A00005", Park = new { FuncType = "26", TariffID = "1", StartDate = "2030-07-01", ExpiryDate = "2030-06-30" } });

            Assert.Equal("车牌或卡表面号已存在", (string)taken["message"]);
            Assert.Equal("未指定默认月卡缴费类型", (string)noTariff["message"]);
            Assert.Equal(621, (int)noSection["code"]);
            Assert.Equal(800, (int)elevInCs["code"]);
            Assert.Equal("截止日期小于启用日期", (string)backwards["message"]);
            // Only the card set up at the start remains, so none of the five refused adds wrote a
            // card row.
            Assert.Equal(1, Db.Single<int>("select count(*) from Pub_CardInfo"));
        }

        [Fact]
        public void CardUpdateMovesTheCardToAGroupAndUpdatesItsHolder()
        {
            Db.Execute("insert into Pub_HR_User(UserNo, FstName, Mobile) values ('U1', '张三', '13800000000')",
                "insert into Park_UserGroupM(GroupID, GroupName, GroupTypeID, GroupBerth) values (5, '一号楼', 1, 2)");
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");

            // The first call finds the card by plate (CredentialType 1), sets the holder's mobile
            // and moves the card into group 5. The second uses CredentialType 2 with group 9,
            // which does not exist. The third sends an empty Park section.
            var res = Service.Post("pub/card/update", new { CredentialType = "1", Credential = "苏M00001", Mobile = "13911111111", Park = new { GroupID = "5" } });
            var noGroup = Service.Post("pub/card/update", new { CredentialType = "2", Credential = "苏M00001", Park = new { GroupID = "9" } });
            var groupKept = Service.Post("pub/card/update", new { CredentialType = "1", Credential = "苏M00001", HomeAddr = "一号楼101", Park = new { } });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("U1", (string)res["data"]["UserNo"]);
            Assert.Equal("13911111111", Db.Single<string>("select Mobile from Pub_HR_User where UserNo = 'U1'"));
            Assert.Equal(5, Db.Single<int>("select UserGroupID from Park_CardInfo where CardNo = 'M001'"));
            // Joining group 5 changed CardGroupType from 4, the ungrouped value MonthCard wrote,
            // to 1.
            Assert.Equal(1, Db.Single<int>("select CardGroupType from Park_CardInfo where CardNo = 'M001'"));
            Assert.Equal("该组号不存在", (string)noGroup["message"]);
            Assert.True((bool)groupKept["status"], (string)groupKept["message"]);
            Assert.Equal("一号楼101", Db.Single<string>("select HomeAddr from Pub_HR_User where UserNo = 'U1'"));
            // The empty Park section left the card in group 5 while the holder's address was
            // written.
            Assert.Equal(5, Db.Single<int>("select UserGroupID from Park_CardInfo where CardNo = 'M001'"));
        }

        [Fact]
        public void UserInfoAddCreatesAHolderAndBindsThePlateCard()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            // The card's holder is cleared so the new holder can be bound to it.
            Db.Execute("update Pub_CardInfo set UserNo = null");

            // A holder with a plate is created and its new UserNo is written onto the card
            // carrying that plate. The second plate has no card.
            var res = Service.Post("pub/userinfo/add", new { FstName = "王五", Gender = "1", Mobile = "13700000000", LicensePlate = "苏M00001" });
            var unknownPlate = Service.Post("pub/userinfo/add", new { FstName = "赵六", Gender = "2", LicensePlate = "苏X99999" });

            Assert.True((bool)res["status"], (string)res["message"]);
            string userNo = (string)res["data"]["UserNo"];
            Assert.Equal("王五", Db.Single<string>("select FstName from Pub_HR_User where UserNo = '" + userNo + "'"));
            Assert.Equal(userNo, Db.Single<string>("select UserNo from Pub_CardInfo where CardNo = 'M001'"));
            // The holder of a plate that has no card is rolled back with the failed binding.
            Assert.Equal("添加失败：车牌已不存在", (string)unknownPlate["message"]);
            Assert.Equal(0, Db.Single<int>("select count(*) from Pub_HR_User where FstName = '赵六'"));
        }

        [Fact]
        public void UserInfoUpdateRewritesTheHolderAndChecksItsFields()
        {
            Db.Execute("insert into Pub_HR_User(UserNo, FstName, Gender, Mobile) values ('U1', '张三', 1, '13800000000')");

            // Name, address and birthday are rewritten. Mobile is not in the request, and the
            // stored value stays as it was.
            var res = Service.Post("pub/userinfo/update", new { UserNo = "U1", FstName = "张三丰", Gender = "1", HomeAddr = "一号楼101", Birthday = "1990-05-01" });
            // Gender 3 is refused as invalid, and an IdentityNo sent without an identity type is
            // refused.
            var badGender = Service.Post("pub/userinfo/update", new { UserNo = "U1", FstName = "张三", Gender = "3" });
            var noIdentityType = Service.Post("pub/userinfo/update", new { UserNo = "U1", FstName = "张三", Gender = "1", IdentityNo = "320100199005010011" });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("张三丰", Db.Single<string>("select FstName from Pub_HR_User where UserNo = 'U1'"));
            Assert.Equal("一号楼101", Db.Single<string>("select HomeAddr from Pub_HR_User where UserNo = 'U1'"));
            Assert.Equal("13800000000", Db.Single<string>("select Mobile from Pub_HR_User where UserNo = 'U1'"));
            Assert.Equal(new DateTime(1990, 5, 1), Db.Single<DateTime>("select Birthday from Pub_HR_User where UserNo = 'U1'"));
            Assert.Equal("参数Gender值无效", (string)badGender["message"]);
            Assert.Equal("未设置证件类型", (string)noIdentityType["message"]);
        }

        [Fact]
        public void CellDeleteRemovesTheCellWithItsRoomsOnly()
        {
            // A small tree: building 1 (CID 3) holds units 2 and 5 (CID 4), and unit 2 holds rooms
            // 3 and 4 (CID 5).
            Db.Execute("insert into Pub_UptownStruct(AutoID, ParentID, CID, FullName) values (1, 0, 3, '一号楼')",
                "insert into Pub_UptownStruct(AutoID, ParentID, CID, FullName) values (2, 1, 4, '一单元')",
                "insert into Pub_UptownStruct(AutoID, ParentID, CID, FullName) values (3, 2, 5, '101')",
                "insert into Pub_UptownStruct(AutoID, ParentID, CID, FullName) values (4, 2, 5, '102')",
                "insert into Pub_UptownStruct(AutoID, ParentID, CID, FullName) values (5, 1, 4, '二单元')");

            // Deleting cell 2 also removes its rooms 3 and 4 but leaves its parent 1 and its
            // sibling 5. Id 1 is a building rather than a unit, and deleting it is refused.
            var res = Service.Post("pub/cell/delete", new { CellID = 2 });
            var building = Service.Post("pub/cell/delete", new { CellID = 1 });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("1,5", string.Join(",", Db.Single<string>("select group_concat(AutoID order by AutoID) from Pub_UptownStruct")));
            Assert.Equal("单元不存在", (string)building["message"]);
        }

        [Fact]
        public void GroupAddEditAndDeleteKeepToUniqueNamesAndUnusedGroups()
        {
            Db.Execute("insert into Park_UserGroupM(GroupID, GroupName, GroupBerth) values (5, '一号楼', 2)");

            // With group 5 the only row, the new group gets id 6, and the edit below refers to it
            // by that id.
            var added = Service.Post("park/group/add", new { name = "二号楼", groupType = "2", berthNumber = 3, maxMonthCharge = 500, remark = "地下" });
            // A second group named like group 5 is refused.
            var sameName = Service.Post("park/group/add", new { name = "一号楼", berthNumber = 1 });
            var edited = Service.Post("park/group/edit", new { id = 6, name = "二号楼东", berthNumber = 4 });
            // The monthly card joins group 5 only after the adds, so group 5 is in use when the
            // deletes run.
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59", 5);
            // The group in use cannot be deleted, the unused group 6 is deleted, and deleting 6
            // again is refused as missing.
            var inUse = Service.Post("park/group/delete", new { id = 5 });
            var deleted = Service.Post("park/group/delete", new { id = 6 });
            var missing = Service.Post("park/group/delete", new { id = 6 });

            Assert.Equal(6, (int)added["data"]["id"]);
            Assert.Equal("已存在相同的组名称，请重新输入", (string)sameName["message"]);
            Assert.True((bool)edited["status"], (string)edited["message"]);
            Assert.Equal("不能删除已应用的组号", (string)inUse["message"]);
            Assert.True((bool)deleted["status"], (string)deleted["message"]);
            Assert.Equal("不存在该组号，请重新输入", (string)missing["message"]);
            // Only group 6 was removed, so group 5 is the one row left.
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_UserGroupM"));
        }

        [Fact]
        public void GroupEditRewritesNameBerthsAndLimit()
        {
            Db.Execute("insert into Park_UserGroupM(GroupID, GroupName, GroupTypeID, GroupBerth, MaxChargeOfMonth, Remark) values (5, '一号楼', 2, 2, 300, '旧')");

            // The edit sends no groupType, and the stored GroupTypeID 2 stays.
            var res = Service.Post("park/group/edit", new { id = 5, name = "一号楼东", berthNumber = 4, maxMonthCharge = 600 });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("一号楼东", Db.Single<string>("select GroupName from Park_UserGroupM where GroupID = 5"));
            Assert.Equal(4, Db.Single<int>("select GroupBerth from Park_UserGroupM where GroupID = 5"));
            Assert.Equal(600, Db.Single<int>("select MaxChargeOfMonth from Park_UserGroupM where GroupID = 5"));
            Assert.Equal(2, Db.Single<int>("select GroupTypeID from Park_UserGroupM where GroupID = 5"));
        }

        [Fact]
        public void PlateChangeMovesThePlateCardAndItsCarToTheNewPlate()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            Db.Execute("insert into Park_CarInfo(CardNo, LicensePlateNo) values ('M001', '苏M00001')");

            // Changing M00001 to M00009 rewrites the card's CardID and NumNo and the plate on its
            // car row.
            var res = Service.Post("park/lp/change", new { old = "苏M00001", @new = "苏M00009" });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("苏M00009", Db.Single<string>("select CardID from Pub_CardInfo where CardNo = 'M001'"));
            Assert.Equal("苏M00009", Db.Single<string>("select NumNo from Pub_CardInfo where CardNo = 'M001'"));
            Assert.Equal("苏M00009", Db.Single<string>("select LicensePlateNo from Park_CarInfo where CardNo = 'M001'"));

            // A car row without a plate card: one with no card at all, and an IC card's car onto a plate that has a car row.
            Db.Execute("insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('I001', 'IC01', 'IC01', 1, 3)",
                "insert into Park_CarInfo(CardNo, LicensePlateNo) values (NULL, '苏L00001'), ('I001', '苏L00002'), (NULL, '苏L00009')");
            // A car row with no card takes the new plate and keeps a null CardNo.
            Assert.True((bool)Service.Post("park/lp/change", new { old = "苏L00001", @new = "苏L00008" })["status"]);
            // The IC card's car moves onto L00009, a plate that already has a card-less car row.
            // Afterwards that plate reads card I001, and neither old plate is left.
            Assert.True((bool)Service.Post("park/lp/change", new { old = "苏L00002", @new = "苏L00009" })["status"]);
            Assert.Equal(1L, Db.Single<long>("select count(*) from Park_CarInfo where LicensePlateNo = '苏L00008' and CardNo is null"));
            Assert.Equal("I001", Db.Single<string>("select CardNo from Park_CarInfo where LicensePlateNo = '苏L00009'"));
            Assert.Equal(0L, Db.Single<long>("select count(*) from Park_CarInfo where LicensePlateNo in ('苏L00001', '苏L00002')"));
        }

        [Fact]
        public void PlateChangeRefusesACarInTheParkAndATakenPlate()
        {
            MonthCard("M001", "苏M00001", "2030-01-15 23:59:59");
            MonthCard("M002", "苏M00002", "2030-01-15 23:59:59");
            // The entry row puts a car with plate T00001 in the park.
            Db.Execute("insert into Park_InData(CardNo, LicensePlate, InDateTime) values ('T1', '苏T00001', '2029-12-01 08:00:00')");

            // Changing onto a plate in the park and onto another card's plate are both refused. A
            // plate with no card or car is refused as unknown.
            var inPark = Service.Post("park/lp/change", new { old = "苏M00001", @new = "苏T00001" });
            var taken = Service.Post("park/lp/change", new { old = "苏M00001", @new = "苏M00002" });
            var unknown = Service.Post("park/lp/change", new { old = "苏X00001", @new = "苏X00002" });

            Assert.Equal("车已在场内，不能更换", (string)inPark["message"]);
            Assert.Equal("新车牌卡已被注册，不能更换", (string)taken["message"]);
            Assert.Equal("车不存在", (string)unknown["message"]);
            // After the three refusals the card still carries its old plate.
            Assert.Equal("苏M00001", Db.Single<string>("select CardID from Pub_CardInfo where CardNo = 'M001'"));
        }

        [Fact]
        public void PlateFixCorrectsThePlateOfTheCarInThePark()
        {
            // The car in the park under entry 1 was read as T0000I on both the entry and its
            // detail row.
            Db.Execute("delete from Park_InDataDetail", "delete from Park_AbnormalData",
                "insert into Park_InData(CardNo, CardInID, LicensePlate, InDateTime) values ('T1', 1, '苏T0000I', '2029-12-01 08:00:00')",
                "insert into Park_InDataDetail(CardInID, InDateTime, InLicensePlate) values (1, '2029-12-01 08:00:00', '苏T0000I')");

            // The fix rewrites the plate on the entry row and on its detail row, and records one
            // Park_AbnormalData row of type 99.
            var res = Service.Post("park/lp/fix", new { old = "苏T0000I", @new = "苏T00001", wsNo = "WS1" });
            // After the fix the old plate is no longer in the park, so a second fix from it is
            // refused.
            var notIn = Service.Post("park/lp/fix", new { old = "苏T0000I", @new = "苏T00002" });

            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal("苏T00001", Db.Single<string>("select LicensePlate from Park_InData where CardInID = 1"));
            Assert.Equal("苏T00001", Db.Single<string>("select InLicensePlate from Park_InDataDetail where CardInID = 1"));
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_AbnormalData where AbnormalType = 99"));
            Assert.Equal("此车牌不在场内", (string)notIn["message"]);
        }

        [Fact]
        public void NoPasswordPayCarIsAddedOnceAndItsStatusSynced()
        {
            // The fields crateDateTime and payStatus are sent as written here.
            var added = Service.Post("park/nopswpay/car/add", new { plateNo = "苏N00001", plateColor = "蓝", payStatus = 1, crateDateTime = "2030-01-01 08:00:00" });
            // Adding the same plate a second time is refused as already present.
            var again = Service.Post("park/nopswpay/car/add", new { plateNo = "苏N00001", payStatus = 1 });
            // A date with slashes and no time is refused as a bad creation-time format.
            var badTime = Service.Post("park/nopswpay/car/add", new { plateNo = "苏N00002", payStatus = 1, crateDateTime = "2030/01/01" });
            var updated = Service.Post("park/nopswpay/car/update", new { plateNo = "苏N00001", payStatus = 0, signStatus = 2 });

            Assert.True((bool)added["status"], (string)added["message"]);
            Assert.Equal("该无感支付车辆已存在，请重新输入", (string)again["message"]);
            Assert.Equal("非法的创建时间格式", (string)badTime["message"]);
            // The car is not in the park: the update is made and answered with 700.
            Assert.Equal(700, (int)updated["code"]);
            // The update still writes PayStatus 0 and SignStatus 2.
            Assert.Equal(0, Db.Single<int>("select PayStatus from Park_NopswPayCar where PlateNo = '苏N00001'"));
            Assert.Equal(2, Db.Single<int>("select SignStatus from Park_NopswPayCar where PlateNo = '苏N00001'"));
            // The update leaves the creation time given at the add unchanged.
            Assert.Equal(new DateTime(2030, 1, 1, 8, 0, 0), Db.Single<DateTime>("select CrateDateTime from Park_NopswPayCar where PlateNo = '苏N00001'"));
        }
    }
}
