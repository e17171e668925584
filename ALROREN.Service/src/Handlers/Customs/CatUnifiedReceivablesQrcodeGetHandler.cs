/*
 * Reads a request's JSON data into the parameters for a unified receivables QR code lookup, asks a
 * park calculator for the code, and wraps the outcome in a response packet. Missing or empty data,
 * or a request with neither billing id nor order number, returns code 500 before any calculator is
 * built. A successful result's JSON becomes the response data with code 200. A failed result or a
 * thrown exception gives a failed packet with the result's or exception's message.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using tordenia.os.Custom;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class CatUnifiedReceivablesQrcodeGetHandler  : HandlerBase
    {
        public CatUnifiedReceivablesQrcodeGetHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            GetUnifiedReceivablesQrcodeParameter p = new GetUnifiedReceivablesQrcodeParameter();
            ResJsonPacket r = new ResJsonPacket();
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }
            // An empty-string calcId is skipped, so CalcId keeps its default; calcId "0" also
            // leaves it zero.
            if (req.Data["calcId"] != null && req.Data["calcId"].ToString() != "")
            {
                p.CalcId = long.Parse(req.Data["calcId"].ToString());
            }
            if (req.Data["orderNo"] != null)
            {
                p.OrderNo = req.Data["orderNo"].ToString();
            }
            // Zero counts as no billing id and an empty string as no order number, so calcId "0"
            // with orderNo "" is rejected here.
            if (p.CalcId == 0 && string.IsNullOrEmpty(p.OrderNo))
            {
                return new ResJsonPacket(false, 500, "计费编号和订单号必须输入一个");
            }
            if (req.Data["wsNo"] != null)
            {
                p.WorkStationNo = req.Data["wsNo"].ToString();
            }
            if (req.Data["sourceFlag"] != null && req.Data["sourceFlag"].ToString() != "")
            {
                p.SourceFlag = int.Parse(req.Data["sourceFlag"].ToString());
            }
            else
            {
                // When sourceFlag is absent or empty, -3 is sent to the calculator instead.
                p.SourceFlag = -3;
            } 
            if (req.Data["specifyRule"] != null && req.Data["specifyRule"].ToString() != "")
            {
                p.SpecifyRule = int.Parse(req.Data["specifyRule"].ToString());
            }
            try
            {
                ParkFactory factory = new ParkFactory();
                // A new factory and calculator are created for each request.
                CalcBase calc = factory.CreateCalculator();
                GetUnifiedReceivablesQrcodeResult result = calc.GetUnifiedReceivablesQrcode(p);
                if (result.Success)
                {
                    r.Data = result.ToJObject();
                    r.Code = 200;
                    r.Status = true;
                }
                else
                {
                    // Positive result statuses pass through as the response code; for example 404
                    // stays 404, while 0 or -1 becomes 500.
                    if (result.Status > 0)
                    {
                        r.Code = result.Status;
                    }
                    else
                    {
                        r.Code = 500;
                    }
                    r.Status = false;
                    r.Message = result.Message;
                }
            }
            catch (Exception e)
            {
                r.Code = 500;
                r.Status = false;
                r.Message = e.Message;
            }
            return r;
        }
    }
}
