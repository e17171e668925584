/*
 * Defines the WCF contract and client used to push device status and fault notifications to the
 * service center. The contract is serialized with XmlSerializer, so every payload travels as plain
 * public properties. Each client method passes its model unchanged to the ClientBase channel and
 * returns the center's ResResult, which the caller inspects. Binding and endpoint are supplied by
 * whoever constructs the client. Nothing here retries or catches errors, so communication failures
 * surface to the caller as exceptions.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSModel.Tariff;
using ALROREN.Center.WSProxy;

namespace ALROREN.Center.Notify
{
    /// <summary>
    /// 服务中心的通知服务: 通道、道闸、门点的状态和故障; ErrCode 0 为成功
    /// </summary>
    [ServiceContract(Name = "NotifyDataService", Namespace = ServiceBinding.Namespace)]
    [XmlSerializerFormat]
    public interface INotifyDataService
    {
        [OperationContract]
        ResResult NotifyParkGateState(ParkGateStateModel model);

        [OperationContract]
        ResResult NotifyGateStatus(GateStatusModel model);

        [OperationContract]
        ResResult NotifyGateFault(GateFaultModel model);

        [OperationContract]
        ResResult NotifyParkGateFault(ParkGateFaultModel model);

        /// <summary>
        /// This overload shares its CLR name with NotifyParkGateFault. The Name attribute gives it
        /// a distinct operation name, without which WCF rejects the contract for having duplicate
        /// operations.
        /// </summary>
        [OperationContract(Name = "NotifyParkLicensePlateFault")]
        ResResult NotifyParkGateFault(ParkLicensePlateFaultModel model);

        [OperationContract]
        ResResult NotifyAcssDoorStatus(AcssDoorStatusModel model);

        [OperationContract]
        ResResult NotifyAcssDoorFault(AcssDoorFaultModel model);
    }

    /// <summary>
    /// 通知服务的客户端 (由 <see cref="CenterFactory"/> 创建)
    /// </summary>
    public class NotifyDataService : ClientBase<INotifyDataService>, INotifyDataService
    {
        /// <summary>
        /// The binding and address are passed straight to ClientBase; no configuration-file
        /// endpoint is looked up.
        /// </summary>
        public NotifyDataService(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public ResResult NotifyParkGateState(ParkGateStateModel model)
        {
            // The channel is opened on first use. The call blocks until the center replies or the
            // binding's timeout expires.
            return Channel.NotifyParkGateState(model);
        }

        public ResResult NotifyGateStatus(GateStatusModel model)
        {
            return Channel.NotifyGateStatus(model);
        }

        public ResResult NotifyGateFault(GateFaultModel model)
        {
            return Channel.NotifyGateFault(model);
        }

        public ResResult NotifyParkGateFault(ParkGateFaultModel model)
        {
            return Channel.NotifyParkGateFault(model);
        }

        public ResResult NotifyParkGateFault(ParkLicensePlateFaultModel model)
        {
            // Overload resolution picks this method for a license-plate fault model, and the call
            // goes out under the NotifyParkLicensePlateFault operation.
            return Channel.NotifyParkGateFault(model);
        }

        public ResResult NotifyAcssDoorStatus(AcssDoorStatusModel model)
        {
            return Channel.NotifyAcssDoorStatus(model);
        }

        public ResResult NotifyAcssDoorFault(AcssDoorFaultModel model)
        {
            return Channel.NotifyAcssDoorFault(model);
        }
    }
}
