/*
 * Handles a notice that an electronic invoice has been reversed by clearing that invoice from the
 * parking database. It deletes the reversal and invoice-goods rows for the invoice id, then sets
 * EInvoiceID to NULL on order, in/out, charge and monthly-charge rows that match the order number.
 * Input problems return 500 packets instead of throwing. All statements run as one SQL batch
 * through a DbContext on the handler's connection.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using TordeNia.Common.Data;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 通知车场电子发票红冲结果处理器
    /// </summary>
    public class ParkEInvoiceRedNoticeHandler : HandlerBase
    {

        public ParkEInvoiceRedNoticeHandler(ServiceItemElement config)
            : base(config)
        {

        }
        /// <summary>
        /// 处理业务
        /// </summary>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            // Unlike the other handlers' parameter checks, a null Data here returns an error
            // packet rather than throwing.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            string orderNo = "";
            string eInvoiceID = "";

            if (req.Data["orderNo"] == null || req.Data["orderNo"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "订单号为空");
            }
            else
            {
                orderNo = req.Data["orderNo"].ToString();
            }
            if (req.Data["eInvoiceID"] == null || req.Data["eInvoiceID"].ToString() == "")
            {
                return new ResJsonPacket(false, 500, "发票记录ID为空");
            }
            else
            {
                eInvoiceID = req.Data["eInvoiceID"].ToString();
            }
            long eInvoiceNo;
            // A value such as "12a" is rejected here, and the SQL receives the parsed number
            // rather than the raw request string.
            if (!long.TryParse(eInvoiceID, out eInvoiceNo))
            {
                return new ResJsonPacket(false, 500, "发票记录ID无效");
            }
            try
            {
                DbContext db = new DbContext(this.Conn);

                // The invoice id goes in unquoted as {0}, and the order number goes inside quotes
                // as {1} with single quotes doubled, so O'1 becomes O''1 in the literal. Pay_Order
                // and Pay_OrderHistory are matched on OrderNo; the park tables are matched on
                // BillSN.
                string sql = string.Format(
                                            @"DELETE FROM Pay_RedEInvoice WHERE eInvoiceID = {0} ; DELETE FROM Pay_EInvoiceGoods WHERE eInvoiceID = {0};
                  UPDATE Pay_Order SET EInvoiceID=NULL WHERE OrderNo='{1}';
                  UPDATE Pay_OrderHistory SET EInvoiceID=NULL WHERE OrderNo='{1}';
                  UPDATE Park_InOutDataDetail SET EInvoiceID=NULL WHERE BillSN='{1}';
                  UPDATE Park_InOutDataDetail2 SET EInvoiceID=NULL WHERE BillSN='{1}';
                  UPDATE Park_InChargeCenter SET EInvoiceID=NULL WHERE BillSN='{1}';
                  UPDATE Park_InOutChargeCenter SET EInvoiceID=NULL WHERE BillSN='{1}';
                  UPDATE Park_MonthlyCharge SET EInvoiceID=NULL WHERE BillSN='{1}' "
                                            , eInvoiceNo, orderNo.Replace("'", "''")
                                            );
                int r = db.Excute(sql);
                // r is whatever Excute returns for the whole batch, and any positive value is
                // treated as success, so one affected row in any of the statements is enough.
                if (r > 0)
                {
                    res.Status = true;
                    res.Message = string.Format("通知车场电子发票红冲结果 RInvoiceID ->{0} , OrderNo -> {1} 成功", eInvoiceID, orderNo);
                    res.Code = 200;
                }
                else
                {
                    res.Message = string.Format("通知车场电子发票红冲结果RInvoiceID ->{0} , OrderNo -> {1} 失败", eInvoiceID, orderNo);
                    res.Code = 500;
                }

            }
            catch (Exception ex)
            {
                // Database errors are logged and the exception message is returned with code 500.
                Logger.GetRoot().Error("通知车场电子发票红冲结果时出现错误", ex);
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
    }
}
