/*
 * Declares the abstract contract that a concrete charging implementation has to fill. It covers
 * fee calculation and recalculation, checks, commits and cancellation, and QR-code, micro and
 * no-password payments. It also covers order creation and cloning, paid-fee lookup and the
 * e-invoice steps. The only concrete member is a shared epoch constant; all behaviour, including
 * how an IOContext is built, is left to subclasses.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park.Order;
using System;

namespace ALROREN.Park.Charge
{
    public abstract class CalcBase
    {
        /// <summary>
        /// Midnight of 1 January 1970 with DateTimeKind.Unspecified, so subtracting it from a local
        /// or UTC time does no time-zone conversion.
        /// </summary>
        public static readonly DateTime UnixOrigin = new DateTime(1970, 1, 1);

        public abstract CalcResult Calc(CalcParameter p);

        public abstract CalcResult ReCalc(OrderModel payOrder);

        public abstract CheckResult Check(CheckParameter p);

        public abstract CommitResult Commit(CommitParameter p);

        /// <summary>
        /// Both optional arguments default to null, so overrides receive null whenever a caller
        /// passes only the order.
        /// </summary>
        public abstract CommitResult Commit(OrderModel payOrder, string sign = null, string inTime = null);

        public abstract CommitResult Cancel(Parameter p);

        public abstract GetUnifiedReceivablesQrcodeResult GetUnifiedReceivablesQrcode(GetUnifiedReceivablesQrcodeParameter p);

        public abstract MicroPayResult MicroPay(MicroPayParameter p);

        public abstract UnifiedPayNoPswResult UnifiedPayNoPsw(UnifiedPayNoPswParameter p);

        public abstract CalcResult CreateOrder(long calcId, string wsNo, PayType payType);

        /// <summary>
        /// 生成PDA订单(InOutCharge_Temp)
        /// </summary>
        public abstract long CloneTempChargeInfo(long calcId);

        /// <summary>
        /// 生成PDA订单(InOutCharge_Temp)
        /// </summary>
        public abstract CalcResult CloneOrder(string orderNo, string wsNo, PayType payType);

        public abstract OrderModel GetTempChargeInfo(IOrderService iOrderService, long calcId);

        public abstract OrderModel GetTempChargeInfo(IOrderService iOrderService, string orderNo);

        public abstract decimal GetPaidFee(string licenseplate);

        public abstract GetEInvoiceOpenQrcodeResult GetEInvoiceOpenQrcode(GetEInvoiceOpenQrcodeParameter p);

        public abstract JsonPacket OpenEInvoice(JsonPacket req);

        public abstract JsonPacket NoticeEInvoiceOpenResult(JsonPacket req);

        public abstract int CheckEInvoiceOpenResult(string orderNo);

        /// <summary>
        /// One overload builds the context from request parameters, with isCommit telling the
        /// implementation whether it serves a commit; the other builds it from an existing order.
        /// </summary>
        protected abstract IOContext BuildIOContext(Parameter p, bool isCommit);

        protected abstract IOContext BuildIOContext(OrderModel payOrder);
    }
}
