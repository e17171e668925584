/*
 * Creates a monthly-card charge order for a credential that is either a licence plate or a card,
 * after confirming the credential through the stored-card charger. Request parsing throws on
 * missing or malformed fields. The charger lookup and the order insert run inside a try, so their
 * failures come back as an error packet instead. On success the response carries the new order
 * number, card number and card id.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Park.SCardCharge;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkSCardOrderCreateHandler : HandlerBase
    {
        public ParkSCardOrderCreateHandler(ServiceItemElement config) : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            int credentialType = 0;
            string credential = null;
            OrderModel order = new OrderModel();
            order.ChargeType = (ChargeType)2;//月卡
            order.ChargeStartTime = DateTime.Now;
            if (req.Data["credentialType"] == null || req.Data["credentialType"].ToString() == "")
            {
                throw new Exception("凭证类型为空");
            }
            else
            {
                // credentialType must parse as an int. Int32.Parse throws on text such as "a", and
                // because this is outside the try the exception reaches the caller.
                credentialType = Int32.Parse(req.Data["credentialType"].ToString());
            }

            if (req.Data["credential"] == null || req.Data["credential"].ToString() == "")
            {
                throw new Exception("凭证为空");
            }
            else
            {
                credential = req.Data["credential"].ToString();
            }
            // Only type 1 is treated as a plate. Every other number, for example 2 or 0, is
            // handled as a fixed card with the credential as its card id.
            if (credentialType == 1)//车牌
            {
                order.VoucherType = (int)VoucherTypeWhat.LICENSEPLATE;
                order.BarCode = credential;
                order.LicensePlate = credential;
                order.CardMaterial = (int)CardVoucherTypeXml.LICENSEPLATE;
            }
            else
            {
                order.VoucherType = (int)VoucherTypeWhat.CARDTICKET; //优先判断卡票
                order.BarCode = credential;    
                order.CardID = credential;
                order.CardMaterial = (int)CardVoucherTypeXml.FIXEDCARD3; //固定卡
            }

            // The receivable amount is read from the field spelled aeceivable, so a request that
            // sends it under any other key fails here.
            if (req.Data["aeceivable"] == null || req.Data["aeceivable"].ToString() == "")
            {
                throw new Exception("应收金额为空");
            }
            else
            {
                order.Receivable = Convert.ToDecimal(req.Data["aeceivable"].ToString());
            }
            if (req.Data["amount"] == null || req.Data["amount"].ToString() == "")
            {
                throw new Exception("实收金额为空");
            }
            else
            {
                order.Amount = Convert.ToDecimal(req.Data["amount"].ToString());
            }

            if (req.Data["payType"] == null || req.Data["payType"].ToString() == "")
            {
                // A missing payType defaults to the raw value 10. A supplied value is cast from
                // its integer without any range check.
                order.PayType = (PayType)10;
            }
            else
            {
                order.PayType = (PayType)Convert.ToInt32(req.Data["payType"].ToString());
            }
            //可选
            if (req.Data["wsNo"] != null && req.Data["wsNo"].ToString() != "")
            {
                order.WorkStationNo = req.Data["wsNo"].ToString();
            }


            ResJsonPacket res = new ResJsonPacket();
            ParkFactory factory = new ParkFactory();
            IOrderService orderService = factory.GetService<IOrderService>();

            orderService.SystemType = factory.SystemType;
            try
            {
                Parameter par = new Parameter();
                par.Credential = credential;
                par.CredentialType = credentialType;

                ICharger scardCharger = factory.CreateSCardCharger();
                // The charger resolves the credential to card information. A null result or a
                // failed one aborts before any order is inserted, and a failed result passes its
                // message back.
                InfoResult cardInfo = scardCharger.GetCardInfo(par);
                if (cardInfo == null) throw new Exception("未找到卡片信息");
                if (!cardInfo.Success) throw new Exception(cardInfo.Message);

                order.CardNo = cardInfo.CardNo;
                // CardID is set to the credential again after the lookup, so in the plate case it
                // also holds the plate text.
                order.CardID = credential;
                orderService.InsertOrder(order);
                JObject data = new JObject();
                data["orderNo"] = order.OrderNo;
                data["cardNo"] = order.CardNo;
                data["cardId"] = order.CardID;
                res.Data = data;

                res.Status = true;
                res.Code = (int)RestCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // Status is not set to true here, so only Code and Message mark the error.
                res.Code = (int)RestCode.ERROR;
                res.Message = ex.Message;
            }
            return res;
        }
    }
}
