/*
 * Runs each park service against the shared database and checks what the service returns. Every
 * test first deletes the rows of the tables it uses, so no test depends on another test's
 * leftovers or on the order the tests run in. Where a service only reads or updates, the test
 * seeds rows first. Services come from the ParkFactory through GetService with their interface
 * type. The monthly-card charger and the stored-value card charger come from CreateMCardCharger
 * and CreateSCardCharger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.BookingOrder;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.Car;
using ALROREN.Park.Coupon;
using ALROREN.Park.DiscountSet;
using ALROREN.Park.ElcCharging;
using ALROREN.Park.Led;
using ALROREN.Park.ParkingLight;
using ALROREN.Park.ScoreCard;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.Tariff;
using ALROREN.Park.TollDevice;
using ALROREN.Park.WorkStation;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// The ALROREN.Park services that no handler in the build reaches, each created through
    /// ParkFactory and run on the database from db/: a write and the read that sees it (only the
    /// read where the service has no write, only the write where it has no read). IOrderService and
    /// ITollDataService run in FeeCalculationTests; IControllerService goes with the gate handlers.
    /// </summary>
    public class ParkServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so each test gets its own
        /// factory and shares no service objects with other tests.
        /// </summary>
        readonly ParkFactory _factory;

        public ParkServiceTests()
        {
            // GetService loads ALROREN.Park.dll by file name from the current directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // The factory is created after the directory change, so its later GetService calls
            // resolve against the test output folder.
            _factory = new ParkFactory();
        }

        [Fact]
        public void CarServiceAddsACarFoundByItsPlate()
        {
            // Clearing Park_CarInfo means the 1 that AddCar returns and the plate lookup below can
            // only come from this test's car, not from an older row with the same plate.
            Db.Execute("delete from Park_CarInfo");
            var cars = _factory.GetService<ICarService>();

            Assert.Equal(1, cars.AddCar("C001", "苏C00001", 0, 1));
            Assert.Equal("C001", cars.GetCarByLicensePlate("苏C00001").CardNo);
        }

        [Fact]
        public void TariffServiceStoresATemporaryTariffWithItsPeriodsAndAMonthTariff()
        {
            // Both tables are cleared because a tariff and its periods sit in separate tables, and
            // TemporaryTariffQuery reads them back together. A stale period row could make
            // Assert.Single fail.
            Db.Execute("delete from Park_TariffM", "delete from Park_ChargePeriod");
            var tariffs = _factory.GetService<ITariffService>();

            // The id TemporaryTariffAdd returns is the key TemporaryTariffQuery takes, so the test
            // reads back exactly the tariff it wrote.
            int id = tariffs.TemporaryTariffAdd(new TemporaryTariffModel
            {
                AreaNo = "A1", CarType = 1, ChargeMode = 2, MaxCharge = 20, Midnight = DateTime.Today,
                ChargePeriod = new List<ParkChargePeriod>
                {
                    new ParkChargePeriod { PeriodName = "全天", StTime = DateTime.Today, EndTime = DateTime.Today, FreeMinutes = 15, FstSectTime = 60, FstSectCharge = 5, SectTime = 30, SectCharge = 2, MaxCharge = 10, Remark = "白天" }
                }
            });

            var tariff = tariffs.TemporaryTariffQuery(id);
            Assert.Equal(20, tariff.MaxCharge);
            // Assert.Single fails unless exactly one period came back, and it returns that period
            // for the field checks.
            var period = Assert.Single(tariff.ChargePeriod);
            Assert.Equal(60, period.FstSectTime);
            // the period's own cap and remark, not the tariff's
            Assert.Equal(10, period.MaxCharge);
            Assert.Equal("白天", period.Remark);

            // a month tariff may be added without a charge
            Db.Execute("delete from Park_MonthTariff");
            int monthId = tariffs.AddMonthTariff(new MonthTariffModel { TariffName = "月租", CarTypeID = 1 });
            // Db.Single<int?> yields null for a NULL column, so this checks that the charge was
            // left empty rather than stored as 0.
            Assert.Null(Db.Single<int?>("select Charge from Park_MonthTariff where TariffID = " + monthId));
        }

        [Fact]
        public void BusinessSetServiceAddsToTheDiscountBalance()
        {
            // The balance starts at 10, so the 15 read back shows that AddDiscountAmount added 5
            // to the stored value instead of replacing it.
            Db.Execute("delete from Park_BusinessSet",
                "insert into Park_BusinessSet(BusinessID, BusinessName, DiscountAmountBalance, LoginFailNum, Status) values (1, '商户1', 10, 0, 1)");
            var businesses = _factory.GetService<IBusinessSetService>();

            Assert.Equal(1, businesses.AddDiscountAmount(1, 5));
            Assert.Equal(15, businesses.GetBusinessSet(1).DiscountAmountBalance);
        }

        [Fact]
        public void LedServiceRenamesALed()
        {
            // The LED is seeded because the service renames an existing row. The 1 returned and
            // the new name read back both refer to this single row.
            Db.Execute("delete from PLS_LEDINFO", "insert into PLS_LEDINFO(LedNo, LedName) values ('L1', '入口')");
            var leds = _factory.GetService<ILedService>();

            Assert.Equal(1, leds.UpdateName("L1", "出口"));
            Assert.Equal("出口", leds.GetLed("L1").LedName);
        }

        [Fact]
        public void DiscountSetServiceReadsAMerchantsDiscount()
        {
            // The discount is looked up with two keys, the merchant first and the discount second,
            // so (1, 2) finds the row seeded here.
            Db.Execute("delete from Park_DiscountSet",
                "insert into Park_DiscountSet(BusinessID, DiscountID, DiscountName, PresentType, DiscountRate) values (1, 2, '减5元', 1, 5)");

            Assert.Equal(5, _factory.GetService<IDiscountSetService>().GetDiscountSet(1, 2).DiscountRate);
        }

        [Fact]
        public void ShoppingBillServiceRecordsABillForAPlate()
        {
            // The card row with CardID equal to the plate is seeded so that the plate has a card
            // record before a bill is recorded against it.
            Db.Execute("delete from Park_ShoppingBill", "delete from Pub_CardInfo",
                "insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('S001', '苏S00001', '苏S00001', 4, 3)");
            var bills = _factory.GetService<IShoppingBillService>();

            Assert.Equal(1, bills.Add4LiensePlate("苏S00001", "B001", DateTime.Now, 12.5m, 1, "WS1"));
            // The read filters by workstation and plate and returns unused bills, so the bill just
            // added must be the only one that matches.
            Assert.Equal("B001", Assert.Single(bills.GetUnusedShoppingBillListByCardId("WS1", "苏S00001")).BarCode);
        }

        [Fact]
        public void CouponServiceRaisesTheDailyNumber()
        {
            // The seeded SpaceDay is 3 and PrintDate is the same string that the update passes
            // below. Both calls use the same 3, so the read sees the update's 9 in place of the
            // seeded 7.
            Db.Execute("delete from Park_PrintBarcodeDiscount",
                "insert into Park_PrintBarcodeDiscount(BusinessId, DiscountId, SpaceDay, EveryDayMaxNo, PrintDate) values (1, 1, 3, 7, '2024-05-01 00:00:00')");
            var coupons = _factory.GetService<ICouponService>();

            Assert.Equal(1, coupons.UpdateEveryDayMaxNo(3, "2024-05-01 00:00:00", 9));
            Assert.Equal(9, coupons.GetEveryDayMaxNo(3));
        }

        [Fact]
        public void WorkStationServiceFindsAWorkStationByDevice()
        {
            Db.Execute("delete from Park_WorkStation", "insert into Park_WorkStation(WorkStationNo, PCNo, DeviceID) values ('WS1', 'PC1', 5)");

            // The seeded DeviceID 5 is the lookup key, so the workstation number comes back from
            // this row.
            Assert.Equal("WS1", _factory.GetService<IWorkStationService>().GetWorkStationByDeviceID(5).WorkStationNo);
        }

        [Fact]
        public void BookingOrderServiceAddsABooking()
        {
            Db.Execute("delete from Park_BookingOrder");
            var bookings = _factory.GetService<IBookingOrderService>();

            // AddOrder creates the booking's order number and returns it, and the read uses that
            // number to fetch the booking back.
            var orderNo = bookings.AddOrder("苏K00001", DateTime.Now, DateTime.Now.AddHours(2));
            Assert.Equal("苏K00001", bookings.GetBookingOderByOrderNo(orderNo).Credential);
        }

        [Fact]
        public void ScoreCardServiceRecordsUnusedScoreData()
        {
            Db.Execute("delete from Park_ScoreData");
            var scores = _factory.GetService<IScoreCardService>();

            // The insert returns 1, and GetUnusedScoreData then finds that same record by plate
            // and workstation.
            Assert.Equal(1, scores.InsertScoreData(new ScoreDataModel { CardID = "苏P00001", CardNo = "P001", ScoreCardId = "SC1", WorkStationNo = "WS1", DayPaySum = 2.5m }));
            Assert.Equal(2.5m, Assert.Single(scores.GetUnusedScoreData("苏P00001", "WS1")).DayPaySum);
        }

        [Fact]
        public void TollDeviceServiceFindsADeviceAndItsMerchant()
        {
            Db.Execute("delete from Park_TollDevice", "insert into Park_TollDevice(TollDevID, Address, BusinessID) values (3, 30, 1)");

            // The device lookup by TollDevID 3 returns the merchant id stored on the seeded row.
            Assert.Equal(1, _factory.GetService<ITollDeviceService>().GetTollDeviceByDevID(3).BusinessID);
        }

        [Fact]
        public void ElcChargingServiceLogsACharge()
        {
            Db.Execute("delete from Park_ChargingLog");

            // Only the insert count is checked; this service is tested for its write alone.
            Assert.Equal(1, _factory.GetService<IElcChargingService>().InsertElcChargingLog(new ElcChargingModel
            {
                OrderNo = "E001", PlateNo = "苏E00001", StartTime = DateTime.Now.AddHours(-1), EndTime = DateTime.Now,
                CharingTime = 60, StationNo = "1", StationName = "1号桩", Power = 10.5f, ElecMoney = 8, ServiceMoney = 2, CardInId = 1
            }));
        }

        [Fact]
        public void ParkingLightServiceRenamesALight()
        {
            Db.Execute("delete from PLS_ParkingLightInfo", "insert into PLS_ParkingLightInfo(ParkingLightNo, ParkingLightName) values ('P1', 'A区')");

            // The light is seeded because UpdateName changes an existing row. Only the returned
            // count of 1 is checked.
            Assert.Equal(1, _factory.GetService<IParkingLightService>().UpdateName("P1", "B区"));
        }

        [Fact]
        public void MonthCardChargerExtendsTheCardByTheMonthsPaid()
        {
            // The month tariff costs 300 per month, and the card points to it through MonthTariff
            // 1. The card is a plate card with a set expiry date, so the charge extends a known
            // date.
            Db.Execute("delete from Park_CardInfo", "delete from Pub_CardInfo", "delete from Park_MonthTariff", "delete from Park_MonthlyCharge",
                "insert into Park_MonthTariff(TariffID, TariffName, Charge) values (1, '月租', 300)",
                "insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('M001', '苏M00001', 'M001', 4, 3)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID, MonthTariff, ExpiryDate) values ('M001', 26, 1, '2030-01-15 00:00:00')");
            var charger = _factory.CreateMCardCharger();
            var plate = new Parameter { Credential = "苏M00001", CredentialType = 1 };

            // Number is the count of months bought, so the receivable is 2 × 300 = 600. The order
            // number is given by the caller.
            var charge = charger.Charge(new ALROREN.Park.MCardCharge.ChargeParameter { Credential = "苏M00001", CredentialType = 1, Number = 2, PayType = PayType.WxPay, OrderNo = "MO1" });

            // 2 months * 300 yuan.
            Assert.True(charge.Success, charge.Message);
            Assert.Equal(600m, charge.Receivable);
            var info = charger.GetCardInfo(plate);
            // The expiry moves two calendar months from the seeded date and keeps the same day of
            // the month. PreExpiry keeps the expiry from before the charge.
            Assert.Equal(new DateTime(2030, 3, 15), info.ExpiryDate);
            Assert.Equal(new DateTime(2030, 1, 15), info.PreExpiry);
        }

        [Fact]
        public void StoredValueCardChargerTopsUpTheBalance()
        {
            // Both recharge tables are cleared, so the card starts with no balance, and the 50
            // after the top-up equals the amount paid.
            Db.Execute("delete from Park_CardInfo", "delete from Pub_CardInfo", "delete from Park_Recharge", "delete from Park_RechargeBalance",
                "insert into Pub_CardInfo(CardNo, CardID, NumNo, CardMaterial, CardStatus) values ('V001', '苏V00001', 'V001', 4, 3)",
                "insert into Park_CardInfo(CardNo, ParkCardTypeID) values ('V001', 20)");
            var charger = _factory.CreateSCardCharger();

            var charge = charger.Charge(new ALROREN.Park.SCardCharge.ChargeParameter { Credential = "苏V00001", CredentialType = 1, PayAmount = 50m, PayType = PayType.WxPay });

            Assert.True(charge.Success, charge.Message);
            Assert.Equal(50m, charge.AfterMoney);
            Assert.Equal(50m, charger.GetCardInfo(new Parameter { Credential = "苏V00001", CredentialType = 1 }).Balance);
        }
    }
}
