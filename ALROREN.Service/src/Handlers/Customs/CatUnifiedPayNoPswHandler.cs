/*
 * Handles a no-password unified checkout payment. It reads the calc id or order number, the
 * workstation number and the controller number from the request data, fills an
 * UnifiedPayNoPswParameter and passes it to the calculator that ParkFactory creates. The payment
 * source comes from a config value read once, in the constructor. On success the result is
 * returned as JSON with code 200. A failed result or an exception inside the try gives status
 * false, with the result's code or 500.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using tordenia.os.Util;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 猫眼收银台免密付
    /// </summary>
    public class CatUnifiedPayNoPswHandler : HandlerBase
    {
        public CatUnifiedPayNoPswHandler(Configurations.ServiceItemElement config)
            : base(config)
        {
            // The value is read once per handler instance. When it is empty, param.Source keeps
            // its default.
            _payChannel = tordenia.os.Util.Config.Get("pay.unified.type");
        }

        private string _payChannel;

        /// <summary>
        /// 猫眼收银台免密付
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            Park.Charge.UnifiedPayNoPswParameter param = new Park.Charge.UnifiedPayNoPswParameter();
            ResJsonPacket resp = new ResJsonPacket();

            // With no request data at all, the request is rejected before any field is read.
            if (req.Data == null) return new ResJsonPacket(false, 500, "参数为空");

            if (req.Data["calcId"] != null && req.Data["calcId"].ToString() != "")
            {
                // long.Parse runs before the try block. A non-numeric calcId throws out of Handle
                // instead of becoming a 500 response.
                param.CalcId = long.Parse(req.Data["calcId"].ToString());
            }
            if (req.Data["orderNo"] != null)
            {
                param.OrderNo = req.Data["orderNo"].ToString();
            }
            // A calcId of 0 counts as absent, so the request is valid with either a non-zero calc
            // id or a non-empty order number.
            if (param.CalcId == 0 && string.IsNullOrEmpty(param.OrderNo))
            {
                return new ResJsonPacket(false, 500, "计费编号和订单号必须输入一个");
            }
            if (!string.IsNullOrEmpty(_payChannel))
            {
                param.Source = _payChannel;
            }
            if (req.Data["wsNo"] != null)
            {
                param.WorkStationNo = req.Data["wsNo"].ToString();
            }
            if (req.Data["controllerNo"] != null)
            {
                param.ControllerNo = req.Data["controllerNo"].ToString();
            }

            try
            {
                ParkFactory calcFactory = new ParkFactory();
                Park.Charge.CalcBase calc = calcFactory.CreateCalculator();

                Park.Charge.UnifiedPayNoPswResult result = calc.UnifiedPayNoPsw(param);

                if (result.Success)
                {
                    resp.Data = result.ToJObject();
                    resp.Code = 200;
                    resp.Status = true;
                }
                else
                {
                    // A failed result that still carries status 200 is reported as 500, so the
                    // client never sees code 200 with status false. For example, 404 stays 404 and
                    // 200 becomes 500.
                    resp.Code = result.Status == 200 ? 500 : result.Status;
                    resp.Status = false;
                    resp.Message = result.Message;
                }
            }
            catch (Exception ex)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = ex.Message;
            }

            return resp;
        }
    }
}
