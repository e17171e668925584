/*
 * Commits a vehicle payment reported by a payment platform. It looks up the entry and charge times
 * for the plate in Park_InChargeTemp, builds a CommitParameter from those times and from the
 * request's amounts, pay time, bill number and remark, and commits it through the calculator. A
 * temporary charge row must already exist for the plate, otherwise the request fails. On success
 * the message states the free-leave minutes read from system settings. Any exception gives code
 * 500 with the reason appended to the failure text.
 */
using ALROREN.Center.Comm.Packets;
using TordeNia.Common.Data;
using System;
using System.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 支付平台U盘支付缴费通知(APP调用)--写临时计费表
    /// </summary>
    public class EltaroSetTChargeInfoByAppHandler : HandlerBase
    {
        public EltaroSetTChargeInfoByAppHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();

            resp.Code = 200;
            resp.Status = true;

            try
            {
                // The plate is matched against CardId. Single quotes are doubled so the text stays
                // inside the SQL string literal, for example a'b becomes a''b.
                string sql = "select InDateTime, ChargeDateTime from Park_InChargeTemp Where CardId='" + req.Data["carPlate"].ToString().Replace("'", "''") + "'";

                DbContext dbContext = new DbContext(Conn);
                var obj = dbContext.Query(sql);

                if (obj == null || obj.Count() == 0)
                    throw new Exception("提交费用失败,未找到计费记录,请重新计算费用");

                // When several rows match, only the first one is used.
                dynamic dObj = obj.FirstOrDefault();

                Park.ParkFactory parkFactory = new Park.ParkFactory();
                Park.Charge.CalcBase calculator = parkFactory.CreateCalculator();

                // needPay goes to Aeceivable and actualPay to PayAmount. A missing or non-numeric
                // field throws here and ends in the 500 response.
                Park.Charge.CommitParameter cParam = new Park.Charge.CommitParameter()
                {

                    Credential = req.Data["carPlate"].ToString(),
                    CredentialType = 1,
                    NumNo = req.Data["carPlate"].ToString(),
                    CarNo = req.Data["carPlate"].ToString(),
                    Aeceivable = req.Data["needPay"].ToObject<decimal>(),
                    PayAmount = req.Data["actualPay"].ToObject<decimal>(),
                    PayDateTime = req.Data["payTime"].ToString(),
                    BillSN = req.Data["billSN"].ToString(),
                    InTime = dObj.InDateTime,
                    CalcEndTime = dObj.ChargeDateTime,
                    Remark = req.Data["remark"].ToString(),
                    PayType = Center.WSModel.PayType.AlipayMobile,
                    SourceFlag = -3

                };

                var result = calculator.Commit(cParam);

                // A failed commit is rethrown with its own message, so the outer catch adds the
                // failure prefix.
                if (!result.Success)
                    throw new Exception(result.Message);
                else
                {
                    // The payment is already committed at this point. A failure reading the
                    // setting only changes the message, and code 200 is kept.
                    try
                    {
                        Pub.PubFactory pubFactory = new Pub.PubFactory();
                        Pub.SysInfoSet.ISysInfoSetService SysInfoSetService =
                                                pubFactory.GetService<Pub.SysInfoSet.ISysInfoSetService>();
                        resp.Message = "缴费成功," + SysInfoSetService.GetItemValue("Parking", "FreeLeaveMinute") + " 分钟内免费离场";
                    }
                    catch (Exception ex)
                    {
                        resp.Message = "缴费成功,但无法获取最迟离场时间";
                    }

                }
            }
            catch (Exception ex)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = "缴费失败，失败原因：" + ex.Message;
            }



            return resp;
        }
    }
}
