/*
 * Answers an e-invoice open request by creating a calculator from a new ParkFactory and returning
 * whatever packet its OpenEInvoice builds from the unchanged request.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Charge;
using ALROREN.Service.Configurations;


namespace ALROREN.Service.Handlers.Customs
{
    public class CatEInvoiceOpenHandler: HandlerBase
    {
        public CatEInvoiceOpenHandler(ServiceItemElement config) : base(config)
        { }

        public override JsonPacket Handle(JsonPacket req)
        {
            ParkFactory factory = new ParkFactory();
            CalcBase calcBase= factory.CreateCalculator();
            JsonPacket ret = calcBase.OpenEInvoice(req);
            return ret;
        }
    }
}
