using System;
using System.Linq;
using ALROREN.Park;
using ALROREN.Park.Charge;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ALROREN.Tests
{
    /// <summary>
    /// Handlers that answer from the center's web services (stubs/Center), and what the center received.
    /// </summary>
    public class CenterHandlerTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this constructor runs before each one.
        /// </summary>
        public CenterHandlerTests()
        {
            // Center.Received uses Single, which throws unless exactly one call is logged, so
            // calls left over from earlier tests would break the next one without this reset.
            Center.Reset();
        }

        /// <summary>
        /// This is the refusal shape every error case here expects: status false, code 500 and the
        /// handler's exact message, so any change of wording fails the test.
        /// </summary>
        static void AssertError(JObject reply, string message)
        {
            Assert.False((bool)reply["status"]);
            Assert.Equal(500, (int)reply["code"]);
            Assert.Equal(message, (string)reply["message"]);
        }

        [Fact]
        public void UpdatePlsMapSendsTheMapImage()
        {
            // Arguments are compared through their string form; a numeric token cast to string
            // reads the same, so areaId "3" matches whether the center got 3 or "3".
            var ok = Service.Post("cat/plsmap/update", new { areaId = 3, mapNo = "M1", mapName = "一层", imgData = "iVBORw0K" });
            Assert.True((bool)ok["status"]);
            var args = Center.Received("UpdateBerthMap");
            Assert.Equal("3", (string)args["areaId"]);
            Assert.Equal("M1", (string)args["mapNo"]);
            Assert.Equal("一层", (string)args["mapName"]);
            Assert.Equal("iVBORw0K", (string)args["imgData"]);

            // Without imgData the handler refuses with the message that the parking-space map data
            // is empty.
            AssertError(Service.Post("cat/plsmap/update", new { areaId = 3, mapNo = "M1" }), "车位地图数据为空");
        }

        [Fact]
        public void BusinessFixedQrcodeComesFromTheCenter()
        {
            // No area is sent, yet the QR link reports areaId=1, so the handler fills in the
            // park's own area; businessID reaches the center renamed as businessCode.
            var ok = Service.Post("cat/business/fixedqrcode/get", new { businessID = "B01", tollDevID = 5, discountID = 7 });
            Assert.EndsWith("/qr/business?areaId=1&businessCode=B01&tollDevId=5&discountId=7", (string)ok["data"]["qrcode"]);
            Assert.Equal("B01", (string)Center.Received("GetBusinessFixedQrcode")["businessCode"]);

            // Leaving out businessID gives the empty business-code refusal, even though tollDevID
            // is present.
            AssertError(Service.Post("cat/business/fixedqrcode/get", new { tollDevID = 5 }), "商家编号为空");
        }

        [Fact]
        public void IntercomRequestGoesToTheCenter()
        {
            // Only the controller number is sent; the recorded areaId of 1 comes from the service,
            // as in the QR code test.
            Assert.True((bool)Service.Post("cat/intercom/request", new { controllerNo = "C01" })["status"]);
            var args = Center.Received("RequestIntercom");
            Assert.Equal("1", (string)args["areaId"]);
            Assert.Equal("C01", (string)args["controllerNo"]);

            // An empty controllerNo string is refused just as a missing field would be.
            AssertError(Service.Post("cat/intercom/request", new { controllerNo = "" }), "控制器编号为空");
        }

        [Fact]
        public void NoticeUnlockCarGoesToTheCenter()
        {
            // When an area is given it is passed through, so the recorded areaId is 2 rather than
            // the default 1.
            Assert.True((bool)Service.Post("cat/notice/unlockcar", new { areaId = 2, licensePlate = "粤B12345" })["status"]);
            var args = Center.Received("NoticeUnlockCar");
            Assert.Equal("2", (string)args["areaId"]);
            Assert.Equal("粤B12345", (string)args["licensePlate"]);

            AssertError(Service.Post("cat/notice/unlockcar", new { areaId = 2 }), "车牌号为空");
        }

        [Fact]
        public void ParkPayQrcodeCarriesTheNoticeAndPlate()
        {
            var ok = Service.Post("cat/parkpay/qrcode/get", new { noticeAfterScan = "1", noticeDeviceID = "9", licensePlate = "粤B12345" });
            // The link carries the notice flag as nt, the notice device as nid and the plate as
            // lp, after the park's area.
            Assert.EndsWith("/qr/parkpay?areaId=1&nt=1&nid=9&lp=粤B12345", (string)ok["data"]["qrcode"]);
            Assert.Equal("1", (string)Center.Received("GetParkPayQrcode")["areaId"]);

            // With noticeAfterScan set to "1" the notice device ID becomes required, and its
            // absence is refused.
            AssertError(Service.Post("cat/parkpay/qrcode/get", new { noticeAfterScan = "1" }), "当需要在扫码后通知车场时，通知设备ID不能为空");
        }

        [Fact]
        public void SelfFindCarQrcodeIsForTheDevice()
        {
            var ok = Service.Post("cat/selffindcar/qrcode/get", new { deviceId = 4 });
            // The device id appears both in the QR link and as the deviceId argument the center
            // received.
            Assert.EndsWith("/qr/findcar?areaId=1&deviceId=4", (string)ok["data"]["qrcode"]);
            Assert.Equal("4", (string)Center.Received("GetSelfFindCarQrcode")["deviceId"]);

            // An empty body is refused because the device ID is required.
            AssertError(Service.Post("cat/selffindcar/qrcode/get", new { }), "设备ID不能为空");
        }

        [Fact]
        public void AbnormalOutDataIsUploaded()
        {
            var ok = Service.Post("cat/upload/abnormaloutdata", new
            {
                deviceID = 6, outDate = "2024-05-01 10:00:00", deviceName = "出口1", licensePlate = "粤B12345",
                imgUrl = "http://img/1.jpg", openId = 8
            });
            Assert.True((bool)ok["status"]);
            // The request's deviceID reaches the center as deviceId, the numeric openId is
            // compared as "8", and areaId 1 is again filled in by the service.
            var args = Center.Received("UploadAbnormalOutData");
            Assert.Equal("1", (string)args["areaId"]);
            Assert.Equal("6", (string)args["deviceId"]);
            Assert.Equal("出口1", (string)args["deviceName"]);
            Assert.Equal("粤B12345", (string)args["licensePlate"]);
            Assert.Equal("http://img/1.jpg", (string)args["imgUrl"]);
            Assert.Equal("8", (string)args["openId"]);

            // Name, plate and image are also missing, but the refusal names the exit request time.
            AssertError(Service.Post("cat/upload/abnormaloutdata", new { deviceID = 6 }), "请求出场时间为空");
        }

        [Fact]
        public void OutdoorDetectorIsUploaded()
        {
            var ok = Service.Post("cat/upload/outdoordetector", new
            {
                syncType = 1, devNo = "D1", fullName = "地磁1", mac = "AA:BB", devType = 2, mapNo = "M1",
                createDate = "2024-05-01 08:00:00.000"
            });
            Assert.True((bool)ok["status"]);
            // This operation receives one dev object with PascalCase fields instead of flat
            // arguments, and its AreaID is filled in with 1.
            var dev = Center.Received("UploadOutdoorDetectionDev")["dev"];
            Assert.Equal("1", (string)dev["AreaID"]);
            Assert.Equal("D1", (string)dev["DevNo"]);
            Assert.Equal("地磁1", (string)dev["FullName"]);
            Assert.Equal("AA:BB", (string)dev["Mac"]);
            Assert.Equal("2", (string)dev["DevType"]);
            Assert.Equal("M1", (string)dev["MapNo"]);
            // The millisecond text createDate reaches the center as a DateTime equal to the time
            // sent.
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), (DateTime)dev["CreateDate"]);

            // devType and mapNo are absent as well, but the refusal names the MAC address.
            AssertError(Service.Post("cat/upload/outdoordetector", new { syncType = 1, devNo = "D1", fullName = "地磁1" }), "Mac地址为空");
        }

        [Fact]
        public void ParkLotInfoIsUploaded()
        {
            var ok = Service.Post("cat/upload/parklotinfo", new
            {
                syncType = 1, parkLotNo = "P001", parkLotName = "A区1号", parkLotX = 10, parkLotY = 20,
                mapNo = "M1", detectionDevType = 2, licensePlate = "粤B12345"
            });
            Assert.True((bool)ok["status"]);
            // As with the detector, the center gets a single parkLot object with PascalCase
            // fields, and the numeric coordinates are compared as "10" and "20".
            var lot = Center.Received("UploadParkLotInfo")["parkLot"];
            Assert.Equal("1", (string)lot["AreaID"]);
            Assert.Equal("P001", (string)lot["ParkLotNo"]);
            Assert.Equal("A区1号", (string)lot["ParkLotName"]);
            Assert.Equal("10", (string)lot["ParkLotX"]);
            Assert.Equal("20", (string)lot["ParkLotY"]);
            Assert.Equal("M1", (string)lot["MapNo"]);
            Assert.Equal("2", (string)lot["DetectionDevType"]);
            Assert.Equal("粤B12345", (string)lot["LicensePlate"]);

            // The coordinates and plate are missing too, but the refusal names the detector type.
            AssertError(Service.Post("cat/upload/parklotinfo", new { syncType = 1, parkLotNo = "P001", parkLotName = "A区1号", mapNo = "M1" }), "车位检测器类型为空");
        }

        [Fact]
        public void DoorBluetoothListIsTheCentersList()
        {
            var ok = Service.Post("acss/door/bluetooth/list", new { });
            // The data list must hold exactly these two MACs in this order, because Assert.Equal
            // on sequences compares element by element.
            Assert.Equal(new[] { "C0:01:00:00:00:01", "C0:01:00:00:00:02" }, ok["data"].Select(d => (string)d["bluetoothMac"]));
            // The handler must have called GetDoorBluetooth exactly once; its arguments are not
            // checked.
            Assert.NotNull(Center.Received("GetDoorBluetooth"));
        }

        [Fact]
        public void DoorQrcodeIsForTheControllerAndDoor()
        {
            var ok = Service.Post("acss/door/qrcode/get", new { ControllerNo = "C01", DoorNo = "2" });
            Assert.Contains("/qr/door?dev=C01-2&", (string)ok["data"]["qrcode"]);
            // The image is base64; decoded, its first four bytes must be 0x89 followed by P, N, G,
            // the start of the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, Convert.FromBase64String((string)ok["data"]["qrcodeimg"]).Take(4));
            // Controller C01 and door 2 are joined with a hyphen into devDoorNo C01-2, the same
            // token that appears in the QR link.
            Assert.Equal("C01-2", (string)Center.Received("GetDynamicQRCodeByDev")["devDoorNo"]);

            // Leaving out DoorNo gives the refusal that the door number cannot be empty.
            AssertError(Service.Post("acss/door/qrcode/get", new { ControllerNo = "C01" }), "门号不能为空");
        }

        [Fact]
        public void LedDisplayIsSentToTheFileService()
        {
            var ok = Service.Post("pls/led/display", new { ledNo = "L1", arrowDirection = "0xFF", arrowToLeft = "3", leftShow = "余位", rightShow = "12" });
            Assert.True((bool)ok["status"]);
            var args = Center.Received("UpdateLed");
            // arrowDirection "0xFF" reaches the center as arrowAspect "255": the hex text is read
            // as a number, 15 × 16 + 15 = 255.
            Assert.Equal("255", (string)args["arrowAspect"]);
            Assert.Equal("L1", (string)args["ledNo"]);
            Assert.Equal("3", (string)args["arrowToLeft"]);
            Assert.Equal("余位", (string)args["leftShow"]);
            Assert.Equal("12", (string)args["rightShow"]);

            // Neither ledNo nor a display name is sent, and one of the two is required.
            AssertError(Service.Post("pls/led/display", new { arrowDirection = "1", arrowToLeft = "3" }), "显示屏编号和显示屏名称必须输入其中一个");
        }

        [Fact]
        public void AcssDoorFaultIsNotified()
        {
            var ok = Service.Post("notify/acssdoor/fault", new { deviceID = "7", controllerNo = "C01", fullName = "一号门", time = "2024-05-01 10:00:00.000", doorFault = 2, doorno = 1 });
            Assert.True((bool)ok["status"]);
            // Door, gate and park-gate notices put their fields inside a model object rather than
            // sending flat arguments.
            var model = Center.Received("NotifyAcssDoorFault")["model"];
            Assert.Equal("7", (string)model["deviceID"]);
            Assert.Equal("C01", (string)model["controllerNo"]);
            Assert.Equal("一号门", (string)model["fullName"]);
            Assert.Equal("1", (string)model["doorno"]);
            Assert.Equal("2", (string)model["doorFault"]);
            // The millisecond time text reaches the center unchanged.
            Assert.Equal("2024-05-01 10:00:00.000", (string)model["time"]);

            // This request matches the valid one except that doorno is dropped, which gives the
            // reader-number refusal.
            AssertError(Service.Post("notify/acssdoor/fault", new { deviceID = "7", controllerNo = "C01", fullName = "一号门", time = "2024-05-01 10:00:00.000", doorFault = 2 }), "读头号参数为空或者无效值");
        }

        [Fact]
        public void AcssDoorStatusIsNotified()
        {
            var ok = Service.Post("notify/acssdoor/status", new { deviceID = "7", controllerNo = "C01", fullName = "一号门", time = "2024-05-01 10:00:00.000", doorno = 1, doorStatus = 3 });
            Assert.True((bool)ok["status"]);
            var model = Center.Received("NotifyAcssDoorStatus")["model"];
            Assert.Equal("7", (string)model["deviceID"]);
            Assert.Equal("1", (string)model["doorno"]);
            Assert.Equal("3", (string)model["doorStatus"]);
            Assert.Equal("2024-05-01 10:00:00.000", (string)model["time"]);

            // Dropping doorStatus from the valid request gives the door-state code refusal.
            AssertError(Service.Post("notify/acssdoor/status", new { deviceID = "7", controllerNo = "C01", fullName = "一号门", time = "2024-05-01 10:00:00.000", doorno = 1 }), "门点状态类型编码参数为空或者无效值");
        }

        [Fact]
        public void GateFaultIsNotified()
        {
            var ok = Service.Post("notify/gate/fault", new { deviceID = "8", controllerNo = "C02", fullName = "入口1", time = "2024-05-01 10:00:00.000", gateFault = 4, ioFlag = 1 });
            Assert.True((bool)ok["status"]);
            var model = Center.Received("NotifyGateFault")["model"];
            Assert.Equal("C02", (string)model["controllerNo"]);
            Assert.Equal("入口1", (string)model["fullName"]);
            Assert.Equal("4", (string)model["gateFault"]);
            Assert.Equal("1", (string)model["ioFlag"]);

            // ioFlag 2 is refused; the message lists 0 for entrance and 1 for exit as the accepted
            // values.
            AssertError(Service.Post("notify/gate/fault", new { deviceID = "8", controllerNo = "C02", fullName = "入口1", time = "2024-05-01 10:00:00.000", gateFault = 4, ioFlag = 2 }), "进出标识参数为空或者无效值:0：入口；1：出口");
        }

        [Fact]
        public void GateStatusIsNotified()
        {
            var ok = Service.Post("notify/gate/status", new { deviceID = "8", controllerNo = "C02", fullName = "入口1", time = "2024-05-01 10:00:00.000", gateStatus = 5, ioFlag = 0 });
            Assert.True((bool)ok["status"]);
            var model = Center.Received("NotifyGateStatus")["model"];
            Assert.Equal("8", (string)model["deviceID"]);
            Assert.Equal("5", (string)model["gateStatus"]);
            Assert.Equal("0", (string)model["ioFlag"]);

            // Dropping gateStatus gives the channel-state code refusal.
            AssertError(Service.Post("notify/gate/status", new { deviceID = "8", controllerNo = "C02", fullName = "入口1", time = "2024-05-01 10:00:00.000", ioFlag = 0 }), "通道状态编码参数为空或者无效值");
        }

        [Fact]
        public void ParkGateFaultIsNotifiedAsCoilOrPlateReaderFault()
        {
            // One endpoint leads to two center operations: a request with coilGateFaultType goes
            // to NotifyParkGateFault, and one with LicensePlateReaderState goes to
            // NotifyParkLicensePlateFault.
            var coil = Service.Post("notify/parkgate/fault", new { deviceID = "9", controllerNo = "C03", fullName = "道闸1", time = "2024-05-01 10:00:00.000", gateFault = 1, ioFlag = 0, coilGateFaultType = 2 });
            Assert.True((bool)coil["status"]);
            Assert.Equal("2", (string)Center.Received("NotifyParkGateFault")["model"]["coilGateFaultType"]);

            var plate = Service.Post("notify/parkgate/fault", new { deviceID = "9", controllerNo = "C03", fullName = "道闸1", time = "2024-05-01 10:00:00.000", gateFault = 1, ioFlag = 0, LicensePlateReaderState = 3 });
            Assert.True((bool)plate["status"]);
            // No reset is needed between the two posts, because this reads a different operation's
            // log from the first one.
            var model = Center.Received("NotifyParkLicensePlateFault")["model"];
            Assert.Equal("C03", (string)model["controllerNo"]);
            Assert.Equal("3", (string)model["LicensePlateReaderState"]);

            // fullName is missing, so the gate-name refusal comes back.
            AssertError(Service.Post("notify/parkgate/fault", new { deviceID = "9", controllerNo = "C03", time = "2024-05-01 10:00:00.000", gateFault = 1, ioFlag = 0 }), "道闸名称参数为空或者无效值");
        }

        [Fact]
        public void ParkingDeleteInfoIsPushed()
        {
            var ok = Service.Post("park/parking/delete/push", new
            {
                car = new[] { new { cardInID = "101", inLicensePlate = "粤B12345", inDateTime = "2024-05-01 08:00:00", deleteOperator = "admin", remark = "误识别" } }
            });
            Assert.True((bool)ok["status"]);
            // The car array reaches the center under infos.ParkingDeleteInfoModel; with one car
            // the test reads it as a single object.
            var info = Center.Received("PushParkingDeleteInfos")["infos"]["ParkingDeleteInfoModel"];
            Assert.Equal("101", (string)info["cardInID"]);
            Assert.Equal("粤B12345", (string)info["inLicensePlate"]);
            Assert.Equal("admin", (string)info["deleteOperator"]);
            Assert.Equal("误识别", (string)info["remark"]);

            // An empty car array is refused as empty delete information.
            AssertError(Service.Post("park/parking/delete/push", new { car = new object[0] }), "场内车列表删除信息为空");
        }

        [Fact]
        public void ShakeAddRegistersTheMobile()
        {
            Assert.True((bool)Service.Post("shake/add", new { mobile = "13800000000", shakeId = "S1" })["status"]);
            // The mobile and shakeId reach the center's Add operation unchanged; no refusal case
            // is tested for this handler.
            var args = Center.Received("Add");
            Assert.Equal("13800000000", (string)args["mobile"]);
            Assert.Equal("S1", (string)args["shakeId"]);
        }

        [Fact]
        public void FaceDistributedSendsTheUserAndModule()
        {
            Assert.True((bool)Service.Post("face/distributed", new { uuId = "U1", userNo = "P001", moduleType = "171", action = "人脸删除" })["status"]);
            var args = Center.Received("FaceDistributed");
            Assert.Equal("U1", (string)args["uuId"]);
            Assert.Equal("P001", (string)args["userNo"]);
            Assert.Equal("171", (string)args["moduleType"]);
            Assert.Equal("人脸删除", (string)args["action"]);

            // Without uuId the refusal names the user registration number.
            AssertError(Service.Post("face/distributed", new { userNo = "P001", moduleType = "171" }), "用户注册号为空");
        }

        [Fact]
        public void ShakeResetSendsTheNewShakeId()
        {
            Assert.True((bool)Service.Post("shake/reset", new { mobile = "13800000000", newShakeId = "S2" })["status"]);
            // newShakeId reaches the center's Update operation renamed as shakeId.
            var args = Center.Received("Update");
            Assert.Equal("13800000000", (string)args["mobile"]);
            Assert.Equal("S2", (string)args["shakeId"]);
        }
        [Fact]
        public void MicroPayIsNotPaidUntilTheCenterHasThePaymentThenPostsTheOrder()
        {
            const string orderNo = "P202405010001";
            // These statements first remove any rows for card-in 501 and this order, so the test
            // can run again on the same database. They then set up a waiting-post row and an
            // unpaid order (Status 0) for 5.
            Db.Execute("delete from Park_InData where CardInID = 501", "delete from Park_WaitPost where CardInID = 501",
                "delete from Park_InDataDetail where CardInID = 501", "delete from Pay_Order where OrderNo = '" + orderNo + "'",
                "insert into Park_InData(CardInID, CardNo, LicensePlate, InDateTime, AreaID) values (501, '粤B12345', '粤B12345', '2024-05-01 08:00:00', 1)",
                "insert into Park_WaitPost(CardInID, CardID, CardNo, InLicensePlate, InDateTime, ChargeDateTime, Aeceivable, Amount, AreaID, OrderNo) "
                + "values (501, '粤B12345', '粤B12345', '粤B12345', '2024-05-01 08:00:00', '2024-05-01 10:00:00', 5, 5, 1, '" + orderNo + "')",
                "insert into Pay_Order(OrderNo, BarCode, VoucherType, LicensePlate, CardInId, InDate, OutDate, Aeceivable, Amount, Status, AreaID) "
                + "values ('" + orderNo + "', '粤B12345', 1, '粤B12345', 501, '2024-05-01 08:00:00', '2024-05-01 10:00:00', 5, 5, 0, 1)");
            var pay = new MicroPayParameter { OrderNo = orderNo, PaymentCode = "134567890123456789" };

            // The calculator is built with ParkFactory, so this calls the charge code directly
            // rather than going through an HTTP handler.
            var notPaid = new ParkFactory().CreateCalculator().MicroPay(pay);
            // Until the center holds the payment, MicroPay reports failure with Status 1 and a
            // wait-for-payment message.
            Assert.False(notPaid.Success);
            Assert.Equal(1, notPaid.Status);
            Assert.Equal("订单未支付，等待用户付款", notPaid.Message);
            var args = Center.Received("WxMicroPay");
            Assert.Equal(orderNo, (string)args["order"]["OrderNo"]);
            Assert.Equal("134567890123456789", (string)args["authCode"]);
            // The first attempt must leave the order unpaid.
            Assert.Equal(0, Db.Single<int>("select Status from Pay_Order where OrderNo = '" + orderNo + "'"));

            Center.Reset();
            Center.MarkPaid(orderNo);
            var paid = new ParkFactory().CreateCalculator().MicroPay(pay);
            Assert.True(paid.Success, paid.Message);
            Assert.Equal(0, paid.Status);
            Assert.Equal(1, Db.Single<int>("select Status from Pay_Order where OrderNo = '" + orderNo + "'"));
            Assert.Equal("T" + orderNo, Db.Single<string>("select Trade_No from Pay_Order where OrderNo = '" + orderNo + "'"));
            // The order has been posted: the waiting-post row is gone, and an in-data detail row
            // carries the receivable of 5.
            Assert.Equal(0, Db.Single<int>("select count(*) from Park_WaitPost where CardInID = 501"));
            Assert.Equal(5m, Db.Single<decimal>("select Aeceivable from Park_InDataDetail where CardInID = 501"));
        }
    }
}
