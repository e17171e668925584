using System;
using System.Collections.Generic;
using ALROREN.Center.WSModel;

// ReSharper disable once CheckNamespace
namespace ALROREN.Park.Order
{
    /// <summary>
    /// 订单服务分布接口
    /// </summary>
    public interface IOrderService
    {
        /// <summary>
        /// System type setting; the CS and BS method pairs below are two separate record sets, each
        /// with its own tables.
        /// </summary>
        int SystemType { get; set; }

        /// <summary>
        /// 检查重复缴费
        /// </summary>
        /// <param name="cardInId"></param>
        /// <param name="checkTime"></param>
        /// <param name="aeceivable"></param> 
        /// <returns></returns>
        bool CheckRepeatParkPay4CS(long cardInId, int checkTime, decimal aeceivable);
  
        /// <summary>
        /// 检查重复缴费
        /// </summary>
        /// <param name="cardInId"></param>
        /// <param name="checkTime"></param>
        /// <param name="aeceivable"></param> 
        /// <returns></returns>
        bool CheckRepeatParkPay4BS(long cardInId, int checkTime,decimal aeceivable);

        /// <summary>
        /// 取最大订单号
        /// </summary>
        /// <returns></returns>
        string GetMaxOrderNo();

        /// <summary>
        /// 获取最新的连续不重复订单号
        /// </summary>
        /// <returns></returns>
        string GetNewOrderNo();

        /// <summary>
        /// 根据商户订单号，查询订单信息
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns> 
        OrderModel GetOrder(string orderNo);

        /// <summary>
        /// 取超时异常订单
        /// </summary>
        /// <param name="expireDate"></param>
        /// <returns></returns>
        List<OrderModel> GetTimeoutOrders(DateTime expireDate);

        /// <summary>
        ///  取超时异常订单
        /// </summary>
        /// <param name="chargeTimeStart">开始缴费时间</param>
        /// <param name="chargeTimeEnd">结束缴费时间</param>
        /// <returns></returns>
        IList<OrderModel> GetOrderList(DateTime chargeTimeStart, DateTime chargeTimeEnd);

        /// <summary>
        /// 获取待退款列表
        /// </summary>
        /// <returns></returns>
        List<OrderModel> GetNeedAutoRefundList();

        /// <summary>
        /// 根据主键查询临时卡缴费计算信息
        /// </summary>
        /// <param name="calcId">主键</param>
        /// <returns></returns>
        OrderModel GetCsTempChargeInfo(long calcId);

        /// <summary>
        /// 根据订单号查询临时卡缴费计算信息
        /// </summary>
        /// <param name="orderNo">订单号</param>
        /// <returns></returns>
        OrderModel GetCsTempChargeInfo(string orderNo);

        /// <summary>
        /// 查询车辆已缴费的数据
        /// </summary>
        /// <param name="licenseplate"></param>
        /// <returns></returns>
        decimal GetCsPaidFee(string licenseplate);

        /// <summary>
        /// 查询车辆已缴费的数据
        /// </summary>
        /// <param name="licenseplate"></param>
        /// <returns></returns>
        decimal GetBsPaidFee(string licenseplate);

        /// <summary>
        /// 根据主键查询下班卡缴费计算信息
        /// </summary>
        /// <param name="calcId">主键</param>
        /// <returns></returns>
        OrderModel GetBsTempChargeInfo(long calcId);

        /// <summary>
        /// 根据订单号查询下班卡缴费计算信息
        /// </summary>
        /// <param name="orderNo">订单号</param>
        /// <returns></returns>
        OrderModel GetBsTempChargeInfo(string orderNo);

        /// <summary>
        ///  查询同一车辆晋一缴费时间是否存在时间划分段内数据
        /// </summary>
        /// <param name="payType">付款方式</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="afterTime">在此时间后的计算单</param>
        /// <returns></returns>
        OrderModel GetTelneViaLastChargeInfo(string licensePlate, DateTime afterTime, string payType);

        /// <summary>
        /// 查询临时卡最近一条车牌与车辆入场时间一致的缴费记录
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="afterTime"></param>
        /// <returns></returns>
        OrderModel GetLastInChargeInfo(string licensePlate, DateTime afterTime, string payType);

        /// <summary>
        /// 读取车辆某次入场最近一条可用的收费记录（收费时H限时已过滤）
        /// </summary>
        /// <param name="cardInId">入场记录ID</param>
        /// <returns></returns>
        OrderModel GetLastChargeInfo(long cardInId);

        /// <summary>
        /// 根据订单号查询优惠劵信息
        /// </summary>
        /// <param name="barcode">优惠劵号</param>
        /// <returns></returns>
        CouponInfoModel GetCouponInfoByBarCode(string barcode);

        /// <summary>
        /// 新增订单信息
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        int InsertOrder(OrderModel order);

        /// <summary>
        /// 更新订单状态
        /// </summary>
        /// <param name="orderNo"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        int UpdateOrderStatus(string orderNo, OrderStatus status);

        /// <summary>
        /// 更新订单信息
        /// </summary>
        /// <param name="expireDate"></param>
        /// <returns></returns>
        int UpdateTimeoutOrder(DateTime expireDate);

        /// <summary>
        /// 更新订单信息
        /// </summary>
        /// <param name="orderNo"></param>
        /// <param name="otherOrderNo"></param>
        /// <returns></returns>
        int UpdateOtherOrderNo(string orderNo, string otherOrderNo);

