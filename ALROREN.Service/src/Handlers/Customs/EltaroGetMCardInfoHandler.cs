/*
 * Looks up one monthly card by car plate and returns its details as JSON. A `ParkFactory` built on
 * the handler's connection supplies an `ICharger`, whose `GetCardInfo` result is copied field by
 * field into the response. The response starts as a success (200, `Status` true). It switches to
 * 500 with the reason appended when the charger reports failure or when any step throws. Year,
 * season and day fees are always sent as zero; only the monthly fee comes from the card.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.MCardCharge;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TordeNia.Common.Data;
using ALROREN.Pub;
using ALROREN.Center.Configurations;
using ALROREN.Center;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取月卡信息接口
    /// </summary>
    public class EltaroGetMCardInfoHandler : HandlerBase
    {
        public EltaroGetMCardInfoHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }
 /// <summary>
 /// Reads `carPlate` and `parkId` from `req.Data`. `parkId` and `carPlate` are echoed back
 /// unchanged rather than taken from the card record.
 /// </summary>
 public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ALROREN.Center.Comm.Packets.ResJsonPacket();
            // Success is the default, and only the failure branch and the catch block overwrite
            // it, so a normal path needs no further status handling.
            res.Code = 200;
            res.Status = true;

            try
            {
                ChargeParameter chargeparameter = new ChargeParameter();

                // If `carPlate` is absent the `ToString` call fails, and the catch below reports
                // it as a 500.
                chargeparameter.Credential = req.Data["carPlate"].ToString();
                chargeparameter.CredentialType = 1;
                chargeparameter.PayType = PayType.UnKonow;

                InfoResult result = null;

                // The `using` block disposes the factory once the card lookup and mapping are
                // done, including when an exception leaves the block.
                using (ParkFactory facatory = new ParkFactory(Conn))
                {
                    ICharger charger = facatory.CreateMCardCharger();
                    result = charger.GetCardInfo(chargeparameter);

                    // `result` is dereferenced without a null check, so the charger is expected to
                    // always return an object and signal problems through `Success` and `Message`.
                    if (result.Success)
                    {
                        JObject jData = new JObject();
                        jData["parkId"] = req.Data["parkId"];
                        jData["userName"] = result.Name;//姓名
                        jData["carPlate"] = req.Data["carPlate"];//车牌
                        // Dates are formatted as `yyyy-MM-dd`, so any time of day on `PreExpiry`,
                        // `ExpiryDate`, `SuspendDateTime` and `PayDateTime` is dropped.
                        jData["beginDate"] = result.PreExpiry.ToString("yyyy-MM-dd") ;//开始日期PreExpiry
                        jData["endDate"] = result.ExpiryDate.ToString("yyyy-MM-dd");//结束日期
                        jData["status"] = result.CardStatus;// 状态 0－停卡 1－正常
                        // Only a card in status 0 carries stop details; every other status value
                        // falls to the else branch.
                        if (result.CardStatus == 0)
                        {
                            jData["stopTime"] = result.SuspendDateTime.ToString("yyyy-MM-dd");//停卡日期
                            jData["stopDays"] = result.SuspendDay;//停卡天数
                        }
                        else
                        {
                            // `stopTime` and `stopDays` are still written for active cards, so
                            // clients always find both keys.
                            jData["stopTime"] = "";//停卡日期
                            jData["stopDays"] = 0;//停卡天数
                        }
                        jData["endPayDate"] = result.PayDateTime.ToString("yyyy-MM-dd") ;//上次月租缴费日期
                        jData["ruleName"] = result.TariffName;//费率规则名
                        jData["yearFee"] = 0;//无年租信息
                        jData["seasonFee"] = 0;//无季租信息
                        jData["monthFee"] = result.MonthlyRent;//月租金额
                        jData["dayFee"] = 0;//无日租信息

                        res.Data = jData;
                        res.Message = "查询成功";
                    }
                    else
                    {
                        // The charger's own message is appended after the fixed prefix so the
                        // caller sees why the lookup failed.
                        res.Code = 500;
                        res.Status = false;
                        res.Message = "查询失败，失败原因：" + result.Message;
                    }
                }

              
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = "查询失败，失败原因：" + ex.Message;
            }

            return res;
        }
    }
}
