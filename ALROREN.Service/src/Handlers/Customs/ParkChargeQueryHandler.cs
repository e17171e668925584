/*
 * Queries parking fee reductions for an order. When ZalreLinConfig.ZalreLinEnable is set, it
 * forwards the order number, plate, entry time, fee and elapsed time to ZalreLinService and copies
 * the reply fields into the response data. Missing required fields throw before the try and reach
 * the caller. Errors after that point, including bad numbers and service failures, are logged and
 * returned as code 500. With the feature disabled, the handler returns success with an empty data
 * object.
 */
using System;
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using tordenia.os.Custom.ZalreLin;
using tordenia.os.Util;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 停车缴费减免查询
    /// </summary>
    public class ParkChargeQueryHandler : HandlerBase
    {
        public ParkChargeQueryHandler(Service.Configurations.ServiceItemElement config) : base(config)
        {

        }

        public override Center.Comm.Packets.JsonPacket Handle(Center.Comm.Packets.JsonPacket req)
        {
            ResJsonPacket response = new ResJsonPacket();
            JObject data=new JObject();
            if(req.Data == null)
            {
                throw new Exception("参数为空");
            }
            if(req.Data["strOrderNo"] == null || req.Data["strOrderNo"].ToString() == "")
            {
                throw new Exception("停车场订单号不能为空");
            }
            if(req.Data["strCarNo"] == null || req.Data["strCarNo"].ToString() == "")
            {
                throw new Exception("车牌号不能为空");
            }
            if(req.Data["strEnterTime"] == null || req.Data["strEnterTime"].ToString() == "")
            {
                throw new Exception("进场时间不能为空");
            }

            // decPay and intElapsedTime are only checked for presence here. Their numeric parsing
            // happens inside the try, so a non-numeric value becomes a 500 response rather than a
            // thrown error.
            if(req.Data["decPay"] == null || req.Data["decPay"].ToString() == "")
            {
                throw new Exception("本次停车费用不能为空");
            }
            if(req.Data["intElapsedTime"] == null || req.Data["intElapsedTime"].ToString() == "")
            {
                throw new Exception("停车时长不能为空");
            }
            try
            {
                string strOrderNo = req.Data["strOrderNo"].ToString();
                string strCarNo = req.Data["strCarNo"].ToString();
                // The entry time is passed on as the raw string, without parsing.
                string strEnterTime = req.Data["strEnterTime"].ToString();
                // Convert.ToDecimal and Convert.ToInt32 parse with the current culture.
                // intElapsedTime must be a whole number, so "1.5" fails.
                decimal decPay = Convert.ToDecimal(req.Data["decPay"].ToString());
                int intElapsedTime = Convert.ToInt32(req.Data["intElapsedTime"].ToString());

                if (ZalreLinConfig.ZalreLinEnable)
                {
                    ZalreLinService zalreLinService = ObjectFactory.GetService<ZalreLinService>();
                    ZalreLinResponseWrapper<ZalreLinParkFeeQueryResponse> wrapper = zalreLinService.ZalreLinParkFeeQuery(strOrderNo, ZalreLinConfig.StoreId, strCarNo, strEnterTime, decPay, intElapsedTime);
                    // A null wrapper falls through to the last branch and is reported as missing
                    // ObjectData.
                    if (wrapper != null && wrapper.HasException)
                    {
                        throw new Exception(string.Format("停车缴费减免查询失败:{0}", wrapper.Exception.Message));
                    }
                    else if (wrapper != null && wrapper.ObjectData != null)
                    {
                        // The full reply is logged as JSON before its fields are copied.
                        Logger.GetRoot().Info("【app接口】停车缴费减免查询结果：" + JsonConvert.SerializeObject(wrapper));
                        data["strCustomerNo"] = wrapper.ObjectData.StrCustomerNo;
                        data["strTele"] = wrapper.ObjectData.StrTele;
                        data["strCardNo"] = wrapper.ObjectData.StrCardNo;
                        data["strCustomerName"] = wrapper.ObjectData.StrCustomerName;
                        data["decPayMoney"] = wrapper.ObjectData.DecPayMoney;
                        data["decDisMoney"] = wrapper.ObjectData.DecDisMoney;
                        data["strCoupon"] = wrapper.ObjectData.StrCoupon;
                        data["decCouponMoney"] = wrapper.ObjectData.DecCouponMoney;
                        data["decAccountMoney"] = wrapper.ObjectData.DecAccountMoney;
                        data["decScore"] = wrapper.ObjectData.DecScore;
                        data["decScoreMoney"] = wrapper.ObjectData.DecScoreMoney;
                        data["decUnPayMoney"] = wrapper.ObjectData.DecUnPayMoney;
                        data["dtNow"] = wrapper.ObjectData.DtNow;
                    }
                    else
                    {
                        throw new Exception("停车缴费减免查询失败。ObjectData 为空");
                    }
                }

                // Reached both after a successful query and when the feature is off; in the second
                // case data is still empty.
                response.Code = 200;
                response.Message = "SUCCESS";
                response.Data = data;
                response.Status = true;
            }
            catch(Exception ex)
            {
                Logger.GetRoot().Error("【示例-示例商城停车缴费减免查询】失败：", ex);
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }
            return response;
        }
    }
}
