/*
 * Answers the request by asking the ShakeWebService proxy for the door Bluetooth list, parsing the
 * returned text as a JSON array and sending it back as the data of a success packet with code 200;
 * the incoming packet's contents are not read.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Center.Configurations;
using ALROREN.Center.WSProxy;
using ALROREN.Park.Car;
using log4net;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using ALROREN.Center.WSModel;

using Newtonsoft.Json.Linq;

using ALROREN.Center.WSProxy.ShakeWebService;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 门禁蓝牙列表处理器
    /// </summary>
    public class AcssDoorBluetoothListHandler : HandlerBase
    {
        public AcssDoorBluetoothListHandler(ServiceItemElement config)
            : base(config)
        {
        }


        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket data = new ResJsonPacket();
            data.Code = 200;
            data.Status = true;

            ShakeSoapClient svc = WSProxyFactory.GetShakeWebService();

            string jsonStr = svc.GetDoorBluetooth();
            // JArray.Parse throws when the service text is not a JSON array, and that exception is
            // not caught here, so it leaves Handle.
            var jarr = JArray.Parse(jsonStr);

            if (jarr != null)
            {
                data.Data = jarr;
            }

            return data;
        }

    }
}
