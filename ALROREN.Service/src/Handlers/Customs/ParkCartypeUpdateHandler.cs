/*
 * Updates an existing charge car type from request fields. The name is required and identifies the
 * type, and other fields are copied only when present. Before saving, the car service checks the
 * single-default rule, that the name exists, and that the type is not bound.
 */
using System;
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 收费车型修改
    /// </summary>
    public class ParkCartypeUpdateHandler : HandlerBase
    {
        /// <summary>
        /// 初始化收费车型修改的新实例
        /// </summary>
        /// <param name="config">配置信息</param>
        public ParkCartypeUpdateHandler(Configurations.ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// 处理请求信息
        /// </summary>
        /// <param name="req">请求数据包</param>
        /// <returns>响应数据包</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resPack = new ResJsonPacket();
            if (req.Data == null)
            {
                throw new Exception("请求参数为空");
            }

            // Fields absent from the request keep CarTypeModel's defaults; the HasValue check
            // below shows that DefaultCharge is nullable.
            CarTypeModel carType = new CarTypeModel();

            //规范设置车场收费车型类型
            if (req.Data["carTypeName"] != null && req.Data["carTypeName"].ToString() != "")
            {
                carType.CarTypeName = req.Data["carTypeName"].ToString();
            }
            else
            {
                // A missing name returns a 500 response rather than throwing.
                return new ResJsonPacket(false, 500, "车型名称不能为空");
            }

            if (req.Data["carTypeId"] != null && req.Data["carTypeId"].ToString() != "")
            {
                // Field conversions run before the try block, so a malformed number such as "abc"
                // throws out of Handle. Convert.ToBoolean accepts only "true" or "false" in any
                // case, so a value like "1" also throws.
                carType.CarTypeID = Convert.ToInt32(req.Data["carTypeId"].ToString());
            }

            if (req.Data["height"] != null && req.Data["height"].ToString() != "")
            {
                carType.Height = Convert.ToDecimal(req.Data["height"].ToString());
            }

            if (req.Data["weight"] != null && req.Data["weight"].ToString() != "")
            {
                carType.Weight = Convert.ToDecimal(req.Data["weight"].ToString());
            }

            if (req.Data["defaultCharge"] != null && req.Data["defaultCharge"].ToString() != "")
            {
                carType.DefaultCharge = Convert.ToBoolean(req.Data["defaultCharge"].ToString());
            }

            if (req.Data["eTCCarType"] != null && req.Data["eTCCarType"].ToString() != "")
            {
                carType.ETCCarType = Convert.ToInt32(req.Data["eTCCarType"].ToString());
            }

            if (req.Data["auoIdentify"] != null && req.Data["auoIdentify"].ToString() != "")
            {
                carType.AuoIdentify = Convert.ToInt32(req.Data["auoIdentify"].ToString());
            }

            if (req.Data["timeLtd"] != null && req.Data["timeLtd"].ToString() != "")
            {
                carType.TimeLtd = Convert.ToBoolean(req.Data["timeLtd"].ToString());
            }

            if (req.Data["freeMin"] != null && req.Data["freeMin"].ToString() != "")
            {
                carType.FreeMin = Convert.ToInt32(req.Data["freeMin"].ToString());
            }

            if (req.Data["storedLtd"] != null && req.Data["storedLtd"].ToString() != "")
            {
                carType.StoredLtd = Convert.ToBoolean(req.Data["storedLtd"].ToString());
            }

            if (req.Data["plateColor"] != null && req.Data["plateColor"].ToString() != "")
            {
                carType.PlateColor = req.Data["plateColor"].ToString();
            }

            if (req.Data["notInCenterCharge"] != null && req.Data["notInCenterCharge"].ToString() != "")
            {
                carType.NotInCenterCharge = Convert.ToBoolean(req.Data["notInCenterCharge"].ToString());
            }

            if (req.Data["description"] != null && req.Data["description"].ToString() != "")
            {
                carType.Description = req.Data["description"].ToString();
            }

            try
            {
                ParkFactory pf = new ParkFactory();
                ICarService carService = pf.GetService<ICarService>();

                // Only one default charge type may exist. This is checked only when the request
                // sets defaultCharge to true, and the type that is already the default may keep it.
                if (carType.DefaultCharge.HasValue && carType.DefaultCharge.Value)
                {
                    // The request is rejected only when a default already exists and no type with
                    // this same name is that default. For example, if "Small" is the default,
                    // setting the default on "Small" passes but setting it on "Large" fails.
                    if (carService.ExistsDefaultCarType() && !carService.GetCartype().Exists(c => c.CarTypeName == carType.CarTypeName && c.DefaultCharge == true))
                    {
                        return new ResJsonPacket(false, 500, "默认车型系统内只允许存在一个");
                    }
                }

                // Existence is checked by name, while the binding check below uses CarTypeID.
                if (!carService.ExistsCarType(carType.CarTypeName))
                {
                    return new ResJsonPacket(false, 500, "该车型名称不存在");
                }

                //判断该车型是否已被绑定
                if (carService.IsCartypeBind(carType.CarTypeID))
                {
                    return new ResJsonPacket(false, 500, "该收费车型已被绑定，不允许修改！");
                }

                // If no row is updated, the response goes back without Code, Status or Message
                // being set here.
                int rows = carService.UpdateCarType(carType);
                if (rows > 0)
                {
                    resPack.Code = 200;
                    resPack.Status = true;
                    resPack.Message = "收费车型修改成功";
                }
            }
            catch (Exception exp)
            {
                resPack.Code = 500;
                resPack.Status = false;
                resPack.Message = exp.Message;
            }

            return resPack;
        }
    }
}
