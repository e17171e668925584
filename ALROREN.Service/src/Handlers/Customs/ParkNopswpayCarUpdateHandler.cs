/*
 * Pushes a plate's no-password payment state to the car service and reports whether the car is in
 * the park. Handle requires plateNo, payStatus and signStatus and takes plateColor and payMethod
 * as optional. It then calls SyncNopswPayCarStatus followed by HasInPark.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park.Car;
using ALROREN.Park;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkNopswpayCarUpdateHandler : HandlerBase
    {
        public ParkNopswpayCarUpdateHandler(ServiceItemElement config)
            : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {
           
            ResJsonPacket json = new ResJsonPacket();

            #region  输入参数校验
            string plateNo = "";
            string plateColor = "";
            // payMethod defaults to 1 and plateColor to empty when the request omits them.
            int payStatus = 0, signStatus=0,payMethod=1;
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                plateNo = req.Data["plateNo"].ToString();

            }
            else
            {
                return new ResJsonPacket(false, 500, "车牌号不能为空");  
            }

            if (req.Data["payStatus"] == null || !int.TryParse(req.Data["payStatus"].ToString(), out payStatus))
            {
                return new ResJsonPacket(false, 500, "车辆代扣状态输入参数无效");
            }
            if (req.Data["signStatus"] == null || !int.TryParse(req.Data["signStatus"].ToString(), out signStatus))
            {
                return new ResJsonPacket(false, 500, "车辆签约状态输入参数无效");
            }

            if (req.Data["plateColor"] != null && req.Data["plateColor"].ToString() != "")
            {
                plateColor = req.Data["plateColor"].ToString();

            }
            if (req.Data["payMethod"] != null && req.Data["payMethod"].ToString() != "")
            {
                // Convert.ToInt32 throws on non-numeric text, and this is outside the try block,
                // so the exception leaves Handle instead of producing a 500 packet.
                payMethod = Convert.ToInt32(req.Data["payMethod"].ToString());
            }

            #endregion
           
            try
            {
                ParkFactory fac = new ParkFactory();
                ICarService  carServcie = fac.GetService<ICarService>();
                carServcie.SyncNopswPayCarStatus(false,plateNo,payStatus,signStatus,plateColor,payMethod);
                // Status is true on both paths once the sync call returns; code 200 means
                // HasInPark found the plate, and 700 means it did not.
                if (carServcie.HasInPark(plateNo))
                {
                    json.Code = 200;
                }
                else
                {
                    json.Code = 700;
                }
                json.Status = true;
            }
            catch (Exception ex)
            {
                // A failure in the sync call or the lookup gives code 500 with the exception
                // message.
                json.Code = 500;
                json.Status = false;
                json.Message = ex.Message;
            }

            return json;
        }

    }
}
