using System;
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

        private readonly DbContext _db;

        public SysInfoSetService(DbContext db)
        {
            _db = db;
        }

        private static string Sql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        public string GetItemValue(string sysType, string itemName)
        {
            return _db.GetSingle<string>(string.Format("select ItemValue from Sys_InfoSet where SysType='{0}' and ItemName='{1}'",
                Sql(sysType), Sql(itemName)));
        }

        public void SaveItemValue(string sysType, string itemName, string itemValue)
        {
            int count = _db.Excute(string.Format("update Sys_InfoSet set ItemValue='{2}' where SysType='{0}' and ItemName='{1}'",
                Sql(sysType), Sql(itemName), Sql(itemValue)));
            if (count == 0)
            {
                _db.Excute(string.Format("insert into Sys_InfoSet(SysType,ItemName,ItemValue) values('{0}','{1}','{2}')",
                    Sql(sysType), Sql(itemName), Sql(itemValue)));
            }
        }

        private bool IsTrue(string sysType, string itemName)
        {
            string value = GetItemValue(sysType, itemName);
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

        public ParkParamModel GetParkParam()
        {
            var param = new ParkParamModel();
            double expiration;
            int value;
            if (double.TryParse(GetItemValue("Parking", "EinvoiceExpirationData"), NumberStyles.Float, CultureInfo.InvariantCulture, out expiration))
                param.EinvoiceExpirationData = expiration;
            if (int.TryParse(GetItemValue("Parking", "MaxEInvoinceOpenAmount"), out value))
                param.MaxEInvoinceOpenAmount = value;
            if (int.TryParse(GetItemValue("Parking", "MaxOrderQtyInEveryEInvoince"), out value))
                param.MaxOrderQtyInEveryEInvoince = value;
            param.InvoiceOnlyForCurrentMonth = IsTrue("Parking", "InvoiceOnlyForCurrentMonth");
            return param;
        }

        public string GetPrintTime4Discount(string businessId)
        {
            return GetItemValue(PRINT_TIME_SYS_TYPE, businessId);
        }

        public void SavePrintTime4Discount(string businessId, DateTime printTime)
        {
            SaveItemValue(PRINT_TIME_SYS_TYPE, businessId, printTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        public void DeletePrintTime4Discount(string businessId)
        {
            _db.Excute(string.Format("delete from Sys_InfoSet where SysType='{0}' and ItemName='{1}'", PRINT_TIME_SYS_TYPE, Sql(businessId)));
        }
    }
}
