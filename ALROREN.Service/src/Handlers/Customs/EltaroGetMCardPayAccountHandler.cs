/*
 * Lists monthly-card payments made between two dates, in pages of 20 records. The SQL numbers
 * every matching row in `CardId`, `NumNo`, `PayDateTime` order and computes a `PageIndex` column.
 * The handler loads the whole date range, derives the page count from the total row count, and
 * then picks the requested page in memory with `DataTable.Select`. The park name comes from the
 * configuration section `c`, and each payment row becomes one entry of `billLst`.
 */
using ALROREN.Center.Comm.Packets;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using TordeNia.Common.Data;
using System.Data;
using ALROREN.Pub;
using System.Configuration;
using ALROREN.Center.Configurations;
using ALROREN.Center;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 获取月卡缴费信息
    /// </summary>
    public class EltaroGetMCardPayAccountHandler : HandlerBase
    {
        public EltaroGetMCardPayAccountHandler(ALROREN.Service.Configurations.ServiceItemElement config)
            : base(config)
        {
        }


        /// <summary>
        /// Page size 20 is fixed here and again in the page-count code; both must change together.
        /// Example: row numbers 1 to 20 give (0..19)/20+1 = 1, and row 21 gives 20/20+1 = 2.
        /// </summary>
        private static readonly string SQL_TEMPLATE_QUERY = @" Select  (Row_Number() Over(Order by CardId,NumNo,PayDateTime)-1)/20 + 1 as PageIndex,CardId,NumNo,
 a.*,c.FstName,c.Mobile,IsNull(a.PayTypeId,0) as PayId from Park_MonthlyCharge a inner join  Pub_CardInfo b on a.CardNo=b.CardNo
             left join Pub_HR_User c on b.UserNo=c.UserNo
             where PayDateTime>='{0}' and PayDateTime<='{1}' Order By CardId,NumNo,PayDateTime";
        
        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(ALROREN.Center.Comm.Packets.JsonPacket req)
        {
            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ALROREN.Center.Comm.Packets.ResJsonPacket();
            res.Code = 200;
            res.Status = true;

            try
            {

                JObject jData = new JObject();
                
                // Every row in the date range is loaded, not just the requested page.
                TordeNia.Common.Data.DbContext context = new DbContext(Conn);
                
                jData["parkId"] = req.Data["parkId"];
                //停车场ID

                CenterSection section = ConfigurationManager.GetSection("c") as CenterSection;

                jData["parkname"] = section.Branch.Name;
                
                // Single quotes in the dates are doubled so each value stays inside its SQL string
                // literal; the dates are compared as given, so both bounds are inclusive.
                string sql = string.Format(SQL_TEMPLATE_QUERY, req.Data["beginDate"].ToString().Replace("'", "''"), req.Data["endDate"].ToString().Replace("'", "''"));

                DataTable dt = context.QueryTable(sql);

                // Ceiling division by the page size: 40 rows give 2 pages, 45 rows give 45/20 = 2
                // plus 1 = 3, and no rows give 0.
                if (dt.Rows.Count % 20 == 0)
                {
                    jData["pageCnt"] = (int)dt.Rows.Count / 20;
                }
                else jData["pageCnt"] = (int)dt.Rows.Count / 20+1;

                // A page number outside 1..`pageCnt` matches no rows. It yields `itemCnt` 0 and no
                // `billLst` key rather than an error.
                int pageNo = Convert.ToInt32(req.Data["pageNo"].ToString());

                // The invariant-culture string keeps the filter expression a plain integer
                // whatever the thread culture is.
                DataRow[] row = dt.Select("PageIndex=" + pageNo.ToString(System.Globalization.CultureInfo.InvariantCulture));

                jData["itemCnt"] = row.Count();//该页内数量

                // `billLst` is only added when the page has rows, so clients must tolerate its
                // absence.
                if (row.Count() > 0)
                {
                    JArray BillLst = new JArray();

                    foreach (DataRow drow in row)
                    {
                        JObject jData0 = new JObject();

                       
                        jData0["userName"] = drow["FstName"].ToString();// 用户姓名
                        // The plate is taken from the `NumNo` column.
                        jData0["carPlate"] = drow["NumNo"].ToString(); // 车牌(第几条记录)
                       
                        jData0["mobile"] =drow["Mobile"].ToString(); //手机号码

                        // Every record reports recharge type -2.
                        jData0["rechargeType"] = -2;//充值类型（t_month_record.payType）
                        jData0["paytime"] =Convert.ToDateTime(drow["PayDateTime"]).ToString("yyyy-MM-dd HH:mm:ss");// 缴费时间 （时间作为缴费流水号）

                        //缴费方式（t_month_record.payType） 缴费方式（0 现金缴费  1支付宝 2微信 3网银 -1 未知银联）
                        if (Convert.ToInt32(drow["PayId"]) == 0)
                        {
                            jData0["payType"] = -1;//代表银联,先尝试将	PayTypeId=0强制转成-1
                        }
                        else
                        {
                            jData0["payType"] = Convert.ToInt32(drow["PayId"]); 
                        }

                        // The amount comes from the `Paicl` column of `Park_MonthlyCharge`.
                        jData0["actualPay"] =(double)Convert.ToDouble(drow["Paicl"]);//支付金额
                        jData0["payCount"] = Convert.ToInt32(drow["PayMonth"]); //缴费月数
                        // The pay standard is always sent as 1.
                        jData0["payStandard"] = 1; //缴费标准
                        // Unlike the card-info handler, these dates keep the time part
                        // (`yyyy-MM-dd HH:mm:ss`).
                        jData0["beginDate"] = Convert.ToDateTime(drow["PreExpiry"]).ToString("yyyy-MM-dd HH:mm:ss");//月卡期限开始日期
                        jData0["endDate"] = Convert.ToDateTime(drow["CurExpiry"]).ToString("yyyy-MM-dd HH:mm:ss");//月卡期限截止日期
                        jData0["billSN"] = drow["BillSN"].ToString(); //缴费流水号
                        BillLst.Add(jData0);
                    }
                    jData["billLst"] = BillLst;
                }

                res.Data = jData;
                res.Message = "查询成功";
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
