using System;
using ALROREN.Center.WSModel;

namespace ALROREN.Pub.SysInfoSet
{
    /// <summary>
    /// 系统参数 (表 Sys_InfoSet: SysType, ItemName, ItemValue)
    /// </summary>
    public interface ISysInfoSetService
    {
        /// <summary>
        /// 读参数值，没有时为 null
        /// </summary>
        string GetItemValue(string sysType, string itemName);

        /// <summary>
        /// 写参数值，没有时插入
        /// </summary>
        void SaveItemValue(string sysType, string itemName, string itemValue);

        /// <summary>
        /// 只允许对当天入场的车辆发放优惠 (Parking/OnlyDiscountForCarOnEnterDay)
        /// </summary>
        bool OnlyDiscountForCarOnEnterDay();

        /// <summary>
        /// 同一优惠只能使用一次 (Parking/SamDiscountUseOnce)
        /// </summary>
        bool IsSamDiscountUseOnce();

        /// <summary>
        /// 月卡一次最多缴费月数 (Parking/MaxMonthsForMonthCardExtension)；未设置时为 0 (不限)
        /// </summary>
        int GetMaxMCardChargeMonths();

        /// <summary>
        /// 停车场参数
        /// </summary>
        ParkParamModel GetParkParam();

        /// <summary>
        /// 商家最后打印优惠券的时间 (yyyyMMddHHmmss)，没有时为 null
        /// </summary>
        string GetPrintTime4Discount(string businessId);

        void SavePrintTime4Discount(string businessId, DateTime printTime);

        void DeletePrintTime4Discount(string businessId);
    }
}
