/*
 * Declares the card center's SOAP contract for shake, face, QR code and visitor operations, and a
 * client that forwards each call through a WCF channel. No behaviors are added, so requests carry
 * no extra headers. Operations that return string hand back the service's raw text, and callers do
 * the parsing. Void operations are still request-reply, since none is marked one-way, so they wait
 * for the service and report failure only through exceptions. Parameter names and order in the two
 * visitor registrations must match the service, because XmlSerializerFormat turns each parameter
 * into an element of that name.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ALROREN.Center.WSProxy.ShakeWebService
{
    /// <summary>
    /// 一卡通中心的摇一摇/人脸/访客服务 (ShakeSoap); 返回 JSON 文本的操作形如 {"Result":"1","Data":...,"Desc":...}
    /// </summary>
    [ServiceContract(Name = "ShakeSoap", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface ShakeSoap
    {
        /// <summary>
        /// Add and Update take the same mobile and shakeId pair and differ only in operation name;
        /// the boolean is the service's answer.
        /// </summary>
        [OperationContract]
        bool Add(string mobile, string shakeId);

        [OperationContract]
        bool Update(string mobile, string shakeId);

        /// <summary>
        /// The face operation's result is returned as raw text; the client does not interpret it.
        /// </summary>
        [OperationContract]
        string FaceDistributed(string uuId, string userNo, string moduleType, string action);

        /// <summary>
        /// DeleteFaceData, LogoutFaceData, ToBlack and ToWhile each send only uuId and return
        /// nothing, so success can only be inferred from the absence of an exception.
        /// </summary>
        [OperationContract]
        void DeleteFaceData(string uuId);

        [OperationContract]
        void LogoutFaceData(string uuId);

        [OperationContract]
        void ToBlack(string uuId);

        [OperationContract]
        void ToWhile(string uuId);

        /// <summary>
        /// Takes no arguments; the whole request is just the operation name.
        /// </summary>
        [OperationContract]
        string GetDoorBluetooth();

        /// <summary>
        /// Three QR code lookups are keyed by card number, door device number and card ID
        /// respectively, and each returns raw text.
        /// </summary>
        [OperationContract]
        string GetDynamicQRCode(string cardNo);

        [OperationContract]
        string GetDynamicQRCodeByDev(string devDoorNo);

        [OperationContract]
        string GetStaticQRCodeByCardID(string cardId);

        /// <summary>
        /// Sixteen parameters; beginTime and endTime are DateTime values serialized as XML
        /// date-times, and carLicense, cellId and companyId come last.
        /// </summary>
        [OperationContract]
        string RegisterGuest2(int subOrderType, string adminId, string createUid, string guestName, int gender,
            int busType, string subOrderId, string mobile, string address, string qrStr, string comment,
            DateTime beginTime, DateTime endTime, string carLicense, int cellId, int companyId);

        /// <summary>
        /// Seventeen parameters, with two separate string fields for photo and identityPhoto;
        /// useStart and useExpiry bound the registration as DateTime values.
        /// </summary>
        [OperationContract]
        string RegisterGuest3(int credentialType, string credential, string guestedNo, string guestName, int guestGender,
            int identityType, string identityNo, string guestMobilePhone, string guestWorkUnit, string licensePlate,
            string reason, DateTime useStart, DateTime useExpiry, string photo, int guestedCellId, int guestedCompanyId,
            string identityPhoto);
    }

    /// <summary>
    /// 摇一摇服务的客户端
    /// </summary>
    public class ShakeSoapClient : ClientBase<ShakeSoap>, ShakeSoap
    {
        /// <summary>
        /// Only binding and address are taken; unlike the parking service client, no credential
        /// behavior is attached.
        /// </summary>
        public ShakeSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public bool Add(string mobile, string shakeId)
        {
            return Channel.Add(mobile, shakeId);
        }

        public bool Update(string mobile, string shakeId)
        {
            return Channel.Update(mobile, shakeId);
        }

        public string FaceDistributed(string uuId, string userNo, string moduleType, string action)
        {
            return Channel.FaceDistributed(uuId, userNo, moduleType, action);
        }

        public void DeleteFaceData(string uuId)
        {
            // This call blocks until the service replies, even though it returns nothing.
            Channel.DeleteFaceData(uuId);
        }

        public void LogoutFaceData(string uuId)
        {
            Channel.LogoutFaceData(uuId);
        }

        public void ToBlack(string uuId)
        {
            Channel.ToBlack(uuId);
        }

        public void ToWhile(string uuId)
        {
            Channel.ToWhile(uuId);
        }

        public string GetDoorBluetooth()
        {
            return Channel.GetDoorBluetooth();
        }

        public string GetDynamicQRCode(string cardNo)
        {
            return Channel.GetDynamicQRCode(cardNo);
        }

        public string GetDynamicQRCodeByDev(string devDoorNo)
        {
            return Channel.GetDynamicQRCodeByDev(devDoorNo);
        }

        public string GetStaticQRCodeByCardID(string cardId)
        {
            return Channel.GetStaticQRCodeByCardID(cardId);
        }

        public string RegisterGuest2(int subOrderType, string adminId, string createUid, string guestName, int gender,
            int busType, string subOrderId, string mobile, string address, string qrStr, string comment,
            DateTime beginTime, DateTime endTime, string carLicense, int cellId, int companyId)
        {
            // Arguments keep the exact order of the contract declaration.
            return Channel.RegisterGuest2(subOrderType, adminId, createUid, guestName, gender, busType, subOrderId,
                mobile, address, qrStr, comment, beginTime, endTime, carLicense, cellId, companyId);
        }

        public string RegisterGuest3(int credentialType, string credential, string guestedNo, string guestName, int guestGender,
            int identityType, string identityNo, string guestMobilePhone, string guestWorkUnit, string licensePlate,
            string reason, DateTime useStart, DateTime useExpiry, string photo, int guestedCellId, int guestedCompanyId,
            string identityPhoto)
        {
            // Forwarded in declaration order; swapping two string parameters would still compile
            // but send values under the wrong element names.
            return Channel.RegisterGuest3(credentialType, credential, guestedNo, guestName, guestGender, identityType,
                identityNo, guestMobilePhone, guestWorkUnit, licensePlate, reason, useStart, useExpiry, photo,
                guestedCellId, guestedCompanyId, identityPhoto);
        }
    }
}
