/*
 * Relays a car park's electronic-invoice result notice to the charge calculator. Handle builds a
 * ParkFactory, gets a calculator from it and passes the request packet to
 * NoticeEInvoiceOpenResult, returning that packet as is; no request fields are checked here.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using ALROREN.Park.Car;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkEInvoiceOpenNoticeHandler : HandlerBase
    {
        /// <summary>
        /// 车场开具电子发票结果通知
        /// </summary>
        /// <param name="config"></param>
        public ParkEInvoiceOpenNoticeHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 车场开具电子发票结果通知
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ParkFactory factory = new ParkFactory();
            ALROREN.Park.Charge.CalcBase charge = factory.CreateCalculator();
            return charge.NoticeEInvoiceOpenResult(req);
        }
    }
}
