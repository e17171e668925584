/*
 * Declares the SOAP contract of the file service. The contract name, shared namespace and
 * XmlSerializerFormat fix the action names and XML element shapes, so they must match the service.
 */
using System.ServiceModel;
using ALROREN.Center.WSModel;

namespace ALROREN.Center.WSProxy.FileWebServices
{
    /// <summary>
    /// 文件 (图片) 服务: 取图片、抓拍，以及车位引导屏、预约屏、车位灯的下发; ResStatus 1 为成功
    /// </summary>
    [ServiceContract(Name = "IFileWebServices", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface IFileWebServices
    {
        /// <summary>
        /// 检查服务是否可用
        /// </summary>
        [OperationContract]
        void Load();

        /// <summary>
        /// GetImg and GetImgUrl share request and response types; only the operation name tells the
        /// service which one is wanted.
        /// </summary>
        [OperationContract]
        ResImgPathLst GetImg(ReqImgPathLst req);

        [OperationContract]
        ResImgPathLst GetImgUrl(ReqImgPathLst req);

        [OperationContract]
        ResUploadImgModel GetSnap(string parkLotNo);

        /// <summary>
        /// The arrow settings are plain integers and the texts are strings, all passed as given.
        /// </summary>
        [OperationContract]
        ResBaseModel UpdateLed(int arrowAspect, string ledName, string ledNo, int arrowToLeft, string leftShow, string rightShow);

        [OperationContract]
        ResBaseModel SetBookingLed(string ledNo, string licensePlate, string additional);

        [OperationContract]
        ResBaseModel SetLedRemain(PLS_LedInfo info);

        [OperationContract]
        ResBaseModel SetParkingLightStatus(PLS_ParkingLightInfo info);
    }
}
