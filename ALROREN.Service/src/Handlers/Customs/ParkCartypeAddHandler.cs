/*
 * Adds a charging car type. It reads and validates the request fields, then inserts a CarTypeModel
 * through ICarService inside a factory transaction. All parsing happens before the transaction
 * opens, so a bad field returns a 500 packet before the database is involved. Inside the
 * transaction it refuses a second default type and a duplicate name, rolling back before each of
 * those early returns. After the insert, the transaction is committed only when the response
 * Status is true; a non-positive id or any exception leads to rollback. On success the new id is
 * returned as carTypeId.
 */
using System;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Park;
using ALROREN.Park.Car;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkCartypeAddHandler : HandlerBase
    {
        /// <summary>
        /// 新增收费车型
        /// </summary>
        /// <param name="config"></param>
        public ParkCartypeAddHandler(ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 新增收费车型
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket response = new ResJsonPacket();

            #region 参数定义


            // cartypeName has no initial value because it is required; every other field keeps the
            // value below when its key is absent from the request.
            string cartypeName;
            decimal height = 0;
            decimal weight = 0;
            bool defaultCharge = false;
            int etcCarType = 0;
            int auoIdentify = 0;
            bool timeLtd = false;
            int freeMin = 0;
            bool storedLtd = false;
            string plateColor = null;
            bool notInCenterCharge = false;
            string description = null;

            #endregion

            //1、参数验证
            if (req.Data == null)
            {
                // Thrown before the try block, so it reaches the caller instead of becoming a 500
                // response.
                throw new Exception("请求参数为空");
            }

            // A present but empty name counts as missing, e.g. "carTypeName": "" returns the name
            // error.
            if (req.Data["carTypeName"] != null && req.Data["carTypeName"].ToString() != "")
            {
                cartypeName = req.Data["carTypeName"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "车型名称不能为空");
            }

            if (req.Data["height"] != null)
            {
                // Optional fields are parsed from the token's string form. A key present with an
                // unparsable value, e.g. "abc", rejects the whole request, while a missing key
                // keeps 0.
                if (!decimal.TryParse(req.Data["height"].ToString(), out height))
                {
                    return new ResJsonPacket(false, 500, "高度输入参数无效");
                }
            }
            if (req.Data["weight"] != null)
            {
                if (!decimal.TryParse(req.Data["weight"].ToString(), out weight))
                {
                    return new ResJsonPacket(false, 500, "重量输入参数无效");
                }
            }
            if (req.Data["defaultCharge"] != null)
            {
                // bool.TryParse accepts only "true" or "false" in any letter case, so values such
                // as 1 or "yes" are rejected.
                if (!bool.TryParse(req.Data["defaultCharge"].ToString(), out defaultCharge))
                {
                    return new ResJsonPacket(false, 500, "是否默认车型输入参数无效");
                }
            }
            if (req.Data["eTCCarType"] != null)
            {
                if (!int.TryParse(req.Data["eTCCarType"].ToString(), out etcCarType))
                {
                    return new ResJsonPacket(false, 500, "对应ETC车型输入参数无效");
                }
            }
            if (req.Data["auoIdentify"] != null)
            {
                if (!int.TryParse(req.Data["auoIdentify"].ToString(), out auoIdentify))
                {
                    return new ResJsonPacket(false, 500, "自动识别编号输入参数无效");
                }
            }
            if (req.Data["timeLtd"] != null)
            {
                if (!bool.TryParse(req.Data["timeLtd"].ToString(), out timeLtd))
                {
                    return new ResJsonPacket(false, 500, "是否时限卡收费车型输入参数无效");
                }
            }
            if (req.Data["freeMin"] != null)
            {
                if (!int.TryParse(req.Data["freeMin"].ToString(), out freeMin))
                {
                    return new ResJsonPacket(false, 500, "时限卡免费时长输入参数无效");
                }
            }
            if (req.Data["storedLtd"] != null)
            {
                if (!bool.TryParse(req.Data["storedLtd"].ToString(), out storedLtd))
                {
                    return new ResJsonPacket(false, 500, "是否储值卡收费车型输入参数无效");
                }
            }
            // plateColor and description get no format check; an empty string is stored as null.
            if (req.Data["plateColor"] != null && req.Data["plateColor"].ToString() != "")
            {
                plateColor = req.Data["plateColor"].ToString();
            }
            if (req.Data["notInCenterCharge"] != null)
            {
                if (!bool.TryParse(req.Data["notInCenterCharge"].ToString(), out notInCenterCharge))
                {
                    return new ResJsonPacket(false, 500, "中央收费是否允许使用输入参数无效");
                }
            }
            if (req.Data["description"] != null && req.Data["description"].ToString() != "")
            {
                description = req.Data["description"].ToString();
            }

            ParkFactory factory = new ParkFactory();
            // The existence checks and the insert below all run inside this one transaction, which
            // the end of the method commits or rolls back.
            factory.BeginTransaction();

            try
            {
                ICarService service = factory.GetService<ICarService>();
                //2、判断是否已经存在默认收费车型
                if (defaultCharge)
                {
                    // Checked only when the new type asks to be the default; a non-default type
                    // can be added while a default already exists.
                    if (service.ExistsDefaultCarType())
                    {
                        // These early returns roll back themselves because they skip the
                        // commit-or-rollback step at the end of the method.
                        factory.RollbackTransaction();
                        return new ResJsonPacket(false, 500, "默认车型系统内只允许存在一个");
                    }
                }
                //3、判断收费车型名称是否已经存在
                if (service.ExistsCarType(cartypeName))
                {
                    factory.RollbackTransaction();
                    return new ResJsonPacket(false, 500, "该车型名称已存在");
                }
                CarTypeModel model = new CarTypeModel
                {
                    CarTypeName = cartypeName,
                    Height = height,
                    Weight = weight,
                    DefaultCharge = defaultCharge,
                    ETCCarType = etcCarType,
                    AuoIdentify = auoIdentify,
                    TimeLtd = timeLtd,
                    FreeMin = freeMin,
                    StoredLtd = storedLtd,
                    PlateColor = plateColor,
                    NotInCenterCharge = notInCenterCharge,
                    Description = description
                };
                //4、插入收费车型
                int carTypeId = service.AddCarTyPe(model);

                //5、生成响应
                if (carTypeId > 0)
                {
                    // A positive id from AddCarTyPe is taken as a successful insert.
                    JObject data = new JObject();
                    data["carTypeId"] = carTypeId;

                    response.Data = data;
                    response.Code = 200;
                    response.Status = true;
                    response.Message = "收费车型新增成功";
                }
                else
                {
                    // Status false here makes the final step roll back the transaction.
                    response.Status = false;
                    response.Message = "数据库插入新增收费车型失败";
                }
            }
            catch (Exception ex)
            {
                response.Code = 500;
                response.Status = false;
                response.Message = ex.Message;
            }
            // Status is true only in the success branch, so both the failed-insert branch and the
            // catch end in rollback.
            if (response.Status)
            {
                factory.CommitTransaction();
            }
            else
            {
                factory.RollbackTransaction();
            }

            return response;
        }
    }
}
