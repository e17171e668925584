/*
 * Reads and writes key/value settings in Sys_InfoSet, keyed by the pair (SysType, ItemName),
 * through the injected DbContext, and builds typed settings on top of those raw strings.
 * SaveItemValue updates first and inserts only when no row was touched. The typed readers parse
 * the stored text and fall back to false, 0 or the model's initial field value when a value is
 * missing or cannot be parsed. Discount print times use a fixed SysType, with the business id as
 * ItemName and a 14-digit timestamp as the value.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using ALROREN.Center.WSModel;
using TordeNia.Common.Data;

namespace ALROREN.Pub.SysInfoSet
{
    /// <summary>
    /// 系统参数服务
    /// </summary>
    public class SysInfoSetService : ISysInfoSetService
    {
        /// <summary>
        /// 商家打印优惠券时间所在的参数类别
        /// </summary>
        private const string PRINT_TIME_SYS_TYPE = "PrintTime4Discount";

        /// <summary>
        /// Every query and update of this service runs through this context.
        /// </summary>
        private readonly DbContext _db;

        public SysInfoSetService(DbContext db)
        {
            _db = db;
        }

        public string GetItemValue(string sysType, string itemName)
        {
            return _db.GetSingle<string>("select ItemValue from Sys_InfoSet where SysType=@SysType and ItemName=@ItemName",
                new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName));
        }

        public void SaveItemValue(string sysType, string itemName, string itemValue)
        {
            // A null value is stored as an empty string. The count of updated rows tells whether
            // the pair already exists.
            int count = _db.Excute("update Sys_InfoSet set ItemValue=@ItemValue where SysType=@SysType and ItemName=@ItemName",
                new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName), new SqlParameter("@ItemValue", itemValue ?? string.Empty));
            // Zero rows updated means no row exists for this SysType and ItemName, so one is
            // inserted with the same values.
            if (count == 0)
            {
                _db.Excute("insert into Sys_InfoSet(SysType,ItemName,ItemValue) values(@SysType,@ItemName,@ItemValue)",
                    new SqlParameter("@SysType", sysType), new SqlParameter("@ItemName", itemName), new SqlParameter("@ItemValue", itemValue ?? string.Empty));
            }
        }

        private bool IsTrue(string sysType, string itemName)
        {
            string value = GetItemValue(sysType, itemName);
            // The value is trimmed, then "1" or "true" in any letter case counts as true. A
            // missing row, empty text, "0", "yes" or any other value counts as false, so " TRUE "
            // gives true.
            return value != null && (value.Trim() == "1" || "true".Equals(value.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public bool OnlyDiscountForCarOnEnterDay()
        {
            return IsTrue("Parking", "OnlyDiscountForCarOnEnterDay");
        }

        public bool IsSamDiscountUseOnce()
        {
            return IsTrue("Parking", "SamDiscountUseOnce");
        }

        public int GetMaxMCardChargeMonths()
        {
            int months;
            // A missing or non-integer value gives 0, which the interface treats as no limit. "6"
            // gives 6, and "abc" gives 0.
            return int.TryParse(GetItemValue("Parking", "MaxMonthsForMonthCardExtension"), out months) ? months : 0;
        }

        public ParkParamModel GetParkParam()
        {
            var param = new ParkParamModel();
            double expiration;
            int value;
            // Invariant culture makes "1.5" parse the same on any machine locale. A missing or bad
            // value leaves the field as ParkParamModel initialises it.
            if (double.TryParse(GetItemValue("Parking", "EinvoiceExpirationData"), NumberStyles.Float, CultureInfo.InvariantCulture, out expiration))
                param.EinvoiceExpirationData = expiration;
            // The variable value is reused for both integer settings, and each field is assigned
            // only when its own parse succeeds.
            if (int.TryParse(GetItemValue("Parking", "MaxEInvoinceOpenAmount"), out value))
                param.MaxEInvoinceOpenAmount = value;
            if (int.TryParse(GetItemValue("Parking", "MaxOrderQtyInEveryEInvoince"), out value))
                param.MaxOrderQtyInEveryEInvoince = value;
            // This uses the same "1"/"true" rule as the other flags, so a missing row means false.
            param.InvoiceOnlyForCurrentMonth = IsTrue("Parking", "InvoiceOnlyForCurrentMonth");
            return param;
        }

        public string GetPrintTime4Discount(string businessId)
        {
            return GetItemValue(PRINT_TIME_SYS_TYPE, businessId);
        }

        public void SavePrintTime4Discount(string businessId, DateTime printTime)
        {
            // The fixed-width, year-first 14-digit format means comparing two stored values as
            // text gives the same order as comparing the times.
            SaveItemValue(PRINT_TIME_SYS_TYPE, businessId, printTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        public void DeletePrintTime4Discount(string businessId)
        {
            // This deletes the row instead of blanking it, so a later read finds no row at all.
            _db.Excute("delete from Sys_InfoSet where SysType=@SysType and ItemName=@ItemName",
                new SqlParameter("@SysType", PRINT_TIME_SYS_TYPE), new SqlParameter("@ItemName", businessId));
        }
    }
}
