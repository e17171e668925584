/*
 * Handles a payment-code payment request. It copies the validated request fields into a
 * MicroPayParameter, passes them to a calculator built by ParkFactory, and maps the returned
 * MicroPayResult onto a ResJsonPacket. A validation problem returns a failure packet with code 500
 * at once. A successful payment returns code 200 with the serialized result as Data.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Order;
using ALROREN.Park.Charge;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 猫酷付款码支付处理类
    /// </summary>
    public class CatMicroPayHandler : HandlerBase
    {
        public CatMicroPayHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            MicroPayParameter micPar = new MicroPayParameter();
            ResJsonPacket res = new ResJsonPacket();
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            if (req.Data["paymentCode"] == null || req.Data["paymentCode"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "付款码为空");
            }
            else
            {
                micPar.PaymentCode = req.Data["paymentCode"].ToString();// 付款码
            }
            // calcId is optional, but at least one of calcId and orderNo must be given. An absent
            // or empty calcId leaves CalcId at 0, which the check below treats as not supplied.
            if (req.Data["calcId"] != null && req.Data["calcId"].ToString() !="")
            {
                micPar.CalcId = long.Parse(req.Data["calcId"].ToString()); //计费编号
                
            }
            if (null != req.Data["orderNo"])
            {
                micPar.OrderNo = req.Data["orderNo"].ToString();
            }
            // wsNo is read only when this check passes, that is when a calcId or an orderNo is
            // present.
            if (micPar.CalcId==0 && string.IsNullOrEmpty(micPar.OrderNo))
            {
                return new ResJsonPacket(false, 500, "计费编号和订单号必须输入一个");
            }else if(null!=req.Data["wsNo"])
            {
                micPar.WorkStationNo = req.Data["wsNo"].ToString();//工作站编号
            }
            
            
            try
            {
                ParkFactory pCaltor = new ParkFactory();
                CalcBase calcBase = pCaltor.CreateCalculator();
                MicroPayResult microPayResult = calcBase.MicroPay(micPar);
                if(microPayResult.Success)
                {
                    res.Data = microPayResult.ToJObject();
                    res.Code = 200;
                    res.Status = true;
                }
                else
                {
                    // A failed result whose Status is 200 is reported as 500, so a failure never
                    // carries the success code. Any other status, for example 404, is passed
                    // through unchanged.
                    res.Code = microPayResult.Status == 200 ? 500 : microPayResult.Status;
                    res.Status = false;
                    res.Message = microPayResult.Message;
                }
                
               
            }
            catch (Exception ex)
            {
                
                // Any exception from building the calculator or from the payment call becomes code
                // 500 carrying the exception's message.
                res.Code =  500 ;
                res.Status = false;
                res.Message = ex.Message;
            }
              
            return res;
        }
    }
}
