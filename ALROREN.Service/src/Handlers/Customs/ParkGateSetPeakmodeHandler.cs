/*
 * Sets a lane controller's peak mode. It checks the peakMode byte, finds the controller by
 * deviceID, and takes the server port from system settings, or 3700 if none is set. It then sends
 * an X5006 request to the controller's IP address. A missing reply or a non-zero Status is retried
 * once after two seconds. Success depends only on the reply's Status; no other reply field is
 * read.
 */
using System;
using ALROREN.Service.Configurations;
using ALROREN.Center.Comm.Packets;

namespace ALROREN.Service.Handlers.Customs
{
    class ParkGateSetPeakmodeHandler : HandlerBase
    {
        public ParkGateSetPeakmodeHandler ( ServiceItemElement config ) : base ( config ) {
        }   // func: constructor

        public override ALROREN.Center.Comm.Packets.JsonPacket Handle ( ALROREN.Center.Comm.Packets.JsonPacket req ) {
            ALROREN.Center.Comm.Packets.ResJsonPacket res = new ResJsonPacket ();

            byte peakMode = 0;
            // peakMode is required and must parse as a byte, 0 to 255; both checks throw to the
            // caller.
            if ( req.Data["peakMode"] == null || req.Data["peakMode"].ToString () == "" ) {
                throw new Exception ( "高峰模式输入参数为空" );
            }
            if ( !byte.TryParse ( req.Data["peakMode"].ToString (), out peakMode ) ) {
                throw new Exception ( "高峰模式输入参数无效" );
            }

            ALROREN.Park.ParkFactory factory = new ALROREN.Park.ParkFactory ();
            ALROREN.Park.Controller.IControllerService controllerService = factory.CreateControllerService ();
            // deviceID must be present and numeric, or the exception goes to the caller.
            ALROREN.Park.Controller.ControllerModel controller = controllerService.GetController ( int.Parse ( req.Data["deviceID"].ToString () ) );

            if ( controller == null ) {
                throw new Exception ( "此控制机未登记" );
            }

            ALROREN.Pub.PubFactory _factory = new ALROREN.Pub.PubFactory ();
            ALROREN.Pub.SysInfoSet.ISysInfoSetService sysInfoSetService = _factory.GetService<ALROREN.Pub.SysInfoSet.ISysInfoSetService> ();
            string serverPort = sysInfoSetService.GetItemValue ( "System", "AppPort" );
            if ( string.IsNullOrEmpty ( serverPort ) ) {
                serverPort = "3700";
            }
            string localPort = ALROREN.Center.Comm.ConfigUtil.LocalPort4SyncSendInit.ToString ();

            TordeNia.CardSystem.Server.Packages.Package rev = this.SetPeakMode ( controller.DeviceID, controller.IpAddress, serverPort, localPort, peakMode );
            // One retry after a 2000 ms pause when the reply is null or its Status is non-zero.
            if ( rev == null || rev.Status != 0 ) {
                System.Threading.Thread.Sleep ( 2000 );

                rev = this.SetPeakMode( controller.DeviceID, controller.IpAddress, serverPort, localPort, peakMode );
        }

            // Only the transport Status is checked here; a reply with Status 0 counts as success.
            if ( rev == null || rev.Status != 0 ) {
                res.Code = 500;
                res.Status = false;
                res.Message = "修改车道高峰模式失败";
            } else {
                res.Code = 200;
                res.Status = true;
            }

            return res;
        }   // func: Handle

        private TordeNia.CardSystem.Server.Packages.Package SetPeakMode(int deviceID, string serverIP,string serverPort, string localPort, byte peakMode) {

            // The package is built with device type 1 and the given peak mode, and the reply is
            // expected as X5006ResPackage.
            ALROREN.Service.Packages.X5006ReqPackage package = new ALROREN.Service.Packages.X5006ReqPackage() {
                DeviceID = deviceID,
                DeviceType = 1,
                PeakMode = peakMode
            }; // package

            return package.SyncSendInit<ALROREN.Service.Packages.X5006ResPackage>(serverIP, serverPort, localPort, 2000);
        }   // func: SetPeakMode
    }
}
