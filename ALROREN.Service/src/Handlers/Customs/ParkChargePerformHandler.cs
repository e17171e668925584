/*
 * Runs a parking-fee remission for an existing order number and returns the remission details.
 * When ZalreLinConfig.ZalreLinEnable is set, ZalreLinService is called with the order number and
 * the fields of its response are copied into the packet data. When it is not set, the handler
 * returns 200 "SUCCESS" with an empty data object. A null request body or an empty order number
 * throws out of Handle, while failures in the remission call are logged and returned as a 500
 * packet.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using tordenia.os.Custom.ZalreLin;
using tordenia.os.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 停车费用执行处理器
    /// </summary>
    public class ParkChargePerformHandler : HandlerBase
    {
        public ParkChargePerformHandler(ServiceItemElement config)
            : base(config)
        { }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            JObject data = new JObject();

            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            if (req.Data["strOrderNo"] == null || req.Data["strOrderNo"].ToString() == "")
            {
                throw new Exception("原订单号不能为空");
            }
            
            try
            {
                string oldOrderNo = req.Data["strOrderNo"].ToString();
                //停车缴费减免
                if (ZalreLinConfig.ZalreLinEnable)
                {
                    ZalreLinService zalreLinService = ObjectFactory.GetService<ZalreLinService>();
                    ZalreLinResponseWrapper<ZalreLinParkFeeRemissResponse> responseWrapper = zalreLinService.ZalreLinParkFeeRemiss(oldOrderNo);
                    // An exception reported inside the wrapper is rethrown with its message
                    // prefixed, and the catch below turns it into a 500 packet.
                    if (responseWrapper != null && responseWrapper.HasException)
                    {
                        throw new Exception(string.Format("停车缴费减免执行失败:{0}", responseWrapper.Exception.Message));
                    }

                    // A null wrapper fails this check just as a missing ObjectData does, so both
                    // end in the exception in the else branch.
                    if (responseWrapper != null && responseWrapper.ObjectData != null)
                    {
                        // The whole wrapper is logged as JSON before its fields are mapped, one
                        // response property to one data key.
                        Logger.GetRoot().Info("【app接口】停车缴费减免执行结果：" + JsonConvert.SerializeObject(responseWrapper));
                        data["strCustomerNo"] = responseWrapper.ObjectData.StrCustomerNo;
                        data["strTele"] = responseWrapper.ObjectData.StrTele;
                        data["strCardNo"] = responseWrapper.ObjectData.StrCardNo;
                        data["strCustomerName"] = responseWrapper.ObjectData.StrCustomerName;
                        data["decPayMoney"] = responseWrapper.ObjectData.DecPayMoney;
                        data["decDisMoney"] = responseWrapper.ObjectData.DecDisMoney;
                        data["strCoupon"] = responseWrapper.ObjectData.StrCoupon;
                        data["decCouponMoney"] = responseWrapper.ObjectData.DecCouponMoney;
                        data["decAccountMoney"] = responseWrapper.ObjectData.DecAccountMoney;
                        data["decScore"] = responseWrapper.ObjectData.DecScore;
                        data["decScoreMoney"] = responseWrapper.ObjectData.DecScoreMoney;
                        data["decRemainScore"] = responseWrapper.ObjectData.DecRemainScore;
                        data["strIndentNo"] = responseWrapper.ObjectData.StrIndentNo;
                    }
                    else
                    {
                        throw new Exception("停车缴费减免执行失败。ObjectData 为空");
                    }
                }

                // Reached either after a successful mapping or directly when remission is
                // disabled, in which case data stays empty.
                res.Code = 200;
                res.Status = true;
                res.Message = "SUCCESS";
                res.Data = data;
            }
            catch (Exception ex)
            {
                // The log keeps the full exception, while the caller receives only its message.
                Logger.GetRoot().Error("【示例商城停车缴费执行查询】失败：", ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
    }
}
