using tordenia.os.CATone.CardReader;
using CA.Center.Comm;
using CA.Center.Comm.Packets;
using CA.Center.Configurations;
using CA.Center.WSProxy;
using CA.Center.WSProxy.CatOne;
using ALROREN.Park.Car;
using log4net;
using CA.Pub;
using CA.Pub.SysInfoSet;
using CA.Acss.Log;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using CA.Overlap.Entity;
using CA.Overlap.BLL.InterfaceSet;
using CA.Overlap.Service.InOutProcess;
using CA.Center.WSModel;

using Newtonsoft.Json.Linq;

using CA.Center.WSProxy.ShakeWebService;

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
            var jarr = JArray.Parse(jsonStr);

            if (jarr != null)
            {
                data.Data = jarr;
            }

            return data;
        }

    }
}
