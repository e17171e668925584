/*
 * Handles the pay-fee command and answers with a response whose ShakeFlag is 1 on success, 0 on
 * failure and 2 when the car's pending charge is too old. The request's car number is used to find
 * the newest pending charge row for that car. If that row is recent, the payment fields go to the
 * Post_PayFeeInfo procedure together with the row's id. Any error inside the try block is logged
 * and reported as flag 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using TordeNia.Common.Data;
using tordenia.os.Util;
using Logger = tordenia.os.Util.Logger;
using DateUtil = ALROREN.Center.Comm.DateUtil;

namespace ALROREN.Service.Handlers.Customs
{
    //指令编号7002：缴交费指令
    public class LormeToPayFeeInfoHandler : HandlerBase
    {
        public LormeToPayFeeInfoHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            string OrderCreateTime = null;
            LormeToPostReqJsonPacket LormeToReq = new LormeToPostReqJsonPacket();
            LormeToReq.Data = req.Data;

            // ShakeFlag starts at 1 and is overwritten on each failure path below.
            LormeToChargeResJsonPacket LormeToRes = new LormeToChargeResJsonPacket();
            LormeToRes.Method = "payFeeInfo";
            LormeToRes.ShakeFlag = 1;
            // These reads come before the try block, so a failure reading commType or carNo
            // reaches the caller instead of becoming flag 0.
            LormeToRes.CommType = LormeToReq.Data["commType"].ToString();
            LormeToRes.CarNo = LormeToReq.Data["carNo"].ToString();

            if (LormeToReq.Data["orderCreateTime"] != null && LormeToReq.Data["orderCreateTime"].ToString() != "")
            {
                OrderCreateTime = LormeToReq.Data["orderCreateTime"].ToString();
            }

            try
            {
                if (LormeToReq.Data["commType"].ToString() != "3")
                {
                    LormeToRes.ShakeFlag = 0;

                    Logger.GetRoot().Error(string.Format("蓝鲸提交费用失败：commType参数值【{0}】无效", LormeToReq.Data["commType"].ToString()));

                    return LormeToRes;
                }

                // This picks only the newest row with CalcType -100. SpaceTime counts seconds
                // since CreateDateTime, or since ChargeDateTime when CreateDateTime is null.
                string sql = "select top 1 datediff(ss,isnull(CreateDateTime,ChargeDateTime),getdate()) as SpaceTime,AutoId As CalcId  from park_inchargetemp where CalcType=-100 and CardId='" + SqlText(LormeToReq.Data["carNo"]) + "' order by CreateDateTime desc,ChargeDateTime desc ";

                IEnumerable<dynamic> myresult = null;
                using (var ctx = new DbContext(Conn))
                {
                    myresult = ctx.Query(sql);

                    //找到计费记录
                    if (myresult.Count() > 0)
                    {
                        dynamic row = myresult.First();

                        //超过15分钟
                        if (row.SpaceTime > 900)
                        {
                            LormeToRes.ShakeFlag = 2;
                        }
                        else
                        {

                            // Text values pass through SqlText and amounts through SqlNumber. A
                            // non-numeric amount throws here and ends in the catch with flag 0.
                            sql = (string)("Exec Post_PayFeeInfo  @PayNo='" + SqlText(LormeToReq.Data["payNo"])+ "', @CarNo='"+SqlText(LormeToReq.Data["carNo"])+"', @CompanyNo='"+SqlText(LormeToReq.Data["companyNo"])+"', @GlideNo='"+SqlText(LormeToReq.Data["glideNo"])+"', @DayPayTime="+SqlNumber(LormeToReq.Data["dayPayTime"])+", @NightPayTime="+SqlNumber(LormeToReq.Data["nightPayTime"])+", @DayPaySum="+SqlNumber(LormeToReq.Data["dayPaySum"])+", @NightPaySum= "+SqlNumber(LormeToReq.Data["nightPaySum"])+", @CalcId="+Convert.ToString(row.CalcId));

                            if (!string.IsNullOrEmpty(OrderCreateTime))
                            {
                                // The optional parameter is appended only when orderCreateTime was
                                // given. A value that long.Parse rejects is caught below.
                                sql += ", @ChargeDateTime='" + DateUtil.GetLocalFromTimestamp(long.Parse(OrderCreateTime)).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                            }

                            myresult = ctx.Query(sql);
                            // The procedure's first result row must carry RtnCode and RtnMsg. An
                            // empty result makes First throw, which ends as flag 0.
                            row = myresult.First();

                            if (row.RtnCode == 0)
                            {
                                LormeToRes.ShakeFlag = 1;
                            }
                            else
                            {
                                LormeToRes.ShakeFlag = 0;

                                Logger.GetRoot().Error(string.Format("蓝鲸提交费用失败: {0}", row.RtnMsg));
                            }
                        }

                    }
                    else
                    {
                        LormeToRes.ShakeFlag = 0;

                        Logger.GetRoot().Error("蓝鲸提交费用失败：未找到计费信息");
                    }
                }
            }
            catch (Exception e)
            {
                LormeToRes.ShakeFlag = 0;

                Logger.GetRoot().Error("蓝鲸提交费用时出现错误", e);
            }

            return LormeToRes;
        }

        private static string SqlText(object value)
        {
            // Doubling single quotes keeps the value inside its quoted literal, so O'Neil becomes
            // O''Neil. A null value throws here.
            return value.ToString().Replace("'", "''");
        }

        private static string SqlNumber(object value)
        {
            // Parsing and printing with the invariant culture keeps a dot as the decimal
            // separator. Exponent input is expanded, so "1.5e1" becomes "15".
            return decimal.Parse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
