/*
 * Declares the coupon service operations: reading and updating the daily maximum coupon number per
 * day interval, issuing coupons for a business discount, and updating a discount balance.
 */
using System;
using ALROREN.Park.BusinessSet;
using ALROREN.Park.DiscountSet;

namespace ALROREN.Park.Coupon
{
    public interface ICouponService
    {
        int GetEveryDayMaxNo(int spaceDay);
        int UpdateEveryDayMaxNo(int spaceDay, string printDate, int everyDayMaxNo); 
        CouponIssueResult IssueCoupon(int businessID, int discountID, string header, string remark, 
            string discountName, DateTime expireDate, int issueNum, int usageCount);
        void UpdateDiscountBalance(BusinessSetModel businessSet, DiscountSetModel discountSet);
    }
}
