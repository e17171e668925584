/*
 * Puts a booked plate and optional extra text on a booking display: the handler picks one display
 * record from the park data, then asks the file web service to show the plate on that display.
 * Missing or unmatched display keys and a missing plate throw before any response is built.
 * Failures while sending to the file service come back as a response carrying an error code.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;

using System.Configuration;
using tordenia.os.Util;
using ALROREN.Center.Configurations;
using ALROREN.Park;
using ALROREN.Park.Led;


namespace ALROREN.Service.Handlers.Customs.Pls
{
    /// <summary>
    /// Shows a booked plate on the booking display of a parking lot.
    /// </summary>
    public class BookingLedDisplayHander : HandlerBase
    {
        public BookingLedDisplayHander(ServiceItemElement config) : base(config) { }
        public override JsonPacket Handle(JsonPacket req)
        {
            CenterSection centerSection = ConfigurationManager.GetSection("c") as CenterSection;
            string parklotNo = null;
            string parklotName = null;
            string ledNo = null;
            string licensePlate = null;
            string additional = null;
            LedModel ledObj = null;
            // The factory is given the DB1 app setting, so the display lookups below use the store
            // that setting selects.
            ParkFactory parkFactory = new ParkFactory(ConfigurationManager.AppSettings["DB1"]);
            ILedService ledService = parkFactory.GetService<ILedService>();
            Center.WSProxy.FileWebServices.IFileWebServices fileWebService;

            // The display is looked up by lot number, then lot name, then display number. The
            // first non-empty key wins, and if it matches nothing the handler throws instead of
            // trying the next key.
            if (req.Data["parkLotNo"] != null)
            {
                // A parkLotNo that is present but empty is skipped rather than failing, so a
                // request with parkLotNo "" and parkLotName "A" is looked up by name.
                parklotNo = req.Data["parkLotNo"].ToString();
                if(!String.IsNullOrEmpty(parklotNo))
                {
                    ledObj = ledService.GetBookingLedByParkLotNo(parklotNo);
                    if (ledObj == null)
                    {
                        throw new Exception(String.Format("预约信息屏不存在: {0}", parklotNo));
                    }
                }
            }
            if (ledObj == null && req.Data["parkLotName"] != null)
            {
                parklotName = req.Data["parkLotName"].ToString();
                if (!String.IsNullOrEmpty(parklotName))
                {
                    ledObj = ledService.GetBookingLedByParkLotName(parklotName);
                    if (ledObj == null)
                    {
                        throw new Exception(String.Format("预约信息屏不存在: {0}", parklotName));
                    }
                }
            }
            if (ledObj == null && req.Data["ledNo"] != null)
            {
                ledNo = req.Data["ledNo"].ToString();
                if (!String.IsNullOrEmpty(ledNo))
                {
                    // Unlike the first two keys, ledNo goes through GetLed rather than a
                    // booking-specific lookup.
                    ledObj = ledService.GetLed(ledNo);
                    if (ledObj == null)
                    {
                        throw new Exception(String.Format("预约信息屏不存在: {0}", ledNo));
                    }
                }
            }
            if (ledObj == null)
            {
                // Reached only when all three keys are absent or empty, because a non-empty key
                // that matches nothing has already thrown.
                throw new Exception("车位编号、车位号、屏编号必须填写一个");
            }
            // The plate is checked only after the display is resolved, so a request with an
            // unknown display and no plate reports the display error.
            if (req.Data["licensePlate"] != null && req.Data["licensePlate"].ToString() != "")
            {
                licensePlate = req.Data["licensePlate"].ToString();
            }
            else
            {
                throw new Exception("车牌号为空");
            }
            // additional is optional and is passed through as null when absent.
            if (req.Data["additional"] != null)
            {
                additional = req.Data["additional"].ToString();
            }
 
            ResJsonPacket resp = new ResJsonPacket();

            try
            {
                fileWebService = Center.WSProxy.WSProxyFactory.GetFileWebService();
                // The number sent is the LedNo from the resolved record, not the request's ledNo,
                // so a lookup by lot number or name still addresses the display by its own number.
                Center.WSModel.ResBaseModel resBaseModel = fileWebService.SetBookingLed(ledObj.LedNo, licensePlate, additional);
                // A non-1 status from the file service is reported as code 501 with the service's
                // own description; an exception is reported as 500.
                if (resBaseModel.ResStatus != 1)
                {
                    Logger.GetRoot().Error(String.Format("设置预约信息屏失败：{1}[{0}]: {2}", ledObj.LedNo, ledObj.LedName, resBaseModel.ResStatusDesc));
                    // Status is not set on this path, so only the 200 branch marks the response as
                    // successful.
                    resp.Code = 501;
                    resp.Message = resBaseModel.ResStatusDesc;
                }
                else
                {                  
                    resp.Code = 200;
                    resp.Status = true;
                }
            }
            catch (Exception ex)
            {
                resp.Code = (int)HttpStatusCode.InternalServerError;
                resp.Message = ex.Message;
                Logger.GetRoot().Error("设置预约信息屏时出现错误", ex);
            }
            return resp;
        }
    }
}
