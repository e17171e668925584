/*
 * Reports a QR-code parking payment to the booth controller serving the device and returns the
 * booth's billing result as JSON. Handle resolves the controller by deviceId, takes the booth's
 * application port from system settings and the local port from ConfigUtil, then calls
 * NoticeInPark. NoticeInPark packs the payment into an X5003 request and waits synchronously for
 * an X5003 reply. A null reply gets one retry after a pause. The reply's ExecuteStatus then
 * decides between a failure message and a data object describing the stay and the amount paid.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Service.Packages;
using TordeNia.CardSystem.Server;
using TordeNia.CardSystem.Server.Packages;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    ///预约车辆支付结果提交接口
    /// </summary>
    public class EltaroSetTChargeInfoByQrHandler : HandlerBase
    {
        public EltaroSetTChargeInfoByQrHandler(Configurations.ServiceItemElement config) : base(config)
        {
        }

        public override JsonPacket Handle(JsonPacket req)
        {

            ResJsonPacket resJson = new ResJsonPacket();
            resJson.Code = 200;
            resJson.Status = true;
            try
            {
                ALROREN.Park.ParkFactory pf = new ALROREN.Park.ParkFactory();
                ALROREN.Park.Controller.IControllerService controllerService = pf.CreateControllerService();
                // deviceId is required and must parse as int; a missing or non-numeric value
                // throws and becomes the generic failure reply in the catch.
                ALROREN.Park.Controller.ControllerModel model = controllerService.GetController(int.Parse(req.Data["deviceId"].ToString()));

                if (model == null)
                {
                    throw new Exception("此控制机未登记");
                }
                var pub = new ALROREN.Pub.PubFactory();
                var serInfoSer = pub.GetService<ISysInfoSetService>();
                // The booth port comes from the System/AppPort setting, with "3700" used when that
                // setting is empty.
                string APPPort= serInfoSer.GetItemValue("System", "AppPort");

                if(string.IsNullOrEmpty(APPPort))
                {
                    APPPort = "3700";
                }
                
                int _DeviceID= model.DeviceID;
                string  localPort= Center.Comm.ConfigUtil.LocalPort4SyncSendInit.ToString();

                string _Remark =  "";
                // remark and billSN are optional and default to empty strings. actualPay and
                // payTime are required: a missing one throws on ToString and ends in the catch.
                if(req.Data["remark"] != null)
                    _Remark = req.Data["remark"].ToString();

                string _BillSN = "";
                if (req.Data["billSN"] != null)
                    _BillSN = req.Data["billSN"].ToString();

                Logger.GetRoot().Debug("IP:" + model.IpAddress + " Port:" + APPPort.ToString());
                TordeNia.CardSystem.Server.Packages.Package p = NoticeInPark(_DeviceID, _Remark, req.Data["actualPay"].ToString(), 
                    req.Data["payTime"].ToString(), _BillSN, model.IpAddress, APPPort, localPort.ToString());
                // A null reply counts as no answer. The handler waits 4 seconds and sends the
                // identical request once more, so a double failure holds the request for the pause
                // plus both sends.
                if (p==null)
                {
                    System.Threading.Thread.Sleep(4000);
                    p = NoticeInPark(_DeviceID, _Remark, req.Data["actualPay"].ToString(),
                    req.Data["payTime"].ToString(), _BillSN, model.IpAddress, APPPort, localPort.ToString());
                }

                if (p==null)
                {
                    resJson.Code = 500;
                    resJson.Status = false;
                    resJson.Message = ("扫码缴费通知岗亭开闸失败,岗亭电脑可能未开");
                }
                else
                {
                    // Only ExecuteStatus 0 and 1 are handled; any other value leaves Code 200 and
                    // Status true with no Data or Message.
                    switch (((X5003ResPackage)p).ExecuteStatus)
                    {
                        case 0://执行失败
                            resJson.Code = 500;
                            resJson.Status = false;
                            resJson.Message = ((X5003ResPackage)p).Remark;
                            break;
                        case 1://成功
                            resJson.Code = 200;
                            resJson.Status = true;
                            JObject rdata = new JObject();
                            rdata["parkId"] = req.Data["parkId"];
                            rdata["carPlate"] = ((X5003ResPackage)p).PlateNo;
                            // InTime arrives as a timestamp and is turned into yyyy-MM-dd HH:mm:ss
                            // text; parkId is echoed from the request, not taken from the reply.
                            rdata["inTime"] = DateUtil.FromTimestamp(((X5003ResPackage)p).InTime).ToString("yyyy-MM-dd HH:mm:ss");
                            rdata["parkDuration"] = ((X5003ResPackage)p).ParkTime;
                            rdata["needPay"] = ((X5003ResPackage)p).NeedPay;
                            rdata["actualPay"] = ((X5003ResPackage)p).PayAmount;
                            rdata["info"] = ((X5003ResPackage)p).Remark;
                            resJson.Data = rdata;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                resJson.Code = 500;
                resJson.Status = false;
                resJson.Message = "执行失败，失败原因：" + ex.Message;
            }
            return resJson;
        }


        /// <summary>
        /// 通知岗亭缴费
        /// </summary>
        private TordeNia.CardSystem.Server.Packages.Package NoticeInPark(int deviceId, string remark, string actualPay, string payTime, 
            string billSN, string serverIP, string serverPort, string localPort)
        {
            // The constructor receives remark's byte length under Encoding.Default, so multibyte
            // characters count by encoded size. actualPay is parsed with the current culture and
            // sent in hundredths, truncated: "12.345" gives 1234.5, then 1234. payTime likewise
            // goes through Convert.ToDateTime and is sent as an int timestamp.
            var p = new X5003ReqPackage(Encoding.Default.GetBytes(remark).Length)
            {
                DeviceId =  deviceId,       //设备编号
                PayAmount = (int)(Convert.ToDecimal(actualPay) * 100),   //支付金额
                BillSN = billSN,
                PayDateTime = (int)DateUtil.GetTimestamp(Convert.ToDateTime(payTime)),//支付时间
                Remark = remark
            };
            // Sends from the given local port to the booth's IP and app port, with a timeout
            // argument of 5000, expecting an X5003ResPackage; Handle treats a null result as no
            // reply.
            return p.SyncSendInit<X5003ResPackage>(serverIP, serverPort, localPort, 5000);

        }
    }
}
