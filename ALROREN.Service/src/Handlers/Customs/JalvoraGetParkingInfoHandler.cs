/*
 * Looks up the pending payment for one lane controller and returns the amount due for that car on
 * the "jalvora" channel. After checking deviceNum and transfer, it finds the controller by its
 * remark and takes the latest wait-pay record for that device. It then runs the park calculator
 * with the record's plate as a temporary-card credential and packs the start time, amount, park
 * identity and IDs into a JalvoraResJsonPacket. Every validation, lookup or calculation failure is
 * thrown rather than returned.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using System.Configuration;
using ALROREN.Center.Configurations;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Park.Charge;
using ALROREN.Park.Controller;
using Newtonsoft.Json.Linq;
using ALROREN.Center.Comm;
using ALROREN.Service.Handlers.HttpServices;

namespace ALROREN.Service.Handlers.Customs
{
    public class JalvoraGetParkingInfoHandler : HandlerBase
    {

        public JalvoraGetParkingInfoHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            CalcParameter calcParameter = new CalcParameter();

            if (req.Data["deviceNum"] == null || req.Data["deviceNum"].ToString() == "")
            {
                throw new Exception("设备编号为空");
            }
            if (req.Data["transfer"] == null || req.Data["transfer"].ToString() == "")
            {
                throw new Exception("是否换乘为空");
            }
            // The transfer value is rewritten for the calculator: "2" becomes "0", "1" passes
            // unchanged, and anything else, such as "3", throws.
            calcParameter.ReservedFlag2 = req.Data["transfer"].ToString();
            if (calcParameter.ReservedFlag2 == "2")   //非换乘
            {
                calcParameter.ReservedFlag2 = "0";
            } 
            else if (calcParameter.ReservedFlag2 != "1")
            {
                throw new Exception("是否换乘值无效");
            }
            CenterSection centerSection = ConfigurationManager.GetSection("c") as CenterSection;
            ParkFactory factory = new ParkFactory();
            ICarService ser = factory.GetService<ICarService>();
            IControllerService controllerService = factory.CreateControllerService();

            // deviceNum is matched against the controller's remark, not its device ID; the found
            // controller's DeviceID is what the wait-pay lookup uses.
            ControllerModel model = controllerService.GetControllerByRemark(req.Data["deviceNum"].ToString());
            if (model == null)
            {
                throw new Exception("此控制机未登记");
            }

            // The configured ValidTime4WaitChargeInfo is multiplied by 60 before it is passed, so
            // a setting of 5 reaches GetLastWaitPay as 300.
            WaitPayModel waitpayModel = ser.GetLastWaitPay(model.DeviceID,ParkOutNoticeHandler.ValidTime4WaitChargeInfo*60);
            if (waitpayModel == null)
            {
                throw new Exception("当前车道不存在待缴费信息");
            }
     
            #region calc charge
            CalcBase calc = factory.CreateCalculator();
           
            // The plate comes from the wait-pay record, not from the request.
            calcParameter.Credential = waitpayModel.LicensePlate;
            calcParameter.CredentialType = (int)Center.WSModel.CardType.Temporary;
            calcParameter.CalcEndTime = System.Convert.ToDateTime("1970-01-01 00:00:00");
            calcParameter.PayType = Center.WSModel.PayType.APP;
            calcParameter.WSNo = "jalvora";
            calcParameter.ReservedFlag1 = "jalvora";

            CalcResult result = calc.Calc(calcParameter);
            // A result is accepted when its status is NotPayed, when Success is true, or when it
            // is Exempted with at least one bill discount. For example, Exempted with an empty
            // BillDiscounts list and Success false is logged and thrown, with the plate put before
            // the calculator message.
            if (result.Status != CarChargeResult.NotPayed && !result.Success &&
                (result.Status != CarChargeResult.Exempted || (result.BillDiscounts == null || result.BillDiscounts.Count <= 0)))
            {
                Logger.GetRoot().Error(string.Format("{0}: {1}", waitpayModel.LicensePlate, result.Message));
                throw new Exception(string.Format("{0}: {1}", waitpayModel.LicensePlate, result.Message));
            }
            #endregion


            JalvoraResJsonPacket resp = new JalvoraResJsonPacket();
            resp.Code = 200;
            resp.Message = "成功";
            JObject Tiket_para = new JObject();
            Tiket_para["carNum"] = waitpayModel.LicensePlate;
            Tiket_para["stratTime"] = DateUtil.Format(result.CalcStartTime);
            Tiket_para["shouldMoney"] = result.Amount.ToString();
            Tiket_para["parkId"] = centerSection.Branch.No;
            Tiket_para["parkName"] = centerSection.Branch.Name;
            // orderNo carries the CardInId of the wait-pay record, and calcId carries the
            // calculator's CalcID.
            Tiket_para["orderNo"] = waitpayModel.CardInId.ToString();
            Tiket_para["calcId"] = result.CalcID.ToString();
            resp.Data = Tiket_para;
            return resp;
        }
    }
}
