/*
 * Client for the file service. Each method passes its arguments through the WCF channel and
 * returns the service's result as received. No behaviors are added, so these requests carry no
 * signing headers. The caller supplies the binding and address.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using ALROREN.Center.WSModel;

namespace ALROREN.Center.WSProxy.FileWebServices
{
    /// <summary>
    /// 文件服务的客户端
    /// </summary>
    public class FileWebServicesClient : ClientBase<IFileWebServices>, IFileWebServices
    {
        public FileWebServicesClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Load returns nothing, so a call that completes only shows the service answered; failures
        /// arrive as exceptions.
        /// </summary>
        public void Load()
        {
            Channel.Load();
        }

        public ResImgPathLst GetImg(ReqImgPathLst req)
        {
            return Channel.GetImg(req);
        }

        public ResImgPathLst GetImgUrl(ReqImgPathLst req)
        {
            return Channel.GetImgUrl(req);
        }

        public ResUploadImgModel GetSnap(string parkLotNo)
        {
            return Channel.GetSnap(parkLotNo);
        }

        public ResBaseModel UpdateLed(int arrowAspect, string ledName, string ledNo, int arrowToLeft, string leftShow, string rightShow)
        {
            return Channel.UpdateLed(arrowAspect, ledName, ledNo, arrowToLeft, leftShow, rightShow);
        }

        public ResBaseModel SetBookingLed(string ledNo, string licensePlate, string additional)
        {
            return Channel.SetBookingLed(ledNo, licensePlate, additional);
        }

        public ResBaseModel SetLedRemain(PLS_LedInfo info)
        {
            return Channel.SetLedRemain(info);
        }

        public ResBaseModel SetParkingLightStatus(PLS_ParkingLightInfo info)
        {
            return Channel.SetParkingLightStatus(info);
        }
    }
}
