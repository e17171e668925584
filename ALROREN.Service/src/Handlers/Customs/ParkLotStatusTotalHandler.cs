/*
 * Reports parking-space counts, either as a single car-park-wide summary or as a list per area,
 * depending on the request's totalArea flag. Both paths read their figures from an ICarService
 * obtained from a new ParkFactory. The plain forms write counts as strings, while the detailed
 * form built by ConvertTo writes numeric JSON values. Any exception from the service becomes a 500
 * packet.
 */
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using ALROREN.Service.Configurations;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 车位统计处理器
    /// </summary>
    public class ParkLotStatusTotalHandler : HandlerBase
    {
        public ParkLotStatusTotalHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket res = new ResJsonPacket();
            res.Code = 200;
            res.Status = true;
            string includeDetails = "";
            bool area = false;
            // Data is optional; without it both options keep their defaults and the plain summary
            // is returned.
            if (req.Data != null && req.Data["includeDetails"] != null)
            {
                includeDetails = req.Data["includeDetails"].ToString();
            }
            // Only the exact string "1" selects the per-area list; any other value, such as
            // "true", falls through to the summary.
            if (req.Data != null && req.Data["totalArea"] != null && req.Data["totalArea"].ToString() == "1")
                area = true;
            try
            {
                if (area)
                {
                    res.Data = GetTotalArea();
                }
                else
                {
                    res.Data = GetTotalAll(includeDetails);
                }
            }
            catch (Exception ex)
            {
                res.Code = 500;
                res.Status = false;
                res.Message = ex.Message;
            }
            return res;
        }
        private JObject GetTotalAll(string includeDetails)
        {
            ParkFactory fac = new ParkFactory();
            ICarService carService = fac.GetService<ICarService>();
            ParkLotSurplusInfo totalInfo = null;
            totalInfo = carService.GetParkLotSurplusInfo(-1);
            JObject total = null;
            // Only includeDetails "1" returns the detailed object; any other value, including
            // empty, builds a two-field object with string values.
            if (includeDetails == "1")
            {
                total = this.ConvertTo(totalInfo);
            }
            else
            {
                total = new JObject();
                // A null summary yields "0" for both fields instead of an error.
                if (totalInfo == null)
                {
                    total["total"] = "0";
                    total["remain"] = "0";
                }
                else
                {
                    total["total"] = totalInfo.Total.ToString();
                    total["remain"] = totalInfo.UseLotNow.ToString(); ;
                }
            }
            return total;
        }

        /// <summary>
        /// 分区车位总数
        /// </summary>
        /// <returns>所有分区车位总数</returns>
        private JToken GetTotalArea()
        {
            ParkFactory fac = new ParkFactory();
            ICarService carService = fac.GetService<ICarService>();
            var parkList = carService.GetParkLotSurplusInfos();
            // When there are no areas, Data is null and the status stays 200 instead of returning
            // an empty array.
            if(parkList==null || parkList.Count==0)
                return null;

            JArray totalArr = new JArray();
            JObject tmp = null;
            // Each area becomes one object with areaID, areaName taken from AreaNo, total and
            // remain, all as strings, in the order the service returned them.
            foreach (var englib in parkList)
            {
                tmp = new JObject();
                tmp["areaID"] = englib.AreaId.ToString();
                tmp["areaName"] = englib.AreaNo;
                tmp["total"] = englib.Total.ToString();
                tmp["remain"] = englib.UseLotNow.ToString(); ;
                totalArr.Add(tmp);
            }
            return totalArr;
        }

        /// <summary>
        /// Builds the detailed form with numeric values. remainReserv is Reserve minus ReservUse,
        /// so 10 reserved spaces with 3 in use gives 7.
        /// </summary>
        protected JObject ConvertTo(ParkLotSurplusInfo item)
        {
            JObject obj = new JObject();
            obj["total"] = item.Total;
            obj["remain"] = item.UseLotNow;
            obj["tempNumber"] = item.TempNumber;
            obj["useLotNow"] = item.UseLotNow;
            obj["reserve"] = item.Reserve;
            obj["remainReserv"] = item.Reserve - item.ReservUse;
            return obj;
        }
    }
}
