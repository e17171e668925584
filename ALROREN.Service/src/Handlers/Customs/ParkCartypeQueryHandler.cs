/*
 * Answers charge car-type queries from the park's ICarService, obtained through ParkFactory. With
 * no carTypeID, or carTypeID 0, it returns every car type as a JSON array with all fields. With a
 * positive ID it returns a single object, either full or cut down to ID, name, default charge and
 * ETC type, depending on isDetails. A negative ID passes validation but matches neither branch, so
 * the untouched initial response is returned.
 */
namespace ALROREN.Service.Handlers.Customs
{
  using System;
  using ALROREN.Service.Configurations;
  using ALROREN.Park;
  using ALROREN.Park.Car;
  using System.Collections.Generic;
  using tordenia.os.Util;
  using ALROREN.Center.Comm.Packets;
  using Newtonsoft.Json;
  using TordeNia;
  using Newtonsoft.Json.Linq;
  using ALROREN.Center.Comm;

  /// <summary>
  /// 收费车型查询处理器
  /// </summary>
  public class ParkCartypeQueryHandler : HandlerBase
  {
    /// <summary>
    /// 初始化类<see cref="ParkCartypeQueryHandler"/>
    /// </summary>
    /// <param name="config"></param>
    public ParkCartypeQueryHandler(ServiceItemElement config)
      : base(config)
    {
    }

    /// <summary>
    /// 处理收费车型查询的请求
    /// </summary>
    /// <param name="req">请求包</param>
    /// <returns></returns>
    public override JsonPacket Handle(JsonPacket req)
    {

      ResJsonPacket res = new ResJsonPacket();
      JArray jArray = new JArray();
      int CarTypeId = 0;
      bool isDetails = false;

      // Both fields are optional: absent means 0 and false, but a value that is present and does
      // not parse is rejected. isDetails goes through bool.TryParse, so it accepts only true or
      // false text, in any letter case.
      if (req.Data["carTypeID"] != null && !int.TryParse(req.Data["carTypeID"].ToString(), out CarTypeId))
      {
        return new ResJsonPacket(false, 500, "车型编号输入参数无效");
      }
      if (req.Data["isDetails"] != null && !bool.TryParse(req.Data["isDetails"].ToString(), out isDetails))
      {
        return new ResJsonPacket(false, 500, "是否返回详细信息输入参数无效");
      }

      try
      {

        ParkFactory pf = new ParkFactory();
        ICarService cs = pf.GetService<ICarService>();

        // The list branch ignores isDetails and always writes every field for each car type.
        if (CarTypeId == 0)
        {
          List<CarTypeModel> ctms = cs.GetCartype();
          if (ctms != null && ctms.Count > 0)
          {
            foreach (CarTypeModel ctm in ctms)
            {
              JObject jCt = new JObject();
              jCt["carTypeName"] = ctm.CarTypeName;
              jCt["height"] = ctm.Height;//车型的高
              jCt["weight"] = ctm.Weight;//车型的宽
              jCt["defaultCharge"] = ctm.DefaultCharge;//车型的默认收费值
              jCt["eTCCarType"] = ctm.ETCCarType;//ETC车型
              jCt["auoIdentify"] = ctm.AuoIdentify;//相同车型标识
              jCt["timeLtd"] = ctm.TimeLtd;//时间限制
              jCt["freeMin"] = ctm.FreeMin;//免费时长
              jCt["storedLtd"] = ctm.StoredLtd;//存储车辆的上限
              jCt["plateColor"] = ctm.PlateColor;//车牌颜色
              jCt["notInCenterCharge"] = ctm.NotInCenterCharge;//表示系统内无此车辆的人的费用
              jCt["description"] = ctm.Description;//备注
              jCt["CarTypeID"] = ctm.CarTypeID;
              jArray.Add(jCt);
            }
            res.Data = jArray;
            res.Status = true;
            res.Code = 200;
          }
          else
          {
            // A null or empty list from the service is reported as a 500 failure rather than as an
            // empty array.
            return new ResJsonPacket(false, 500, "收费车型为空");
          }
        }
        // This is a separate if, not an else, but after the list branch CarTypeId is still 0, so
        // only one branch runs per request.
        if (CarTypeId > 0)
        {
          CarTypeModel ctm = cs.GetCartype(CarTypeId);
          if (ctm != null)
          {
            JObject jCt = new JObject();
            if (isDetails)
            {
              jCt["carTypeName"] = ctm.CarTypeName;
              jCt["height"] = ctm.Height;//车型的高
              jCt["weight"] = ctm.Weight;//车型的宽
              jCt["defaultCharge"] = ctm.DefaultCharge;//车型的默认收费值
              jCt["eTCCarType"] = ctm.ETCCarType;//ETC车型
              jCt["auoIdentify"] = ctm.AuoIdentify;//相同车型标识
              jCt["timeLtd"] = ctm.TimeLtd;//时间限制
              jCt["freeMin"] = ctm.FreeMin;//免费时长
              jCt["storedLtd"] = ctm.StoredLtd;//存储车辆的上限
              jCt["plateColor"] = ctm.PlateColor;//车牌颜色
              jCt["notInCenterCharge"] = ctm.NotInCenterCharge;//表示系统内无此车辆的人的费用
              jCt["description"] = ctm.Description;//备注
              jCt["CarTypeID"] = ctm.CarTypeID;
            }
            else
            {
              // The short form carries only ID, name, default charge and ETC type.
              jCt["CarTypeID"] = ctm.CarTypeID;
              jCt["carTypeName"] = ctm.CarTypeName;
              jCt["defaultCharge"] = ctm.DefaultCharge;
              jCt["eTCCarType"] = ctm.ETCCarType;
            }
            res.Data = jCt;
            res.Status = true;
            res.Code = 200;
          }
          else
          {
            // A positive ID with no matching car type gets its own message, distinct from the
            // empty-list case.
            return new ResJsonPacket(false, 500, "查询收费车型为空");
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions from the factory or the service become a 500 response carrying the exception
        // text.
        res.Code = 500;
        res.Status = false;
        res.Message = ex.Message;
      }
      return res;
    }
  }
}
