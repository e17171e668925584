/*
 * Defines the WCF contract and client used to report deleted in-lot vehicle records to the service
 * center. The generic overload accepts any record type, converts each item by property name, and
 * then calls the typed operation. That operation sends the whole array in one call and returns the
 * center's ResResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using Newtonsoft.Json.Linq;

namespace ALROREN.Center.ReportData
{
    /// <summary>
    /// 服务中心的数据上报服务; ErrCode 0 为成功
    /// </summary>
    [ServiceContract(Name = "ReportDataService", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface IReportDataService
    {
        [OperationContract]
        ResResult PushParkingDeleteInfos(ParkingDeleteInfoModel[] infos);
    }

    /// <summary>
    /// 数据上报服务的客户端 (由 <see cref="CenterFactory"/> 创建)
    /// </summary>
    public class ReportDataService : ClientBase<IReportDataService>, IReportDataService
    {
        public ReportDataService(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public ResResult PushParkingDeleteInfos(ParkingDeleteInfoModel[] infos)
        {
            return Channel.PushParkingDeleteInfos(infos);
        }

        /// <summary>
        /// 上报场内车列表删除信息: 各条记录按同名属性转成 <see cref="ParkingDeleteInfoModel"/>
        /// </summary>
        public ResResult PushParkingDeleteInfos<T>(IEnumerable<T> infos)
        {
            // Each item is serialized to a JSON token and read back as ParkingDeleteInfoModel.
            // Members with matching names are copied, extra members are ignored, and missing ones
            // stay null. For example, an object with cardInID "A1" and an extra id field yields a
            // model with cardInID "A1" and every other property null. An empty sequence sends an
            // empty array. A null sequence throws ArgumentNullException from Select before
            // anything is sent.
            return PushParkingDeleteInfos(infos
                .Select(info => JToken.FromObject(info).ToObject<ParkingDeleteInfoModel>())
                .ToArray());
        }
    }
}
