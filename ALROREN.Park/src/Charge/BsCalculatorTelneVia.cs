/*
 * Changes only how the base charge calculator finds the last valid payment, sending that lookup to
 * the order service's TelneVia query.
 */
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Charge {
    public class BsCalculatorTelneVia : BsCalculator {

        public BsCalculatorTelneVia(TordeNia.Common.Data.DbContext db)
            : base(db) {

        }

        /// <summary>
        /// 得到常规情况下的最后有效缴费信息
        /// </summary>
        /// <param name="iOrderService"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        protected override OrderModel GetLastChargeInfo(Order.IOrderService iOrderService, CheckParameter p) {
            // Passes LicensePlate, AfterTime and PayType from the check parameter unchanged.
            return iOrderService.GetTelneViaLastChargeInfo(p.LicensePlate, p.AfterTime, p.PayType);
        }
    }
}
