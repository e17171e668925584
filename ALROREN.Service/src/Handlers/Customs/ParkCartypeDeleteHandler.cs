/*
 * Deletes a charge car type by id. Missing ids, unknown types and types still bound return a 500
 * packet right away. Exceptions from the car service become code 500 carrying the exception
 * message.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using System.Web;

namespace ALROREN.Service.Handlers.Customs {
    public class ParkCartypeDeleteHandler : HandlerBase {
        public ParkCartypeDeleteHandler(ServiceItemElement config) : base(config) {
            
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(JsonPacket req) {

            ResJsonPacket res = new ResJsonPacket();

            if (req.Data == null) {
                throw new Exception("请求参数为空");
            }

            int cartypeid;

            if (req.Data["carTypeId"] != null && req.Data["carTypeId"].ToString() != "") {
                // Convert.ToInt32 runs outside the try, so non-numeric input throws to the caller.
                cartypeid = Convert.ToInt32(req.Data["carTypeId"].ToString());
            } else {
                return new ResJsonPacket(false, 500, "车型编号不能为空");
            }

            try {
                ALROREN.Park.ParkFactory factory = new ALROREN.Park.ParkFactory();
                ALROREN.Park.Car.ICarService carService = factory.GetService<ALROREN.Park.Car.ICarService>();

                ALROREN.Park.Car.CarTypeModel model = carService.GetCartype(cartypeid);
                if (model == null) {
                    return new ResJsonPacket(false, 500, "该车型名称不存在");
                }

                if (carService.IsCartypeBind(cartypeid)) {
                    return new ResJsonPacket(false, 500, "该收费车型已被绑定，不允许修改！");
                }

                // The delete is by the type's name, not its id; if it reports zero rows, the
                // packet goes back with none of its fields set here.
                if (carService.DeleteCarType(model.CarTypeName) > 0) {
                    res.Code = 200;
                    res.Status = true;
                    res.Message = "收费车型删除成功";
                }
            } catch (Exception e) {
                res.Code = 500;
                res.Status = false;
                res.Message = e.Message;
            }
            return res;
        }
    }
}
