/*
 * Data-access interface behind the toll data service, plus the TollDataRecordType codes. Besides
 * the service's record, coupon and plate-discount methods, it adds InsertParkYCDiscount, which
 * takes a toll record with start and end times given as strings.
 */
using System.Collections.Generic;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Park.TollData
{
    public interface TollDataDao
    {
        int InsertTollData(TollDataModel tollDataModel);
        int DeleteTollDataByBarCode(string barcode);
        int DeleteTollDataByCardId(string cardId);

        /// <summary>
        /// 通过车牌和二维码删除对应的收费记录
        /// </summary>
        int DeleteCoupon4LicensePlate(string licensePlate, string barcode);

        List<TollDataModel> GetTollDataList(string userID);
        List<TollDataModel> GetTollDataListByCardInId(long cardInId);
        List<TollDataModel> GetTollDataListByCardId(string cardId);
        TollDataModel GetTollDataByBarCode(string barcode);
        int GetCouponUsagedNumByBarCode(string barcode);
        int GetCarCouponsNumber(string cardID);
        int GetSysCouponsNumberParam();
        int GetDiscountTypeNumber(string cardID, int userID, int discountID);
        int InsertParkYCDiscount(TollDataModel tollDataModel, string startTime, string endTime);
        int GetCouponStatus(string barCode);

        /// <summary>
        /// 插入车牌折扣信息
        /// </summary>
        long InsertLicensePlateDiscount(string licensePlate, int businessId, int discountId, System.DateTime startTime,
                                        System.DateTime endTime, string name, string mobile, string comment);

        /// <summary>
        /// 获取折扣详细信息
        /// </summary>
        ParkYCDiscountModel GetParkYcDiscount(int autoId);

        /// <summary>
        /// 更新折扣
        /// </summary>
        int UpdateParkYcDiscount(ParkYCDiscountModel model);


        int DeleteParkYcDiscount(int autoId);

        /// <summary>
        /// The type is spelled System.DateTime because this file does not import System.
        /// </summary>
        int GetDiscountTimes(string plate,System.DateTime time);
    }

    /// <summary>
    /// Each value is set explicitly, so stored codes stay fixed if members are reordered; UseInPark
    /// is the only positive code.
    /// </summary>
    public enum TollDataRecordType
    {
        UseInMobile = -1,
        UseInPark = 1,
        BusinessDiscount = -2,
        QrcodeDiscount = -3
    }
}
