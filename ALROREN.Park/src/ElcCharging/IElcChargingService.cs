/*
 * Publishes electric charging log insertion as a single WCF service operation.
 */
using System.ServiceModel;

namespace ALROREN.Park.ElcCharging
{
    [ServiceContract]
    public interface IElcChargingService
    { 
        [OperationContract]
        int InsertElcChargingLog(ElcChargingModel elcCharging);
    }
}
