/*
 * Handles a request for an e-invoice QR code. It reads the order number, plate and amount from the
 * request JSON into a GetEInvoiceOpenQrcodeParameter and passes it to the calculator that
 * ParkFactory creates. The result is turned into a response packet. Input checks return a 500
 * packet at once. A calculator failure, or any exception it throws, also ends as a 500 packet
 * carrying the message, while success returns 200 with the result as JSON data.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 电子发票开票二维码获取处理器
    /// </summary>
    public class CatEInvoiceOpenQrcodeGetHandler : HandlerBase
    {
        public CatEInvoiceOpenQrcodeGetHandler(ServiceItemElement config)
            : base(config)
        { }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            GetEInvoiceOpenQrcodeParameter sp = new GetEInvoiceOpenQrcodeParameter();
            ResJsonPacket resJsonPacket = new ResJsonPacket();

            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            // orderNo is required; a missing key and an empty value both fail the IsNullOrEmpty
            // check below and return 500.
            if (req.Data["orderNo"] != null)
            {
                sp.OrderNo = req.Data["orderNo"].ToString();
            }
            if (string.IsNullOrEmpty(sp.OrderNo))
            {
                return new ResJsonPacket(false, 500,"订单号为空");
            }
            //车牌号
            if (req.Data["licensePlate"] != null)
            {
                sp.Credential = req.Data["licensePlate"].ToString();
            }
            //金额
            if (req.Data["amount"] != null && req.Data["amount"].ToString() != "")
            {
                // An empty amount string is skipped just like a missing key, so Amount keeps
                // whatever value the parameter object starts with.
                sp.Amount = req.Data["amount"].ToString();
            }

            // Only the calculator call is guarded; its exceptions become a 500 packet with the
            // exception message instead of leaving Handle.
            try
            {
                ParkFactory f = new ParkFactory();
                CalcBase cal = f.CreateCalculator();
                GetEInvoiceOpenQrcodeResult result = cal.GetEInvoiceOpenQrcode(sp);
                if (result.Success)
                {
                    resJsonPacket.Data = result.ToJObject();
                    resJsonPacket.Code = 200;
                    resJsonPacket.Status = true;
                }
                else
                {
                    resJsonPacket.Code = 500;
                    resJsonPacket.Status = false;
                    resJsonPacket.Message = result.Message;
                }
            }
            catch (Exception ex)
            {
                resJsonPacket.Code = 500;
                resJsonPacket.Status = false;
                resJsonPacket.Message = ex.Message;
            }
            return resJsonPacket;
        }
    }
}
