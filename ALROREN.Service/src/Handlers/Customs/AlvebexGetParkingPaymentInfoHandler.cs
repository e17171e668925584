/*
 * Answers a parking-fee query. It reads the plate or barcode and the optional free minutes and
 * free amount from the request, then looks at recent charge records to decide the calculation end
 * time. It then runs the park's fee calculator and returns the amounts in cents. Errors raised
 * inside the try block become a response with ResCode 1 and the exception message. The input
 * checks run before that block, so their exceptions leave the handler instead.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using TordeNia.Common.Data;
using tordenia.os.Util;
using Logger = tordenia.os.Util.Logger;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;


namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取停车场支付信息
    /// </summary>
    public class AlvebexGetParkingPaymentInfoHandler : HandlerBase
    {
        private CenterSection _section = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public AlvebexGetParkingPaymentInfoHandler(Configurations.ServiceItemElement config) : base(config)
        {
            _section = ConfigurationManager.GetSection("c") as CenterSection;
        }

  

        /// <summary>
        /// 方法重写
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            // A new DbContext is created for every request, using the handler's Conn.
            DbContext db = new DbContext(Conn);

            string parkId = null;
            if (req.Data["parkId"] != null && (req.Data["parkId"].ToString()) != "")
            {
                parkId = req.Data["parkId"].ToString();
            }

            string licence = null;
            if (req.Data["plateNo"] != null && (req.Data["plateNo"].ToString()) != "")
            {
                licence = req.Data["plateNo"].ToString();
            }

            string barcode = null;
            if (req.Data["barcode"] != null && (req.Data["barcode"].ToString()) != "")
            {
                barcode = req.Data["barcode"].ToString();
            }
            // At least one of plate or barcode must be present. When both are given, the plate is
            // used.
            if (string.IsNullOrEmpty(licence) && string.IsNullOrEmpty(barcode))
            {
                throw new Exception("车牌号或条形码必须输入一个");
            }
            // Blank or missing freeMinutes means 0. Any non-integer text is rejected.
            int freeMintues = 0;
            if (req.Data["freeMinutes"] != null && (req.Data["freeMinutes"].ToString()) != "")
            {
                if (!int.TryParse(req.Data["freeMinutes"].ToString(), out freeMintues))
                {
                    throw new Exception("无效的免费时长");
                }
            }

            // freeAmount arrives in cents and is divided by 100 further down. Example: 250 becomes
            // "2.5".
            double freeAmount = 0;
            if (req.Data["freeAmount"] != null && (req.Data["freeAmount"].ToString()) != "")
            {
                if (!double.TryParse(req.Data["freeAmount"].ToString(), out freeAmount))
                {
                    throw new Exception("无效的免费金额");
                }
            }

            AlvebexResJsonPacket resJson = new AlvebexResJsonPacket();

            try

            {
                // With NotAllowChargeCarCalc on, a credential that the card service reports as a
                // charge card gets the not-in-park error, so no temporary fee is quoted.
                if(ALROREN.Center.Comm.ConfigUtil.NotAllowChargeCarCalc == true)
                {
                    var cardservice = new ALROREN.Pub.PubFactory().GetService<ALROREN.Pub.Card.ICardService>();
                    if(cardservice.IsChargeCard(licence))
                    {
                        throw new Exception("车辆不在场内！") ;
                    }
                }

                ALROREN.Park.Charge.CalcParameter calcParameter = new ALROREN.Park.Charge.CalcParameter();
                ALROREN.Park.ParkFactory feeFactory = new ALROREN.Park.ParkFactory();
                ALROREN.Park.Charge.CalcBase cac = feeFactory.CreateCalculator();

                // the plate, or else the barcode, which is the card's NumNo
                calcParameter.Credential = string.IsNullOrEmpty(licence) ? barcode : licence;
                calcParameter.CredentialType = string.IsNullOrEmpty(licence) ? 2 : 1;//1-车牌2-卡面号

                //直接支付
                calcParameter.PayType = Center.WSModel.PayType.MiniProgram;
                calcParameter.FreeMinutes = Convert.ToString(freeMintues);
                calcParameter.FreeAmount = Convert.ToString(freeAmount / 100);
                // This value stays in place unless a recent temporary charge is found below.
                calcParameter.CalcEndTime = Convert.ToDateTime("1970-01-01 00:00:00");
                calcParameter.WSNo = "";
                calcParameter.CtrlAddr = -3;

                // A null licence becomes an empty string here, so a barcode-only request matches
                // CardNo = '' in both lookups.
                string safeLicence = SqlEscape(licence);

                //检查是否刚支付过
                long SpaceSS = 0;
                // SpaceSS is the gap in seconds between ChargeDateTime and PostDateTime on the
                // newest central record posted in the last 300 seconds.
                object dataSpace = db.GetSingle<Object>("select Top 1 DATEDIFF(SS,ChargeDateTime,postdatetime) as SpaceSS  from Park_InChargeCenter " +
                          " where CardNo ='" + safeLicence + "' and PostDateTime>DATEADD(ss,-300, GETDATE()) order by PostDateTime desc ");
                if (dataSpace != null)
                {
                    SpaceSS = Convert.ToInt64(dataSpace);
                }
                // Gaps outside 0 to 300 seconds are treated as 0. Example: a gap of 400 seconds
                // gives 0, which leaves the base 300-second window.
                if (SpaceSS < 0 || SpaceSS > 300)
                {
                    SpaceSS = 0;
                }
                //因为临时计费生成后台记录会晚于直接出 导致当前时间计算停车费和实际出场模式由于时间差异导致最终停车费不一致

                object dataTime= db.GetSingle<Object>("select top 1 convert(varchar(20),chargedatetime,120) as chargedatetime from Park_InChargeTemp " +
                    " where CardNo ='" + safeLicence + "' and chargedatetime < getdate() " +
                    " and DATEDIFF(SS,chargedatetime,GETDATE())<" + (SpaceSS + 300) + " and CalcType<> -100 and Aeceivable>0 order by ChargeDateTime desc");
           
                // The newest positive temporary charge from within SpaceSS + 300 seconds sets the
                // calculation end time. Example: SpaceSS 120 searches the last 420 seconds. This
                // keeps the quoted fee aligned with that earlier charge time.
                if (dataTime != null)
                {
                    calcParameter.CalcEndTime = Convert.ToDateTime(dataTime);
                }


                ALROREN.Park.Charge.CalcResult tin = cac.Calc(calcParameter);
                // The result is accepted when Status is 7, when Success is true, or when Status is
                // 12 with at least one bill discount. Anything else throws with the calculator's
                // message.
                if (tin.Status != 7 && !tin.Success && (tin.Status != 12 || (tin.BillDiscounts == null || tin.BillDiscounts.Count <= 0)))
                {
                    throw new Exception(tin.Message);
                }

                resJson.Data = new JObject();//如果没有出错初始化
                resJson.Data["feeId"] = tin.OrderNo;
                resJson.Data["entryTime"] = tin.InTime.ToString("yyyy-MM-dd HH:mm:ss");
                resJson.Data["parkingMinutes"] = tin.GetParkTime();
                // The (int) cast truncates toward zero, so 12.345 yuan becomes 1234 cents.
                // totalAmount repeats the receivable, and paidAmount is always 0.
                resJson.Data["unPayAmount"] = (int)(tin.Aeceivable * 100);
                resJson.Data["deductionAmount"] = (int)(tin.Discount * 100);
                resJson.Data["paidAmount"] = 0;
                resJson.Data["totalAmount"] = (int)(tin.Aeceivable * 100);

            }
            catch (Exception ex)
            {
                // On error, Data is left unset and only the code and message are returned.
                resJson.ResCode = 1;
                resJson.ResMsg = ex.Message;

                Logger.GetRoot().Error("停车费查询时出现错误", ex);

            }

            return resJson;
        }

        /// <summary>
        /// Single quotes are doubled so the value can sit inside a quoted SQL literal. Null becomes
        /// an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

    }
}
