/*
 * Tests of the coupon, merchant discount, plate discount, shopping bill, merchant login and
 * charging routes. The constructor empties every table these routes touch and seeds one car, so
 * every test starts from the same state. Fee tests first call Calc, which runs the fee calculator
 * in this process and leaves a pending order of 9 yuan. They then post that order number to a
 * route and read the new amount from the reply. Other checks count the rows the routes write,
 * mostly in Park_TollData.
 */
using System;
using System.IO;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Coupons, merchant discounts, shopping bills and the merchants' login (area D). A car of tariff 1 has
    /// been in for 110 minutes (9 yuan); merchant 1 (password 123) has discount 1, 5 yuan off, and coupon
    /// C001 of that discount, good for one use.
    /// </summary>
    public class DiscountHandlerTests
    {
        const string Plate = "粤B12345";

        public DiscountHandlerTests()
        {
            // Relative paths used by the calculator run in this process then resolve against the
            // test output folder rather than wherever the runner started.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Center.Reset();
            // The entry time is set relative to now, so the stay is 110 minutes whenever the test
            // runs. The seeded period fits the expected fee of 9: 5 for the first 60 minutes, plus
            // 2 for each of the two started 30-minute sections of the remaining 50 minutes.
            DateTime entered = DateTime.Now.AddMinutes(-110);
            // Whole tables are emptied, not just the test's rows. Car 501 is then the only car in
            // the park, and the counts in the tests see only rows the test created.
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost",
                "delete from Pay_Order", "delete from Park_TollData", "delete from Park_DiscountSet", "delete from Coupon",
                "delete from Park_OtherSysDiscount", "delete from Park_TariffM", "delete from Park_ChargePeriod",
                "delete from Park_CarType", "delete from Park_BusinessSet", "delete from Park_TollDevice", "delete from Park_YC_Discount",
                "delete from Park_ShoppingBill", "delete from Park_ChargingLog", "delete from Park_ScoreData",
                "delete from Sys_InfoSet where SysType = 'Parking' and ItemName in ('EnableChargingDiscount', 'ChargeingOverTime', 'DiscountType', 'ElcBusinesss', 'VoucherCount')",
                "delete from Sys_InfoSet where SysType = 'System' and ItemName in ('CustomerCode', 'ParkWebService')",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 0)",
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (1, 1, 2, 0)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (1, '全天', 15, 60, 5, 30, 2, 0, 0)",
                string.Format("insert into Park_InData(CardInID, CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime) values (501, '{0}', '{0}', '{0}', 4, 1, 1, '{1:yyyy-MM-dd HH:mm:ss}')",
                    Plate, entered),
                string.Format("insert into Park_InDataDetail(CardInID, InDateTime, InControllerNo) values (501, '{0:yyyy-MM-dd HH:mm:ss}', 'C01')", entered),
                "insert into Park_BusinessSet(BusinessID, BusinessName, Psw, Status, LoginFailNum, DiscountAmountBalance, DiscountTimeBalance) values (1, '一号商家', '123', 0, 0, 100, 100)",
                "insert into Park_DiscountSet(BusinessID, DiscountID, DiscountName, PresentType, DiscountRate) values (1, 1, '减5元', 1, 5)",
                "insert into Coupon(CouponNumber, CouponType, BusinessID, Status, UsageCount) values ('C001', 1, 1, 0, 1)");
        }

        /// <summary>The booth's fee query: a pending charge and its order, 9 yuan.</summary>
        static CalcResult Calc()
        {
            // Queries by plate (credential type 1) at workstation WS1. The result's OrderNo is the
            // pending order the later routes change.
            var result = new ParkFactory().CreateCalculator().Calc(new CalcParameter
            {
                Credential = Plate, CredentialType = 1, CalcEndTime = CalcBase.UnixOrigin, PayType = PayType.WxPay, WSNo = "WS1"
            });
            // The calculator's message is the assertion text, so a failure shows why the fee query
            // failed.
            Assert.True(result.Success, result.Message);
            Assert.Equal(9m, result.Amount);
            return result;
        }

        static int TollDataOf(string barcode)
        {
            return Db.Single<int>("select count(*) from Park_TollData where BarCode = '" + barcode + "'");
        }

        [Fact]
        public void CouponAdd4CarRecordsTheCouponOnceForACarInThePark()
        {
            // The coupon is recorded in Park_TollData against the car's plate.
            var res = Service.Post("park/coupon/add4car", new { operId = 1, credentialType = 1, credential = Plate, barcode = "C001", wsNo = "WS1" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(1, TollDataOf("C001"));
            Assert.Equal(Plate, Db.Single<string>("select LicensePlate from Park_TollData where BarCode = 'C001'"));

            // The same coupon again adds no row, and the reply's message names the barcode.
            var again = Service.Post("park/coupon/add4car", new { operId = 1, credentialType = 1, credential = Plate, barcode = "C001", wsNo = "WS1" });
            Assert.Equal(1, TollDataOf("C001"));
            Assert.Contains("C001", (string)again["message"]);

            // A plate with no entry is refused with code 700.
            var notIn = Service.Post("park/coupon/add4car", new { operId = 1, credentialType = 1, credential = "粤B00000", barcode = "C001", wsNo = "WS1" });
            Assert.Equal(700, (int)notIn["code"]);

            // two coupons a car: of two more in one request only the first is recorded
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'VoucherCount', '2')",
                "insert into Coupon(CouponNumber, CouponType, BusinessID, Status, UsageCount) values ('C002', 1, 1, 0, 1), ('C003', 1, 1, 0, 1)");
            // VoucherCount 2 allows two coupons per car. C001 already holds one place, so C002
            // takes the second and C003 is refused.
            var two = Service.Post("park/coupon/add4car", new { operId = 1, credentialType = 1, credential = Plate, barcode = "C002,C003", wsNo = "WS1" });
            Assert.Equal(1, TollDataOf("C002"));
            Assert.Equal(0, TollDataOf("C003"));
            Assert.Contains("优惠券只能使用2张", (string)two["message"]);
        }

        [Fact]
        public void CouponOfAnOrderLowersTheFeeAndDeletingItRestoresIt()
        {
            var calc = Calc();
            // The merchant's discount takes 5 yuan off the 9-yuan order: 9 − 5 = 4.
            var res = Service.Post("park/coupon/add4order", new { operId = 1, orderNo = calc.OrderNo, barcode = "C001" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(4m, (decimal)res["data"]["amount"]);
            Assert.Equal(1, TollDataOf("C001"));

            // Deleting the coupon removes its row and brings the order back to 9.
            var deleted = Service.Post("park/coupon/delete4order", new { orderNo = calc.OrderNo, barcode = "C001" });
            Assert.True((bool)deleted["status"], (string)deleted["message"]);
            Assert.Equal(9m, (decimal)deleted["data"]["amount"]);
            Assert.Equal(0, TollDataOf("C001"));
        }

        [Fact]
        public void CouponAdd4OrderRefusesUsedStoppedExpiredAndUnknownCoupons()
        {
            var calc = Calc();
            // C002 has status 1 (stopped), and C003 expired in 2020. A toll row for C001 uses up
            // its single allowed use, so each of the three fails for a different reason.
            Db.Execute("insert into Coupon(CouponNumber, CouponType, BusinessID, Status, UsageCount) values ('C002', 1, 1, 1, 1)",
                "insert into Coupon(CouponNumber, CouponType, BusinessID, Status, UsageCount, ExpiryDate) values ('C003', 1, 1, 0, 1, '2020-01-01 00:00:00')",
                "insert into Park_TollData(CardID, CardNo, BarCode, BusinessID, DiscountID, TollDateTime) values ('X', 'X', 'C001', 1, 1, now())");
            Assert.Equal("该券已被使用1次,不能再次使用", Message("park/coupon/add4order", new { orderNo = calc.OrderNo, barcode = "C001" }));
            Assert.Equal("该券已被注销或停用，不能再使用", Message("park/coupon/add4order", new { orderNo = calc.OrderNo, barcode = "C002" }));
            Assert.Equal("该券已于2020-01-01 00:00:00过期", Message("park/coupon/add4order", new { orderNo = calc.OrderNo, barcode = "C003" }));
            Assert.Equal("优惠券条码不存在", Message("park/coupon/add4order", new { orderNo = calc.OrderNo, barcode = "C999" }));
            // With its expiry cleared, C003 is valid, so only the unknown order number can make
            // the last call fail.
            Db.Execute("update Coupon set ExpiryDate = null where CouponNumber = 'C003'");
            Assert.Equal("订单不存在或因超时而被取消", Message("park/coupon/add4order", new { orderNo = "NOPE", barcode = "C003" }));
        }

        static string Message(string route, object data)
        {
            return (string)Service.Post(route, data)["message"];
        }

        [Fact]
        public void CouponDelete4CarDeletesOnlyAnUnusedCouponOfTheCar()
        {
            // No operId or wsNo is given, and the coupon is still recorded.
            Assert.True((bool)Service.Post("park/coupon/add4car", new { credentialType = 1, credential = Plate, barcode = "C001" })["status"]);
            var res = Service.Post("park/coupon/delete4car", new { credentialType = 1, credential = Plate, barcode = "C001" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(0, TollDataOf("C001"));

            // The coupon was already deleted, so a second delete is refused.
            Assert.Equal("车辆不存在优惠券，或优惠券已被使用无法删除。", Message("park/coupon/delete4car", new { credentialType = 1, credential = Plate, barcode = "C001" }));
        }

        [Fact]
        public void CouponIssueWritesTheCouponsOfTheMerchantsDiscount()
        {
            // Clears the table that keeps the day's serial number, so numbering starts from zero.
            Db.Execute("delete from Park_PrintBarcodeDiscount");
            // Issues three coupons of discount 1, counted below apart from the seeded C001.
            var res = Service.Post("park/coupon/issue", new { businessID = 1, discountID = 1, issueNum = 3, header = "欢迎", expireDate = "2049-01-01 00:00:00" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(3, Db.Single<int>("select count(*) from Coupon where BusinessID = 1 and CouponType = 1 and CouponNumber <> 'C001'"));
            // the day's serial goes on from the first batch
            Service.Post("park/coupon/issue", new { businessID = 1, discountID = 1, issueNum = 2, expireDate = "2049-01-01 00:00:00" });
            // The second batch continues from the first, so the highest serial is 3 + 2 = 5.
            Assert.Equal(5, Db.Single<int>("select max(EveryDayMaxNo) from Park_PrintBarcodeDiscount"));

            // An issue count of 0 is refused.
            Assert.Equal("无效的发行数量", Message("park/coupon/issue", new { businessID = 1, discountID = 1, issueNum = 0 }));
        }

        [Fact]
        public void DiscountAdd4OrderTakesTheMerchantOfTheTollDevice()
        {
            // Toll device 9 belongs to merchant 1. The request names only the device, and the
            // merchant is taken from it.
            Db.Execute("insert into Park_TollDevice(TollDevID, DeviceName, BusinessID) values (9, '一号消费机', 1)");
            var calc = Calc();
            var res = Service.Post("park/discount/add4order", new { operId = 1, orderNo = calc.OrderNo, tollDevID = 9, discountId = 1 });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(4m, (decimal)res["data"]["amount"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_TollData where BusinessID = 1 and DiscountID = 1"));

            // An unknown discount number and an unknown device are each refused with their own
            // message.
            Assert.Equal("折扣编号不存在", Message("park/discount/add4order", new { orderNo = calc.OrderNo, tollDevID = 9, discountId = 2 }));
            Assert.Equal("消费机设备不存在", Message("park/discount/add4order", new { orderNo = calc.OrderNo, tollDevID = 8, discountId = 1 }));
        }

        [Fact]
        public void LicensePlateDiscountIsAddedEditedAndDeleted()
        {
            var added = Service.Post("park/licenseplatediscount/add", new { licensePlate = Plate, startTime = "2024-05-01 00:00:00", endTime = "2024-06-01 00:00:00", businessId = 1, discountId = 1, name = "张三" });
            Assert.True((bool)added["status"], (string)added["message"]);
            // The new record's id comes back in the reply and is used by the later edit and delete
            // calls.
            long id = (long)added["data"]["plateDiscountId"];
            Assert.Equal(Plate, Db.Single<string>("select LicensePlate from Park_YC_Discount where AutoID = " + id));

            // A full edit replaces the plate and the end time.
            var edited = Service.Post("park/licenseplatediscount/edit", new { plateDiscountId = id, licensePlate = "粤B54321", startTime = "2024-05-01 00:00:00", endTime = "2024-07-01 00:00:00", businessId = 1, discountId = 1 });
            Assert.True((bool)edited["status"], (string)edited["message"]);
            Assert.Equal("粤B54321", Db.Single<string>("select LicensePlate from Park_YC_Discount where AutoID = " + id));
            // an edit of the end time alone keeps the merchant and the discount
            var endOnly = Service.Post("park/licenseplatediscount/edit", new { plateDiscountId = id, endTime = "2024-08-01 00:00:00" });
            Assert.True((bool)endOnly["status"], (string)endOnly["message"]);
            // After the edit that sent only endTime, DiscountID is still 1.
            Assert.Equal(1, Db.Single<int>("select DiscountID from Park_YC_Discount where AutoID = " + id));

            var deleted = Service.Post("park/licenseplatediscount/delete", new { plateDiscountId = id });
            Assert.True((bool)deleted["status"], (string)deleted["message"]);
            // The constructor emptied this table, so a count of zero over the whole table shows
            // the delete worked.
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_YC_Discount"));

            // Deleting the same id again finds nothing. A start after the end is refused, and so
            // is a discount number the merchant doesn't have.
            Assert.Equal("车牌折扣设置记录编号不存在", Message("park/licenseplatediscount/delete", new { plateDiscountId = id }));
            Assert.Equal("起始时间必须小于结束时间", Message("park/licenseplatediscount/add", new { licensePlate = Plate, startTime = "2024-06-01 00:00:00", endTime = "2024-05-01 00:00:00", businessId = 1, discountId = 1 }));
            Assert.Equal("商家【1】的消费折扣设置的优惠编号【2】不存在", Message("park/licenseplatediscount/add", new { licensePlate = Plate, startTime = "2024-05-01 00:00:00", endTime = "2024-06-01 00:00:00", businessId = 1, discountId = 2 }));
        }

        [Fact]
        public void BusinessDiscountRecordsTheDiscountsForTheCarByPlate()
        {
            // discountIDs is a text list, here holding the single id 1.
            var res = Service.Post("park/business/discount", new { businessID = 1, credentialType = 1, credential = Plate, discountIDs = "1" });
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_TollData where BusinessID = 1 and DiscountID = 1 and LicensePlate = '" + Plate + "'"));

            // A plate not in the park gets code 700. A free-time end before its start is refused.
            Assert.Equal(700, (int)Service.Post("park/business/discount", new { businessID = 1, credentialType = 1, credential = "粤B00000", discountIDs = "1" })["code"]);
            Assert.Equal("结束时间要大于开始时间！", Message("park/business/discount", new { businessID = 1, credentialType = 1, credential = Plate, freeTimeStart = "2024-05-01 10:00:00", freeTimeEnd = "2024-05-01 09:00:00" }));
        }

        [Fact]
        public void BusinessLoginLocksTheMerchantAfterThreeWrongPasswords()
        {
            // The correct password gives code 200.
            var ok = Service.Post("park/business/login", new { businessID = 1, password = "123" });
            Assert.Equal(200, (int)ok["code"]);

            // Each wrong password lowers the remaining tries, from 2 to 1. The third failure locks
            // the merchant by setting Status to 1, after which even the right password is refused.
            Assert.Equal("密码无效，您还可以尝试2次", Message("park/business/login", new { businessID = 1, password = "x" }));
            Assert.Equal("密码无效，您还可以尝试1次", Message("park/business/login", new { businessID = 1, password = "x" }));
            Assert.Equal("密码无效。已达到允许的登录失败次数上限，账户将被锁定", Message("park/business/login", new { businessID = 1, password = "x" }));
            Assert.Equal(1, Db.Single<int>("select Status from Park_BusinessSet where BusinessID = 1"));
            Assert.Equal("商家已经被锁定，请联系管理员解锁", Message("park/business/login", new { businessID = 1, password = "123" }));
            Assert.Equal("商家编号不存在", Message("park/business/login", new { businessID = 2, password = "123" }));
        }

        [Fact]
        public void ShoppingBillOfTheMallLowersTheFeeOfTheOrder()
        {
            // The customer code and the ParkWebService address point the bill check at the Center
            // service's IoWebService.asmx. AddBill registers counter 01, bill B100 and amount 3
            // there.
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'CustomerCode', 'LORROVIK')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('System', 'ParkWebService', '" + Center.Address + "/IoWebService.asmx')");
            Center.AddBill("01", "B100", "3", "1");
            var calc = Calc();

            // The booth enters the bill's money; it must match what the mall system knows.
            Assert.Equal("购物小票金额不一致", Message("park/shoppingbill/add4order", new { orderNo = calc.OrderNo, barcode = "B100", counter = "01", money = "2" }));
            // The entered money matches the registered amount of 3, so the bill is accepted.
            var res = Service.Post("park/shoppingbill/add4order", new { orderNo = calc.OrderNo, barcode = "B100", counter = "01", money = "3" });
            Assert.True((bool)res["status"], (string)res["message"]);
            // The mall's bills are kept as counter-barcode.
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_ShoppingBill where BarCode = '01-B100'"));

            // Deleting the bill by the same counter and barcode removes its row.
            var deleted = Service.Post("park/shoppingbill/delete4order", new { orderNo = calc.OrderNo, barcode = "B100", counter = "01" });
            Assert.True((bool)deleted["status"], (string)deleted["message"]);
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_ShoppingBill"));

            // once the car has left, the order is not recalculated and the bill is not kept
            Center.AddBill("01", "B101", "3", "1");
            // Removing every entry row means the order's car is no longer in the park.
            Db.Execute("delete from Park_InData");
            Assert.Equal("未找到入场记录", Message("park/shoppingbill/add4order", new { orderNo = calc.OrderNo, barcode = "B101", counter = "01", money = "3" }));
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_ShoppingBill"));
        }

        [Fact]
        public void ScoreCardWithoutAMembershipServiceIsNotFound()
        {
            var calc = Calc();
            // No membership service is configured, so the score card is not found and no score row
            // is written.
            var res = Service.Post("park/scorecard/add4order", new { orderNo = calc.OrderNo, cardNo = "M001" });
            Assert.False((bool)res["status"]);
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_ScoreData"));
        }

        [Fact]
        public void ElcChargingGivesTheChargingCouponAfterALongEnoughCharge()
        {
            // Turns on the charging discount: a minimum charge time of 30 (the test refuses a
            // 20-minute charge), discount type 1 and merchant 1.
            Db.Execute("insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'EnableChargingDiscount', '1')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'ChargeingOverTime', '30')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'DiscountType', '1')",
                "insert into Sys_InfoSet(SysType, ItemName, ItemValue) values ('Parking', 'ElcBusinesss', '1')");
            // A 60-minute charge passes the 30-minute minimum. The car's plate gets merchant 1's
            // discount 1, and the charge is logged under its order number.
            var data = new { orderNo = "E1", startTime = "2024-05-01 08:00:00", endTime = "2024-05-01 09:00:00", stationId = "S1", stationNo = "S1", stationName = "一号桩", plateNo = Plate };
            var res = Service.Post("park/elccharging", data);
            Assert.True((bool)res["status"], (string)res["message"]);
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_TollData where BusinessID = 1 and DiscountID = 1 and LicensePlate = '" + Plate + "'"));
            Assert.Equal(1, Db.Single<int>("select count(*) from Park_ChargingLog where OrderNo = 'E1'"));

            // A 20-minute charge falls short of 30, so no discount is given.
            var shortCharge = Service.Post("park/elccharging", new { orderNo = "E2", startTime = "2024-05-01 08:00:00", endTime = "2024-05-01 08:20:00", stationId = "S1", stationNo = "S1", stationName = "一号桩", plateNo = Plate });
            Assert.Equal("充电时长未满足优惠条件", (string)shortCharge["message"]);
            // A request without plateNo is refused with code 701.
            Assert.Equal(701, (int)Service.Post("park/elccharging", new { orderNo = "E3", startTime = "2024-05-01 08:00:00", endTime = "2024-05-01 09:00:00", stationId = "S1", stationNo = "S1", stationName = "一号桩" })["code"]);
        }
    }
}
