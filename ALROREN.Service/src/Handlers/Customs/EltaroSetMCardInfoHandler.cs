/*
 * Extends a monthly card found by plate number. It reads the card with a query, checks its status,
 * and works out the amount and month values from payStandard and payCount. It then inserts a
 * charge row into Park_MonthlyCharge and sets the card's new expiry date in Park_CardInfo. Both
 * statements are built with string.Format, and every request value is passed through EscapeSql
 * first. Any exception along the way becomes a failure response carrying the exception message.
 */
namespace ALROREN.Service.Handlers.Customs
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using ALROREN.Center.Comm.Packets;
    using ALROREN.Service.Configurations;
    using TordeNia.Common.Data;

    /// <summary>
    /// 月卡延期操作
    /// </summary>
    public class EltaroSetMCardInfoHandler : HandlerBase
    {
        /// <summary>
        /// Inserts a row through insert…select, and only when the card has CardStatus 3 and the
        /// given CardNo. If no row matches, nothing is inserted and no error is raised.
        /// Placeholders {0}–{10} sit inside quotes; {11} does not, so it must be a bare number.
        /// </summary>
        private static readonly string SQL_TEMPLATE_CHARGE = @"insert into Park_MonthlyCharge 
	            (CardNo,ChargeType,PayDateTime,PayMonth,PayDay,CurExpiry,Preferential,Receivable
	            ,Paicl,PreExpiry,PaymentType,Charger,BillSN,Payer,Remark,PayTypeId)
            select top 1 A.CardNo
	            ,D.TariffID ChargeType
	            ,'{0}' PayDateTime
	            ,'{1}' PayMonth
                ,'{2}' PayDay 
	            ,'{3}' CurExpiry
	            ,0 Preferential
	            ,'{4}' Receivable
	            ,'{5}' Paicl
	            ,'{6}' PreExpiry
	            ,9 PaymentType
	            ,0 Charger
                ,'{7}' BillSN
                ,'ID:{8}' Payer
                ,'{9}' Remark
                ,{11} PayTypeId
            from pub_cardInfo A
            inner join Park_CardInfo C on A.CardNo=C.CardNo
            inner join Park_MonthTariff D on C.MonthTariff=D.TariffID
            where A.CardStatus=3 and A.CardNo='{10}' ";

        /// <summary>
        /// The expiry is set to the last second of the given day, written as the endDate value
        /// followed by " 23:59:59".
        /// </summary>
        private static readonly string SQL_TEMPLATE_UPDATE_CARD_EXPIRYDATE =
            @"update Park_CardInfo 
                set ExpiryDate='{0} 23:59:59'
                Where CardNo='{1}'";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config"></param>
        public EltaroSetMCardInfoHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling each single quote keeps a value inside its quoted SQL literal. Null is
            // returned unchanged, and string.Format renders it as an empty string.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            // The result starts as success; the catch block overwrites it on any failure.
            ResJsonPacket result = new ResJsonPacket();
            result.Code = 200;
            result.Status = true;
            try
            {
                DbContext context = new DbContext(Conn);
                string payableAmount = "";
                string payableMonthCount = "";
                // Only cards with ParkCardTypeId 26 or 27 are matched. A null ParkCardStatusID
                // counts as 1, so only rows with status 3 are left out.
                string sql =
                    " select c.MonthTariff,ParkCardTypeId,a.Cardstatus,a.CardNo  from  vw_Pub_CardInfo a Inner join Park_CardInfo c on a.CardNo=c.CardNo  and IsNull(c.ParkCardStatusID, 1) <> 3  where (ParkCardTypeId=26 or ParkCardTypeId=27) and a.CardId = '" + EscapeSql(req.Data["carPlate"].ToString()) + "'";

                var carInfoDatas = context.Query(sql);

                // Throwing here goes to the catch below and gives code 500 with this message.
                if (carInfoDatas == null || carInfoDatas.Count() == 0) throw new Exception("车牌号不存在");
                // If several cards match the plate, only the first returned row is used.
                var carInfo = carInfoDatas.FirstOrDefault();
                if (carInfo.Cardstatus == 1) throw new Exception("月卡已停用，停用状态不能延期");
                if (carInfo.Cardstatus == 6) throw new Exception("月卡已注销，不能延期");
                if (carInfo.Cardstatus == 9) throw new Exception("月卡已删除，不能延期");
                // Any status other than 3 is refused; the checks above only give more specific
                // messages for 1, 6 and 9.
                if (carInfo.Cardstatus != 3) throw new Exception("月卡状态异常，不能延期");

                // With any payStandard other than 0–3, both values stay empty strings and are
                // inserted as ''.
                if (req.Data["payStandard"].ToString() == "0")
                {
                    payableAmount = "0";
                    payableMonthCount = req.Data["payCount"].ToString();
                }
                else if (req.Data["payStandard"].ToString() == "1")
                {
                    payableAmount = req.Data["payCount"].ToString(); 
                    payableMonthCount = "0";
                }
                else if (req.Data["payStandard"].ToString() == "2")
                {
                    // For example, payCount "2" gives payableAmount "6" here, and "24" in the "3"
                    // branch. A payCount that is not an integer makes Convert.ToInt32 throw, which
                    // ends in the 500 path.
                    payableAmount = Convert.ToString(Convert.ToInt32(req.Data["payCount"].ToString()) * 3);
                    payableMonthCount = "0";
                }
                else if (req.Data["payStandard"].ToString() == "3")
                {
                    payableAmount = Convert.ToString(Convert.ToInt32(req.Data["payCount"].ToString()) * 12);
                    payableMonthCount = "0";
                }

                string cardNo = EscapeSql(Convert.ToString(carInfo.CardNo));

                // payableAmount fills placeholder {1} (PayMonth), and payableMonthCount fills {2}
                // (PayDay).
                string sql1 = string.Format(SQL_TEMPLATE_CHARGE
                    , EscapeSql(req.Data["payTime"].ToString())
                    , EscapeSql(payableAmount)
                    , EscapeSql(payableMonthCount)
                    , EscapeSql(req.Data["endDate"].ToString())
                    , EscapeSql(req.Data["needPay"].ToString())
                    , EscapeSql(req.Data["actualPay"].ToString())
                    , EscapeSql(req.Data["beginDate"].ToString())
                    , EscapeSql(req.Data["billSN"].ToString())//財務登記號
                    , "UNKNOWN"
                    , EscapeSql(req.Data["remark"].ToString())
                    , cardNo
                    , "10");
                context.Excute(sql1);


                var sql2 = string.Format(SQL_TEMPLATE_UPDATE_CARD_EXPIRYDATE, EscapeSql(req.Data["endDate"].ToString()), cardNo);
                // The expiry update runs as a separate call after the charge insert.
                context.Excute(sql2);
                // The message echoes the endDate value as received, without escaping.
                result.Message = "延期成功,有效期至 " + req.Data["endDate"].ToString();

            }
            catch (Exception ex)
            {
                result.Code = 500;
                result.Status = false;
                result.Message = "延期失败，失败原因：" + ex.Message;
            }

            return result;
        }

    }
}
