/*
 * Declares the SOAP contract of the cloud parking service and a client that passes every call
 * through a WCF channel unchanged. The interface's ServiceContract name, shared namespace and
 * XmlSerializerFormat set the SOAP action and XML shape of each request. Renaming an operation or
 * a parameter therefore changes what goes over the wire. The client's constructor attaches a
 * credential behavior to its endpoint, so every forwarded call carries the signing headers. Each
 * method returns the service's ResResult as received, and faults and timeouts reach the caller as
 * exceptions from the channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ALROREN.Center.WSModel;

namespace ALROREN.Center.WSProxy
{
    /// <summary>
    /// 车安通云平台的停车场服务 (ParkService)
    /// </summary>
    [ServiceContract(Name = "ParkService", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface IParkService
    {
        /// <summary>
        /// The health-check package is sent whole as one serialized element, and the reply comes
        /// back in the same ResResult shape as every other operation.
        /// </summary>
        [OperationContract]
        ResResult HeartBeat2(CatHealthCheckReqPackage req);

        /// <summary>
        /// The entry record travels as seventeen separate parameters. Under XmlSerializerFormat
        /// each one becomes a child element named after the parameter, so names and order must
        /// match what the service expects.
        /// </summary>
        [OperationContract]
        ResResult UploadInData4(int areaId, int cardInId, string cardNo, string licensePlate, DateTime inDate,
            string bookingNo, int userId, int sourceType, string username, string mobile, string gatename,
            string userNo, string gateNo, string openMode, string openModeName, string plateColor, int chargeFreeTime);

        /// <summary>
        /// Unlike the entry upload, the exit record is one OutInfo object serialized as a single
        /// element.
        /// </summary>
        [OperationContract]
        ResResult UploadOutData2(OutInfo info);

        [OperationContract]
        ResResult UploadAbnormalOutData(int areaId, int deviceId, string deviceName, string licensePlate,
            string imgUrl, int openId, DateTime outDate);

        [OperationContract]
        ResResult UploadParkLotInfo(ParkLotModel parkLot);

        [OperationContract]
        ResResult UploadOutdoorDetectionDev(OutdoorDetectionDevModel dev);

        /// <summary>
        /// The image bytes are carried inside the SOAP body as base64 text, so a large map makes a
        /// large request.
        /// </summary>
        [OperationContract]
        ResResult UpdateBerthMap(int areaId, string mapNo, string mapName, byte[] imgData);

        [OperationContract]
        ResResult GetDynamicInQrcode(int areaId, int deviceId);

        [OperationContract]
        ResResult GetDynamicOutQrcode(int areaId, int deviceId);

        [OperationContract]
        ResResult GetParkPayQrcode(int areaId);

        [OperationContract]
        ResResult GetSelfFindCarQrcode(int areaId, int deviceId);

        [OperationContract]
        ResResult GetBusinessFixedQrcode(int areaId, string businessCode, int tollDevId, int discountId);

        [OperationContract]
        ResResult GetUnifiedReceivablesQrcode(OrderModel order);

        [OperationContract]
        ResResult RequestIntercom(int areaId, string controllerNo);

        [OperationContract]
        ResResult NoticeUnlockCar(int areaId, string licensePlate);

        [OperationContract]
        ResResult AddVisitorOrder(VisitorOrderModel order);

        /// <summary>
        /// WxMicroPay and AlipayMicroPay take the same OrderModel plus the scanned authorization
        /// code. The provider is chosen only by which operation is called.
        /// </summary>
        [OperationContract]
        ResResult WxMicroPay(OrderModel order, string authCode);

        [OperationContract]
        ResResult AlipayMicroPay(OrderModel order, string authCode);

        [OperationContract]
        ResResult UnifiedPayNoPsw(OrderModel order);

        /// <summary>
        /// A refund is identified only by area and order number; no amount is sent.
        /// </summary>
        [OperationContract]
        ResResult UnifiedPayNoPswRefund(int areaId, string orderNo);

        /// <summary>
        /// inTime is a string while the other times are DateTime, so the caller must format it as
        /// the service expects. receivable and amount are doubles.
        /// </summary>
        [OperationContract]
        ResResult SubmitParkChargeInfo(int areaId, PayType payType, string orderNo, double receivable, double amount,
            string sign, string inTime, DateTime chargeStartTime, DateTime outDate, string tradeNo, DateTime tradeTime);

        [OperationContract]
        ResResult OpenEInvoice(EInvoiceModel invoice);
    }

    /// <summary>
    /// 车安通云平台停车场服务的客户端; 每次调用带上应用标识和签名 (见 <see cref="CatCredentialBehavior"/>)
    /// </summary>
    public class CAToneParkWebService : ClientBase<IParkService>, IParkService
    {
        /// <summary>
        /// The behavior is added here, before Channel is first used. Once the client's channel
        /// factory has opened, further endpoint behaviors are not applied, and requests would go
        /// out unsigned.
        /// </summary>
        public CAToneParkWebService(Binding binding, EndpointAddress remoteAddress, string appKey, string appSecret)
            : base(binding, remoteAddress)
        {
            // appKey and appSecret go only to the behavior; the client itself keeps no copy.
            Endpoint.EndpointBehaviors.Add(new CatCredentialBehavior(appKey, appSecret));
        }

        public ResResult HeartBeat2(CatHealthCheckReqPackage req)
        {
            // The first access to Channel opens the client if it is not already open; later calls
            // reuse the same channel.
            return Channel.HeartBeat2(req);
        }

        public ResResult UploadInData4(int areaId, int cardInId, string cardNo, string licensePlate, DateTime inDate,
            string bookingNo, int userId, int sourceType, string username, string mobile, string gatename,
            string userNo, string gateNo, string openMode, string openModeName, string plateColor, int chargeFreeTime)
        {
            // Arguments are forwarded in the contract's order, which must stay aligned with the
            // interface declaration.
            return Channel.UploadInData4(areaId, cardInId, cardNo, licensePlate, inDate, bookingNo, userId, sourceType,
                username, mobile, gatename, userNo, gateNo, openMode, openModeName, plateColor, chargeFreeTime);
        }

        public ResResult UploadOutData2(OutInfo info)
        {
            return Channel.UploadOutData2(info);
        }

        public ResResult UploadAbnormalOutData(int areaId, int deviceId, string deviceName, string licensePlate,
            string imgUrl, int openId, DateTime outDate)
        {
            return Channel.UploadAbnormalOutData(areaId, deviceId, deviceName, licensePlate, imgUrl, openId, outDate);
        }

        public ResResult UploadParkLotInfo(ParkLotModel parkLot)
        {
            return Channel.UploadParkLotInfo(parkLot);
        }

        public ResResult UploadOutdoorDetectionDev(OutdoorDetectionDevModel dev)
        {
            return Channel.UploadOutdoorDetectionDev(dev);
        }

        public ResResult UpdateBerthMap(int areaId, string mapNo, string mapName, byte[] imgData)
        {
            return Channel.UpdateBerthMap(areaId, mapNo, mapName, imgData);
        }

        public ResResult GetDynamicInQrcode(int areaId, int deviceId)
        {
            return Channel.GetDynamicInQrcode(areaId, deviceId);
        }

        public ResResult GetDynamicOutQrcode(int areaId, int deviceId)
        {
            return Channel.GetDynamicOutQrcode(areaId, deviceId);
        }

        public ResResult GetParkPayQrcode(int areaId)
        {
            return Channel.GetParkPayQrcode(areaId);
        }

        public ResResult GetSelfFindCarQrcode(int areaId, int deviceId)
        {
            return Channel.GetSelfFindCarQrcode(areaId, deviceId);
        }

        public ResResult GetBusinessFixedQrcode(int areaId, string businessCode, int tollDevId, int discountId)
        {
            return Channel.GetBusinessFixedQrcode(areaId, businessCode, tollDevId, discountId);
        }

        public ResResult GetUnifiedReceivablesQrcode(OrderModel order)
        {
            return Channel.GetUnifiedReceivablesQrcode(order);
        }

        public ResResult RequestIntercom(int areaId, string controllerNo)
        {
            return Channel.RequestIntercom(areaId, controllerNo);
        }

        public ResResult NoticeUnlockCar(int areaId, string licensePlate)
        {
            return Channel.NoticeUnlockCar(areaId, licensePlate);
        }

        public ResResult AddVisitorOrder(VisitorOrderModel order)
        {
            return Channel.AddVisitorOrder(order);
        }

        public ResResult WxMicroPay(OrderModel order, string authCode)
        {
            return Channel.WxMicroPay(order, authCode);
        }

        public ResResult AlipayMicroPay(OrderModel order, string authCode)
        {
            return Channel.AlipayMicroPay(order, authCode);
        }

        public ResResult UnifiedPayNoPsw(OrderModel order)
        {
            return Channel.UnifiedPayNoPsw(order);
        }

        public ResResult UnifiedPayNoPswRefund(int areaId, string orderNo)
        {
            return Channel.UnifiedPayNoPswRefund(areaId, orderNo);
        }

        public ResResult SubmitParkChargeInfo(int areaId, PayType payType, string orderNo, double receivable, double amount,
            string sign, string inTime, DateTime chargeStartTime, DateTime outDate, string tradeNo, DateTime tradeTime)
        {
            return Channel.SubmitParkChargeInfo(areaId, payType, orderNo, receivable, amount, sign, inTime,
                chargeStartTime, outDate, tradeNo, tradeTime);
        }

        public ResResult OpenEInvoice(EInvoiceModel invoice)
        {
            return Channel.OpenEInvoice(invoice);
        }
    }
}
