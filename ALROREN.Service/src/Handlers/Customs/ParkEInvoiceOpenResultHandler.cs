/*
 * Looks up whether an electronic invoice has been issued for an order. The orderNo from the
 * request is passed to the park charge calculator, and the calculator's result is returned as text
 * together with the order number.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Charge;
using log4net;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 电子发票开票结果查询处理器
    /// </summary>
    public class ParkEInvoiceOpenResultHandler : HandlerBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config"></param>
        public ParkEInvoiceOpenResultHandler(Configurations.ServiceItemElement config)
            : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            //实例化返回对象
            var ret = new ResJsonPacket();

            // An absent Data object returns a 500 packet rather than throwing.
            if (req.Data == null)
            {
                return new ResJsonPacket(false, 500, "参数为空");
            }

            string orderNo = null;
            if (req.Data["orderNo"] != null)
            {
                orderNo = req.Data["orderNo"].ToString();
            }
            // A missing or empty orderNo returns 500 before any calculator is created.
            if (string.IsNullOrEmpty(orderNo))
            {
                return new ResJsonPacket(false, 500, "订单号为空");
            }

            try
            {
                var parkFactory = new ParkFactory();

                var calculator = parkFactory.CreateCalculator();

                //开票结果
                var EInvoiceOpenResult = calculator.CheckEInvoiceOpenResult(orderNo);

                ret.Data = new JObject();
                ret.Data["orderNo"] = orderNo;
                // The result goes through ToString, so the client receives its string form.
                ret.Data["status"] = EInvoiceOpenResult.ToString();

                //返回值
                ret.Code = 200;  //标识200的OK状态码
                ret.Status = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as Code 500 with the exception message.
                Logger.GetRoot().Error("检查缴费记录的开票结果时出现错误：", ex);
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }

            return ret;
        }

    }
}
