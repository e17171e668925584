/*
 * Checks a recommended-parking-spot request from Baidu, then shows the booking on the matching
 * booking display screen. The park_id is checked against the branch number from config section
 * "c". The order id, space name and timestamp are all required and are checked before any database
 * work. The booking is looked up through the handler's Conn. The parking space and its display are
 * looked up through the "DB1" connection string. The booking credential is then pushed to the
 * display through the file web service. Each lookup that fails returns its own ResCode, and
 * exceptions become ResCode 1.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;
using System.Web;

namespace ALROREN.Service.Handlers.Customs {
    public class BaiduRecommendCarPortSyncHandler : HandlerBase {
        public BaiduRecommendCarPortSyncHandler(ServiceItemElement config) : base(config) {
        }

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle(JsonPacket req) {
            ALROREN.Center.Configurations.CenterSection centerConfig = System.Configuration.ConfigurationManager.GetSection("c") as ALROREN.Center.Configurations.CenterSection;
            string serialNumber = centerConfig.Branch.No;

            string parkOrderId = null;
            string carPortId = null;
            DateTime time;

            // park_id is optional, but when it is sent it must equal the branch number; this throw
            // and the ones below happen outside the try, so they reach the caller instead of
            // becoming a ResCode.
            if (req.Data["park_id"] != null && req.Data["park_id"].ToString() != "" && req.Data["park_id"].ToString() != serialNumber) {
                throw new Exception("无效的车场ID");
            }

            #region 停车预约订单ID
            if(req.Data["park_orderid"] != null && req.Data["park_orderid"].ToString() != "") {
                parkOrderId = req.Data["park_orderid"].ToString();
            } else {
                throw new Exception("预约订单id为空");
            }
            #endregion

            #region 车位号
            if(req.Data["carplot_id"] != null && req.Data["carplot_id"].ToString() != "") {
                 carPortId = req.Data["carplot_id"].ToString();
            } else {
                throw new Exception("车位号为空");
            }
            #endregion

            #region 时间
            if(req.Data["time"] != null && req.Data["time"].ToString() != "") {
                // The value is read as a numeric timestamp; long.Parse throws FormatException on
                // non-numeric text.
                time = tordenia.os.Util.DateUtil.FromTimestampToLocal( long.Parse( req.Data["time"].ToString() ) );
            } else {
                throw new Exception("推荐时间为空");
            }
            #endregion

            #region 预约信息屏显示预约信息
            // ResCode values set below: 1 for any caught exception, 2 for no booking order, 3 for
            // no parking space, 4 for no booking display, 5 when the display service reports a
            // failure status.
            BaiduResJsonPacket res = new BaiduResJsonPacket();
            try {
                ALROREN.Park.ParkFactory factory = new ALROREN.Park.ParkFactory( Conn);
                // A second factory is built on the "DB1" app setting, and the car and display
                // services below come from it.
                ALROREN.Park.ParkFactory factory1 = new ALROREN.Park.ParkFactory( System.Configuration.ConfigurationManager.AppSettings["DB1"] );
                ALROREN.Park.BookingOrder.IBookingOrderService bookingservice = factory.GetService<ALROREN.Park.BookingOrder.IBookingOrderService>();
                ALROREN.Park.BookingOrder.BookingOrderModel bookingorder = bookingservice.GetBookingOderByOrderNo(parkOrderId);
                if (bookingorder == null) {
                    res.ResCode = 2;
                    res.ResMsg = string.Format("停车预约订单不存在: {0}", parkOrderId );
                    return res;
                }

                ALROREN.Park.Car.ICarService carservice = factory1.GetService<ALROREN.Park.Car.ICarService>();
                // carplot_id is matched against the space name, and the display is then found by
                // that space's ParkLotNo.
                ALROREN.Park.Car.ParkLotModel parkLotModel = carservice.GetParkLotInfoByName(carPortId);
                if(parkLotModel == null) {
                    res.ResCode = 3;
                    res.ResMsg = string.Format("车位号不存在: {0}", carPortId);
                    return res;
                }
                ALROREN.Park.Led.ILedService ledservice = factory1.GetService<ALROREN.Park.Led.ILedService>();
                ALROREN.Park.Led.LedModel ledmodel = ledservice.GetBookingLedByParkLotNo( parkLotModel.ParkLotNo );
                if (ledmodel == null) {
                    res.ResCode = 4;
                    res.ResMsg = string.Format("预约信息屏不存在: {0}", parkOrderId);
                    return res;
                }
                try {
                    ALROREN.Center.WSProxy.FileWebServices.IFileWebServices fileWebservice = ALROREN.Center.WSProxy.WSProxyFactory.GetFileWebService();
                    // Sends the booking's credential to the display found for the space, with an
                    // empty third argument.
                    ALROREN.Center.WSModel.ResBaseModel bookresult = fileWebservice.SetBookingLed( ledmodel.LedNo, bookingorder.Credential, String.Empty);
                    // A ResStatus of 1 counts as success; any other value is logged with the
                    // display's name and number and returned as ResCode 5.
                    if (bookresult.ResStatus != 1) {
                        tordenia.os.Util.Logger.GetRoot().Error(string.Format("设置预约信息屏失败：{1}[{0}]: {2}", ledmodel.LedNo, ledmodel.LedName, bookresult.ResStatusDesc));
                        res.ResCode = 5;
                        res.ResMsg = bookresult.ResStatusDesc;
                        return res;
                    }
                } catch (Exception ex) {
                    // The wrapped exception is caught by the outer handler, so the caller gets
                    // ResCode 1 with this wrapper's message, and the inner exception goes to the
                    // log.
                    throw new Exception("设置预约信息屏失败", ex);
                }
            } catch (Exception e) {
                res.ResCode = 1;
                res.ResMsg = e.Message;
                tordenia.os.Util.Logger.GetRoot().Error("推荐车位信息同步时出现错误", e);
            }
            #endregion

            return res;
        }
    }
}
