/*
 * Builds the JSON shape returned for a car-location query: resCode and resMsg are always written,
 * and a data node holding count and list is added only when at least one car position exists. Each
 * list entry repeats the packet's ParkId and ParkName next to the car's area, space, floor, plate,
 * image and parking minutes.
 */
namespace ALROREN.Service.Handlers.Customs
{
  using System.Collections.Generic;
  using Newtonsoft.Json.Linq;
  using ALROREN.Center.Comm;
  using ALROREN.Park.Car;

  public class AlvebexGetCarLocInfoListResJsonPacket : AlvebexResJsonPacket
  {
    private List<CarPositionInfo> carPositionInfos;

    public List<CarPositionInfo> CarPositionInfos { get => carPositionInfos; set => carPositionInfos = value; }

    public override JObject ToJObject()
    {
      JObject jo = new JObject();
      // With a null or empty list the data key is left out entirely rather than written as an
      // empty list.
      if (this.CarPositionInfos != null && this.CarPositionInfos.Count > 0)
      {
        JObject jobody = new JObject();
        jo["data"] = jobody;
        jobody["count"] = this.CarPositionInfos.Count;
        JArray jarr = new JArray();
        jobody["list"] = jarr;
        foreach (CarPositionInfo item in this.CarPositionInfos)
        {
          JObject carjo = new JObject();
          carjo["parkId"] = this.ParkId;
          carjo["parkName"] = this.ParkName;
          carjo["area"] = item.AreaName;
          carjo["spaceNo"] = item.ParkLotName;
          carjo["floorName"] = item.FloorName;
          carjo["plateNo"] = item.LicensePlate;
          carjo["carImage"] = item.ImgUrl;

          // entryTime is left out when the entry date is empty, so readers of this JSON must treat
          // it as optional.
          if (!DateUtil.IsEmpty(item.EnterDate))
          {
            carjo["entryTime"] = DateUtil.Format(item.EnterDate);
          }

          carjo["parkMinutes"] = item.ParkTime.ToString();
          jarr.Add(carjo);
        }
      }

      jo["resCode"] = this.ResCode;
      jo["resMsg"] = this.ResMsg;
      return jo;
    }
  }
}
