/*
 * Declares toll data operations: applying a discount to a vehicle by card number or licence plate,
 * adding, deleting and reading toll records, counting coupons and discount use, and keeping
 * licence-plate discount records. Unlike the tariff and workstation contracts, it carries no WCF
 * attributes. Apart from the two Discount methods, every member has a same-named match in
 * TollDataDao.
 */
using System;
using System.Collections.Generic;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Park.TollData
{
    public interface ITollDataService
    {
        /// <summary>
        /// The free-time window arrives as strings rather than DateTime, so parsing is left to the
        /// implementation; operId and recordType are 0 when a caller omits them.
        /// </summary>
        int DiscountByCardID(
            int userID,             // 操作用户ID
            int tollDevID,          // 设备ID
            string cardID,          // 卡号
            string discountID,      // 折扣ID
            string freeTimeStart,   // 起始时间
            string freeTimeEnd,     // 结束时间
            int operId = 0,         // 会员卡中心
            int recordType = 0);     // 记录类型
        
        /// <summary>
        /// 提供给手机端的，通过车牌折扣的接口
        /// </summary>
        int DiscountByLicensePlate(
            int userID,             // 操作用户ID
            int tollDevID,          // 设备ID
            string licensePlate,    // 车牌
            string discountID,      // 折扣ID
            string freeTimeStart,   // 起始时间
            string freeTimeEnd,     // 结束时间
            int operId = 0,         // 会员卡中心
            int recordType = 0);    // 记录类型
        
        int InsertTollData(TollDataModel tollData);
        int DeleteTollDataByBarCode(string barcode);
        int DeleteTollDataByCardId(string cardId);

        /// <summary>
        /// 通过车牌和二维码删除对应的收费记录
        /// </summary>
        int DeleteCoupon4LicensePlate(string licensePlate, string barcode);

        /// <summary>
        /// The user id is a string here, while the Discount methods take it as an int.
        /// </summary>
        List<TollDataModel> GetTollDataList(string userID);
        
        /// <summary>
        /// The entry id is a long, wider than the int ids used elsewhere.
        /// </summary>
        List<TollDataModel> GetTollDataListByCardInId(long cardInId);

        List<TollDataModel> GetTollDataListByCardId(string cardId);

        TollDataModel GetTollDataByBarCode(string barcode);
        int GetCouponUsagedNumByBarCode(string barcode);
        int GetCarCouponsNumber(string cardID);
        int GetSysCouponsNumberParam();
        int GetDiscountTypeNumber(string cardID, int userID, int discountID);
        int GetCouponStatus(string barCode);

        /// <summary>
        /// 插入车牌折扣信息
        /// </summary>
        long InsertLicensePlateDiscount(string licensePlate, int businessId, int discountId, DateTime startTime,
                                        DateTime endTime, string name, string mobile, string comment);

        /// <summary>
        /// 获取折扣详细信息
        /// </summary>
        ParkYCDiscountModel GetParkYcDiscount(int autoId);

        /// <summary>
        /// 更新折扣
        /// </summary>
        int UpdateParkYcDiscount(ParkYCDiscountModel model);

        int DeleteParkYcDiscount(int autoId);

        int GetDiscountTimes(string plate, DateTime time);
    }
    
}