        /// <summary>
        /// 提交缴费订单信息
        /// </summary>
        /// <param name="payType">付款方式</param>
        /// <param name="orderNo">订单号</param>
        /// <param name="aeceivable">应收金额</param>
        /// <param name="amount">实收金额</param>
        /// <param name="chargeStartTime">缴费开始时间</param>
        /// <param name="chargeEndTime">缴费结束时间</param>
        /// <param name="tradeNo">交易流水</param>
        /// <param name="tradeTime">交易时间</param>
        /// <param name="payDateTime">缴费时间</param>
        /// <returns></returns>
        int SubmitOrder(PayType payType, string orderNo, double aeceivable, double amount,
            DateTime? chargeStartTime = null, DateTime? chargeEndTime = null,
            string tradeNo = "", DateTime? tradeTime = null, DateTime? payDateTime = null);

        /// <summary>
        /// 根据凭据，取消订单
        /// </summary>
        /// <param name="credential"></param>
        /// <returns></returns>
        int CancelOrderByCredential(string credential);

        /// <summary>
        /// 更新临时卡计费数据
        /// </summary>
        /// <param name="calcId"></param>
        /// <param name="orderNo"></param>
        /// <param name="payType"></param>
        /// <returns></returns>
        int UpdateCsTempChargeInfo(long calcId, string orderNo, PayType payType);

        /// <summary>
        /// 更新临时卡金额为0的计费数据
        /// </summary>
        /// <param name="calcId"></param>
        /// <param name="orderNo"></param>
        /// <param name="payType"></param>
        /// <returns></returns>
        int UpdateAndClearCsTempChargeInfo(long calcId, string orderNo, PayType payType);

        /// <summary>
        /// 更新下班卡计费数据
        /// </summary>
        /// <param name="calcId"></param>
        /// <param name="orderNo"></param>
        /// <param name="payType"></param>
        /// <returns></returns>
        int UpdateBsTempChargeInfo(long calcId, string orderNo, PayType payType);

        /// <summary>
        /// 清空临时卡计费数据
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        int DeleteCsTempChargeInfo(string orderNo);

        /// <summary>
        /// 清空下班卡计费数据
        /// </summary>
        /// <param name="orderNo"></param>
        /// <returns></returns>
        int DeleteBsTempChargeInfo(string orderNo);

        /// <summary>
        /// 更新商户电子发票ID
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="orderNo"></param>
        /// <param name="einvoiceId"></param>
        /// <returns></returns>
        int UpdateEInvoiceID4CS(int areaId, string orderNo, long einvoiceId);

        /// <summary>
        /// BS counterpart of UpdateEInvoiceID4CS.
        /// </summary>
        int UpdateEInvoiceID4BS(int areaId, string orderNo, long einvoiceId);

        /// <summary>
        /// Invoice details of an order in the CS records.
        /// </summary>
        OrderInvoiceInfo GetOrderInvoiceInfo4CS(int areaId, string orderNo);

        /// <summary>
        /// Invoice details of an order in the BS records.
        /// </summary>
        OrderInvoiceInfo GetOrderInvoiceInfo4BS(int areaId, string orderNo);

        /// <summary>
        /// 获取开票过期日期
        /// </summary>
        /// <returns></returns>
        string GetEinvoiceExpirationData();

        /// <summary>
        /// 获取收费屏 获取红包H5链接
        /// </summary>
        /// <param name="host">Host</param>
        /// <param name="areaId">车场ID</param>
        /// <param name="cardInOutId">停车ID</param>
        /// <param name="calcId">计费ID</param>
        /// <param name="controllerNo">控制器编号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="amount">支付金额</param>
        /// <returns>红包H5链接,,缴费ID</returns>
        string GetRedEnvelopeUrl(string host, string areaId, long cardInOutId, long calcId,
            string controllerNo, string licensePlate, string orderNo, string billNo, decimal amount);

        /// <summary>
        /// 获取未上传的无交卡订单
        /// </summary>
        /// <param name="chargeTimeStart">缴费时间起</param>
        /// <param name="chargeTimeEnd">缴费时间止</param>
        /// <returns>未上传的无交卡订单</returns>
        List<OrderModel> GetWithoutCatoneOrderList(DateTime chargeTimeStart, DateTime chargeTimeEnd);
        /// <summary>
        /// 更新无交卡订单上传状态
        /// </summary>
        /// <param name="cardInId">入场ID</param>
        /// <param name="uploadStatus">上传状态</param>
        /// <returns></returns>
        int UpdateWithoutCatoneOrderUploadStatus(long cardInId, int uploadStatus);

        /// <summary>
        /// Marks the order as uploaded by order number instead of by entry id.
        /// </summary>
        int UpdateWithoutCatoneOrderUploadStatus(string orderNo);

        /// <summary>
        /// 更新推送付款结果
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="orderNo"></param>
        /// <param name="noticeResult"></param>
        /// <returns></returns>
        int UpdateNoticeResult(int areaId, string orderNo, int noticeResult);

        /// <summary>
        /// 更新推送付款结果
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="orderNo"></param>
        /// <param name="payType">付款方式</param>
        /// <param name="noticeResult"></param>
        /// <returns></returns>
        int UpdateNoticeResult(int areaId, string orderNo,PayType payType, int noticeResult);
    }
}
