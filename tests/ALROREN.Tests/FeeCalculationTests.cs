using System;
using System.IO;
using ALROREN.Center.Comm;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Park.Order;
using ALROREN.Park.TollData;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// The parking fee through the calculator ParkFactory.CreateCalculator() returns (SystemType 1:
    /// CsCalculator on Calc_ParkingChargeEx / Post_ParkingChargeEx), with the parameters the
    /// handlers build: a plate credential, the end time left to the database.
    /// </summary>
    public class FeeCalculationTests
    {
        public FeeCalculationTests()
        {
            // GetService loads ALROREN.Park.dll by file name from the current directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Db.Execute("delete from Park_InData", "delete from Park_InDataDetail", "delete from Park_WaitPost",
                "delete from Pay_Order", "delete from Park_TollData", "delete from Park_DiscountSet",
                "delete from Park_OtherSysDiscount", "delete from Park_TariffM", "delete from Park_ChargePeriod",
                "delete from Park_CarType",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (1, '小型车', 0)",
                "insert into Park_CarType(CarTypeID, CarTypeName, FreeMin) values (2, '大型车', 0)",
                // No Sys_InfoSet Parking/TariffCur row: tariff amounts are in yuan.
                // Tariff 1, small cars, charged by length of stay (ChargeMode 2): 15 free minutes,
                // 5 yuan for the first 60 minutes, then 2 yuan per started 30 minutes, no cap.
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (1, 1, 2, 0)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (1, '全天', 15, 60, 5, 30, 2, 0, 0)",
                // Tariff 2, large cars: 3 yuan per started 15 minutes, at most 20 yuan a day.
                "insert into Park_TariffM(TariffID, CarType, ChargeMode, MaxCharge) values (2, 2, 2, 20)",
                "insert into Park_ChargePeriod(TariffID, PeriodName, FreeMinutes, FstSectTime, FstSectCharge, SectTime, SectCharge, FixCharge, MaxCharge)"
                    + " values (2, '全天', 0, 0, 0, 15, 3, 0, 0)");
        }

        static void Enter(string plate, int carType, int minutesAgo)
        {
            Db.Execute(string.Format(
                "insert into Park_InData(CardID, CardNo, LicensePlate, CardMaterial, CarType, AreaID, InDateTime) values ('{0}', '{0}', '{0}', 4, {1}, 1, '{2:yyyy-MM-dd HH:mm:ss}')",
                plate, carType, DateTime.Now.AddMinutes(-minutesAgo)));
        }

        static CalcResult Calc(CalcBase calc, string plate)
        {
            return calc.Calc(new CalcParameter
            {
                Credential = plate, CredentialType = 1, CalcEndTime = CalcBase.UnixOrigin,
                PayType = PayType.WxPay, WSNo = "WS1"
            });
        }

        [Fact]
        public void FeeFollowsTheTariffOfTheCarTypeWithFreeMinutesAndDailyCap()
        {
            Enter("苏A10001", 1, 155);
            Enter("苏B20002", 2, 155);
            Enter("苏A30003", 1, 10);
            var calc = new ParkFactory().CreateCalculator();

            // Tariff 1, 155 min: 5 (first 60) + ceil(95 / 30) = 4 sections * 2 = 8 -> 13 yuan.
            var small = Calc(calc, "苏A10001");
            Assert.True(small.Success, small.Message);
            Assert.Equal(0, small.Status);
            Assert.Equal(13m, small.Aeceivable);
            Assert.Equal(13m, small.Amount);
            Assert.False(string.IsNullOrEmpty(small.OrderNo));

            // Tariff 2, 155 min: ceil(155 / 15) = 11 sections * 3 = 33, capped at 20 yuan a day.
            var large = Calc(calc, "苏B20002");
            Assert.Equal(20m, large.Amount);

            // Tariff 1, 10 min: within its 15 free minutes -> free (RtnCode 7), no order.
            var free = Calc(calc, "苏A30003");
            Assert.True(free.Success, free.Message);
            Assert.Equal(7, free.Status);
            Assert.Equal(0m, free.Amount);
            Assert.Null(free.OrderNo);
        }

        [Fact]
        public void RecordedDiscountLowersTheFeeAndCommitLeavesNothingDue()
        {
            Enter("苏A10001", 1, 155);
            // Merchant 1's coupon 1 takes 5 yuan off (PresentType 1, DiscountRate 5 tariff units).
            Db.Execute("insert into Park_DiscountSet(BusinessID, DiscountID, DiscountName, PresentType, DiscountRate) values (1, 1, '减5元', 1, 5)");
            var factory = new ParkFactory();
            var calc = factory.CreateCalculator();
            var first = Calc(calc, "苏A10001");
            Assert.Equal(13m, first.Amount);

            // As DiscountAdd4OrderHandler: record the coupon for the order's card, then ReCalc.
            var orders = factory.GetService<IOrderService>();
            var order = orders.GetOrder(first.OrderNo);
            factory.GetService<ITollDataService>().InsertTollData(new TollDataModel
            {
                CardID = order.CardID, CardNo = order.CardNo, CardInId = order.CardInId, BusinessID = 1,
                DiscountID = 1, TollDateTime = order.InDate.AddSeconds(10), WorkStationNo = "WS1", BarCode = ""
            });
            var discounted = calc.ReCalc(order);
            // 13 - 5 = 8 yuan to pay.
            Assert.True(discounted.Success, discounted.Message);
            Assert.Equal(13m, discounted.Aeceivable);
            Assert.Equal(5m, discounted.DiscountMoney);
            Assert.Equal(8m, discounted.Amount);

            var commit = calc.Commit(new CommitParameter
            {
                Credential = "苏A10001", CredentialType = 1, OrderNo = first.OrderNo,
                PayType = PayType.WxPay, PayAmount = 8m, Aeceivable = 13m
            });
            Assert.True(commit.Success, commit.Message);
            // The whole 13 yuan is settled (5 by the coupon, 8 paid); nothing pending is left.
            Assert.Equal(13m, calc.GetPaidFee("苏A10001"));
            Assert.Null(orders.GetCsTempChargeInfo(first.OrderNo));

            var again = Calc(calc, "苏A10001");
            Assert.True(again.Success, again.Message);
            Assert.Equal(12, again.Status);
            Assert.Equal(0m, again.Aeceivable);
            Assert.Equal(0m, again.Amount);
        }

        [Fact]
        public void CancelRemovesThePendingCharge()
        {
            Enter("苏A10001", 1, 155);
            var factory = new ParkFactory();
            var calc = factory.CreateCalculator();
            var calced = Calc(calc, "苏A10001");
            var orders = factory.GetService<IOrderService>();
            Assert.NotNull(orders.GetCsTempChargeInfo(calced.OrderNo));

            var cancel = calc.Cancel(new Parameter { Credential = "苏A10001", CredentialType = 1, OrderNo = calced.OrderNo });

            Assert.True(cancel.Success, cancel.Message);
            Assert.Null(orders.GetCsTempChargeInfo(calced.OrderNo));
        }

        [Fact]
        public void PlateWithoutEntryRecordIsRefused()
        {
            var calc = new ParkFactory().CreateCalculator();

            var ex = Assert.Throws<CenterException>(() => Calc(calc, "苏Z99999"));

            Assert.Equal(700, ex.Code);
            Assert.Equal("未找到入场记录", ex.Message);
        }
    }
}
