/*
 * Builds a month-card payment order from the request and checks it against the park's
 * extension-day and month limits. It then looks up the card, inserts the order and returns the
 * order number and card identifiers. Missing or malformed required fields and limit breaches throw
 * before the try block, so they leave this method as exceptions. Failures in the card lookup or
 * the insert are caught and returned as code 500.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkMCardOrderCreateHandler : HandlerBase
    {
        public ParkMCardOrderCreateHandler(Configurations.ServiceItemElement config)
            : base(config)
        { }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            int credentialType = 0;
            string credential = null;

            ALROREN.Center.WSModel.OrderModel order = new Center.WSModel.OrderModel();
            order.ChargeType = Center.WSModel.ChargeType.Normal;
            // The charge start time is the moment the request is handled.
            order.ChargeStartTime = DateTime.Now;

            if (req.Data["credentialType"] == null || req.Data["credentialType"].ToString() == "")
            {
                throw new Exception("凭证类型为空");
            }
            else
            {
                credentialType = int.Parse(req.Data["credentialType"].ToString());
            }

            if (req.Data["credential"] == null || req.Data["credential"].ToString() == "")
            {
                throw new Exception("凭证为空");
            }
            else
            {
                credential = req.Data["credential"].ToString();
            }

            // Credential type 1 fills LicensePlate with voucher type 1 and card material 4. Any
            // other type fills CardID with voucher type 4 and card material 1. Both use the
            // credential as the bar code.
            if (credentialType == 1)
            {
                order.VoucherType = 1;
                order.BarCode = credential;
                order.LicensePlate = credential;
                order.CardMaterial = 4;
            }
            else
            {
                order.VoucherType = 4;
                order.BarCode = credential;
                order.CardID = credential;
                order.CardMaterial = 1;
            }           

            if (req.Data["aeceivable"] == null || req.Data["aeceivable"].ToString() == "")
            {
                throw new Exception("应收金额为空");
            }
            else
            {
                // Convert.ToDecimal and Convert.ToDateTime parse with the current culture, so the
                // accepted number and date formats depend on the machine's settings.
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

            if (req.Data["preExpireDate"] == null || req.Data["preExpireDate"].ToString() == "")
            {
                throw new Exception("缴费前的过期时间为空");
            }
            else
            {
                // InDate holds the expiry before payment and OutDate the expiry after it; the
                // limit check below uses both.
                order.InDate = Convert.ToDateTime(req.Data["preExpireDate"].ToString());
            }

            if (req.Data["currExpireDate"] == null || req.Data["currExpireDate"].ToString() == "")
            {
                throw new Exception("缴费后的过期时间为空");
            }
            else
            {
                order.OutDate = Convert.ToDateTime(req.Data["currExpireDate"].ToString());
            }

            // payMonth is optional; when it is absent, PayMonth is left as the order model set it.
            if (req.Data["payMonth"] == null || req.Data["payMonth"].ToString() == "")
            {
            }
            else
            {
                order.PayMonth = Convert.ToInt32(req.Data["payMonth"].ToString());
            }

            Pub.PubFactory pubFactory = new Pub.PubFactory();
            Pub.SysInfoSet.ISysInfoSetService sysInfoSetService = pubFactory.GetService<Pub.SysInfoSet.ISysInfoSetService>();

            string mcardmaxExtensionDays = sysInfoSetService.GetItemValue("Parking", "MaxNaturalDaysForMonthCardExtension");
            int maxDays = 0;
            // The extension limit applies only when the setting parses to a positive int; an
            // empty, non-numeric or zero value turns it off.
            if (!string.IsNullOrWhiteSpace(mcardmaxExtensionDays) && int.TryParse(mcardmaxExtensionDays, out maxDays) && maxDays > 0)
            {
                // Both branches compare the same span, OutDate minus now, because (InDate − now) +
                // (OutDate − InDate) = OutDate − now. With a 90-day limit and OutDate 100 days
                // ahead, 100 > 90 and the order is rejected.
                if (DateTime.Now > order.InDate)
                {
                    if ((order.OutDate - DateTime.Now).TotalDays > maxDays)
                    {
                        throw new Exception(string.Format("月卡有效期不得大于当前{0}个自然日!", maxDays));
                    }
                }
                else
                {
                    if ((order.InDate - DateTime.Now).TotalDays + (order.OutDate - order.InDate).TotalDays > maxDays)
                    {
                        throw new Exception(string.Format("月卡有效期不得大于当前{0}个自然日!", maxDays));
                    }
                }
            }

            if (order.PayMonth > 0)
            {
                int maxChargeMonths = sysInfoSetService.GetMaxMCardChargeMonths();
                // A maximum of 0 or less means there is no month limit; with a maximum of 12,
                // PayMonth 13 is rejected.
                if (maxChargeMonths > 0 && order.PayMonth > maxChargeMonths)
                {
                    throw new Exception(string.Format("缴费月数最大为{0}", maxChargeMonths));
                }
            }

            if (req.Data["payType"] == null || req.Data["payType"].ToString() == "")
            {
                order.PayType = Center.WSModel.PayType.nopay;  //不知道支付类型时，设置为未支付
            }
            else
            {
                // payType is cast straight to the PayType enum, so a number outside its defined
                // values is kept as it is.
                order.PayType = (Center.WSModel.PayType)Convert.ToInt32(req.Data["payType"].ToString());
            }

            if (req.Data["isGroupCharge"] != null && req.Data["isGroupCharge"].ToString() != "")
            {
                order.IsGroupCharge = Convert.ToBoolean(req.Data["isGroupCharge"].ToString());
            }

            if (req.Data["groupID"] != null && req.Data["groupID"].ToString() != "")
            {
                order.GroupID = Convert.ToInt32(req.Data["groupID"].ToString());
            }

            if (req.Data["wsNo"] != null && req.Data["wsNo"].ToString() != "")
            {
                order.WorkStationNo = req.Data["wsNo"].ToString();
            }

            if (req.Data["remark"] != null && req.Data["remark"].ToString() != "")
            {
                order.Remark = req.Data["remark"].ToString();
            }

            Center.Comm.Packets.ResJsonPacket resPacket = new Center.Comm.Packets.ResJsonPacket();

            Park.ParkFactory factory = new Park.ParkFactory();
            Park.Order.IOrderService orderService = factory.GetService<Park.Order.IOrderService>();
            orderService.SystemType = factory.SystemType;
            try
            {
                Park.Parameter parameter = new Park.Parameter();
                parameter.Credential = credential;
                parameter.CredentialType = credentialType;
                Park.MCardCharge.ICharger charger = factory.CreateMCardCharger();
                Park.MCardCharge.InfoResult result = charger.GetCardInfo(parameter);
                if (result == null)
                    throw new Exception("未找到卡片信息");
                if (!result.Success)
                    throw new Exception(result.Message);

                // The lookup result overwrites CardNo and CardID, so the CardID set from a card
                // credential above is replaced by the stored one.
                order.CardNo = result.CardNo;
                order.CardID = result.CardID;
                orderService.InsertOrder(order);

                JObject jObj = new JObject();
                jObj["orderNo"] = order.OrderNo;
                jObj["cardNo"] = order.CardNo;
                jObj["cardId"] = order.CardID;

                resPacket.Data = jObj;
                resPacket.Status = true;
                resPacket.Code = 200;
            }
            catch (Exception ex)
            {
                // Only Code and Message are set here; Status and Data stay as the new packet had
                // them.
                resPacket.Code = 500;
                resPacket.Message = ex.Message;
            }

            return resPacket;
        }
    }
}
