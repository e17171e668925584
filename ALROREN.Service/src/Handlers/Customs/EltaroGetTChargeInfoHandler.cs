/*
 * Computes the current parking fee for a plate and returns it with the entry time, the parked
 * minutes and the branch name from configuration. It builds a CalcParameter from carPlate and the
 * optional payType and wsNo, runs the calculator, and copies selected result fields into a new
 * JObject. Any exception, including one caused by a missing carPlate, is caught and turned into a
 * 500 packet whose message carries the failure reason.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System.Configuration;
using ALROREN.Center.Configurations;

namespace ALROREN.Service.Handlers.Customs
{
    public class EltaroGetTChargeInfoHandler : HandlerBase
    {
        public EltaroGetTChargeInfoHandler(ServiceItemElement config)
            : base(config)
        { }

        public override JsonPacket Handle(JsonPacket req)
        {
            // The packet starts out successful, and only the catch block downgrades Code and
            // Status.
            var packet = new ResJsonPacket();
            packet.Code = 200;
            packet.Status = true;

            try
            {
                var pf = new ParkFactory();
                var cb = pf.CreateCalculator();

                var parameter = new ALROREN.Park.Charge.CalcParameter();
                // carPlate is required: when it is absent, ToString on the null token throws and
                // the catch reports the failure.
                parameter.Credential = req.Data["carPlate"].ToString();
                parameter.CredentialType = 1;
                parameter.CalcEndTime = Convert.ToDateTime("1970-01-01 00:00:00");

                // Without payType the calculation runs as PayType.Free; a value that is present is
                // read as an integer and cast to PayType.
                if (req.Data["payType"] == null)
                {
                    parameter.PayType = PayType.Free;
                }
                else
                {
                    parameter.PayType = (PayType)req.Data["payType"].ToObject<int>();
                }


                // A missing wsNo is sent to the calculator as an empty string.
                if (req.Data["wsNo"] == null)
                {
                    parameter.WSNo = string.Empty;
                }
                else
                {
                    parameter.WSNo = req.Data["wsNo"].ToString();
                }

                CalcResult r = cb.Calc(parameter);
                // A failed result passes only when its status is Finish and it holds at least one
                // bill discount; otherwise its message becomes the failure reason.
                if (!r.Success && 
                    (r.Status != ALROREN.Park.Status.Finish
                    || r.BillDiscounts == null || r.BillDiscounts.Count <= 0))
                {
                    throw new Exception(r.Message);
                }

                JObject obj = new JObject();
                obj["parkId"] = req.Data["parkId"];

                var section = System.Configuration.ConfigurationManager.GetSection("c") as CenterSection;

                obj["parkname"] = section.Branch.Name;

                obj["carPlate"] = req.Data["carPlate"];
                obj["inTime"] = r.CalcStartTime;

                // Parked minutes are truncated, so 95.8 minutes is reported as 95.
                obj["parkDuration"] = (int)r.ParkTimeSpan.TotalMinutes;

                obj["fee"] = r.Amount;
                // The calculator's message is passed back to the caller even on success.
                packet.Message = r.Message;

                packet.Data = obj;
            }
            catch (Exception ex)
            {
                packet.Code = 500;
                packet.Status = false;
                packet.Message = "计费失败，失败原因：" + ex.Message;
            }
            return packet;
        }
    }
}
