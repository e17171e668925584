/*
 * Takes a parking-fee payment request whose fields arrive in req.Data, checks and converts them
 * into a CommitParameter, and records the payment through the park calculator's Commit. When a fee
 * ID is supplied, the matching order is first checked for being payable, and after a successful
 * commit it is submitted through IOrderService. Input errors raised before the try block leave
 * Handle as exceptions. Failures from the order lookup, Commit or SubmitOrder are instead returned
 * in the response packet.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Pub;
using ALROREN.Center.Comm;
using ALROREN.Pub.SysInfoSet;
using tordenia.os.Util;
using ALROREN.Service.Packages;
using ALROREN.Center.WSModel;
using ALROREN.Park.Order;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 猫酷收停车费
    /// </summary>
    public class AlvebexPayParkingFeeHandler : HandlerBase
    {
        public AlvebexPayParkingFeeHandler(ServiceItemElement config) : base(config)
        {
        }

        /// <summary>
        /// Returns an AlvebexResJsonPacket that is left unchanged on success and carries ResCode 1
        /// with the exception message on failure.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            CommitParameter commitPar = new CommitParameter();
            // MicroPay is the default and stays in effect when payType is absent or is not 1, 2 or
            // 3.
            commitPar.PayType = ALROREN.Center.WSModel.PayType.MicroPay;
            string parkId = null;
            string thirdTradeNo = null;
            string plateNo = null;
            string barcode = null;
            string payTime = null;
            double unPayAmount = 0.0;
            double paymentAmount = 0.0;
            double deductionAmount = 0.0;
            // Each text field is taken only when present and non-empty, so a missing or "" value
            // leaves the local null or the CommitParameter property unset.
            if (req.Data["parkId"] != null && req.Data["parkId"].ToString() != "")
            {
                // 停车场ID
                parkId = req.Data["parkId"].ToString();
            }
            // The request's feeId becomes OrderNo and its orderNo becomes BillSN; only OrderNo
            // drives the order checks below.
            if (req.Data["feeId"] != null && req.Data["feeId"].ToString() != "")
            {
                // 停车费ID
                commitPar.OrderNo  = req.Data["feeId"].ToString();
            }
            if (req.Data["orderNo"] != null && req.Data["orderNo"].ToString() != "")
            {
                // 订单ID
                commitPar.BillSN = req.Data["orderNo"].ToString();
            }
            if (req.Data["thirdTradeNo"] != null && req.Data["thirdTradeNo"].ToString() != "")
            {
                // 三方交易流水
                thirdTradeNo = req.Data["thirdTradeNo"].ToString();
            }
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                // 车牌号码
                plateNo = req.Data["plateNo"].ToString();
            }
            if (req.Data["barcode"] != null && req.Data["barcode"].ToString() != "")
            {
                // 条码
                barcode = req.Data["barcode"].ToString();
            }
            if (req.Data["payTime"] != null && req.Data["payTime"].ToString() != "")
            {
                // 付款时间
                payTime = req.Data["payTime"].ToString();
            }

            // This check sits before the try block, so the exception reaches Handle's caller
            // instead of becoming ResCode 1.
            if (string.IsNullOrEmpty(plateNo) && string.IsNullOrEmpty(barcode))
            {
                throw new Exception("车牌号或条形码必须输入一个");
            }

            // Amounts arrive in cents and keep 0.0 when absent; text that fails to parse throws,
            // again outside the try block.
            if (req.Data["unPayAmount"] != null && req.Data["unPayAmount"].ToString() != "")
            {
                // 应收金额，单位（分）
                if (!double.TryParse(req.Data["unPayAmount"].ToString(), out unPayAmount))
                {
                    throw new Exception("无效的应付金额");
                }
            }
            if (req.Data["amount"] != null && req.Data["amount"].ToString() != "")
            {
                // 实收
                if (!double.TryParse(req.Data["amount"].ToString(), out paymentAmount))
                {
                    throw new Exception("无效的支付金额");
                }
            }
            if (req.Data["deductionAmount"] != null && req.Data["deductionAmount"].ToString() != "")
            {
                // 优惠总金额
                if (!double.TryParse(req.Data["deductionAmount"].ToString(), out deductionAmount))
                {
                    throw new Exception("无效的优惠总金额");
                }
            }
            if (req.Data["payType"] != null && req.Data["payType"].ToString() != "")
            {
                // 支付方式
                switch (req.Data["payType"].ToObject<int> ())
                {
                    case 1: //微信
                        commitPar.PayType = ALROREN.Center.WSModel.PayType.WX;
                        break;
                    case 2: //支付宝
                        commitPar.PayType = ALROREN.Center.WSModel.PayType.ZFB;
                        break;
                    case 3: //现金
                        commitPar.PayType = ALROREN.Center.WSModel.PayType.CASH;
                        break;
                    default:
                        break;
                }
            }

            AlvebexResJsonPacket res = new AlvebexResJsonPacket();
            try
            {
                ParkFactory prkFac = new ParkFactory();
                CalcBase comitPayCalcBase = prkFac.CreateCalculator();
                // The order is checked only when a fee ID was given, and it must exist and be
                // neither timed out nor already paid.
                if (!string.IsNullOrEmpty(commitPar.OrderNo))// 订单号
                {
                    IOrderService orderSvc = prkFac.GetService<IOrderService>();

                    OrderModel orderModel = orderSvc.GetOrder(commitPar.OrderNo);
                    if (orderModel == null)
                    {
                        throw new Exception("订单不存在");
                    }
                    else if (orderModel.Status == OrderStatus.TimeOut)
                    {
                        throw new Exception("订单已超时或取消");
                    }
                    else if (orderModel.Status == OrderStatus.HasPay)
                    {
                        throw new Exception("订单已支付");
                    }

                    // The order's source flag and workstation number travel with the commit.
                    commitPar.SourceFlag = orderModel.SourceFlag;
                    commitPar.WSNo = orderModel.WorkStationNo;
                }
                // the plate, or else the barcode, which is the card's NumNo (1-车牌 2-卡面号)
                commitPar.Credential = string.IsNullOrEmpty(plateNo) ? barcode : plateNo;
                // Credential type 1 means the plate was used and 2 means the barcode was used. The
                // plate wins when both are present.
                commitPar.CredentialType = string.IsNullOrEmpty(plateNo) ? 2 : 1;
                // Cents are converted to yuan before the decimal cast, for example 1250 becomes
                // 12.5.
                commitPar.Aeceivable = (decimal)(unPayAmount / 100);
                commitPar.PayAmount = (decimal)(paymentAmount / 100);
                commitPar.PayDateTime = payTime;
                // 用户缴费，更新订单状态（订单状态为已缴费）,更新计费记录状态
                CommitResult commitResult = comitPayCalcBase.Commit(commitPar);

                // A failed commit is turned into an exception so its message ends up in ResMsg
                // through the catch below.
                if (!commitResult.Success)
                {
                    throw new Exception(commitResult.Message);
                }

                // 更新订单表
                if (!string.IsNullOrEmpty(commitPar.OrderNo))// 订单号
                {
                    // When FreeType has a value the amount passed to SubmitOrder is 0; otherwise
                    // it is the paid amount in yuan.
                    double unPaidAmount = commitPar.FreeType.HasValue ? 0 : (double)commitPar.PayAmount;
                    IOrderService orderSvc = prkFac.GetService<IOrderService>();
                    // 提交订单
                    int resultSubmit = orderSvc.SubmitOrder(commitPar.PayType, commitPar.OrderNo, (double)commitPar.Aeceivable, 
                        unPaidAmount, null, null, commitPar.BillSN, ALROREN.Center.Comm.DateUtil.FromLong(payTime), commitResult.PayDateTime);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the order lookup, Commit or SubmitOrder end here; the response
                // reports ResCode 1 with the message and the full error is logged.
                res.ResCode = 1;
                res.ResMsg = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("停车费查询时出现错误", ex);
            }

            return res;
        }

    }
}
