/*
 * Answers a parking-lot information request with a JSON object. The object combines the configured
 * park name, address and coordinates with the total and in-use space counts from the car service.
 * Any exception during the lookup becomes a 500 response carrying the exception message. Otherwise
 * the response is 200 with the object as its data.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Service.Configurations;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs.Torrozo
{
    public class TorrozoParkLotInfoHandler : HandlerBase
    {
        public TorrozoParkLotInfoHandler(ServiceItemElement config)
            : base(config)
        {

        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            res.Code = 200;
            res.Status = true;
            try
            {
                res.Data = GetTotalAll();
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
 

        private JObject GetTotalAll()
        {
            ParkFactory factory = new ParkFactory();
            ICarService service = factory.GetService<ICarService>();
            ParkLotSurplusInfo srcObj = null;
           // The lookup result may be null; the branch below handles that case.
           srcObj = service.GetParkLotSurplusInfo(-1);
            JObject data = null;
            {
                data = new JObject();
                // The configuration values are placed in the object as returned, with no check for
                // missing keys.
                data["parkname"] = tordenia.os.Util.Config.Get("torrozo.parkname");
                data["parkadress"] = tordenia.os.Util.Config.Get("torrozo.parkadress");
                data["coordx"] = tordenia.os.Util.Config.Get("torrozo.coordx");
                data["coordy"] = tordenia.os.Util.Config.Get("torrozo.coordy");
                // With no lot information, both counts are reported as 0 rather than failing the
                // request.
                if (srcObj == null)
                {
                    data["parknum"] = 0;
                    data["parknumup"] = 0;
                }
                else
                {
                    data["parknum"] = srcObj.Total;
                    data["parknumup"] = srcObj.UseLotNow;
                }
            }
            return data;
        }
    }
}
