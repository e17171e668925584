/*
 * Handles an HTTP request to raise a lane barrier. It finds the controller registered under
 * deviceID and reads the server port from system settings, using 3700 when the setting is empty.
 * It then sends an X5002 request to the controller's IP address and waits for the reply. A missing
 * reply or a non-zero Status gets one retry after a two-second pause. The reply's ExecuteStatus
 * then sets the result: success, operator busy, or a generic failure.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers.Customs {
    /// <summary>
    /// HTTP请求抬杆
    /// </summary>
    public class ParkGateOpenHandler : HandlerBase {

        public ParkGateOpenHandler ( ServiceItemElement config ) : base ( config ) {
        }   // func: constructor

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle ( ALROREN.Center.Comm.Packets.JsonPacket req ) {
            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ResJsonPacket ();
            int operId = 0;

            ALROREN.Park.ParkFactory factory = new ALROREN.Park.ParkFactory ();
            ALROREN.Park.Controller.IControllerService controllerService = factory.CreateControllerService ();
            // deviceID must be present and numeric; otherwise the exception goes to the caller.
            ALROREN.Park.Controller.ControllerModel controller = controllerService.GetController ( int.Parse ( req.Data["deviceID"].ToString () ) );

            if ( controller == null ) {
                throw new Exception ( "此控制机未登记" );
            }

            ALROREN.Pub.PubFactory _factory = new ALROREN.Pub.PubFactory ();
            ALROREN.Pub.SysInfoSet.ISysInfoSetService sysInfoSetService = _factory.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService> ();
            // plate is optional and stays empty when it is not sent.
            string plate = "";

            if ( req.Data["plate"] != null && req.Data["plate"].ToString () != "" ) {
                plate = req.Data["plate"].ToString ();
            }

            string serverPort = sysInfoSetService.GetItemValue ( "System", "AppPort" );
            if ( string.IsNullOrEmpty ( serverPort ) ) {
                serverPort = "3700";
            }

            // openId is an optional operator id: it stays 0 when absent and throws when it is not
            // an integer.
            if ( req.Data["openId"] != null && req.Data["openId"].ToString () != "" ) {
                if ( !int.TryParse ( req.Data["openId"].ToString (), out operId ) ) {
                    throw new Exception ( "操作员ID无效" );
                }
            }

            string localPort = ALROREN.Center.Comm.ConfigUtil.LocalPort4SyncSendInit.ToString ();

            TordeNia.CardSystem.Server.Packages.Package rev = this.OpenGate ( controller.DeviceID, controller.IpAddress, plate, serverPort, localPort, operId );
            // A null reply or a non-zero Status counts as a transport failure; the request is sent
            // once more after 2000 ms.
            if ( rev == null || rev.Status != 0 ) {
                System.Threading.Thread.Sleep ( 2000 );

                rev = this.OpenGate ( controller.DeviceID, controller.IpAddress, plate, serverPort, localPort, operId );
            }

            if ( rev == null || rev.Status != 0 ) {
                res.Code = 500;
                res.Status = false;
                res.Message = "抬杆失败";
            }else {
                // rev is the X5002ResPackage type that OpenGate asks SyncSendInit for.
                // ExecuteStatus 0 opens the gate, 1 means the operator is handling another
                // vehicle, and any other value is a failure.
                switch(((Packages.X5002ResPackage)rev).ExecuteStatus) {
                    case 0:
                        res.Code = 200;
                        res.Status = true;
                        break;
                    case 1:
                        res.Code = 500;
                        res.Status = false;
                        res.Message = "操作员正在处理别的车辆，不允许开闸";
                        break;
                    default:
                        res.Code = 500;
                        res.Status = false;
                        res.Message = "抬杆失败";
                        break;
                }
            }

            return res;
        }   // func: Handle

        private TordeNia.CardSystem.Server.Packages.Package OpenGate ( int deviceID, string serverIP, string plate, string serverPort, string localPort, int operId) {
            // Protocol 1 is used unless the "ParkGateOpenProtocol" config value parses as an int;
            // a missing or invalid value is swallowed and 1 is kept.
            int protocol = 1;

            try {
                protocol = int.Parse ( tordenia.os.Util.Config.Get ( "ParkGateOpenProtocol" ) );
            } catch {
            }   // catch

            ALROREN.Service.Packages.X5002ReqPackage package = new ALROREN.Service.Packages.X5002ReqPackage(protocol) {
                DeviceID = deviceID,
                DeviceType = (byte)1,
                Plate = plate,
                OperID = operId
            }; // package

            // serverIP receives the controller's IpAddress; the reply is expected as
            // X5002ResPackage, with 2000 as the timeout argument.
            return package.SyncSendInit<ALROREN.Service.Packages.X5002ResPackage> ( serverIP, serverPort, localPort, 2000 );
        }   // func: OpenGate

    }   // class: ParkGateOpenHandler

}   // namespace: ALROREN.Service.Handlers.Customs
