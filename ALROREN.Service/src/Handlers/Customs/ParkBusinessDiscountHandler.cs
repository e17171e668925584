/*
 * Applies a merchant discount to a parked vehicle, found by plate or by card number, and then
 * returns that merchant's settings. Each request field is checked first, and an invalid field
 * throws before the try block, so these errors leave the handler as exceptions rather than failure
 * packets. The checked values go to ITollDataService, which is called by credential type. Its
 * integer result either raises an error or leads to loading the merchant set through
 * IBusinessSetService, serialized with the current tariff read from ISysInfoSetService.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Order;
using ALROREN.Center.Comm;
using ALROREN.Park.TollData;
using ALROREN.Center.WSModel;
using System.Globalization;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park.BusinessSet;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 商家车辆优惠
    /// </summary>
    public class ParkBusinessDiscountHandler : HandlerBase
    {
        public ParkBusinessDiscountHandler(ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }
            int businessId = 0;
            int devId = 0;
            int credentialType = 0;
            string credential   =null;
            string discountIds = null;
            string freeTimeStart = null;
            string freeTimeEnd = null;

            int recordType = 0;
            int operId = 0;
           
            // businessID is required and must parse as an int. It also serves as the operator id
            // when operId is absent.
            if (req.Data["businessID"] == null || req.Data["businessID"].ToString() == "" || !int.TryParse(req.Data["businessID"].ToString(),out businessId))
            {  // 商家ID
                throw new Exception("商家编号为空或无效");
            }
            // Only -3, -2, -1 and 1 are taken over, and any other number leaves recordType at 0. A
            // value that is not a number makes int.Parse throw.
            if (req.Data["recordType"] != null && req.Data["recordType"].ToString() != "")
            {
                switch (int.Parse(req.Data["recordType"].ToString()))
                {
                    case -3:
                        recordType = -3;
                        break;
                    case -1:
                        recordType = -1;
                        break;
                    case 1:
                        recordType = 1;
                        break;
                    case -2:
                        recordType = -2;
                        break;
                }
            }
            if (req.Data["operId"] != null && req.Data["operId"].ToString() != "")
            {
                if (!int.TryParse(req.Data["operId"].ToString(),out operId))
                {
                    throw new Exception("操作员ID参数有误");
                }
            }
            else
            {
                // The operator falls back to the merchant: businessID 12 with no operId sends 12
                // as both.
                operId = businessId;
            }

            // tollDevID is optional. When it is absent or empty, devId stays 0, but a present
            // value that is not an int is rejected.
            if (req.Data["tollDevID"] != null && req.Data["tollDevID"].ToString() != "" && !int.TryParse(req.Data["tollDevID"].ToString(), out devId))
            {// 消费设备号
                throw new Exception("消费设备号无效");
            }
            // Only the strings "1" (plate) and "2" (card) pass. As a result the conversion below
            // sees only those values, and the switch in the try block always takes one of its two
            // cases.
            if (req.Data["credentialType"] == null || (req.Data["credentialType"].ToString() != "1" && req.Data["credentialType"].ToString() != "2"))
            {// 凭证类型
                throw new Exception("凭证类型为空或无效");
            }
            else
            {
                credentialType = req.Data["credentialType"].ToObject<int>();
            }

            if (req.Data["credential"] == null || req.Data["credential"].ToString() == "")
            {// 凭证内容
                // The error text names either the plate or the card number, which is why the
                // credential type is checked before the credential.
                throw new Exception((credentialType == 1 ? "车牌" : "卡号") + "为空");
            }
            else
            {
                credential = req.Data["credential"].ToString();
            }


            // At least one of discountIDs and freeTimeStart must be present. freeTimeEnd alone
            // does not count, and it is ignored whenever freeTimeStart is absent.
            if ((req.Data["discountIDs"] == null || req.Data["discountIDs"].ToString() == "") && (req.Data["freeTimeStart"] == null || req.Data["freeTimeStart"].ToString() == ""))
            {// 优惠编号 停车时段免费
                throw new Exception("优惠编号和免费停车时段为空！请选填其一");
            }
            if (req.Data["discountIDs"] != null && req.Data["discountIDs"].ToString() != "")
            {// 优惠编号
                discountIds = req.Data["discountIDs"].ToString();
            }
          
            DateTime dt; 
            DateTime dt2;
            // A free period needs both bounds in exactly the form yyyy-MM-dd HH:mm:ss, with the
            // end strictly later, so equal bounds are rejected. The parsed DateTime values serve
            // only this check; the service receives the trimmed strings.
            if (req.Data["freeTimeStart"] != null && req.Data["freeTimeStart"].ToString() != "")
            {// 免费开始时间
                freeTimeStart = req.Data["freeTimeStart"].ToString().Trim();
                if (!DateTime.TryParseExact(freeTimeStart, "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out dt))
                {
                    throw new Exception("开始时间格式不合法！");
                }
                if (req.Data["freeTimeEnd"] != null && req.Data["freeTimeEnd"].ToString() != "")
                {// 免费结束时间
                    freeTimeEnd = req.Data["freeTimeEnd"].ToString().Trim();
                    if (!DateTime.TryParseExact(freeTimeEnd, "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out dt2))
                    {
                        throw new Exception("结束时间格式不合法！");
                    }
                    if (dt >= dt2)
                    {
                        throw new Exception("结束时间要大于开始时间！");
                    }
                }
                else
                {
                    throw new Exception("免费停车时段的结束时间为空！");
                }
            }
           
            int param_ret = 0;
            ResJsonPacket res_msg = new ResJsonPacket();
            ParkFactory pfactory = new ParkFactory();
            ITollDataService iDataSvc = pfactory.GetService<ITollDataService>();
            IBusinessSetService iBusinessSetSvc = pfactory.GetService<IBusinessSetService>();
            PubFactory pubFactory = new PubFactory();
            ISysInfoSetService sysInfoSetSvc = pubFactory.GetService<ISysInfoSetService>();
            try
            {
                switch (credentialType)
                {
                    case 1:// 车牌
                            param_ret =iDataSvc.DiscountByLicensePlate(businessId, devId, credential, discountIds, freeTimeStart, freeTimeEnd, operId, recordType);
                        break;
                    case 2:// 卡号
                            param_ret =iDataSvc.DiscountByCardID(businessId, devId, credential, discountIds, freeTimeStart, freeTimeEnd, operId, recordType);
                        break;
                }
                // -998 and -999 are the service's error results. -998 reaches the generic catch
                // and becomes code 500, while -999 becomes a CenterException whose code 700 is
                // copied into the response. Any other value, including 0, counts as success.
                switch (param_ret)
                {
                    case -998:
                        throw new Exception("卡不存在");
                    case -999:
                        throw new CenterException(700, "车不在场内");
                    default:
                        // The merchant set is serialized with the tariff value stored under
                        // Parking/TariffCur.
                        string curTariff = sysInfoSetSvc.GetItemValue("Parking", "TariffCur");
                        BusinessSetModel businessSet = iBusinessSetSvc.GetBusinessSet(businessId);
                        res_msg.Data = businessSet.ToJObject(curTariff);
                        res_msg.Code = 200;
                        res_msg.Status = true;
                        break;
                }
            }
            catch (CenterException ex)
            {
                // CenterException is caught before Exception so that its own code reaches the
                // response. Every other exception is reported as 500.
                res_msg.Code = ex.Code;
                res_msg.Status = false;
                res_msg.Message = ex.Message;
            }
            catch (Exception ex)
            {
                res_msg.Code = 500;
                res_msg.Status = false;
                res_msg.Message = ex.Message;
            }
            return res_msg;
        }

    }
}
