/*
 * Reads and writes parking payment orders in a SQL Server database through the injected DbContext,
 * building every statement as a formatted string. Orders are kept in Pay_Order and
 * Pay_OrderHistory, and most lookups union the two. Fee calculations waiting for payment sit in
 * Park_WaitPost (the CS methods) or Park_InChargeTemp (the BS methods), and completed charges sit
 * in Park_InChargeCenter and Park_InOutChargeCenter. The temp-charge methods pair with the order
 * methods: a Get*TempChargeInfo call maps a calculation to a pending OrderModel, InsertOrder saves
 * it and draws a number from GetNewOrderNo when none is set, Update*TempChargeInfo writes that
 * number back onto the calculation row, and the orderNo overloads and Delete*TempChargeInfo later
 * find the row by that number. The private Convert* methods expect exactly the column names their
 * SQL constants select, and the order-number counter in Sys_InfoSet, guarded by a static lock, is
 * the state shared across instances.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ALROREN.Center.WSModel;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Data;
using TordeNia.Common.Data;

namespace ALROREN.Park.Order
{
    public class OrderService : IOrderService
    {
        /// <summary>
        /// Finds one order's invoice data by number across five CS sources. Both order tables and
        /// the two InOut detail tables match on OrderNo, and the monthly charge table matches on
        /// BillSN. Each branch maps its columns onto one common shape. Order-table rows get Status
        /// 1 only when their own Status is 1, and 0 otherwise, while the other sources are fixed at
        /// 1. ORDER BY Status DESC puts any status-1 row first, so a first-row read prefers it. The
        /// single {0} placeholder fills every WHERE.
        /// </summary>
        private const string SQL_GET_CS_ORDER_INVOICE = @"
      select a.OrderNo,a.InDate,a.OutDate,a.Amount,a.Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID,a.AreaName
             ,c.Status as EInvoiceStatus
        from (
            SELECT a.OrderNo,a.InDate,a.OutDate,a.Amount,(case when a.Status=1 then 1 else 0 end) AS Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Pay_Order a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.OrderNo,a.InDate,a.OutDate,a.Amount,(case when a.Status=1 then 1 else 0 end) AS Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Pay_OrderHistory a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.OrderNo as OrderNo,a.InDateTime as InDate,a.OutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.OutLicensePlate as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InOutDataDetail a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.OrderNo as OrderNo,a.InDateTime as InDate,a.OutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.OutLicensePlate as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InOutDataDetail2 a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.PreExpiry as InDate,a.CurExpiry as OutDate,a.Paicl as Amount,1 as Status,a.PayDateTime as Trade_Time,a.CardNo as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_MonthlyCharge a
             WHERE a.BillSN='{0}'
         ) as a
         LEFT JOIN Pay_EInvoice c
                ON a.EInvoiceID=c.EInvoiceID
             ORDER BY a.Status DESC";

        /// <summary>
        /// BS counterpart of SQL_GET_CS_ORDER_INVOICE with seven sources. The detail tables match
        /// on BillSN rather than OrderNo, and the two charge center tables are added, with their
        /// ChargeIn and ChargeOut times standing in for entry and exit and CardNo for the bar code.
        /// The column shape and ordering rule are the same, so ConvertTotOrderInvoiceInfo reads
        /// either result.
        /// </summary>
        private const string SQL_GET_BS_ORDER_INVOICE = @"
      select a.OrderNo,a.InDate,a.OutDate,a.Amount,a.Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID,a.AreaName
             ,c.Status as EInvoiceStatus
        from (
            SELECT a.OrderNo,a.InDate,a.OutDate,a.Amount,(case when a.Status=1 then 1 else 0 end) AS Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Pay_Order a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.OrderNo,a.InDate,a.OutDate,a.Amount,(case when a.Status=1 then 1 else 0 end) AS Status,a.Trade_Time,a.BarCode,a.AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Pay_OrderHistory a
             WHERE a.OrderNo='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.InDateTime as InDate,a.OutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.OutLicensePlate as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InOutDataDetail a
             WHERE a.BillSN='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.InDateTime as InDate,a.OutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.OutLicensePlate as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InOutDataDetail2 a
             WHERE a.BillSN='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.ChargeInDateTime as InDate,a.ChargeOutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.CardNo as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InChargeCenter a
             WHERE a.BillSN='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.ChargeInDateTime as InDate,a.ChargeOutDateTime as OutDate,a.Amount,1 as Status,a.ChargeDateTime Trade_Time,a.CardNo as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_InOutChargeCenter a
             WHERE a.BillSN='{0}'
			 union all
            SELECT a.BillSN as OrderNo,a.PreExpiry as InDate,a.CurExpiry as OutDate,a.Paicl as Amount,1 as Status,a.PayDateTime as Trade_Time,a.CardNo as BarCode,0 as AreaID,a.EInvoiceID
                  ,null as AreaName
              FROM Park_MonthlyCharge a
             WHERE a.BillSN='{0}'
         ) as a
         LEFT JOIN Pay_EInvoice c
                ON a.EInvoiceID=c.EInvoiceID
          ORDER BY a.Status DESC";

        /// <summary>
        /// Column list shared with SQL_GET_HISTORY. Because the two select the same columns in the
        /// same order, they can be joined with UNION ALL. ConvertToModel reads every one of these
        /// names, so a column dropped here makes it throw.
        /// </summary>
        private const string SQL_GET = @"
            SELECT a.OrderNo, a.BarCode, a.VoucherType, a.CardInId, a.PayType, a.Aeceivable, a.Amount, a.Status, a.SourceFlag, a.InDate
                  ,a.OutDate, a.WorkstationNo, a.OperID, a.ChargeSeqNo, a.CardID, a.CardMaterial, a.CardNo, a.ScoreMoney, a.ShoppingMoney, a.DiscountMoney
                  ,a.PaymentPlatformDiscountMoney,a.Trade_No, a.Trade_Time, a.Alipay, a.LicensePlate, a.ChargeStartTime,a.CDateTime,a.ChargeType,a.Remark
                  ,a.IsGroupCharge,a.GroupID,a.AreaID,a.PayRequestSource,a.PayMonth,a.PurposeType
                  ,a.PayRequestNum,a.PresentAmount,a.BeforeAmount,a.AfterAmount,a.NoticeParkResult,a.NoticeParkTime
              FROM Pay_Order a";

        /// <summary>
        /// Pending CS calculations from Park_WaitPost. The LEFT JOIN keeps calculations whose
        /// CardNo has no Pub_CardInfo row; NumNo and CardMaterial then come back null, and
        /// ConvertFromCsTempChargeInfo falls back to CardID and material 4. Callers append the
        /// WHERE clause.
        /// </summary>
        private const string SQL_GET_CS_TEMPCHARGEINFO = @"
               SELECT a.AutoId,a.CalcType,a.CardId,a.CardNo,a.CardInID,a.ChargeSeqNo,a.InDateTime,a.InLicensePlate,a.ChargeTime,a.Amount
	                 ,a.PayType,a.StDateTime,a.EndDateTime,a.Charger,a.ChargeDateTime,a.ChargeWorkStationNo,a.OutDateTime
	                 ,a.DiscountMoney,a.Discount,a.Aeceivable,a.ScoreDiscountMoney,a.ScoreDiscount,a.CarType
	                 ,a.ShoppingBillDiscountMoney,a.ShoppingBillDiscount
	                 ,a.OtherDiscount,a.OtherDiscountMoney
	                 ,a.OrderNo
	                 ,b.NumNo,b.CardMaterial
                 FROM Park_WaitPost a
            LEFT JOIN Pub_CardInfo b
                   ON a.CardNo=b.CardNo";

        /// <summary>
        /// BS counterpart reading Park_InChargeTemp. It selects BillSN as the order number and adds
        /// the day and night split columns, but has no ChargeSeqNo or ShoppingBill columns, which
        /// is why ConvertFromBsTempChargeInfo fills a different set of fields.
        /// </summary>
        private const string SQL_GET_BS_TEMPCHARGEINFO = @"
               SELECT a.AutoId,a.CardNo,a.CardId,a.CardInId,a.ChargeWorkStationNo,a.CardInDetailId,a.ChargeInDateTime,a.ChargeOutDateTime,a.InDateTime,a.OutDateTime
                     ,a.ParkTime,a.Charge,a.Amount,a.IsCenterCharge,a.IsDeviceCharge,a.MobileChargeType,a.Charger,a.ChargeDateTime,a.ChargeTime
	                 ,a.DiscountParktime,a.DiscountMoney,a.Discount,a.Aeceivable,a.ScoreDiscount,a.ScoreDiscountMoney,a.CarType
	                 ,a.BillSN,a.PayType,a.DayCharge,a.NightCharge,a.DayChargeTime,a.NightChargeTime
	                 ,b.NumNo,b.CardMaterial
                 FROM Park_InChargeTemp a
            LEFT JOIN Pub_CardInfo b
                   ON a.CardNo=b.CardNo";

        /// <summary>
        /// Newest-charge lookup in Park_InChargeCenter: {0} is compared with CardNo and {1} is a
        /// lower bound on ChargeDateTime. GetTelneViaLastChargeInfo may append an AND clause and
        /// always appends ORDER BY ChargeDateTime DESC, so TOP 1 yields the latest matching charge.
        /// IsCenterCharge and IsDeviceCharge are constants, and CardInId is selected a second time
        /// as CardInDetailId.
        /// </summary>
        private const string SQL_GET_TELNEVIA_CHARGEINFO = @"
               SELECT TOP 1 a.AutoId,a.CardNo,a.CardId,a.CardInId,a.ChargeWorkStationNo,cardInId as CardInDetailId,a.ChargeInDateTime,a.ChargeOutDateTime
                     ,a.ParkTime,a.Charge,a.Amount, 1 as IsCenterCharge,0 as IsDeviceCharge,a.MobileChargeType,a.Charger,a.ChargeDateTime,a.ChargeTime
                     ,a.DiscountParktime,a.DiscountMoney,a.Discount,a.Aeceivable,a.ScoreDiscount,a.ScoreDiscountMoney,a.CarType
                     ,a.BillSN,a.PayType,a.DayCharge,a.NightCharge,a.DayChargeTime,a.NightChargeTime,a.CustPayType
                     ,b.NumNo,b.CardMaterial
                 FROM Park_InChargeCenter a
            LEFT JOIN Pub_CardInfo b
                   ON a.CardNo=b.CardNo
                where a.CardNo='{0}'
                  and a.ChargeDateTime>='{1}'";
        /// <summary>
        /// 获取表Park_InChargeCenter中的收费信息（已经收费的记录
        /// </summary>
        private const string SQL_GET_CHARGEINFO_IN = @"
               SELECT a.AutoId,a.CardNo,a.CardId,a.CardInId,a.ChargeWorkStationNo,cardInId as CardInDetailId,a.ChargeInDateTime,a.ChargeOutDateTime
                     ,a.ParkTime,a.Charge,a.Amount, 1 as IsCenterCharge,0 as IsDeviceCharge,a.MobileChargeType,a.Charger,a.ChargeDateTime,a.ChargeTime
                     ,a.DiscountParktime,a.DiscountMoney,a.Discount,a.Aeceivable,a.ScoreDiscount,a.ScoreDiscountMoney,a.CarType
                     ,a.BillSN,a.PayType,a.DayCharge,a.NightCharge,a.DayChargeTime,a.NightChargeTime,a.CustPayType
                     ,b.NumNo,b.CardMaterial
                 FROM Park_InChargeCenter a
            LEFT JOIN Pub_CardInfo b
                   ON a.CardNo=b.CardNo";

        /// <summary>
        /// 获取表Park_InOutChargeCenter中的收费信息（已经收费的记录
        /// </summary>
        private const string SQL_GET_CHARGEINFO_OUT = @"
               SELECT a.AutoId,a.CardNo,a.CardId,a.CardInId,a.ChargeWorkStationNo,cardInId as CardInDetailId,a.ChargeInDateTime,a.ChargeOutDateTime
                     ,a.ParkTime,a.Charge,a.Amount, 1 as IsCenterCharge,0 as IsDeviceCharge,a.MobileChargeType,a.Charger,a.ChargeDateTime,a.ChargeTime
                     ,a.DiscountParktime,a.DiscountMoney,a.Discount,a.Aeceivable,a.ScoreDiscount,a.ScoreDiscountMoney,a.CarType
                     ,a.BillSN,a.PayType,a.DayCharge,a.NightCharge,a.DayChargeTime,a.NightChargeTime,a.CustPayType
                     ,b.NumNo,b.CardMaterial
                 FROM Park_InOutChargeCenter a
            LEFT JOIN Pub_CardInfo b
                   ON a.CardNo=b.CardNo";

        /// <summary>
        /// History-table twin of SQL_GET, kept identical column for column so the two can be
        /// combined with UNION ALL and read by the same converter.
        /// </summary>
        private const string SQL_GET_HISTORY = @"
            SELECT a.OrderNo, a.BarCode, a.VoucherType,a.CardInId, a.PayType, a.Aeceivable, a.Amount, a.Status, a.SourceFlag, a.InDate
                  ,a.OutDate, a.WorkstationNo, a.OperID, a.ChargeSeqNo, a.CardID, a.CardMaterial, a.CardNo, a.ScoreMoney, a.ShoppingMoney, a.DiscountMoney
                  ,a.PaymentPlatformDiscountMoney,a.Trade_No, a.Trade_Time, a.Alipay, a.LicensePlate, a.ChargeStartTime,a.CDateTime,a.ChargeType,a.Remark
                  ,a.IsGroupCharge,a.GroupID,a.AreaID,a.PayRequestSource,a.PayMonth,a.PurposeType
                  ,a.PayRequestNum,a.PresentAmount,a.BeforeAmount,a.AfterAmount,a.NoticeParkResult,a.NoticeParkTime
              FROM Pay_OrderHistory a";

        /// <summary>
        /// Column list for InsertOrder's VALUES clause, 35 columns. InsertOrder appends values in
        /// exactly this order, so a column added here needs a value appended at the same position.
        /// </summary>
        private const string SQL_INSERT = @"
            INSERT INTO Pay_Order(OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,PaymentPlatformDiscountMoney,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime,CDateTime,ChargeType,Remark
                  ,IsGroupCharge,GroupID,AreaID,PayRequestSource,PayMonth,PurposeType)";
        /// <summary>
        /// Pay_OrderHistory column list ending at PayRequestSource: 33 columns, without PayMonth
        /// and PurposeType.
        /// </summary>
        private const string SQL_INSERT_HISTORY = @"
            INSERT INTO Pay_OrderHistory(OrderNo, BarCode, VoucherType, CardInId, PayType, Aeceivable, Amount, Status, SourceFlag, InDate
                  ,OutDate, WorkstationNo, OperID, ChargeSeqNo, CardID, CardMaterial, CardNo, ScoreMoney, ShoppingMoney, DiscountMoney
                  ,PaymentPlatformDiscountMoney,Trade_No, Trade_Time, Alipay, LicensePlate, ChargeStartTime,CDateTime,ChargeType,Remark
                  ,IsGroupCharge,GroupID,AreaID,PayRequestSource)";
        /// <summary>
        /// Update half of InsertOrder's upsert. String values are quoted in the template while
        /// numbers and dates are not, so date arguments must arrive already rendered as null or as
        /// a CAST expression. {0} and {26} appear in both SET and WHERE, so the row updated is the
        /// one whose OrderNo and AreaID the IF EXISTS test in InsertOrder matched.
        /// </summary>
        private const string SQL_UPDATE = @"
            UPDATE Pay_Order SET OrderNo='{0}', BarCode='{1}', VoucherType={2}, CardInId={3}, PayType={4}, Aeceivable={5}, Amount={6}, Status={7}, SourceFlag={8}, InDate={9}
                  ,OutDate={10}, WorkstationNo='{11}', OperID={12}, ChargeSeqNo={13}, CardID='{14}', CardMaterial={15}, CardNo='{16}', ScoreMoney={17}, ShoppingMoney={18}, DiscountMoney={19}
                  ,PaymentPlatformDiscountMoney={20}, Trade_No='{21}', Trade_Time={22}, Alipay='{23}', LicensePlate='{24}', ChargeStartTime={25},AreaID={26},PayRequestSource={27} 
                  ,ChargeType={28},Remark='{29}',IsGroupCharge={30},GroupID={31},CDateTime={32},PayMonth={33},PurposeType = {34}
             WHERE OrderNo='{0}' AND AreaID={26};";

        /// <summary>
        /// Database gateway supplied by the constructor; every query and command in this class runs
        /// through it.
        /// </summary>
        private DbContext _db;
        /// <summary>
        /// Backing storage for SystemType.
        /// </summary>
        private int yx;

        /// <summary>
        /// Number of random digits GetNewOrderNo appends to each order number. The setting is read
        /// again on every access. A missing or empty value, one that is not an integer, and one of
        /// zero or less all give 4, so "6" gives 6 while "abc" and "-2" give 4.
        /// </summary>
        public static int OrderRandomLength
        {
            get
            {
                int len = 4;
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["OrderRandomLength"]))
                {
                    // TryParse leaves len at 0 when parsing fails, which is why it is set back to
                    // 4 here.
                    if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["OrderRandomLength"], out len))
                    {
                        len = 4;
                    }
                    else if (len <= 0)
                    {
                        len = 4;
                    }
                }
                return len;
            }
        }

        public int SystemType
        {
            get { return yx; }
            set { yx = value; }
        }

        /// <summary>
        /// 数据库操作
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// The context is kept for the life of the instance; this class neither creates nor
        /// disposes it.
        /// </summary>
        public OrderService(DbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Maps a status to its display text. Any status not handled in the switch returns an empty
        /// string.
        /// </summary>
        public static string GetOrderStatusName(OrderStatus orderStatus)
        {
            string s = string.Empty;
            switch (orderStatus)
            {
                case OrderStatus.Pending: s = "等待缴费"; break;
                case OrderStatus.Paid: s = "缴费成功"; break;
                case OrderStatus.Cancelled: s = "取消缴费"; break;
                case OrderStatus.Refunding: s = "退款中"; break;
                case OrderStatus.Refunded: s = "退款成功"; break;
                case OrderStatus.RefundFailed: s = "退款失败"; break;
            }

            return s;
        }

        /// <summary>
        /// Reports whether the same entry already has a charge of the same receivable amount within
        /// the last checkTime seconds. Park_InDataDetail rows are counted by CardInId, and
        /// Park_InOutDataDetail rows are reached through Park_InOutData.Park_InDataID. The window
        /// uses the database server clock (GETDATE), so checkTime 60 covers the last minute up to
        /// now. Any summed count above zero returns true.
        /// </summary>
        public bool CheckRepeatParkPay4CS(long cardInId, int checkTime, decimal aeceivable)
        {
            string sql = string.Format(@"
                select SUM(cnt) from (
                select COUNT(*) cnt from Park_InDataDetail where CardInId={0} and ChargeDateTime>=dateadd(ss,-{1},GETDATE()) and ChargeDateTime<=GETDATE() and Aeceivable={2}
                union all
                select COUNT(*) from Park_InOutDataDetail a inner join Park_InOutData b on a.CardInOutId=b.CardInOutId where b.Park_InDataID={0} and a.ChargeDateTime>=dateadd(ss,-{1},GETDATE()) and a.ChargeDateTime<=GETDATE() and a.Aeceivable={2}
                ) a", cardInId, checkTime, aeceivable);
            return Db.GetSingle<int>(sql) > 0;
        }


        /// <summary>
        /// BS version of the duplicate check, over three tables. Both charge center tables match on
        /// CardInId, while Park_InOutDataDetail matches its CardInOutId against the same cardInId
        /// value. The same amount and time window apply, and the three counts are summed before the
        /// greater-than-zero test.
        /// </summary>
        public bool CheckRepeatParkPay4BS(long cardInId, int checkTime, decimal aeceivable)
        {
            string sql = string.Format(@"
            select sum(num) from (
		            select COUNT(*) as num from Park_InChargeCenter where CardInId={0} and ChargeDateTime>=dateadd(ss,-{1},GETDATE()) and ChargeDateTime<=GETDATE() and Aeceivable={2}
	             union all
		            select COUNT(*) from Park_InOutChargeCenter where CardInId={0} and ChargeDateTime>=dateadd(ss,-{1},GETDATE()) and ChargeDateTime<=GETDATE() and Aeceivable={2}
	             union all
		            select COUNT(*) from Park_InOutDataDetail where CardInOutId={0} and ChargeDateTime>=dateadd(ss,-{1},GETDATE()) and ChargeDateTime<=GETDATE() and Aeceivable={2}
            ) aa", cardInId, checkTime, aeceivable);
            return Db.GetSingle<int>(sql) > 0;
        }

        /// <summary>
        /// 获取订单号
        /// </summary>
        public string GetMaxOrderNo()
        {
            // Takes MAX(OrderNo) from each order table and sorts the two results descending, so
            // the larger one comes first. MAX compares strings, which ranks order numbers by value
            // only while they share the same prefix and digit count.
            string orderNo = Db.GetSingle<string>(@"SELECT MAX(OrderNo) AS OrderNo FROM Pay_Order UNION ALL SELECT MAX(OrderNo) AS OrderNo FROM Pay_OrderHistory ORDER BY OrderNo DESC");

            return orderNo;
        }

        /// <summary>
        /// 获取订单号
        /// </summary>
        public string GetNewOrderNo()
        {
            // The static lock serializes number generation for every instance in this process, so
            // two callers cannot read the same counter and both write the same successor. Callers
            // in other processes are not covered by it.
            lock (_lockNewOrderNo)
            {
                bool create = false;
                string orderNo, orderPre, maxOrderNo;
                int rnd;
                orderPre = System.Configuration.ConfigurationManager.AppSettings["OrderPre"];
                orderPre = string.IsNullOrEmpty(orderPre) ? "ALROREN" : orderPre;
                // Last issued counter value, stored in Sys_InfoSet without the random suffix.
                maxOrderNo = Db.GetSingle<string>("Select ItemValue from Sys_InfoSet where SysType='Pay' and ItemName='MaxOrderNo'");
                // With no stored counter yet, the highest number in the order tables is used
                // instead, and create records that the counter row must be inserted rather than
                // updated. A number taken from the order tables still ends in its random digits,
                // and those digits are parsed together with the counter below.
                if (string.IsNullOrEmpty(maxOrderNo))
                {
                    maxOrderNo = GetMaxOrderNo();
                    create = true;
                    // The prefix must sit at position 0 and is matched case-insensitively; an
                    // empty table result skips this check.
                    if (!string.IsNullOrEmpty(maxOrderNo) && maxOrderNo.IndexOf(orderPre, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        //订单记录开头不是订单前缀，则为出错的数据，直接丢弃，重新生成
                        maxOrderNo = null;
                    }
                }

                // The result is the prefix plus a 15-digit zero-padded counter. With prefix
                // "ALROREN" and a stored "ALROREN000000000000041", this yields
                // "ALROREN000000000000042". If no usable previous number exists, the counter
                // starts at 1. The part after the prefix must parse as a long, otherwise
                // long.Parse throws here.
                orderNo = orderPre + (string.IsNullOrEmpty(maxOrderNo) ? 1 : long.Parse(maxOrderNo.Substring(orderPre.Length)) + 1).ToString().PadLeft(15, '0');

                // The new counter is written before returning, so the next call continues from it.
                // create chooses between inserting and updating the Sys_InfoSet row.
                if (create)
                {
                    Db.Excute(string.Format("insert into Sys_InfoSet(SysType,ItemName,ItemValue) values('Pay','MaxOrderNo','{0}')", orderNo));
                }
                else
                {
                    Db.Excute(string.Format("update Sys_InfoSet set ItemValue='{0}' where SysType='Pay' and ItemName='MaxOrderNo'", orderNo));
                }
                //重新生成orderno
                rnd = int.Parse("1".PadRight(OrderRandomLength + 1, '0')) - 1;
                // rnd is a 1 followed by OrderRandomLength zeros, minus 1. For length 4 that is
                // 10000 - 1 = 9999, and Random.Next(9999) gives 0 to 9998, padded to four digits,
                // such as "0375". The suffix is not stored in the counter row. A length of 10 or
                // more makes int.Parse throw an OverflowException, because the padded text exceeds
                // the int range.
                return orderNo + new Random().Next(rnd).ToString().PadLeft(OrderRandomLength, '0');
            }
        }

        /// <summary>
        /// Looks up one order in both order tables and returns null when neither has it. Only the
        /// first returned row is converted, and the union has no ORDER BY, so if the number exists
        /// in both tables this query does not fix which row is used.
        /// </summary>
        public OrderModel GetOrder(string orderNo)
        {
            OrderModel order = null;
            string sql = string.Format(@"{0} WHERE orderNo = '{2}' UNION ALL {1} WHERE orderNo = '{2}'", SQL_GET, SQL_GET_HISTORY, TSqlBuilder.GetValue4SqlServer(orderNo));
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                order = ConvertToModel(ds.Tables[0].Rows[0]);
            }
            return order;
        }

        /// <summary>
        /// Lists Pay_Order rows that are still pending and were created before expireDate. Style
        /// 120 renders CDateTime as yyyy-mm-dd hh:mi:ss, the same layout as the formatted
        /// expireDate, so the string comparison orders the values like the dates they hold, with
        /// fractional seconds dropped. Pay_OrderHistory is not searched. The method returns an
        /// empty list, not null, when nothing matches.
        /// </summary>
        public List<OrderModel> GetTimeoutOrders(DateTime expireDate)
        {
            string sql = string.Format(@"{0} where Status={1} and CONVERT(varchar,CDateTime,120)<'{2}';"
                , SQL_GET
            , ((int)OrderStatus.Pending).ToString("D")
            , expireDate.ToString("yyyy-MM-dd HH:mm:ss"));

            DataTable dt = _db.QueryTable(sql);
            List<OrderModel> list = new List<OrderModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ConvertToModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取订单列表（没有同步到CATone，并且订单状态为1，查询Pay_Order，和Pay_OrderHistory表）
        /// </summary>
        /// <param name="chargeTimeStart">开始时间</param>
        /// <param name="chargeTimeEnd">结束时间</param>
        public IList<OrderModel> GetOrderList(DateTime chargeTimeStart, DateTime chargeTimeEnd)
        {
            // Both bounds are inclusive and compared as style-120 strings, so times match to the
            // second. Each half of the union carries the same filter: the literal Status 1 and an
            // UploadStatus that is null or 0. UpdateWithoutCatoneOrderUploadStatus(string) sets
            // that flag to 1 in both tables, which removes the order from later results.
            string sql = string.Format(@"{0} where CONVERT(varchar,CDateTime,120)>='{1}' and CONVERT(varchar,CDateTime,120) <='{2}' and a.Status = 1 and isnull(UploadStatus,0) = 0
                                        UNION ALL
                                        {3} where CONVERT(varchar,CDateTime,120)>='{1}' and CONVERT(varchar,CDateTime,120) <='{2}' and a.Status = 1 and isnull(UploadStatus,0) = 0;"
                , SQL_GET
                , chargeTimeStart.ToString("yyyy-MM-dd HH:mm:ss")
                , chargeTimeEnd.ToString("yyyy-MM-dd HH:mm:ss")
                , SQL_GET_HISTORY);

            DataTable dt = Db.QueryTable(sql);
            List<OrderModel> list = new List<OrderModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ConvertToModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取需要自动退款的订单(订单状态=Park_NoticeResult_MayBeRefund(3)，车场需要自动退款)
        /// </summary>
        public List<OrderModel> GetNeedAutoRefundList()
        {
            // Selects rows in either order table whose NoticeParkResult is 3, a value
            // UpdateNoticeResult can write. The list is empty when none match.
            string sql = string.Format(@"{0} WHERE NoticeParkResult={2} UNION ALL {1} WHERE NoticeParkResult={2}", SQL_GET, SQL_GET_HISTORY, 3);
            DataTable dt = Db.QueryTable(sql);
            List<OrderModel> list = new List<OrderModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ConvertToModel(row));
                }
            }
            return list;
        }

        /// <summary>
        /// Reads one CS calculation by its AutoId and maps it to a pending OrderModel with CalcId
        /// set. Returns null when the id does not exist.
        /// </summary>
        public OrderModel GetCsTempChargeInfo(long calcId)
        {
            OrderModel info = null;
            string sql = string.Format(@"{0} WHERE a.AutoID={1}", SQL_GET_CS_TEMPCHARGEINFO, calcId);
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertFromCsTempChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Finds the CS calculation that UpdateCsTempChargeInfo or UpdateAndClearCsTempChargeInfo
        /// stamped with this order number. If several rows carry it, only the first returned is
        /// used.
        /// </summary>
        public OrderModel GetCsTempChargeInfo(string orderNo)
        {
            OrderModel info = null;
            string sql = string.Format(@"{0} WHERE a.OrderNo='{1}'", SQL_GET_CS_TEMPCHARGEINFO, TSqlBuilder.GetValue4SqlServer(orderNo));
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertFromCsTempChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        public decimal GetCsPaidFee(string licenseplate)
        {
            // Sums the receivable of every Park_InDataDetail row recorded under this entry plate.
            string sql = string.Format(@"select sum(Aeceivable) from Park_InDataDetail WHERE InLicensePlate='{0}'", TSqlBuilder.GetValue4SqlServer(licenseplate));
            return Db.GetSingle<decimal>(sql);
        }

        public decimal GetBsPaidFee(string licenseplate)
        {
            // Adds the Park_InDataDetail receivables matched by plate to the Park_InChargeCenter
            // receivables matched by CardNo, using the same value for both. isnull turns an empty
            // side into 0, so a plate with no rows yields 0, and 5.00 on one side plus 3.00 on the
            // other gives 8.00.
            string sql = string.Format(@"select 
                    isnull((select sum(Aeceivable) from Park_InDataDetail WHERE InLicensePlate='{0}'),0) +
                    isnull((select sum(Aeceivable) from Park_InChargeCenter WHERE CardNo='{0}'),0)", TSqlBuilder.GetValue4SqlServer(licenseplate));
            return Db.GetSingle<decimal>(sql);
        }

        /// <summary>
        /// Reads one BS calculation by AutoId into a pending OrderModel with CalcId set. Returns
        /// null when no row has that id.
        /// </summary>
        public OrderModel GetBsTempChargeInfo(long calcId)
        {
            OrderModel info = null;
            string sql = string.Format(@"{0} WHERE a.AutoID={1}", SQL_GET_BS_TEMPCHARGEINFO, calcId);
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertFromBsTempChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        public OrderModel GetBsTempChargeInfo(string orderNo)
        {
            OrderModel info = null;
            // Matches on BillSN, the column UpdateBsTempChargeInfo writes the order number into.
            string sql = string.Format(@"{0} WHERE a.BillSN='{1}'", SQL_GET_BS_TEMPCHARGEINFO, TSqlBuilder.GetValue4SqlServer(orderNo));
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertFromBsTempChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Returns the latest Park_InChargeCenter charge for the plate made at or after afterTime,
        /// optionally limited to certain pay types. Returns null when nothing matches.
        /// </summary>
        public OrderModel GetTelneViaLastChargeInfo(string licensePlate, DateTime afterTime, string payType)
        {
            OrderModel info = null;            
            string sql = string.Format(SQL_GET_TELNEVIA_CHARGEINFO, TSqlBuilder.GetValue4SqlServer(licensePlate), DateUtil.Format(afterTime));
            // payType is a comma-separated list. Each item becomes one OR term, and the whole list
            // is wrapped in parentheses before being ANDed on. OfflinePayment and WithdrawBail
            // items also accept rows whose CustPayType is '08' or '07', the same pairing
            // ConvertToChargeInfo applies when PayType is NoPayment. For items A and B, where A is
            // the OfflinePayment number, the clause reads " and ((a.PayType=A or
            // a.CustPayType='08') or a.PayType='B')".
            if (!string.IsNullOrEmpty(payType))
            {
                string[] arrPayType = payType.Split(',');
                string sPayType = string.Empty;
                foreach (var item in arrPayType)
                {
                    // The " or " separator goes before every term except the first.
                    if (!string.IsNullOrEmpty(sPayType)) 
                    {
                        sPayType += " or ";
                    }

                    // Items are compared as exact strings, so an item with surrounding spaces does
                    // not match either special case and falls through to the plain PayType
                    // comparison.
                    if (item == ((int)PayType.OfflinePayment).ToString()) //线下缴费
                    {
                        sPayType += "(a.PayType=" + (int)PayType.OfflinePayment + " or a.CustPayType='08')";    
                    }
                    else if (item == ((int)PayType.WithdrawBail).ToString()) //退保证金
                    {
                        sPayType += "(a.PayType=" + (int)PayType.WithdrawBail + " or a.CustPayType='07')";    
                    }
                    else
                    {
                        sPayType += "a.PayType='" + TSqlBuilder.GetValue4SqlServer(item) + "'";    
                    }
                }
                sql += string.Format(" and ({0})", sPayType);
            }
            // The descending order makes TOP 1 return the most recent charge.
            DataSet ds = _db.QueryDataSet(sql + " order by a.ChargeDateTime desc");
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertToChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// 根据车牌号获取最近一次的收费记录
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="afterTime">起始时间（返回的信息必须是该时间之后收费的记录）</param>
        /// <param name="payType">付款方式。为null或空则不指定付款方式，否则用,分隔各种付款方式</param>
        public OrderModel GetLastInChargeInfo(string licensePlate, DateTime afterTime, string payType)
        {
            // Delegates unchanged; the plate, time bound and payType filter are applied as in
            // GetTelneViaLastChargeInfo.
            return GetTelneViaLastChargeInfo(licensePlate, afterTime, payType);
        }


        public List<OrderModel> GetWithoutCatoneOrderList(DateTime chargeTimeStart, DateTime chargeTimeEnd)
        {
            // Keeps charges inside the inclusive time window that have one of the listed pay
            // types, a non-zero amount, and an UploadStatus that is null or 0.
            // UpdateWithoutCatoneOrderUploadStatus(long, int) sets the flag this filter checks.
            string sqlWhere = string.Format(@" where a.ChargeDateTime>='{0}' and a.ChargeDateTime <= '{1}' and a.PayType in (2,3,11,12,15,20,30,35,40,21) and ISNULL(a.Amount,0) <> 0 and isnull(a.UploadStatus,0) = 0", DateUtil.Format(chargeTimeStart), DateUtil.Format(chargeTimeEnd));

            // The same WHERE text is appended to each half of the union, and the final ORDER BY
            // sorts the combined rows newest first. Each row becomes a paid OrderModel through
            // ConvertToChargeInfo.
            string sql = string.Format(@"{0} {2} UNION ALL {1} {2} order by a.ChargeDateTime desc", SQL_GET_CHARGEINFO_IN, SQL_GET_CHARGEINFO_OUT, sqlWhere);
            DataTable dt = _db.QueryTable(sql);
            List<OrderModel> list = new List<OrderModel>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(ConvertToChargeInfo(row));
                }
            }
            return list;
        }

        /// <summary>
        /// 根据CardInId获取最近一次的收费记录
        /// </summary>
        /// <param name="cardInId">入场记录ID</param>
        public OrderModel GetLastChargeInfo(long cardInId)
        {
            // Only the CardInId filter applies here, so charges of any pay type or amount are
            // candidates. The union is sorted newest first and the first row is used, or null is
            // returned when the entry has no charge.
            string sqlWhere = string.Format(@"where a.CardInId={0}", cardInId);

            OrderModel info = null;
            string sql = string.Format(@"{0} {2} UNION ALL {1} {2} order by a.ChargeDateTime desc", SQL_GET_CHARGEINFO_IN, SQL_GET_CHARGEINFO_OUT, sqlWhere);
            DataSet ds = Db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertToChargeInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Looks up a coupon by its number. Only the first matching row is converted, and null is
        /// returned when none exists.
        /// </summary>
        public CouponInfoModel GetCouponInfoByBarCode(string barcode)
        {
            CouponInfoModel info = null;
            string sql = string.Format(@"
                SELECT ID,CouponNumber,CouponType,Used,UsedTime
	                   ,ExpiryDate,BusinessId,UsageCount,Status
                  FROM Coupon
                 WHERE CouponNumber='{0}'", ALROREN.Center.Comm.Data.TSqlBuilder.GetValue4SqlServer(barcode));
            DataSet ds = _db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertToCouponInfoModel(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Runs the CS invoice query and converts the first row, which the query's ORDER BY makes a
        /// status-1 row whenever one exists. Returns null when the number is found in none of the
        /// sources.
        /// </summary>
        public OrderInvoiceInfo GetOrderInvoiceInfo4CS(int areaId, string orderNo)
        {
            string sql = string.Format(SQL_GET_CS_ORDER_INVOICE, TSqlBuilder.GetValue4SqlServer(orderNo));
            OrderInvoiceInfo info = null;
            DataSet ds = Db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertTotOrderInvoiceInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Same as GetOrderInvoiceInfo4CS, but with the BS query, which matches detail tables on
        /// BillSN and also searches both charge center tables.
        /// </summary>
        public OrderInvoiceInfo GetOrderInvoiceInfo4BS(int areaId, string orderNo)
        {
            string sql = string.Format(SQL_GET_BS_ORDER_INVOICE, TSqlBuilder.GetValue4SqlServer(orderNo));
            OrderInvoiceInfo info = null;
            DataSet ds = Db.QueryDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                info = ConvertTotOrderInvoiceInfo(ds.Tables[0].Rows[0]);
            }
            return info;
        }

        /// <summary>
        /// Maps one invoice query row; a null column leaves its property at the default.
        /// LicensePlate is filled from the BarCode column, which holds the exit plate for detail
        /// rows and the card number for monthly and charge center rows. EInvoiceStatus comes from
        /// the left-joined Pay_EInvoice row and stays at its default when no invoice is linked.
        /// </summary>
        private OrderInvoiceInfo ConvertTotOrderInvoiceInfo(DataRow row)
        {
            OrderInvoiceInfo info = new OrderInvoiceInfo();
            info.OrderNo = Convert.ToString(row["OrderNo"]);
            if (DBNull.Value != row["Amount"])
            {
                info.Amount = Convert.ToDecimal(row["Amount"]);
            }
            if (DBNull.Value != row["Status"])
            {
                info.Status = (OrderStatus)Convert.ToInt32(row["Status"]);
            }
            if (DBNull.Value != row["Trade_Time"])
            {
                info.TradeTime = Convert.ToDateTime(row["Trade_Time"]);
            }
            info.LicensePlate = Convert.ToString(row["BarCode"]);
            if (DBNull.Value != row["AreaID"])
            {
                info.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["AreaName"])
            {
                info.AreaName = Convert.ToString(row["AreaName"]);
            }
            if (DBNull.Value != row["EInvoiceID"])
            {
                info.EInvoiceID = Convert.ToInt32(row["EInvoiceID"]);
            }
            if (DBNull.Value != row["EInvoiceStatus"])
            {
                info.EInvoiceStatus = Convert.ToInt32(row["EInvoiceStatus"]);
            }
            if (DBNull.Value != row["InDate"])
            {
                info.InDate = Convert.ToDateTime(row["InDate"]);
            }
            if (DBNull.Value != row["OutDate"])
            {
                info.OutDate = Convert.ToDateTime(row["OutDate"]);
            }
            return info;
        }

        public string GetEinvoiceExpirationData()
        {
            string einvoiceExpirationData = Db.GetSingle<string>("SELECT ItemValue FROM Sys_InfoSet WHERE SysType = 'Parking' and ItemName = 'EinvoiceExpirationData'");
            // Returns the stored setting text, or "0" when it is missing or empty. The value is
            // passed through without parsing.
            return (string.IsNullOrEmpty(einvoiceExpirationData) ? "0" : einvoiceExpirationData);
        }

        /// <summary>
        /// Returns the URL already stored for this order when a row exists. Otherwise it builds a
        /// URL from host, with the order number as rnd, areaId as a, billNo as k and t fixed at 17.
        /// It then inserts a Park_LcdRedEnvelope row for that URL and returns the URL only when
        /// Excute reports a positive count; otherwise it returns an empty string.
        /// </summary>
        public string GetRedEnvelopeUrl(string host, string areaId, long cardInOutId, long calcId, string controllerNo, string licensePlate, string orderNo, string billNo, decimal amount)
        {
            string existSql = string.Format("SELECT RedEnvelopeUrl FROM [Park_LcdRedEnvelope] where OrderNo='{0}'", TSqlBuilder.GetValue4SqlServer(orderNo));
            DataTable dtRedEnvelope = Db.QueryTable(existSql);
            if (dtRedEnvelope == null || dtRedEnvelope.Rows == null || dtRedEnvelope.Rows.Count == 0)
            {
                string baseUrl = "{0}/BarCode/BarcodeScanResult.aspx?rnd={1}&a={2}&k={3}&t=17";
                string url = string.Format(baseUrl, host, orderNo, areaId, billNo);
                // IF NOT EXISTS repeats the lookup inside the statement, so a row added by another
                // caller between the SELECT above and this insert is not duplicated. RecordType
                // starts at 0, and CreateDate and ReceiveDate start as NULL.
                string insertSql = @"IF NOT EXISTS (SELECT 1 FROM [Park_LcdRedEnvelope] WHERE OrderNo='{0}')
BEGIN
	INSERT INTO [dbo].[Park_LcdRedEnvelope]
    ([CardInOutId]
    ,[CalcId]
    ,[ControllerNo]
    ,[LicensePlate]
    ,[OrderNo]
    ,[Amount]
    ,[RecordType]
    ,[RedEnvelopeUrl]
    ,[UrlCreateDate]
    ,[CreateDate]
    ,[ReceiveDate]
    ,[BillNo])
VALUES
    ({1}
    ,{2}
    ,'{3}'
    ,'{4}'
    ,'{0}'
    ,{5}
    ,0
    ,'{6}'
    ,'{7}'
    ,NULL
    ,NULL
    ,'{8}')
END";
                // Arguments follow the placeholder numbers. {0} is the order number, used in both
                // the existence check and the inserted row, and {7} is the current time, stored as
                // the URL creation date.
                string sql = string.Format(insertSql, TSqlBuilder.GetValue4SqlServer(orderNo), cardInOutId, calcId, TSqlBuilder.GetValue4SqlServer(controllerNo), TSqlBuilder.GetValue4SqlServer(licensePlate), amount, TSqlBuilder.GetValue4SqlServer(url), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), TSqlBuilder.GetValue4SqlServer(billNo));
                var res = Db.Excute(sql);
                return res > 0 ? url : string.Empty;
            }
            else
                return dtRedEnvelope.Rows[0]["RedEnvelopeUrl"].ToString();
        }

        /// <summary>
        /// Saves an order as an upsert in one batch: a Pay_Order row with the same OrderNo and
        /// AreaID is overwritten with every field, otherwise a new row is inserted. An empty
        /// OrderNo is replaced by GetNewOrderNo and an empty CDateTime by the current time. Both
        /// are written back onto the passed object, so the caller can read the assigned number
        /// afterward. Returns Excute's result.
        /// </summary>
        public int InsertOrder(OrderModel order)
        {
            if (string.IsNullOrEmpty(order.OrderNo))
            {
                order.OrderNo = GetNewOrderNo();
            }
            if (DateUtil.IsEmpty(order.CDateTime))
            {
                order.CDateTime = DateTime.Now;
            }

            // Values are appended in the column order of SQL_INSERT. Text goes through
            // GetValue4SqlServer inside quotes, enums are written as their integer values, and
            // money is fixed to two decimals, so 12.5 becomes 12.50.
            StringBuilder sbValue = new StringBuilder();
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.OrderNo)).Append("',");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.BarCode)).Append("',");
            sbValue.Append("").Append(order.VoucherType).Append(",");
            sbValue.Append("").Append(order.CardInId).Append(",");
            sbValue.Append("").Append(((int)order.PayType).ToString("D")).Append(",");
            sbValue.Append("").Append(order.Receivable.ToString("F2")).Append(",");
            sbValue.Append("").Append(order.Amount.ToString("F2")).Append(",");
            sbValue.Append("").Append(((int)order.Status).ToString("D")).Append(",");
            sbValue.Append("").Append(order.SourceFlag).Append(",");
            // An empty date becomes SQL null; any other date is CAST from DateUtil.Format text.
            // OutDate, TradeTime and ChargeStartTime follow the same rule, while CDateTime is
            // always cast because it was filled above.
            if (DateUtil.IsEmpty(order.InDate))
            {
                sbValue.Append("null,");
            }
            else
            {
                sbValue.Append("CAST('").Append(DateUtil.Format(order.InDate)).Append("' AS datetime),");
            }
            if (DateUtil.IsEmpty(order.OutDate))
            {
                sbValue.Append("null,");
            }
            else
            {
                sbValue.Append("CAST('").Append(DateUtil.Format(order.OutDate)).Append("' AS datetime),");
            }
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.WorkStationNo)).Append("',");
            sbValue.Append("").Append(order.OperID).Append(",");
            sbValue.Append("").Append(order.ChargeSeqNo).Append(",");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.CardID)).Append("',");
            sbValue.Append("").Append(order.CardMaterial).Append(",");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.CardNo)).Append("',");
            sbValue.Append("").Append(order.ScoreMoney.ToString("F2")).Append(",");
            sbValue.Append("").Append(order.ShoppingMoney.ToString("F2")).Append(",");
            sbValue.Append("").Append(order.DiscountMoney.ToString("F2")).Append(",");
            sbValue.Append("").Append(order.PaymentPlatformDiscountMoney.ToString("F2")).Append(",");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.TradeNo)).Append("',");
            if (DateUtil.IsEmpty(order.TradeTime))
            {
                sbValue.Append("null,");
            }
            else
            {
                sbValue.Append("CAST('").Append(DateUtil.Format(order.TradeTime)).Append("' AS datetime),");
            }
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.Alipay)).Append("',");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.LicensePlate)).Append("',");
            if (DateUtil.IsEmpty(order.ChargeStartTime))
            {
                sbValue.Append("null,");
            }
            else
            {
                sbValue.Append("CAST('").Append(DateUtil.Format(order.ChargeStartTime)).Append("' AS datetime),");
            }
            sbValue.Append("CAST('").Append(DateUtil.Format(order.CDateTime)).Append("' AS datetime),");
            sbValue.Append("").Append((int)order.ChargeType).Append(",");
            sbValue.Append("'").Append(TSqlBuilder.GetValue4SqlServer(order.Remark)).Append("',");
            // The flag is stored as 1 or 0.
            sbValue.Append("").Append(order.IsGroupCharge ? 1 : 0).Append(",");
            sbValue.Append("").Append(order.GroupID).Append(",");
            sbValue.Append("").Append(order.AreaID).Append(",");
            sbValue.Append("").Append(order.PayRequestSource.ToString("D")).Append(",");
            sbValue.Append("").Append(order.PayMonth).Append(",");
            // The last value has no trailing comma, which closes the 35-value list.
            sbValue.Append("").Append(order.PurposeType).Append("");

            string sqlValue = SQL_INSERT + " VALUES(" + sbValue.ToString() + ");";
            // Arguments are positional for SQL_UPDATE. After ChargeStartTime at {25} come AreaID
            // {26}, PayRequestSource {27}, ChargeType {28}, Remark {29}, IsGroupCharge {30},
            // GroupID {31}, CDateTime {32}, PayMonth {33} and PurposeType {34}. This differs from
            // the insert column order, so a new column must be added to both statements, each at
            // its own position.
            string sqlUpdate = string.Format(SQL_UPDATE, TSqlBuilder.GetValue4SqlServer(order.OrderNo)
          , TSqlBuilder.GetValue4SqlServer(order.BarCode)
          , order.VoucherType
          , order.CardInId
          , ((int)order.PayType).ToString("D")
          , order.Receivable.ToString("F2")
          , order.Amount.ToString("F2")
          , ((int)order.Status).ToString("D")
          , order.SourceFlag
          , (DateUtil.IsEmpty(order.InDate) ? "null" : "CAST('" + DateUtil.Format(order.InDate) + "' AS datetime)")
          , (DateUtil.IsEmpty(order.OutDate) ? "null" : "CAST('" + DateUtil.Format(order.OutDate) + "' AS datetime)")
          , TSqlBuilder.GetValue4SqlServer(order.WorkStationNo)
          , order.OperID
          , order.ChargeSeqNo
          , TSqlBuilder.GetValue4SqlServer(order.CardID)
          , order.CardMaterial
          , TSqlBuilder.GetValue4SqlServer(order.CardNo)
          , order.ScoreMoney.ToString("F2")
          , order.ShoppingMoney.ToString("F2")
          , order.DiscountMoney.ToString("F2")
          , order.PaymentPlatformDiscountMoney.ToString("F2")
          , TSqlBuilder.GetValue4SqlServer(order.TradeNo)
          , (DateUtil.IsEmpty(order.TradeTime) ? "null" : "CAST('" + DateUtil.Format(order.TradeTime) + "' AS datetime)")
          , TSqlBuilder.GetValue4SqlServer(order.Alipay)
          , TSqlBuilder.GetValue4SqlServer(order.LicensePlate)
          , (DateUtil.IsEmpty(order.ChargeStartTime) ? "null" : "CAST('" + DateUtil.Format(order.ChargeStartTime) + "' AS datetime)")
                    , order.AreaID
                    , order.PayRequestSource.ToString("D")
                    , (int)order.ChargeType
                    , TSqlBuilder.GetValue4SqlServer(order.Remark)
                    , order.IsGroupCharge ? 1 : 0
                    , order.GroupID
                    , "CAST('" + DateUtil.Format(order.CDateTime) + "' AS datetime)"
                    , order.PayMonth
                    , order.PurposeType);
            // The existence test uses the same OrderNo and AreaID as the UPDATE's WHERE, so the
            // update branch targets the row the test found. An order with the same number under
            // another AreaID takes the insert branch.
            string sql = string.Format(@"IF EXISTS(SELECT orderno FROM pay_order WHERE orderno='{0}' AND areaid={1}) {2} else {3}", TSqlBuilder.GetValue4SqlServer(order.OrderNo), order.AreaID, sqlUpdate, sqlValue);

            return Db.Excute(sql);
        }

        public int UpdateOrderStatus(string orderNo, OrderStatus status)
        {
            // Sets the status and stamps Trade_Time with the current time on every Pay_Order row
            // with this number, whatever its AreaID. Pay_OrderHistory is not touched.
            string sql = string.Format(@"UPDATE Pay_Order SET Status={0},Trade_Time=CAST('{1}'AS datetime) WHERE OrderNo = '{2}'", ((int)status).ToString("D"), DateUtil.Format(DateTime.Now), TSqlBuilder.GetValue4SqlServer(orderNo));
            return Db.Excute(sql);
        }

        public int UpdateWithoutCatoneOrderUploadStatus(long cardInId, int uploadStatus)
        {
            // Sets the upload flag on one entry's charges in both charge center tables, as two
            // statements in one batch. These are the rows GetWithoutCatoneOrderList filters on.
            string sql = string.Format(@"update Park_InChargeCenter set UploadStatus = {0} where CardInId = {1}  update Park_InOutChargeCenter set UploadStatus = {0} where CardInId = {1}", uploadStatus, cardInId);
            return Db.Excute(sql);
        }

        public int UpdateWithoutCatoneOrderUploadStatus(string orderNo)
        {
            // Marks the order as uploaded in both order tables, the two tables GetOrderList reads,
            // so the order drops out of its results in whichever table it is stored.
            string sql = string.Format(@"update Pay_Order set UploadStatus = 1 where OrderNo = '{0}'   update Pay_OrderHistory set UploadStatus = 1 where OrderNo = '{0}' ", TSqlBuilder.GetValue4SqlServer(orderNo));
            return Db.Excute(sql);
        }

        public int UpdateTimeoutOrder(DateTime expireDate)
        {
            // Cancels pending Pay_Order rows created before expireDate, using the same predicate
            // as GetTimeoutOrders, and stamps Trade_Time with the current time. The Status test
            // leaves orders that are already paid or cancelled alone.
            string sql = string.Format(@"
                update Pay_Order 
                   set Status={0}, Trade_Time=CAST('{3}' AS datetime)
                 where Status={1} 
                   and CONVERT(varchar,CDateTime,120)<'{2}';"
                , ((int)OrderStatus.Cancelled).ToString("D")
            , ((int)OrderStatus.Pending).ToString("D")
            , expireDate.ToString("yyyy-MM-dd HH:mm:ss"), DateUtil.Format(DateTime.Now));

            return Db.Excute(sql);
        }

        public int UpdateOtherOrderNo(string orderNo, string otherOrderNo)
        {
            // Stores otherOrderNo in Trade_No, the column SubmitOrder also writes the third-party
            // trade number into.
            string sql = string.Format("update Pay_Order set Trade_No='{0}' where OrderNo='{1}'", TSqlBuilder.GetValue4SqlServer(otherOrderNo), TSqlBuilder.GetValue4SqlServer(orderNo));
            return Db.Excute(sql);
        }

        /// <summary>
        /// 提交订单
        /// </summary>
        /// <param name="orderNo">订单号</param>
        /// <param name="aeceivable">原应收金额</param>
        /// <param name="amount">实收金额</param>
        /// <param name="tradeNo">第三方交易号(微信支付订单号)</param>
        /// <param name="tradeTime">第三方支付时间</param>
        public int SubmitOrder(PayType payType, string orderNo, double aeceivable, double amount, DateTime? chargeStartTime = null, DateTime? chargeEndTime = null, string tradeNo = "", DateTime? tradeTime = null, DateTime? payDateTime = null)
        {
            // Status is always set to Paid, together with the trade number, both amounts and the
            // pay type. amount and aeceivable are doubles written with default formatting, not the
            // two-decimal form InsertOrder uses. Each nullable argument adds its SET item only
            // when it has a value.
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder(string.Format("UPDATE Pay_Order SET Status={0},Trade_No='{1}',Amount={2},Aeceivable={3},PayType={4}", ((int)OrderStatus.Paid).ToString("D"), TSqlBuilder.GetValue4SqlServer(tradeNo), amount, aeceivable, (int)payType));
            if (chargeStartTime != null)
            {
                sbSql.Append(string.Format(",ChargeStartTime=CAST('{0}' AS datetime)", DateUtil.Format(chargeStartTime.Value)));
            }
            if (chargeEndTime != null)
            {
                // chargeEndTime is stored as OutDate.
                sbSql.Append(string.Format(",OutDate=CAST('{0}' AS datetime)", DateUtil.Format(chargeEndTime.Value)));
            }
            if (tradeTime != null)
            {
                sbSql.Append(string.Format(",Trade_Time=CAST('{0}' AS datetime)", DateUtil.Format(tradeTime.Value)));
            }
            if (payDateTime != null)
            {
                // Unlike the other dates in this statement, this one keeps milliseconds.
                sbSql.Append(string.Format(",PayDateTime=CAST('{0}' AS datetime)", payDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff")));
            }
            sbSql.Append(" WHERE OrderNo = '").Append(TSqlBuilder.GetValue4SqlServer(orderNo)).Append("';");
            // On failure, the order number and the full statement are logged before the exception
            // is rethrown, so the caller still receives the error.
            try
            {
                return Db.Excute(sbSql.ToString());
            }
            catch (Exception exp)
            {
                Logger.GetRoot().Error(string.Format("提交订单【{0}】时出现错误：{1}", orderNo, sbSql));
                throw exp;
            }
        }

        /// <summary>
        /// 根据付款凭证删除订单
        /// </summary>
        /// <param name="credential">付款凭证</param>
        public virtual int CancelOrderByCredential(string credential)
        {
            // Cancels every Pay_Order row whose BarCode equals the credential, whatever its
            // current status, and stamps Trade_Time with the current time.
            string sql = string.Format(@"UPDATE Pay_Order SET Status={1}, Trade_Time={2} WHERE BarCode = '{0}'", TSqlBuilder.GetValue4SqlServer(credential), ((int)OrderStatus.Cancelled).ToString("D"), string.Format("CAST('{0}' AS datetime)", DateUtil.Format(DateTime.Now)));
            return Db.Excute(sql);
        }

        public virtual int UpdateCsTempChargeInfo(long calcId, string orderNo, PayType payType)
        {
            // Writes the order number and pay type onto a CS calculation row, so
            // GetCsTempChargeInfo(string) and DeleteCsTempChargeInfo can find it later by that
            // number.
            return Db.Excute(string.Format("update Park_WaitPost set OrderNo='{1}',PayType={2} where AutoId={0}", calcId, TSqlBuilder.GetValue4SqlServer(orderNo), (int)payType));
        }
        /// <summary>
        /// 更新计费临时表
        /// </summary>
        /// <param name="calcId"></param>
        /// <param name="orderNo"></param>
        /// <param name="payType"></param>
        /// <returns></returns>
        public virtual int UpdateAndClearCsTempChargeInfo(long calcId, string orderNo, PayType payType)
        {
            // Same as UpdateCsTempChargeInfo, but also blanks the workstation number and sets
            // Charger to 0 on that row.
            return Db.Excute(string.Format("update Park_WaitPost set OrderNo='{1}',PayType={2},ChargeWorkStationNo='',Charger=0 where AutoId={0}", calcId, TSqlBuilder.GetValue4SqlServer(orderNo), (int)payType));
        }

        public virtual int UpdateBsTempChargeInfo(long calcId, string orderNo, PayType payType)
        {
            // BS version: the order number goes into BillSN, the column
            // GetBsTempChargeInfo(string) and DeleteBsTempChargeInfo match on.
            return Db.Excute(string.Format("update Park_InChargeTemp set BillSN='{1}',PayType={2} where AutoId={0}", calcId, TSqlBuilder.GetValue4SqlServer(orderNo), (int)payType));
        }

        public virtual int DeleteCsTempChargeInfo(string orderNo)
        {
            // Deletes every Park_WaitPost row that carries this order number.
            return Db.Excute(string.Format("delete from Park_WaitPost where OrderNo='{0}'", TSqlBuilder.GetValue4SqlServer(orderNo)));
        }

        public virtual int DeleteBsTempChargeInfo(string orderNo)
        {
            // Deletes every Park_InChargeTemp row whose BillSN equals this order number.
            return Db.Excute(string.Format("delete from Park_InChargeTemp where BillSN='{0}'", TSqlBuilder.GetValue4SqlServer(orderNo)));
        }

        public virtual int UpdateEInvoiceID4CS(int areaId, string orderNo, long einvoiceId)
        {
            // Writes the invoice id into each table the CS invoice query reads, using the same
            // match columns, so GetOrderInvoiceInfo4CS joins the order to its Pay_EInvoice row
            // whichever table holds it. All five statements run in one batch.
            return Db.Excute(string.Format(@"UPDATE Pay_Order SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Pay_OrderHistory SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Park_InOutDataDetail SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Park_InOutDataDetail2 SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Park_MonthlyCharge SET EInvoiceID={1} WHERE BillSN='{0}';", TSqlBuilder.GetValue4SqlServer(orderNo), einvoiceId));
        }

        public virtual int UpdateEInvoiceID4BS(int areaId, string orderNo, long einvoiceId)
        {
            // BS version, covering the seven tables of the BS invoice query, with the detail and
            // charge center tables matched on BillSN.
            return Db.Excute(string.Format(@"UPDATE Pay_Order SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Pay_OrderHistory SET EInvoiceID={1} WHERE OrderNo='{0}';
                  UPDATE Park_InOutDataDetail SET EInvoiceID={1} WHERE BillSN='{0}';
                  UPDATE Park_InOutDataDetail2 SET EInvoiceID={1} WHERE BillSN='{0}';
                  UPDATE Park_InChargeCenter SET EInvoiceID={1} WHERE BillSN='{0}';
                  UPDATE Park_InOutChargeCenter SET EInvoiceID={1} WHERE BillSN='{0}';
                  UPDATE Park_MonthlyCharge SET EInvoiceID={1} WHERE BillSN='{0}';", TSqlBuilder.GetValue4SqlServer(orderNo), einvoiceId));
        }

        public int UpdateNoticeResult(int areaId, string orderNo, int noticeResult)
        {
            // Records the notice result and the current time on the order in both order tables,
            // limited to the given AreaID. Writing 3 makes the order appear in
            // GetNeedAutoRefundList.
            return Db.Excute(string.Format(@"UPDATE Pay_Order SET NoticeParkResult={2},NoticeParkTime={3} WHERE OrderNo='{1}' AND AreaID={0};UPDATE Pay_OrderHistory SET NoticeParkResult={2},NoticeParkTime={3} WHERE OrderNo='{1}' AND AreaID={0};", areaId, TSqlBuilder.GetValue4SqlServer(orderNo), noticeResult, TSqlBuilder.GetValue4SqlServer(DateTime.Now)));
        }

        public int UpdateNoticeResult(int areaId, string orderNo, PayType payType, int noticeResult)
        {
            // Same as the other overload, but also overwrites PayType with the given value.
            return Db.Excute(string.Format(@"UPDATE Pay_Order SET NoticeParkResult={2},NoticeParkTime={3},PayType={4} WHERE OrderNo='{1}' AND AreaID={0};UPDATE Pay_OrderHistory SET NoticeParkResult={2},NoticeParkTime={3},PayType={4} WHERE OrderNo='{1}' AND AreaID={0};", areaId, TSqlBuilder.GetValue4SqlServer(orderNo), noticeResult, TSqlBuilder.GetValue4SqlServer(DateTime.Now), ((int)payType).ToString("D")));
        }

        /// <summary>
        /// 构造实体类
        /// </summary>
        private OrderModel ConvertToModel(DataRow row)
        {
            // Maps a row from SQL_GET or SQL_GET_HISTORY. A null nullable column leaves its
            // property at the default, and a null text column becomes an empty string through
            // Convert.ToString. Every named column must exist in the row, or the DataRow indexer
            // throws.
            OrderModel order = new OrderModel();
            order.OrderNo = Convert.ToString(row["OrderNo"]);
            order.BarCode = Convert.ToString(row["BarCode"]);
            if (DBNull.Value != row["VoucherType"])
            {
                order.VoucherType = Convert.ToInt32(row["VoucherType"]);
            }
            if (DBNull.Value != row["CardInId"])
            {
                order.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            if (DBNull.Value != row["PayType"])
            {
                order.PayType = (PayType)Convert.ToInt32(row["PayType"]);
            }
            if (DBNull.Value != row["Aeceivable"])
            {
                order.Receivable = Convert.ToDecimal(row["Aeceivable"]);
            }
            if (DBNull.Value != row["Amount"])
            {
                order.Amount = Convert.ToDecimal(row["Amount"]);
            }
            if (DBNull.Value != row["Status"])
            {
                order.Status = (OrderStatus)Convert.ToInt32(row["Status"]);
            }
            if (DBNull.Value != row["SourceFlag"])
            {
                order.SourceFlag = Convert.ToInt32(row["SourceFlag"]);
            }
            if (DBNull.Value != row["PurposeType"])
            {
                order.PurposeType = Convert.ToInt32(row["PurposeType"]);
            }
            if (DBNull.Value != row["InDate"])
            {
                order.InDate = Convert.ToDateTime(row["InDate"]);
            }
            if (DBNull.Value != row["OutDate"])
            {
                order.OutDate = Convert.ToDateTime(row["OutDate"]);
            }
            if (DBNull.Value != row["PayMonth"])
            {
                order.PayMonth = Convert.ToInt32(row["PayMonth"]);
            }
            order.WorkStationNo = Convert.ToString(row["WorkStationNo"]);
            if (DBNull.Value != row["OperID"])
            {
                order.OperID = Convert.ToInt32(row["OperID"]);
            }
            if (DBNull.Value != row["ChargeSeqNo"])
            {
                order.ChargeSeqNo = Convert.ToInt32(row["ChargeSeqNo"]);
            }
            order.CardID = Convert.ToString(row["CardID"]);
            if (DBNull.Value != row["CardMaterial"])
            {
                order.CardMaterial = Convert.ToInt32(row["CardMaterial"]);
            }
            order.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["ScoreMoney"])
            {
                order.ScoreMoney = Convert.ToDecimal(row["ScoreMoney"]);
            }
            if (DBNull.Value != row["ShoppingMoney"])
            {
                order.ShoppingMoney = Convert.ToDecimal(row["ShoppingMoney"]);
            }
            if (DBNull.Value != row["DiscountMoney"])
            {
                order.DiscountMoney = Convert.ToDecimal(row["DiscountMoney"]);
            }
            if (DBNull.Value != row["PaymentPlatformDiscountMoney"])
            {
                order.PaymentPlatformDiscountMoney = Convert.ToDecimal(row["PaymentPlatformDiscountMoney"]);
            }
            order.TradeNo = Convert.ToString(row["Trade_No"]);
            if (DBNull.Value != row["Trade_Time"])
            {
                order.TradeTime = Convert.ToDateTime(row["Trade_Time"]);
            }
            order.Alipay = Convert.ToString(row["Alipay"]);
            order.LicensePlate = Convert.ToString(row["LicensePlate"]);
            if (DBNull.Value != row["ChargeStartTime"])
            {
                order.ChargeStartTime = Convert.ToDateTime(row["ChargeStartTime"]);
            }
            if (DBNull.Value != row["CDateTime"])
            {
                order.CDateTime = Convert.ToDateTime(row["CDateTime"]);
            }
            if (DBNull.Value != row["AreaID"])
            {
                order.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            if (DBNull.Value != row["PayRequestSource"])
            {
                order.PayRequestSource = Convert.ToInt32(row["PayRequestSource"]);
            }
            if (DBNull.Value != row["ChargeType"])
            {
                order.ChargeType = (ChargeType)Convert.ToInt32(row["ChargeType"]);
            }
            order.Remark = Convert.ToString(row["Remark"]);
            if (DBNull.Value != row["IsGroupCharge"])
            {
                order.IsGroupCharge = Convert.ToBoolean(row["IsGroupCharge"]);
            }
            if (DBNull.Value != row["GroupID"])
            {
                order.GroupID = Convert.ToInt32(row["GroupID"]);
            }
            // A null request count is read as 1, not 0.
            if (DBNull.Value != row["PayRequestNum"])
            {
                order.PayRequestNum = Convert.ToInt32(row["PayRequestNum"]);
            }
            else
            {
                order.PayRequestNum = 1;
            }
            if (DBNull.Value != row["PresentAmount"])
            {
                order.PresentAmount = Convert.ToDecimal(row["PresentAmount"]);
            }
            if (DBNull.Value != row["BeforeAmount"])
            {
                order.BeforeAmount = Convert.ToDecimal(row["BeforeAmount"]);
            }
            if (DBNull.Value != row["AfterAmount"])
            {
                order.AfterAmount = Convert.ToDecimal(row["AfterAmount"]);
            }
            if (DBNull.Value != row["NoticeParkResult"])
            {
                order.NoticeParkResult = Convert.ToInt32(row["NoticeParkResult"]);
            }
            if (DBNull.Value != row["NoticeParkTime"])
            {
                order.NoticeParkTime = Convert.ToDateTime(row["NoticeParkTime"]);
            }

            return order;

        }

        private CouponInfoModel ConvertToCouponInfoModel(DataRow row)
        {
            // ID must not be null, because Convert.ToInt32 throws InvalidCastException on DBNull.
            // The other columns fall back to their defaults.
            CouponInfoModel couponInfo = new CouponInfoModel();
            couponInfo.ID = Convert.ToInt32(row["ID"]);
            couponInfo.CouponNumber = Convert.ToString(row["CouponNumber"]);
            if (DBNull.Value != row["CouponType"])
            {
                couponInfo.CouponType = Convert.ToInt32(row["CouponType"]);
            }
            if (DBNull.Value != row["Used"])
            {
                couponInfo.Used = Convert.ToBoolean(row["Used"]);
            }
            if (DBNull.Value != row["UsedTime"])
            {
                couponInfo.UsedTime = Convert.ToDateTime(row["UsedTime"]);
            }
            if (DBNull.Value != row["ExpiryDate"])
            {
                couponInfo.ExpiryDate = Convert.ToDateTime(row["ExpiryDate"]);
            }
            if (DBNull.Value != row["BusinessId"])
            {
                couponInfo.BusinessId = Convert.ToInt32(row["BusinessId"]);
            }
            if (DBNull.Value != row["UsageCount"])
            {
                couponInfo.UsageCount = Convert.ToInt32(row["UsageCount"]);
            }
            if (DBNull.Value != row["Status"])
            {
                couponInfo.Status = Convert.ToInt32(row["Status"]);
            }
            return couponInfo;
        }

        private Center.WSModel.OrderModel ConvertFromCsTempChargeInfo(DataRow row)
        {
            // Turns a Park_WaitPost row into a new pending order with Status Pending, SourceFlag
            // -3 and AreaID and PayRequestSource 0. CalcId holds the row's AutoId, which the
            // temp-row update methods take as calcId.
            OrderModel order = new OrderModel();
            order.CalcId = Convert.ToInt64(row["AutoID"]);
            order.OrderNo = Convert.ToString(row["OrderNo"]);
            order.CardID = Convert.ToString(row["CardID"]);
            order.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["CardMaterial"])
            {
                order.CardMaterial = Convert.ToInt32(row["CardMaterial"]);
            }
            else
            {
                // With no Pub_CardInfo match, CardMaterial is null and is treated as 4.
                order.CardMaterial = 4;
            }
            order.BarCode = Convert.ToString(row["NumNo"]);
            // BarCode prefers the card record's NumNo and falls back to CardID.
            if (string.IsNullOrEmpty(order.BarCode))
            {
                order.BarCode = order.CardID;
            }
            // VoucherType is 1 for material 4 and 0 for any other material.
            if (order.CardMaterial == 4)
            {
                order.VoucherType = 1;
            }
            else
            {
                order.VoucherType = 0;
            }
            if (DBNull.Value != row["CardInId"])
            {
                order.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            // DataRow lookup falls back to a case-insensitive name match, so "carType" finds the
            // CarType column.
            if (DBNull.Value != row["carType"])
            {
                order.CarType = Convert.ToInt32(row["carType"]);
            }
            if (DBNull.Value != row["PayType"])
            {
                order.PayType = (PayType)Convert.ToInt32(row["PayType"]);
            }
            if (DBNull.Value != row["Aeceivable"])
            {
                order.Receivable = Convert.ToDecimal(row["Aeceivable"]);
            }
            if (DBNull.Value != row["Amount"])
            {
                order.Amount = Convert.ToDecimal(row["Amount"]);
            }
            order.Status = OrderStatus.Pending;
            order.SourceFlag = -3;
            if (DBNull.Value != row["InDateTime"])
            {
                order.InDate = Convert.ToDateTime(row["InDateTime"]);
            }
            if (DBNull.Value != row["OutDateTime"])
            {
                order.OutDate = Convert.ToDateTime(row["OutDateTime"]);
            }
            order.WorkStationNo = Convert.ToString(row["ChargeWorkStationNo"]);
            if (DBNull.Value != row["Charger"])
            {
                order.OperID = Convert.ToInt32(row["Charger"]);
            }
            if (DBNull.Value != row["ChargeSeqNo"])
            {
                order.ChargeSeqNo = Convert.ToInt32(row["ChargeSeqNo"]);
            }
            if (DBNull.Value != row["ScoreDiscountMoney"])
            {
                order.ScoreMoney = Convert.ToDecimal(row["ScoreDiscountMoney"]);
            }
            if (DBNull.Value != row["ShoppingBillDiscountMoney"])
            {
                order.ShoppingMoney = Convert.ToDecimal(row["ShoppingBillDiscountMoney"]);
            }
            // DiscountMoney is read from the Discount column, not from the DiscountMoney column
            // the query also selects.
            if (DBNull.Value != row["Discount"])
            {
                order.DiscountMoney = Convert.ToDecimal(row["Discount"]);
            }
            // A plate is set only for material 4, taken from NumNo or else CardID; for other
            // materials LicensePlate is left unset.
            if (order.CardMaterial == 4)
            {
                order.LicensePlate = Convert.ToString(row["NumNo"]);
                if (string.IsNullOrEmpty(order.LicensePlate))
                {
                    order.LicensePlate = order.CardID;
                }
            }
            // Without a stored start time, charging is taken to start at the entry time.
            if (DBNull.Value != row["StDateTime"])
            {
                order.ChargeStartTime = Convert.ToDateTime(row["StDateTime"]);
            }
            else
            {
                order.ChargeStartTime = order.InDate;
            }
            // CDateTime is set to the moment of conversion, so InsertOrder keeps this time instead
            // of filling its own.
            order.CDateTime = DateTime.Now;
            order.AreaID = 0;
            order.PayRequestSource = 0;
            return order;
        }

        private Center.WSModel.OrderModel ConvertFromBsTempChargeInfo(DataRow row)
        {
            // BS counterpart of ConvertFromCsTempChargeInfo. The order number comes from BillSN
            // and the charge start from ChargeInDateTime. ChargeSeqNo and ShoppingMoney are not
            // set, and the day and night amounts and durations are copied when present.
            OrderModel order = new OrderModel();
            order.CalcId = Convert.ToInt64(row["AutoID"]);
            order.OrderNo = Convert.ToString(row["BillSN"]);
            order.CardID = Convert.ToString(row["CardID"]);
            order.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["CardMaterial"])
            {
                order.CardMaterial = Convert.ToInt32(row["CardMaterial"]);
            }
            else
            {
                order.CardMaterial = 4;
            }
            order.BarCode = Convert.ToString(row["NumNo"]);
            if (string.IsNullOrEmpty(order.BarCode))
            {
                order.BarCode = order.CardID;
            }
            if (order.CardMaterial == 4)
            {
                order.VoucherType = 1;
            }
            else
            {
                order.VoucherType = 0;
            }
            if (DBNull.Value != row["CardInId"])
            {
                order.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            if (DBNull.Value != row["carType"])
            {
                order.CarType = Convert.ToInt32(row["carType"]);
            }
            if (DBNull.Value != row["PayType"])
            {
                order.PayType = (PayType)Convert.ToInt32(row["PayType"]);
            }
            if (DBNull.Value != row["Aeceivable"])
            {
                order.Receivable = Convert.ToDecimal(row["Aeceivable"]);
            }
            if (DBNull.Value != row["Amount"])
            {
                order.Amount = Convert.ToDecimal(row["Amount"]);
            }
            order.Status = OrderStatus.Pending;
            order.SourceFlag = -3;
            if (DBNull.Value != row["InDateTime"])
            {
                order.InDate = Convert.ToDateTime(row["InDateTime"]);
            }
            if (DBNull.Value != row["OutDateTime"])
            {
                order.OutDate = Convert.ToDateTime(row["OutDateTime"]);
            }
            order.WorkStationNo = Convert.ToString(row["ChargeWorkStationNo"]);
            if (DBNull.Value != row["Charger"])
            {
                order.OperID = Convert.ToInt32(row["Charger"]);
            }
            if (DBNull.Value != row["ScoreDiscountMoney"])
            {
                order.ScoreMoney = Convert.ToDecimal(row["ScoreDiscountMoney"]);
            }
            if (DBNull.Value != row["Discount"])
            {
                order.DiscountMoney = Convert.ToDecimal(row["Discount"]);
            }
            if (order.CardMaterial == 4)
            {
                order.LicensePlate = Convert.ToString(row["NumNo"]);
                if (string.IsNullOrEmpty(order.LicensePlate))
                {
                    order.LicensePlate = order.CardID;
                }
            }
            if (DBNull.Value != row["ChargeInDateTime"])
            {
                order.ChargeStartTime = Convert.ToDateTime(row["ChargeInDateTime"]);
            }
            else
            {
                order.ChargeStartTime = order.InDate;
            }
            order.CDateTime = DateTime.Now;
            order.AreaID = 0;
            order.PayRequestSource = 0;
            if (DBNull.Value != row["DayCharge"])
            {
                order.DayPaySum = Convert.ToDecimal(row["DayCharge"]);
            }
            if (DBNull.Value != row["NightCharge"])
            {
                order.NightPaySum = Convert.ToDecimal(row["NightCharge"]);
            }
            if (DBNull.Value != row["DayChargeTime"])
            {
                order.DayPayTime = Convert.ToInt32(row["DayChargeTime"]);
            }
            if (DBNull.Value != row["NightChargeTime"])
            {
                order.NightPayTime = Convert.ToInt32(row["NightChargeTime"]);
            }
            return order;
        }

        private Center.WSModel.OrderModel ConvertToChargeInfo(DataRow row)
        {
            // Maps a completed charge row from the charge center queries into a paid OrderModel
            // with SourceFlag -3. No CalcId is set, and the entry and exit times come from
            // ChargeInDateTime and ChargeOutDateTime.
            OrderModel order = new OrderModel();
            order.OrderNo = Convert.ToString(row["BillSN"]);
            order.CardID = Convert.ToString(row["CardID"]);
            order.CardNo = Convert.ToString(row["CardNo"]);
            if (DBNull.Value != row["CardMaterial"])
            {
                order.CardMaterial = Convert.ToInt32(row["CardMaterial"]);
            }
            else
            {
                order.CardMaterial = 4;
            }
            order.BarCode = Convert.ToString(row["NumNo"]);
            if (string.IsNullOrEmpty(order.BarCode))
            {
                order.BarCode = order.CardID;
            }
            if (order.CardMaterial == 4)
            {
                order.VoucherType = 1;
            }
            else
            {
                order.VoucherType = 0;
            }
            if (DBNull.Value != row["CardInId"])
            {
                order.CardInId = Convert.ToInt64(row["CardInId"]);
            }
            if (DBNull.Value != row["carType"])
            {
                order.CarType = Convert.ToInt32(row["carType"]);
            }
            if (DBNull.Value != row["PayType"])
            {
                order.PayType = (PayType)Convert.ToInt32(row["PayType"]);
                // A row stored with NoPayment is reclassified by CustPayType: '08' becomes
                // OfflinePayment, '07' becomes WithdrawBail, and any other code keeps NoPayment.
                if (order.PayType == PayType.NoPayment)
                {
                    var custPayType = Convert.ToString(row["CustPayType"]);
                    switch (custPayType)
                    {
                        case "08":
                            order.PayType = PayType.OfflinePayment;
                            break;
                        case "07":
                            order.PayType = PayType.WithdrawBail;
                            break;
                    }
                }
            }
            if (DBNull.Value != row["Aeceivable"])
            {
                order.Receivable = Convert.ToDecimal(row["Aeceivable"]);
            }
            if (DBNull.Value != row["Amount"])
            {
                order.Amount = Convert.ToDecimal(row["Amount"]);
            }
            order.Status = OrderStatus.Paid;
            order.SourceFlag = -3;
            if (DBNull.Value != row["ChargeInDateTime"])
            {
                order.InDate = Convert.ToDateTime(row["ChargeInDateTime"]);
            }
            if (DBNull.Value != row["ChargeOutDateTime"])
            {
                order.OutDate = Convert.ToDateTime(row["ChargeOutDateTime"]);
            }
            order.WorkStationNo = Convert.ToString(row["ChargeWorkStationNo"]);
            if (DBNull.Value != row["Charger"])
            {
                order.OperID = Convert.ToInt32(row["Charger"]);
            }
            if (DBNull.Value != row["ScoreDiscountMoney"])
            {
                order.ScoreMoney = Convert.ToDecimal(row["ScoreDiscountMoney"]);
            }
            if (DBNull.Value != row["Discount"])
            {
                order.DiscountMoney = Convert.ToDecimal(row["Discount"]);
            }
            // Unlike the temp-row converters, no CardID fallback applies here, so a material-4
            // charge with no NumNo gets an empty plate.
            if (order.CardMaterial == 4)
            {
                order.LicensePlate = Convert.ToString(row["NumNo"]);
            }
            if (DBNull.Value != row["ChargeInDateTime"])
            {
                order.ChargeStartTime = Convert.ToDateTime(row["ChargeInDateTime"]);
            }
            else
            {
                order.ChargeStartTime = order.InDate;
            }
            order.CDateTime = DateTime.Now;
            order.AreaID = 0;
            order.PayRequestSource = 0;
            if (DBNull.Value != row["DayCharge"])
            {
                order.DayPaySum = Convert.ToDecimal(row["DayCharge"]);
            }
            if (DBNull.Value != row["NightCharge"])
            {
                order.NightPaySum = Convert.ToDecimal(row["NightCharge"]);
            }
            if (DBNull.Value != row["DayChargeTime"])
            {
                order.DayPayTime = Convert.ToInt32(row["DayChargeTime"]);
            }
            if (DBNull.Value != row["NightChargeTime"])
            {
                order.NightPayTime = Convert.ToInt32(row["NightChargeTime"]);
            }
            return order;
        }

        /// <summary>
        /// 订单号生成用锁对象
        /// </summary>
        private static readonly object _lockNewOrderNo = new object();

    }
}
