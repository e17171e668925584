/*
 * Registers a quick walk-in guest without reading anything from the request. It looks up the
 * configured default visited user and takes the host ID, company ID and cell ID from that user. It
 * then calls the registration web service with fixed guest details that stay valid until the end
 * of today. The service's JSON reply becomes the response packet: the QR code and order number on
 * success, or the service's description as the error message on failure.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub;
using ALROREN.Pub.Room;
using ALROREN.Pub.User;
using Newtonsoft.Json.Linq;
using System;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 快速登记访客
    /// </summary>
    public class GuestOrderAddQuicklyHandler : HandlerBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config">配置对象</param>
        public GuestOrderAddQuicklyHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>返回的Json对象</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            int subOrderType = 2;  //访客预约类型（2代表快速预约）
            string adminID = null; //发起人ID
            string guestName = "访客";         //访客姓名
            int gender = 1; //性别
            string mobile = null;  //手机
            int BusType = 2; //业务类型,1表示创建在线访客预约 , 2表示创建快速访客预约 , 3表示创建单位参观访客预约
            // A new GUID with the hyphens removed, giving a 32-character hex sub-order ID that
            // differs on each call.
            string subOrderID = Guid.NewGuid().ToString().Replace("-", ""); //子预约编号
            string address = null; //搭乘车辆出发地
            string QRStr = null; //二维码
            string comment = "快速访客登记"; //备注
            DateTime beginTime = DateTime.Now;
            // Validity ends at 23:59:59 on the start day, e.g. a registration at 14:30 stays valid
            // until 23:59:59 on the same date.
            DateTime endTime = beginTime.Date.AddHours(23).AddMinutes(59).AddSeconds(59); //结束时间
            string carLicense = null; //车牌
            int cellID = 0; //受访单元ID
            int cmpanyID = 0; //受访单位ID
            string createUID = null;

            PubFactory factory = new PubFactory();
            var userService = factory.GetService<IUserService>();
            UserModel defaultVisitedUser = null;
            try
            {
                //获取默认受访人
                defaultVisitedUser = userService.GetDefaultVisitedUser();
            }
            catch (Exception)
            {
                // Any lookup failure is replaced by a fixed message, so the detail of the original
                // exception is not passed on.
                throw new Exception("获取默认受访人时出现错误");
            }
            if (defaultVisitedUser == null)
            {
                throw new Exception("未设置默认受访人");
            }
            else
            {
                adminID = defaultVisitedUser.UserNo;  //发起人ID
                // The company ID is parsed from the user's company name field, and if that is not
                // an integer, cmpanyID stays 0.
                int.TryParse(defaultVisitedUser.CompanyName, out cmpanyID);   //受访单位ID
                // The cell ID is looked up only for a positive room ID; otherwise, or if no room
                // is found, it stays 0.
                if (defaultVisitedUser.RoomID > 0)
                {
                    try
                    {
                        //根据默认受访人所在单元ID查找房间信息，获取受访单元ID
                        var roomService = factory.GetService<IRoomService>();
                        var roomInfo = roomService.GetRoomInfo(defaultVisitedUser.RoomID);
                        if (roomInfo != null)
                        {
                            cellID = roomInfo.CellID;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed room lookup is only logged, and registration goes on with
                        // cellID 0.
                        Logger.GetRoot().Warn("获取受访单元时出现错误");
                    }
                }
            }
            ResJsonPacket resJson = new ResJsonPacket();

            ALROREN.Center.WSProxy.ShakeWebService.ShakeSoapClient cli = ALROREN.Center.WSProxy.WSProxyFactory.GetShakeWebService();
            // Arguments are positional and must follow the service signature; mobile, address, QR
            // string, plate and creator ID are all sent as null.
            string jsonMsg = cli.RegisterGuest2(subOrderType,
                                                   adminID,
                                                   createUID,
                                                   guestName,
                                                   gender,
                                                   BusType,
                                                   subOrderID,
                                                   mobile,
                                                   address,
                                                   QRStr,
                                                   comment,
                                                   beginTime,
                                                   endTime,
                                                   carLicense,
                                                   cellID,
                                                   cmpanyID);

            var jRet = Newtonsoft.Json.Linq.JObject.Parse(jsonMsg);
            // Result is compared as a string, so only "1" counts as success; on success, Data
            // carries the QR code and Desc the order number.
            if (jRet["Result"].ToString() == "1")
            {
                //成功
                resJson.Code = 200;
                resJson.Status = true;
                resJson.Data = new JObject();
                resJson.Data["qrcode"] = jRet["Data"].ToString();
                resJson.Data["orderNo"] = jRet["Desc"].ToString();
            }
            else
            {
                //失败
                resJson.Code = 500;
                resJson.Status = false;
                // On failure, Desc holds the error text that is returned to the caller.
                resJson.Message = jRet["Desc"].ToString();
            }
            return resJson;
        }
    }
}
