/*
 * Tops up a stored-value card. It reads the credential, the credential type, the amount, and an
 * optional pay type and QR order number, then charges through the SCardCharger of a ParkFactory
 * bound to the handler's connection. When an order number is given, the order must exist and be
 * neither cancelled nor done before charging. After a successful charge that order is submitted
 * with its receivable and amount. The response carries flag 1 and the before and after balances on
 * success, or flag 0 with the reason in memo and in message.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using SCardCharge = ALROREN.Park.SCardCharge;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 储值卡充值
    /// </summary>
    public class ParkSCardChargeHandler:HandlerBase
    {
        public ParkSCardChargeHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }

        /// <summary>
        /// 储值卡充值
        /// </summary>
        /// 传入参数：credential:卡片编号，credentialtype：卡片类型，payamount：充值金额，payType:充值方式（默认现金）,orderNo:二维码支付订单号
        /// <param name="req"></param>
        /// <returns></returns>
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            // These three fields are read outside the try block, so a missing value throws out of
            // Handle instead of producing the flag 0 response.
            SCardCharge.ChargeParameter param = new SCardCharge.ChargeParameter()
            { 
                Credential=req.Data["credential"].ToString(),
                CredentialType = req.Data["credentialtype"].ToObject<int>(),
                PayAmount = req.Data["payamount"].ToObject<decimal>()
            };
            
            //如果是二维码支付要判断订单是否有效
            if (req.Data["paytype"] != null && req.Data["paytype"].ToString() != "")
            {
                // The integer is cast to PayType as it stands. Without a paytype the parameter
                // keeps its default.
                param.PayType = (Center.WSModel.PayType)Convert.ToInt32(req.Data["paytype"].ToString());
            }
            if (req.Data["orderNo"] != null && req.Data["orderNo"].ToString() != "")
            {
                param.OrderNo = req.Data["orderNo"].ToString();
            }
            
            SCardCharge.ChargeResult result = null;
            ResJsonPacket resp = new ResJsonPacket();
            resp.Code = 200;
            resp.Status = true;
            // The success defaults are set first, so the failure path only has to overwrite them.
            resp.Data = new Newtonsoft.Json.Linq.JObject();
            resp.Data["flag"] = 1;
            resp.Data["memo"] = string.Empty;            
            try
            {
                // The factory is disposed at the end of the block. The order lookup, the charge
                // and the order submit all run inside it.
                using (ParkFactory pfactory = new ParkFactory(Conn))
                {
                    Center.WSModel.OrderModel order = null;
                    if (!string.IsNullOrEmpty(param.OrderNo))
                    {
                        IOrderService iorder = pfactory.GetService<IOrderService>();
                        order = iorder.GetOrder(param.OrderNo);
                        if (order == null)
                        {
                            throw new Exception("订单不存在");
                        }
                        if (order.Status == Center.WSModel.OrderStatus.Cancel)
                        {
                            // CenterException carries 510 or 520, but the catch below sets code
                            // 500 for every exception.
                            throw new Center.Comm.CenterException(510, "订单已超时或取消");
                        }
                        if (order.Status == Center.WSModel.OrderStatus.Done)
                        {
                            throw new Center.Comm.CenterException(520, "订单已支付");
                        }
                    }
                    SCardCharge.ICharger charger = pfactory.CreateSCardCharger();
                    result = charger.Charge(param);
                    // The order is submitted only when it was loaded and the charge succeeded.
                    // Charges without an order number skip this step.
                    if (order != null && result != null && result.Success)
                    {
                        pfactory.GetService<IOrderService>().SubmitOrder(param.PayType, param.OrderNo, (double)order.Receivable, (double)order.Amount);
                    }
                }
                // A null result and a failed result both become exceptions, so the catch builds
                // the failure response.
                if (result == null) throw new Exception("充值失败");
                if (!result.Success) throw new Exception(result.Message);
                resp.Data["beforeMoney"] = result.BeforeMoney;
                resp.Data["afterMoney"] = result.AfterMoney;

            }
            catch (Exception ex)
            {
                resp.Data["flag"] = 0;
                resp.Data["memo"] = ex.Message;
                resp.Code = 500;
                resp.Status = false;
                resp.Message = ex.Message;
            }
            return resp;
        }
    }
}
