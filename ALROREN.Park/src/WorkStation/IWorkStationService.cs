/*
 * WCF contract for reading workstations: a single one by workstation number, PC number or device
 * id, or a list filtered by a condition model.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.WorkStation
{
    [ServiceContractAttribute]
    public interface IWorkStationService
    {
        [OperationContract]
        WorkStationModel GetWorkStation(string workStationNo);

        [OperationContract]
        WorkStationModel GetWorkStationByPCNo(string pcNo);

        [OperationContract]
        WorkStationModel GetWorkStationByDeviceID(int deviceID);

        [OperationContract]
        List<WorkStationModel> GetWorkStationList(WorkStationConditionModel condition);
    }
}
