/*
 * Adds a plate to the no-password payment car list through the car service. Handle reads the
 * plate, optional plate color, payment status, optional creation time and optional pay method. It
 * returns a failure packet at the first invalid input, then refuses a plate already on the list
 * before adding it.
 */
using System;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;
using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm;
using ALROREN.Park;
using ALROREN.Park.Car;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkNopswpayCarAddHandler: HandlerBase
    {
        public ParkNopswpayCarAddHandler(ServiceItemElement config)
            : base(config)
        {
        }
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resJson = new ResJsonPacket();
            int payStatus;
            string plateNo = "";
            string plateColor = "";
            // Defaults used when the request omits them: pay method 1 and the current time as
            // creation time.
            int payMethod = 1;
            DateTime createtime = DateTime.Now;
            if (req.Data["plateNo"] != null && req.Data["plateNo"].ToString() != "")
            {
                plateNo = req.Data["plateNo"].ToString();
            }
            else
            {
                return new ResJsonPacket(false, 500, "车牌号不能为空");
            }
            if (req.Data["plateColor"] != null && req.Data["plateColor"].ToString() != "")
            {
                plateColor = req.Data["plateColor"].ToString();
            }
            // payStatus is required and must be an integer; because of the else-if, the creation
            // time is checked only after payStatus has passed.
            if (req.Data["payStatus"] == null || !int.TryParse(req.Data["payStatus"].ToString(),out payStatus))
            {
                return new ResJsonPacket(false, 500, "车辆代扣状态输入参数无效");
            }
            else if(req.Data["crateDateTime"] != null && req.Data["crateDateTime"].ToString() != "" && !DateTime.TryParseExact(req.Data["crateDateTime"].ToString(), "yyyy-MM-dd HH:mm:ss", new System.Globalization.CultureInfo("zh-CN", true), System.Globalization.DateTimeStyles.None, out  createtime))
            {
                 // A given creation time must match yyyy-MM-dd HH:mm:ss exactly, parsed with the
                 // zh-CN culture.
                 return new ResJsonPacket(false, 500, "非法的创建时间格式");
            }
            if (req.Data["payMethod"] != null && req.Data["payMethod"].ToString() != "")
            {
                payMethod = Convert.ToInt32(req.Data["payMethod"].ToString());
            } 
            try
            {
                ParkFactory factory = new ParkFactory();
                ICarService carService = factory.GetService<ICarService>();
                //如果该名单存在报错（增加的时候车辆本身会判断是否该车辆在内外场已存在，这里只需判断自身是否已存在）
                if (carService.ExistsNopswPayCar(plateNo))
                {
                    // Thrown inside the try block, so a plate already on the list comes back as
                    // Code 500 with this message.
                    throw new Exception("该无感支付车辆已存在，请重新输入");
                }
                int num = carService.AddNopswPayCar(plateNo, payStatus, createtime, plateColor, payMethod);
                // Success is reported only when the add returns a count above zero; otherwise Code
                // and Status are not set here.
                if (num > 0)
                {
                    resJson.Code = 200;
                    resJson.Status = true;
                }
            }
            catch (Exception e)
            {
                resJson.Code = 500;
                resJson.Status = false;
                resJson.Message = e.Message;
            }
            return resJson;
        }
    }
}
