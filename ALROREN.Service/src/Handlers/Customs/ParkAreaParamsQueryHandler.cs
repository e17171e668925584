/*
 * Answers a parking-area list query by reading area records from the car service and returning
 * them as a JSON array. A new ParkFactory supplies the ICarService, and each area becomes an
 * object with areaId, areaNo and chargeSeparate. A null or empty area list gives a failed packet
 * with code 500. Any exception while reading the areas is caught and reported in Message with code
 * 500.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkAreaParamsQueryHandler : HandlerBase
    {
        /// <summary>
        /// 分区列表查询
        /// </summary>
        /// <param name="config"></param>
        public ParkAreaParamsQueryHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 分区列表查询
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket response = new ResJsonPacket();
            JArray array = new JArray();
            try
            {
                // A new factory is created on every call; the handler holds no factory or service
                // of its own.
                ParkFactory factory = new ParkFactory();
                var carsrv = factory.GetService<ICarService>();
                var areas = carsrv.GetAreaInfo();
                //构造响应报文
                if (areas != null && areas.Count > 0)
                {
                    foreach (var item in areas)
                    {
                        JObject jobj = new JObject();
                        jobj["areaId"] = item.AreaID;
                        jobj["areaNo"] = item.AreaNo;
                        jobj["chargeSeparate"] = item.ChargeSeparate;
                        array.Add(jobj);
                    }
                    // Data, Status and Code are set only after the whole array is built, so an
                    // exception partway through the loop leaves them unset until the catch marks
                    // the response failed with code 500.
                    response.Data = array;
                    response.Status = true;
                    response.Code = 200;
                }
                    
                else
                    return new ResJsonPacket(false, 500, "车场分区列表查询为空");
            }
            catch (Exception ex)
            {
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }

            return response;
        }
    }
}
