/*
 * Declares the data access for coupon numbering, coupon records and coupon print records.
 */
namespace ALROREN.Park.Coupon
{
    public interface CouponDao
    {
        int GetEveryDayMaxNo(int spaceDay);
        int UpdateEveryDayMaxNo(int spaceDay, string printDate, int everyDayMaxNo);
        int AddCoupon(CouponModel coupon);
        long AddCouponPrint(CouponPrintModel couponPrint);
    }
}
