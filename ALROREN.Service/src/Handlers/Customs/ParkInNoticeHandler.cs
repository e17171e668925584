/*
 * Notifies a parking controller that a vehicle or user wants to enter, and turns the controller's
 * X5001 reply into a JSON result. Handle requires a numeric deviceID and credentialType. It reads
 * the optional credential, scanTool, openId and checkWaitingCar values, and insists that at least
 * one of credential and openId is given. It then resolves the controller and ports, calls the
 * overridable BeforeNotice hook, sends the X5001 request through NoticeInPark with one retry after
 * two seconds, and builds the answer with the overridable GetResult. Validation errors throw out
 * of Handle, while failures after validation are logged and returned as code 500.
 */
using System;

using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;

using log4net;
using ALROREN.Center.Configurations;
using ALROREN.Park.Car;
using ALROREN.Pub;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Park;
using ALROREN.Service.Configurations;
using TordeNia.CardSystem.Server.Packages;
using ALROREN.Service.Packages;
using ALROREN.Park.Controller;
using tordenia.os.Custom;
using TordeNia.Common;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSModel;
using Newtonsoft.Json.Linq;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 到场通知处理器
    /// </summary>
    public class ParkInNoticeHandler : HandlerBase
    {
        public ParkInNoticeHandler(ServiceItemElement config)
            : base(config)
        {
        }

        /// <summary>
        /// 通知前的操作，可用于查询排队车辆
        /// </summary>
        /// <param name="checkWaitingCar">是否检查排队</param>
        /// <returns>返回的packer表示要通知进离场的packer，如果是一个成功的packer，有Datat属性，走正常通知进离场；如果是一个失败的packer,返回该packer,直接结束流程</returns>
        protected virtual ResJsonPacket BeforeNotice(int deviceID, byte credentialType, string credential, string openId, byte scanToolType, bool checkWaitingCar)
        {
            // Default hook: a success packet with no Data, so Handle keeps the original credential
            // and always goes on to notify.
            return new ResJsonPacket(true, (int)PoiPkRespCode.Success) ;
        }

        public override JsonPacket Handle(JsonPacket req)
        {
            byte scanToolType = 0;
            string openId = string.Empty;
            int deviceID = 0;
            byte credentialType = 0;
            string credential = string.Empty;
            bool checkWaitingCar = false;
            

            // Validation happens outside the try block, so these exceptions reach the caller
            // instead of becoming a 500 packet.
            if (req.Data["deviceID"] == null || req.Data["deviceID"].ToString() == "")
            {
                throw new Exception("设备ID为空");
            }

            if (!int.TryParse(req.Data["deviceID"].ToString(), out deviceID))
            {
                throw new Exception("设备ID无效");
            }

            if (req.Data["credentialType"] == null || req.Data["credentialType"].ToString() == "")
            {
                throw new Exception("凭证类型为空");
            }

            if (!byte.TryParse(req.Data["credentialType"].ToString(), out credentialType))
            {
                throw new Exception("凭证类型无效");
            }

            if (req.Data["credential"] != null && req.Data["credential"].ToString() != "")
            {
                credential = req.Data["credential"].ToString();
            }

            if (req.Data["scanTool"] != null && req.Data["scanTool"].ToString() != "")
            {
                // byte.Parse throws for non-numeric text or values above 255.
                scanToolType = byte.Parse(req.Data["scanTool"].ToString());
            }

            if (req.Data["openId"] != null && req.Data["openId"].ToString() != "")
            {
                openId = req.Data["openId"].ToString();
            }

            // Either identifier is enough, for example an empty credential with a non-empty openId
            // passes.
            if (string.IsNullOrEmpty(credential) && string.IsNullOrEmpty(openId))
            {
                throw new Exception("凭证和OpenID必须输入一个");
            }

            // Absent or empty leaves checkWaitingCar false; any other text must be "true" or
            // "false" in any letter case.
            if (req.Data["checkWaitingCar"] != null && req.Data["checkWaitingCar"].ToString() != "" && !bool.TryParse(req.Data["checkWaitingCar"].ToString(), out checkWaitingCar))
            {
                throw new Exception("checkWaitingCar参数值无效");
            }

            ResJsonPacket result = null;

            try
            {
                ParkFactory parkFactory = new ParkFactory();
                var controllerService = parkFactory.CreateControllerService();

                var controller = controllerService.GetController(deviceID);

                if (controller == null)
                {
                    throw new Exception("此控制机未登记");
                }

                var pubFactory = new PubFactory();
                ISysInfoSetService sysService = pubFactory.GetService<ISysInfoSetService> ();
                string serverPort = sysService.GetItemValue ("System", "AppPort");
                if (string.IsNullOrEmpty (serverPort))
                {
                    serverPort = "3700";
                }

                string controllerNo = controller.ControllerNo;

                string localPort = ConfigUtil.LocalPort4SyncSendInit.ToString();

                // A hook result whose Code is not Success is returned as it is, and the controller
                // is never contacted.
                result = BeforeNotice(deviceID, credentialType, credential, openId, scanToolType, checkWaitingCar);
                if (result.Code != (int)PoiPkRespCode.Success)
                {
                    return result;
                }
                // Data from the hook replaces the credential with its "carno" value, for example a
                // plate found for a waiting car.
                if (result.Data != null)               
                {
                    credential = (result.Data["carno"]).ToString();
                }
                // A null reply or a non-Success status triggers exactly one retry; the second
                // reply is used whatever it is.
                var retPackage = NoticeInPark(controllerNo, credentialType, credential, scanToolType, openId, controller.IpAddress, serverPort, localPort);
                if (retPackage == null || retPackage.Status != (byte)PackageStatus.Success)
                {
                    //再试一次
                    System.Threading.Thread.Sleep(2000);
                    retPackage = NoticeInPark(controllerNo, credentialType, credential, scanToolType, openId, controller.IpAddress, serverPort, localPort);
                }

                //通知进场
                result = GetResult(controllerNo, credentialType, credential, scanToolType, openId, retPackage);

                // The log line uses the deviceID text from the request and the message GetResult
                // produced.
                Logger.GetRoot ().Debug (string.Format("通知进出控制{0}收到卡号的应答: {1}", req.Data["deviceID"].ToString(), result.Message));
            }
            catch (Exception ex)
            {
                // Exceptions in this block, such as an unregistered controller, are logged with
                // their stack and returned as code 500 carrying the exception message.
                Logger.GetRoot ().Error ("通知车辆出入场时出现错误：", ex);

                result = new ResJsonPacket();
                result.Code = 500;
                result.Status = false;
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// 根据控制机应答生成进场通知结果
        /// </summary>
        protected virtual ResJsonPacket GetResult(string controllerNo, byte credentialType, string credential, byte scanToolType, string openId, X5001ResPackage retPackage)
        {
            // Starts as a failure and is switched to success only on a zero check result from an
            // entry lane.
            ResJsonPacket result = new ResJsonPacket();
            result.Code = 500;
            result.Status = false;

            int retResult = 0;
            // No usable reply is reported as UnconnectedController.
            if (retPackage == null || retPackage.Status != (byte)PackageStatus.Success)
            {
                result.Message = "无法入场，控制机未应答";
                retResult = (int)ScanResult.UnconnectedController;//标识模块未应答
            }
            else
            {
                // An exit-lane controller rejects entry with OutlinkNotSupportInpark whatever its
                // check result.
                if (retPackage.InOutFlag == (byte)InOutFlag.Out)
                {
                    result.Message = "出口不允许入场";
                    retResult = (int)ScanResult.OutlinkNotSupportInpark;//出口不允许入场
                }
                else
                {
                    // Only check result 0 means entry is allowed; any other value keeps code 500
                    // but still passes the controller's description and numeric result.
                    if (retPackage.InOutCheckResult == 0)
                    {
                        result.Code = 200;
                        result.Status = true;
                    }

                    result.Message = retPackage.GetInOutCheckResultDesc();
                    retResult = (int)retPackage.InOutCheckResult;
                }
            }

            JObject data = new JObject();
            data["result"] = retResult.ToString();
            result.Data = data;
            // indate is added only on success, formatted through DateUtil from the controller's
            // reply.
            if (result.Status)
            {
                data["indate"] = DateUtil.Format(retPackage.InDate);
            }

            return result;
        }

        /// <summary>
        /// Fills an X5001 request with the controller number, credential type and value, scan tool
        /// and openId, logs all parameters at debug level, and waits for the reply with a timeout
        /// of 5000.
        /// </summary>
        private X5001ResPackage NoticeInPark(string controllerNo, byte credentialType, string credential, byte scanToolType, string openId,
            string serverIP, string serverPort, string localPort)
        {
            X5001ReqPackage package = new X5001ReqPackage();
            package.ControllerNo = controllerNo;
            package.CardType = credentialType;
            package.CardNo = credential;
            package.ScanToolType = scanToolType;
            package.OpenId = openId;
            Logger.GetRoot().Debug(string.Format("controllerNo:{0}, byte credentialType:{1}, string credential:{2}, byte scanToolType:{3}, string openId:{4},\r\n            string serverIP:{5}, string serverPort:{6}, string localPort:{7}", controllerNo, 
                                                                               credentialType, 
                                                                               credential,
                                                                               scanToolType,
                                                                               openId,
                                                                               serverIP,
                                                                               serverPort,
                                                                               localPort));
            return package.SyncSendInit<X5001ResPackage>(serverIP, serverPort, localPort, 5000);
        }
    }
}
